namespace Common.Xamarin.UserDialogs
{
    /// <summary>
    /// How HandleRequestsAsync shows that a request is running. None shows nothing; Block and
    /// Fullscreen also mask the screen; the rest show the loading indicator alone.
    /// </summary>
    public enum RequestLoadingIndicator
    {
        None,
        Show,
        Cloud,
        Process,
        Native,
        MicroTransparent,
        Block,
        Fullscreen
    }
}
