/*
 * Holds one data-historian log row: a single property change with who made it, from which UI, on
 * which item and parent item, the old and new values, and optional blob URIs. The list constructor
 * builds the row from twelve ordered string fields; the parameterless one leaves every property at
 * its default.
 */
using DeviceCloud.Domain.DataHistorian;
using System;
using System.Collections.Generic;

namespace DeviceCloud.Domain.DataHistorian {
    public class DataHistorianLogRowVm {
        public long Id { get; set; }
        public DateTime TimeStamp { get; set; }
        public long UserId { get; set; }
        public string UserEmail { get; set; }
        public UiType SourceUi { get; set; }
        public ItemType ParentItemType { get; set; }
        public string ParentItemId { get; set; }
        public ItemType ItemType { get; set; }
        public string ItemId { get; set; }
        public string PropertyName { get; set; }
        public string OldVal { get; set; }
        public string NewVal { get; set; }
        public string OldValBlobUri { get; set; }
        public string NewValBlobUri { get; set; }

        #region Constructor(s)
        /// <summary>
        /// Reads fields by position 0 to 11, so the list needs at least twelve entries or indexing
        /// throws. Id and UserEmail are not set here. Enum fields take member names such as
        /// "DeviceVm" or numeric strings, and any parse failure reaches the caller.
        /// </summary>
        public DataHistorianLogRowVm(List<string> list) {
            try {
                this.TimeStamp = DateTime.Parse(list[0]);
                this.UserId = long.Parse(list[1]);
                this.SourceUi = (UiType)Enum.Parse(typeof(UiType), list[2]);
                this.ParentItemType = (ItemType)Enum.Parse(typeof(ItemType), list[3]);
                this.ParentItemId = list[4];
                this.ItemType = (ItemType)Enum.Parse(typeof(ItemType), list[5]);
                this.ItemId = list[6];
                this.PropertyName = list[7];
                this.OldVal = list[8];
                this.NewVal = list[9];
                this.OldValBlobUri = list[10];
                this.NewValBlobUri = list[11];
            }
            catch(Exception e) { throw e; }
        }

        public DataHistorianLogRowVm() { }
        #endregion
    }
}
