/*
 * Selectable list entry that pairs a device view model with a users string.
 */
using Common.Xamarin.Device;
using Common.Xamarin.Utils;

namespace BridaRa.Models
{
    public class DeviceItem: SelectableItem
    {
        public string Users { get; set; }

        public DeviceViewModel Device { get; set; }
    }
}
