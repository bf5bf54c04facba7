namespace BridaRa.ViewModels
{
    public enum StopMode
    {
        /// <summary>
        /// How logging ends; only never stopping or stopping by push button.
        /// </summary>
        NeverStop,
        PushButtonStop,
    }
}
