/*
 * Keeps login details and the last selected menu tab across app runs. The username and tab index
 * go into plain plugin settings, while the password goes into Xamarin.Essentials SecureStorage.
 * DeleteAll clears both stores on logout.
 */
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;

namespace BridaRa.Services
{
    public class LocalSettingsService : ILocalSettingsService
    {
        private const string UsernameKey = "username";
        private const string PasswordKey = "password";
        private const string SelectedTabIndexKey = nameof(SelectedTabIndex);

        private readonly ISettings _settings = Plugin.Settings.CrossSettings.Current;

        public string Username
        {
            // Returns null when no username has been saved.
            get => _settings.GetValueOrDefault(UsernameKey, (string)null);
            set => _settings.AddOrUpdateValue(UsernameKey, value);
        }

        /// <summary>Kept in the platform's secure storage (Keystore/Keychain), not in the plain preferences.</summary>
        public string Password
        {
            // Blocks the calling thread until the secure storage call completes, so callers get a
            // plain string.
            get => SecureStorage.GetAsync(PasswordKey).GetAwaiter().GetResult();
            set => SecureStorage.SetAsync(PasswordKey, value).GetAwaiter().GetResult();
        }

        public int SelectedTabIndex
        {
            // Defaults to 0, which NavigationService uses for the devices tab.
            get => _settings.GetValueOrDefault(SelectedTabIndexKey, 0);
            set => _settings.AddOrUpdateValue(SelectedTabIndexKey, value);
        }

        public void DeleteAll()
        {
            _settings.Remove(UsernameKey);
            // The password key is removed from both the plain settings and secure storage.
            _settings.Remove(PasswordKey);
            SecureStorage.Remove(PasswordKey);
            _settings.Remove(SelectedTabIndexKey);
        }
    }
}
