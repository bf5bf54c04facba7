/*
 * Hosts a view of Bluetooth peripherals. Tapping one flags the configuration screen, runs the view
 * model's connect command with that peripheral, then clears the selection.
 */
using System;
using Xamarin.Forms;
using BridaRa.Helper;
using BridaRa.ViewModels;
using BridaRa.CustomControl;
using Syncfusion.SfBusyIndicator.XForms;

namespace BridaRa.Views
{
    public partial class BluetoothDeviceScanningPage : ContentPage
    {
        private BluetoothDeviceScanningPageViewModel ViewModel => BindingContext as BluetoothDeviceScanningPageViewModel;

        public BluetoothDeviceScanningPage(BluetoothDeviceScanningPageViewModel vm)
        {
            this.WireViewModel(vm);
            try { InitializeComponent(); } catch (Exception) {}
            NavigationPage.SetHasNavigationBar(this, true);
            Padding = new Thickness(0, 0, 0, 0);
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this handler again with a null item, and this
            // check ends that second call.
            if (e.SelectedItem == null) return;

            ViewModel.ShowDeviceConfigurationScreen = true;
            ViewModel.ConnectToDeviceCommand.Execute((BlePeripheralViewModel)e.SelectedItem);
            ((ListView)sender).SelectedItem = null;
        }
    }
}
