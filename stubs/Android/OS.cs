// Stand-in for Android's Android.OS, Android.Util and Android.Media types (Mono.Android) that
// Common.Push.Droid uses: the API level, logcat (written to stderr) and the ringtone URIs.
using System;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        O = 26,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in phone runs API level 29.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        private static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine($"[logcat] {level}/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Alarm = 4
    }

    public static class RingtoneManager
    {
        public static Uri GetDefaultUri(RingtoneType type)
        {
            return new Uri("content://settings/system/alarm_alert");
        }
    }
}
