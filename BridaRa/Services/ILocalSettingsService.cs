/*
 * Settings for username, password and selected tab index; DeleteAll removes them.
 */
namespace BridaRa.Services
{
    public interface ILocalSettingsService
    {
        string Username { get; set; }
        string Password { get; set; }
        int SelectedTabIndex { get; set; }
        void DeleteAll();
    }
}
