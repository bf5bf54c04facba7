/*
 * Selectable list entry that pairs a location view model with a users string.
 */
using Common.Xamarin.Device;
using Common.Xamarin.User.Location;
using Common.Xamarin.Utils;

namespace BridaRa.Models
{
    public class LocationItem : SelectableItem
    {
        public string Users { get; set; }

        public LocationViewModel Location { get; set; }
    }
}
