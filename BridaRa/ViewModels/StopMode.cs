/*
 * Stop options: never stopping, or stopping by push button.
 */
namespace BridaRa.ViewModels
{
    public enum StopMode
    {
        NeverStop,
        PushButtonStop,
    }
}
