// Stand-in for Xamarin.Essentials' platform build on the phone stand-in (the package serves only a reference
// assembly off-device): the app head's activity hands over its package, whose version gives the app info, and
// PermissionStatus with the package's values, and SecureStorage.
using System;
using System.IO;
using System.Threading.Tasks;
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

    /// <summary>
    /// A phone keeps these values encrypted under a key in its keystore; the phone stand-in keeps each one in
    /// a file that only the user may read and write (~/.bridara/secure/KEY, mode 600).
    /// </summary>
    public static class SecureStorage
    {
        private static string PathOf(string key) => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify), ".bridara", "secure", key);

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : null);

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(key)));
            using (var file = new FileStream(PathOf(key), new FileStreamOptions
                   { Mode = FileMode.Create, Access = FileAccess.Write, UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite }))
            using (var writer = new StreamWriter(file))
                writer.Write(value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            if (!File.Exists(PathOf(key)))
                return false;
            File.Delete(PathOf(key));
            return true;
        }
    }
}
