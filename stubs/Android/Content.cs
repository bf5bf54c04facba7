// Stand-in for Android's Android.Content types (Mono.Android) that Common.Push.Droid uses: Context with
// system services and shared preferences (kept in memory for the whole process), and Intent.
using System;
using System.Collections.Generic;
using Android.App;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 67108864
    }

    public abstract class Context
    {
        public const string NotificationService = "notification";

        private static readonly Dictionary<string, SharedPreferences> Preferences = new Dictionary<string, SharedPreferences>();

        /// <summary>Every preferences file opened so far, by name.</summary>
        public static IReadOnlyDictionary<string, IReadOnlyDictionary<string, int>> SharedPreferencesSnapshot
        {
            get
            {
                lock (Preferences)
                {
                    var result = new Dictionary<string, IReadOnlyDictionary<string, int>>();
                    foreach (var pair in Preferences)
                        lock (pair.Value.Values)
                            result[pair.Key] = new Dictionary<string, int>(pair.Value.Values);
                    return result;
                }
            }
        }

        public object GetSystemService(string name)
        {
            return name == NotificationService ? NotificationManager.Instance : null;
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (Preferences)
            {
                if (!Preferences.TryGetValue(name, out var preferences))
                    Preferences[name] = preferences = new SharedPreferences();
                return preferences;
            }
        }
    }

    public interface ISharedPreferences
    {
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        bool Commit();
    }

    /// <summary>A preferences file; its editor writes straight into it (Commit has nothing left to do).</summary>
    internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        internal readonly Dictionary<string, int> Values = new Dictionary<string, int>();

        public int GetInt(string key, int defValue)
        {
            lock (Values)
                return Values.TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => this;

        public ISharedPreferencesEditor PutInt(string key, int value)
        {
            lock (Values)
                Values[key] = value;
            return this;
        }

        public bool Commit() => true;
    }

    /// <summary>The intent a notification would open; nothing on the stand-in phone starts it.</summary>
    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
        }

        public Intent AddFlags(ActivityFlags flags) => this;

        public Intent PutExtra(string name, string value) => this;
    }
}
