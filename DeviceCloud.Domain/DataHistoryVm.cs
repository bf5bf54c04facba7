/*
 * One change-history entry: the account, table, field and object that changed, the old and new
 * values as strings, and who made the change and when.
 */
using System;
namespace DeviceCloud.Domain
{
  public class DataHistoryVm : ViewModelBase
  {
    public long AccountId { get; set; }
    public string TableName { get; set; }
    public string FieldName { get; set; }
    public long ObjectId { get; set; }
    public string Type { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
    public string ModifiedBy { get; set; }
    public DateTime ModifiedAt { get; set; }
  }
}
