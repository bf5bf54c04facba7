/*
 * Records one changed property of an item: its name, the old and new values as strings, and an
 * optional blob URI for each side.
 */
using DeviceCloud.Domain.Attributes;

namespace DeviceCloud.Domain.DataHistorian
{
    public class DataHistoryItemVm : ViewModelBase
    {
        public string PropertyName { get; set; }
        public string OldVal { get; set; }
        public string NewVal { get; set; }
        public string OldValBlobUri { get; set; }
        public string NewValBlobUri { get; set; }

        /// <summary>
        /// Leaves both blob URIs null.
        /// </summary>
        public DataHistoryItemVm(string propertyName, string oldVal, string newVal)
        {
            this.PropertyName = propertyName;
            this.OldVal = oldVal;
            this.NewVal = newVal;
        }

        public DataHistoryItemVm() { }
    }
}
