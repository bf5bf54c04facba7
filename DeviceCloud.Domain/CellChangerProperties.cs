/*
 * Cell changer settings: manual cuvette choice, dwell time and a manual operation flag.
 */
namespace DeviceCloud.Domain
{
  public class CellChangerProperties
  {
    public int ManualCuvetteSelected { get; set; }

    public int DwellTime { get; set; }

    public bool ManualOperation { get; set; }
  }
}
