/*
 * Picks the list row template for the home list: device view models get the devices template, and
 * every other item gets the trips template.
 */
using Common.Xamarin.Device;
using Common.Xamarin.Trip;
using BridaRa.Models;
using Xamarin.Forms;

namespace BridaRa.Helper
{
    public class HomeListViewTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DevicesTemplate { get; set; }

        public DataTemplate TripsTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is DeviceViewModel)
            {
                return DevicesTemplate;
            }
            
            // Anything that is not a DeviceViewModel, null included, falls through to the trips
            // template.
            return TripsTemplate;
        }
    }
}
