/*
 * Start options: immediate, push-button or delayed time, plus Undefined.
 */
namespace BridaRa.ViewModels
{
    public enum StartMode
    {
        ImmediateStart,
        PushButtonStart,
        DelayedTimeStart,
        Undefined
    }
}
