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
                        result[pair.Key] = pair.Value.Snapshot();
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

    internal class SharedPreferences : ISharedPreferences
    {
        private readonly Dictionary<string, int> _values = new Dictionary<string, int>();

        public int GetInt(string key, int defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        internal IReadOnlyDictionary<string, int> Snapshot()
        {
            lock (_values)
                return new Dictionary<string, int>(_values);
        }

        private class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences _preferences;
            private readonly Dictionary<string, int> _changes = new Dictionary<string, int>();

            public Editor(SharedPreferences preferences)
            {
                _preferences = preferences;
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                _changes[key] = value;
                return this;
            }

            public bool Commit()
            {
                lock (_preferences._values)
                    foreach (var change in _changes)
                        _preferences._values[change.Key] = change.Value;
                return true;
            }
        }
    }

    public class Intent
    {
        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public IReadOnlyDictionary<string, string> Extras => _extras;

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }
    }
}
