// Stand-in for Xamarin.Essentials' platform build on the phone stand-in (the package serves only a reference
// assembly off-device): the app head's activity hands over its package, whose version gives the app info, and
// PermissionStatus with the package's values.
using System;
using Android.App;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>The installed app's version: the assembly version of the app head whose activity called Init.</summary>
        internal static Version PackageVersion { get; private set; }

        public static void Init(Activity activity)
        {
            PackageVersion = activity.GetType().Assembly.GetName().Version;
        }
    }

    public static class AppInfo
    {
        /// <summary>The package's versionName: the first three parts of the head's version.</summary>
        public static string VersionString => Platform.PackageVersion.ToString(3);

        /// <summary>The package's versionCode: the last part of the head's version.</summary>
        public static string BuildString => Platform.PackageVersion.Revision.ToString();
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }
}
