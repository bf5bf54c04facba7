/*
 * Full device record: account, identity and key, model, location, connectivity and battery
 * readings, and a predecessor link. It also nests the summary, detail, settings and model views,
 * which are tagged with comparison attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DeviceCloud.Domain.Attributes;

namespace DeviceCloud.Domain
{
  public class DeviceVm : ViewModelBase
  {
    /// <summary>
    /// Required rejects only null, so on this non-nullable long an AccountId of 0 still passes
    /// validation.
    /// </summary>
    [Required]
    public long AccountId { get; set; }

    [Required]
    public string SerialNumber { get; set; }

    public string DeviceKey { get; set; }

    public long? DeviceModelId { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public long? LocationId { get; set; }

    [Skippable]
    public DateTime LastNistSync { get; set; }

    public int? Timezone { get; set; }

    /// <summary>
    /// Battery is a float here, while the summary and detail views use double.
    /// </summary>
    public float Battery { get; set; }
    public int Wifi { get; set; }

    public string Latest { get; set; }

    public DateTime? LastUpdated { get; set; }

    /// <summary>
    /// PredecessorDate is a plain DateTime, so it stays at DateTime.MinValue unless set.
    /// </summary>
    public string PredecessorSerialNumber { get; set; }
    public DateTime PredecessorDate { get; set; }

    [Skippable]
    public bool? IsActive { get; set; }

    [Skippable]
    public bool? HasLostConnectivity { get; set; }

    public DateTime? LastLowBatteryAlarm { get; set; }

    [ComparableSubmodel]
    public DeviceSummaryVm DeviceSummary { get; set; }

    [ComparableSubmodel]
    public DeviceDetailVm DeviceDetail { get; set; }

    [OneToOneComparable]
    public List<DeviceSettingVm> DeviceSettings { get; set; }

    [ComparableSubmodel]
    public DeviceModelVm DeviceModel { get; set; }

    public string FirmwareVersion { get; set; }

    public int? LoggingInterval { get; set; }

    public int? Altitude { get; set; }

    [Skippable]
    public string LocationName { get; set; }
  }
}
