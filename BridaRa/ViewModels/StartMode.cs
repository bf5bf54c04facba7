namespace BridaRa.ViewModels
{
    public enum StartMode
    {
        /// <summary>
        /// Undefined is last, so the other modes keep their values if it is ignored.
        /// </summary>
        ImmediateStart,
        PushButtonStart,
        DelayedTimeStart,
        Undefined
    }
}
