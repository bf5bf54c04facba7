using Plugin.Settings.Abstractions;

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
            get => _settings.GetValueOrDefault(UsernameKey, (string)null);
            set => _settings.AddOrUpdateValue(UsernameKey, value);
        }

        public string Password
        {
            get => _settings.GetValueOrDefault(PasswordKey, (string)null);
            set => _settings.AddOrUpdateValue(PasswordKey, value);
        }

        public int SelectedTabIndex
        {
            get => _settings.GetValueOrDefault(SelectedTabIndexKey, 0);
            set => _settings.AddOrUpdateValue(SelectedTabIndexKey, value);
        }

        public void DeleteAll()
        {
            _settings.Remove(UsernameKey);
            _settings.Remove(PasswordKey);
            _settings.Remove(SelectedTabIndexKey);
        }
    }
}
