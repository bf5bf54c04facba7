/*
 * Accessory view model: AccessoryType is a plain name string, with optional cell changer, sipper
 * pump and turret details.
 */
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
  public class AccessoryVm
  {
    public string AccessoryType { get; set; }

    public CellChangerProperties CellChangerProperties { get; set; }

    public SipperPumpProperties SipperPumpProperties { get; set; }

    public int? MaxCuvettes { get; set; }

    public List<TurretState> Turrets { get; set; }
  }
}
