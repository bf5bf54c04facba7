/*
 * Common fields of a stored method document, which the photometric and concentration method types
 * extend with their own settings.
 */
using System;

namespace DeviceCloud.Domain
{
  public class BaseMethodDocVm : DocViewModelBase
  {
    public long MethodId { get; set; }

    public DateTime Date { get; set; }

    public string Name { get; set; }

    public AccessoryVm Accessory { get; set; }

    public string ModeName { get; set; }

    public string SerialNumber { get; set; }
  }
}
