/*
 * Whether logging wraps over old data or stops once memory fills.
 */
namespace BridaRa.ViewModels
{
    public enum MemoryMode
    {
        WrapWhenMemoryFull,
        StopWhenMemoryFull,
    }
}
