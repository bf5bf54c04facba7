namespace Common.Xamarin.UserDialogs
{
    /// <summary>
    /// How HandleRequestsAsync shows that a request is running: None shows nothing, the others the
    /// loading indicator.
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
