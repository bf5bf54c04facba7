// Stand-in for Android's Android.OS, Android.Util and Android.Media types (Mono.Android) that
// Common.Push.Droid uses: the API level, logcat (kept in memory, written to stderr) and the ringtone URIs.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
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
        private static readonly List<string> Lines = new List<string>();

        /// <summary>Every line logged so far ("D/tag: message").</summary>
        public static IReadOnlyList<string> Entries
        {
            get { lock (Lines) return Lines.ToArray(); }
        }

        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        private static int Write(string level, string tag, string msg)
        {
            var line = $"{level}/{tag}: {msg}";
            lock (Lines)
                Lines.Add(line);
            Console.Error.WriteLine("[logcat] " + line);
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
