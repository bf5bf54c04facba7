/*
 * Device settings modes: ReadOnly only shows settings, while Edit allows changes.
 */
namespace BridaRa.Enums
{
    public enum DeviceSettingsMode
    {
        ReadOnly,
        Edit
    }
}
