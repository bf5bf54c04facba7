/*
 * Alarm event for one device channel, with its account, event type code, time, raw alarm data as a
 * string, free-text comments and a thread of comment items.
 */
using System;
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
  public class DeviceAlarmVm : ViewModelBase
  {
    public long AccountId { get; set; }
    public string SerialNumber { get; set; }
    public string Channel { get; set; }
    public int EventType { get; set; }
    public DateTime Timestamp { get; set; }
    public string AlarmData { get; set; }
    public string Comments { get; set; }

    public List<AlarmCommentThreadItemVm> CommentThread { get; set; }

    public string DataType { get; set; }

    public string UnitLabel { get; set; }
    public UiType? UiType { get; set; }
  }
}
