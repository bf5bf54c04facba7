/*
 * Add-device form input; serial number and device key are required, model is optional.
 */
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
  public class AddDeviceWizardViewModel
  {
    public string Model { get; set; }

    [Required]
    public string SerialNumber { get; set; }

    [Required]
    public string DeviceKey { get; set; }
  }
}
