/*
 * Turret cycle count and the cuvette states held as a single string.
 */
namespace DeviceCloud.Domain
{
  public class TurretState
  {
    public int CycleCount { get; set; }

    public string CuvetteStates { get; set; }
  }
}
