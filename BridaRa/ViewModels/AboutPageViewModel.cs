/*
 * Shows the app's version and build strings, each with a label prefix.
 */
using Common.Xamarin.Utils;
using Xamarin.Essentials;

namespace BridaRa.ViewModels
{
    public class AboutPageViewModel : BaseViewModel
    {
        public string Version => $"Version: {AppInfo.VersionString}";

        public string Build => $"Build: {AppInfo.BuildString}";
    }
}
