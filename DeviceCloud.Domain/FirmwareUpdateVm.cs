/*
 * Firmware release for a model: version string and download URL.
 */
using System;

namespace DeviceCloud.Domain
{
  public class FirmwareUpdateVm : ViewModelBase
  {
    public string Model { get; set; }
    public string Version { get; set; }
    public string Url { get; set; }
  }
}
