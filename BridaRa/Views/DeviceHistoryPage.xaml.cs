/*
 * Shows a device's alarm history: the constructor wires the view model and sizes the busy
 * indicator larger on iOS, and choosing an alarm in the list opens its comments, then clears the
 * selection.
 */
using BridaRa.ViewModels;
using BridaRa.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Xamarin;
using Common.Xamarin.Device.Alarm;

namespace BridaRa.Views
{
    public partial class DeviceHistoryPage : ContentPage
    {
        DeviceHistoryPageViewModel ViewModel => BindingContext as DeviceHistoryPageViewModel;

        public DeviceHistoryPage(DeviceHistoryPageViewModel vm)
        {
            this.WireViewModel(vm);
            InitializeComponent();
            // The named busyindicator field is set by InitializeComponent, so these lines must
            // stay after it.
            busyindicator.ViewBoxWidth = Device.RuntimePlatform == Device.iOS ? 150 : 75;
            busyindicator.ViewBoxHeight = Device.RuntimePlatform == Device.iOS ? 150 : 75;
        }

        async void EventSelected(object sender, SelectedItemChangedEventArgs e)
        {

            // Resetting SelectedItem to null below raises this event again, and this check ignores
            // that second call.
            if (e.SelectedItem != null)
            {
                var deviceAlarm = (Common.Xamarin.Device.Alarm.DeviceAlarmViewModel)e.SelectedItem;
                await ViewModel.GoToComments(deviceAlarm);
                ((ListView)sender).SelectedItem = null; //To return item's color to normal
            }
        }
    }
}
