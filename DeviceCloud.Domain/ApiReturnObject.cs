/*
 * API result with a success flag and an untyped payload object.
 */
namespace DeviceCloud.Domain
{
  public class ApiReturnObject
  {
    public bool Success { get; set; }
    public object Object { get; set; }
  }
}
