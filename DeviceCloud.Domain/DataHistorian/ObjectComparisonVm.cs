/*
 * Groups the property changes found on one item with who made them, the account, the source UI,
 * the parent item and the time.
 */
using System;
using System.Collections.Generic;

using DeviceCloud.Domain.DataHistorian;

namespace DeviceCloud.Domain.DataHistorian
{
    public class ObjectComparisonVm : ViewModelBase
    {
        public long AccountId { get; set; }
        public long UserId { get; set; }
        public UiType SourceUi { get; set; }
        public ItemType ParentItemType { get; set; }
        public string ParentItemId { get; set; }
        public ItemType ItemType { get; set; }
        public string ItemId { get; set; }
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so changes can be added directly.
        /// </summary>
        public List<DataHistoryItemVm> ChangedValues { get; set; } = new List<DataHistoryItemVm>();
    }
}
