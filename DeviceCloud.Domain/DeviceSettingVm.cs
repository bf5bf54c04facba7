/*
 * Per-channel setting of a device, with min and max limits, a sent-to-device flag and a shallow
 * copy helper.
 */
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
  public class DeviceSettingVm : ViewModelBase
  {
    public string SerialNumber { get; set; }
    public long AccountId { get; set; }

    /// <summary>
    /// The labels are crossed: the numeric Channel shows as ChannelId and ChannelName shows as
    /// Channel.
    /// </summary>
    [Display(Name = "ChannelId")]
    public int Channel { get; set; }

    [Display(Name = "Channel")]
    public string ChannelName { get; set; }

    public string Alias { get; set; }

    [Display(Name = "Min")]
    public double Min { get; set; }

    public double Max { get; set; }
    public bool SentToDevice { get; set; }

    public string DataType { get; set; }
    public bool? IsDeactivated { get; set; }

    [Attributes.Skippable]
    public string UnitLabel { get; set; }

    /// <summary>
    /// Shallow copy. Fields declared here are values or strings, so editing them on the copy leaves
    /// the original unchanged.
    /// </summary>
    public object Clone()
    {
      return MemberwiseClone();
    }

    public DeviceSettingVm Copy()
    {
      return (DeviceSettingVm)Clone();
    }
  }
}
