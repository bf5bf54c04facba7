/*
 * Code-behind for a page of extra device settings that works on a shared AddDeviceViewModel. It
 * wires the given view model, builds the XAML and sets up altitude validation. Tap handlers hand
 * work to view model picker and save methods, except time zone, which opens an action sheet
 * directly.
 */
using Acr.UserDialogs;
using Common.Xamarin.Extensions;
using Common.Xamarin.UserDialogs;
using Common.Xamarin.Utils;
using System;
using BridaRa.Helper;
using BridaRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddDeviceAdditionalSettingsPage : ContentPage
	{
		readonly IUserDialogs _userDialogs;

		/// <summary>
		/// Yields null when BindingContext is not an AddDeviceViewModel, so every handler depends
		/// on the wiring done in the constructor.
		/// </summary>
		AddDeviceViewModel ViewModel => BindingContext as AddDeviceViewModel;

		public AddDeviceAdditionalSettingsPage (AddDeviceViewModel viewModel, IUserDialogs userDialogs)
		{
			_userDialogs = userDialogs;

			this.WireViewModel (viewModel);

			InitializeComponent ();

			// Altitude input is always validated, rounded to a multiple of 10 and held within -100
			// to 2500.
			AltitudeEntry.ValidationBuilder ()
						 .WithValidationMode (EntryValidationMode.Always)
						 .RoundToNearest (() => 10)
						 .RangeClamp (() => -100, () => 2500)
						 .Save ();
		}

		void OnCopyFromAnotherDeviceTapped (object sender, EventArgs e)
		{
			ViewModel.DisplayCopyFromAnotherDevicePicker ();
		}

		void OnLocationsTapped (object sender, EventArgs e)
		{
			ViewModel.DisplayLocationPicker ();
		}

		void OnLoggingIntervalsTapped (object sender, EventArgs e)
		{
			ViewModel.DisplayLoggingIntervalPicker ();
		}

		async void OnSaveTapped (object sender, EventArgs e)
		{
			await ViewModel.SaveAsync ();
		}

		void OnTimeZoneTapped (object sender, EventArgs e)
		{
            // Only the chosen index is stored in Device.TimeZone; the time zone string is ignored.
            _userDialogs.TimeZoneActionSheet ((index, timeZoneString) => ViewModel.Device.TimeZone = index);
		}
	}
}
