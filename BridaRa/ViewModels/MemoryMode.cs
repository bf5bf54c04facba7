namespace BridaRa.ViewModels
{
    public enum MemoryMode
    {
        /// <summary>
        /// Logging behaviour once device memory fills: overwrite oldest data or halt.
        /// </summary>
        WrapWhenMemoryFull,
        StopWhenMemoryFull,
    }
}
