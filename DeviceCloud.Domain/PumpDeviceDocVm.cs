/*
 * Stored pump document: identity, dispense and flow settings, batch counters, status flags,
 * optional device info and a group id, with a shallow copy helper. Custom attributes tag the model
 * name, tube size, flow units and several state fields.
 */
using DeviceCloud.Domain.Attributes;

namespace DeviceCloud.Domain
{
  public class PumpDeviceDocVm : DocViewModelBase
  {
    public long AccountId { get; set; }
    public string SerialNumber { get; set; }
    public string Name { get; set; }
    public string FirmwareVersion { get; set; }

    [DeviceModelName]
    public string DeviceModelName { get; set; }

    [Skippable]
    public bool Running { get; set; }

    public bool DispenseOn { get; set; }

    public bool DispensePaused { get; set; }

    public bool TubingCalibrated { get; set; }

    public bool SensorOpen { get; set; }

    public string FlowDirection { get; set; }

    public bool RemoteControlEnabled { get; set; }

    public string DispenseMode { get; set; }

    [TubeSize]
    public int TubeSize { get; set; }

    [FlowUnit]
    public string FlowUnits { get; set; }

    public double CummulativeVolume { get; set; }

    public double DispenseVolume { get; set; }

    public double DispenseOnSeconds { get; set; }

    public double DispenseOffSeconds { get; set; }

    [Skippable]
    public double RemainingDispenseVolume { get; set; }

    [Skippable]
    public double RemainingDispenseOnSeconds { get; set; }

    [Skippable]
    public double RemainingDispenseOffSeconds { get; set; }

    [Skippable]
    public int CurrentBatchCount { get; set; }

    public int TotalBatchCountRequested { get; set; }

    public double MinFlowRate { get; set; }

    public double MaxFlowRate { get; set; }

    public double CurrentFlowRate { get; set; }

    public bool ErrorStatus { get; set; }

    public bool IsDeleted { get; set; }

    [Skippable]
    public string Uptime { get; set; }

    public int UtcOffset { get; set; }

    /// <summary>
    /// A nested object, so a Clone or Copy shares this instance and its arrays with the original.
    /// </summary>
    [Skippable]
    public PumpDeviceInfoVm DeviceInfo { get; set; }

    [Skippable]
    public bool IsOnline { get; set; }

    [Skippable]
    public string Timestamp { get; set; }

    [Skippable]
    public bool IsOK { get; set; }

    public string GroupId { get; set; }

    /// <summary>
    /// MemberwiseClone copies fields one level deep. Value and string fields become independent,
    /// but DeviceInfo stays shared.
    /// </summary>
    public object Clone()
    {
      return MemberwiseClone();
    }

    /// <summary>
    /// Typed form of Clone; the cast holds because MemberwiseClone keeps the runtime type.
    /// </summary>
    public PumpDeviceDocVm Copy()
    {
      return (PumpDeviceDocVm)Clone();
    }
  }
}
