namespace DeviceCloud.Domain
{
    /// <summary>
    /// A device a new device may replace.
    /// </summary>
    public class PredecessorVm
    {
        public string Name { get; set; }
        public string SerialNumber { get; set; }
    }
}
