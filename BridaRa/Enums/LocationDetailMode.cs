/*
 * Location detail modes: read-only, adding a new location, or editing one.
 */
using Common.Xamarin;

namespace BridaRa.Enums
{
    public enum LocationDetailMode
    {
        ReadOnly,
        Add,
        Edit
    }
}
