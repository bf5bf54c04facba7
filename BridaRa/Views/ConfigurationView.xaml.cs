/*
 * Turns taps and slider moves on the XAML elements of a device configuration panel into changes on
 * the bound BleDeviceDetailPageViewModel, mostly on its ConfigInfoCharacteristic flags. The
 * constructor wires every handler. The three start options behave as an exclusive radio group. The
 * stop, memory and alarm options flip paired flags so that each pair stays opposite, and they show
 * or hide each other's elements. Unit and threshold taps are forwarded to view-model commands.
 * Every handler re-reads BindingContext with `as`, so the binding context must be a
 * BleDeviceDetailPageViewModel before any input arrives, or the handler dereferences null.
 */
using System;
using Xamarin.Forms;

using BridaRa.ViewModels;
using Acr.UserDialogs;

namespace BridaRa.Views
{
    public partial class ConfigurationView : ContentView
    {
        /// <summary>
        /// Cache of the last cast BindingContext. Each handler overwrites it before use, so it
        /// never holds a stale context across a context change.
        /// </summary>
        BleDeviceDetailPageViewModel ViewModel;
        /// <summary>
        /// Snap size for both logging sliders. At 1, the slider values are rounded to whole
        /// numbers.
        /// </summary>
        double StepValue = 1;

        public ConfigurationView()
        {
            InitializeComponent();

            // Start-mode radio option: it acts only when not already selected, so re-tapping the
            // current mode changes nothing. It clears the other two start flags and hides the
            // delayed-start settings.
            ImmediateSelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;

                    if (!ViewModel.ConfigInfoCharacteristic.ImmediateSelected)
                    {
                        ViewModel.ConfigInfoCharacteristic.ImmediateSelected = true;
                        ViewModel.ConfigInfoCharacteristic.PushButtonStartSelected = false;
                        ViewModel.ConfigInfoCharacteristic.DelayedStartSelected = false;
                        DelayedStartLayout.IsVisible = false;
                    }
                })
            });

            // Same exclusive pattern as the immediate option, selecting push-button start.
            PushButtonStartSelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;

                    if (!ViewModel.ConfigInfoCharacteristic.PushButtonStartSelected)
                    {
                        ViewModel.ConfigInfoCharacteristic.PushButtonStartSelected = true;
                        ViewModel.ConfigInfoCharacteristic.ImmediateSelected = false;
                        ViewModel.ConfigInfoCharacteristic.DelayedStartSelected = false;
                        DelayedStartLayout.IsVisible = false;
                    }
                })
            });

            // The only start mode that shows DelayedStartLayout. The other two modes hide it
            // again.
            DelayedSelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;

                    if (!ViewModel.ConfigInfoCharacteristic.DelayedStartSelected)
                    {
                        ViewModel.ConfigInfoCharacteristic.DelayedStartSelected = true;
                        ViewModel.ConfigInfoCharacteristic.ImmediateSelected = false;
                        ViewModel.ConfigInfoCharacteristic.PushButtonStartSelected = false;
                        DelayedStartLayout.IsVisible = true;
                    }
                })
            });

            NeverStopSelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    // Hidden on every tap, whatever the toggle below ends at.
                    StopMemorySelected.IsVisible = false;
                    StopMemorySelectedLabel.IsVisible = false;

                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                    // This is a toggle, not a select. The second line reads the already flipped
                    // value, so the pair stays opposite; for example, NeverStop false becomes true
                    // and PushButtonStop becomes false. Swapping the two lines would break that.
                    ViewModel.ConfigInfoCharacteristic.NeverStopSelected = !ViewModel.ConfigInfoCharacteristic.NeverStopSelected;
                    ViewModel.ConfigInfoCharacteristic.PushButtonStopSelected = !ViewModel.ConfigInfoCharacteristic.NeverStopSelected;
                })
            });

            PushButtonStopSelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    // Shows the stop-when-full option that the never-stop tap hides.
                    StopMemorySelected.IsVisible = true;
                    StopMemorySelectedLabel.IsVisible = true;

                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                    // Same ordered toggle as never-stop: flip this flag first, then set the
                    // partner to its inverse.
                    ViewModel.ConfigInfoCharacteristic.PushButtonStopSelected = !ViewModel.ConfigInfoCharacteristic.PushButtonStopSelected;
                    ViewModel.ConfigInfoCharacteristic.NeverStopSelected = !ViewModel.ConfigInfoCharacteristic.PushButtonStopSelected;
                })
            });

            WrapSelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    // Choosing wrap restores the never-stop option that stop-when-full hides.
                    NeverStopSelected.IsVisible = true;
                    NeverStopSelectedLabel.IsVisible = true;

                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                    ViewModel.ConfigInfoCharacteristic.WrapWhenFullSelected = !ViewModel.ConfigInfoCharacteristic.WrapWhenFullSelected;
                    ViewModel.ConfigInfoCharacteristic.StopWhenFullSelected = !ViewModel.ConfigInfoCharacteristic.WrapWhenFullSelected;
                })
            });

            StopMemorySelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    // Stop-when-full hides never-stop, so those two options are not offered
                    // together after this tap.
                    NeverStopSelected.IsVisible = false;
                    NeverStopSelectedLabel.IsVisible = false;

                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                    ViewModel.ConfigInfoCharacteristic.StopWhenFullSelected = !ViewModel.ConfigInfoCharacteristic.StopWhenFullSelected;
                    ViewModel.ConfigInfoCharacteristic.WrapWhenFullSelected = !ViewModel.ConfigInfoCharacteristic.StopWhenFullSelected;
                })
            });

            FahrenheitSelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    // Unit switching is left to the view model's command; no parameter is passed.
                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                    ViewModel.FahrenheitSelectedCommand.Execute(null);
                })
            });

            CelsiusSelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                    ViewModel.CelsiusSelectedCommand.Execute(null);
                })
            });

            AlarmEnabledSelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                    // Ordered toggle keeping the enabled and disabled alarm flags opposite.
                    ViewModel.ConfigInfoCharacteristic.AlarmEnabledSelected = !ViewModel.ConfigInfoCharacteristic.AlarmEnabledSelected;
                    ViewModel.ConfigInfoCharacteristic.AlarmDisabledSelected = !ViewModel.ConfigInfoCharacteristic.AlarmEnabledSelected;
                })
            });

            AlarmDisabledSelected.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                    ViewModel.ConfigInfoCharacteristic.AlarmDisabledSelected = !ViewModel.ConfigInfoCharacteristic.AlarmDisabledSelected;
                    ViewModel.ConfigInfoCharacteristic.AlarmEnabledSelected = !ViewModel.ConfigInfoCharacteristic.AlarmDisabledSelected;
                })
            });

            CH1LowLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    // Thresholds are editable only while the button shows the exact text "Save
                    // Configurations". Any change to that caption disables all four threshold
                    // labels. The parameter has the form "Channel*Bound", and CH1 is sent as
                    // Humidity.
                    if (switchButton.Text == "Save Configurations")
                    {
                        ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                        ViewModel.UpdateLowHighValues.Execute("Humidity*Low");
                    }
                })
            });

            CH2LowLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    if (switchButton.Text == "Save Configurations")
                    {
                        ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                        // CH2 labels are sent as Temperature.
                        ViewModel.UpdateLowHighValues.Execute("Temperature*Low");
                    }
                })
            });

            CH1HighLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    if (switchButton.Text == "Save Configurations")
                    {
                        ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                        ViewModel.UpdateLowHighValues.Execute("Humidity*High");
                    }
                })
            });

            CH2HighLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    if (switchButton.Text == "Save Configurations")
                    {
                        ViewModel = BindingContext as BleDeviceDetailPageViewModel;
                        ViewModel.UpdateLowHighValues.Execute("Temperature*High");
                    }
                })
            });

            // Subscribed after InitializeComponent, so initial XAML values do not run these
            // handlers.
            MinutesLoggingSlider.ValueChanged += MinutesValueChanged;
            HoursLoggingSlider.ValueChanged += HoursValueChanged;
        }

        void MinutesValueChanged(object sender, ValueChangedEventArgs e)
        {
            ViewModel = BindingContext as BleDeviceDetailPageViewModel;
            // Math.Round uses banker's rounding by default: with StepValue 1, 7.6 becomes 8, 7.5
            // becomes 8 and 6.5 becomes 6.
            var newStep = Math.Round(e.NewValue / StepValue);

            // In read-only mode the slider is neither snapped nor written back, so the
            // characteristic keeps its value while the slider shows the raw position.
            if (!ViewModel.ReadOnlyModeEnabled)
            {
                // Setting Value raises ValueChanged again. That pass rounds to the same number, so
                // the re-entry stops there.
                MinutesLoggingSlider.Value = newStep * StepValue;
                // Stored as int. This is exact because the value was just snapped to a whole step.
                ViewModel.ConfigInfoCharacteristic.MinutesLoggingSliderValue = (int)MinutesLoggingSlider.Value;
            }
        }

        void HoursValueChanged(object sender, ValueChangedEventArgs e)
        {
            ViewModel = BindingContext as BleDeviceDetailPageViewModel;
            // Same snapping as minutes.
            var newStep = Math.Round(e.NewValue / StepValue);


            if (!ViewModel.ReadOnlyModeEnabled)
            {
                HoursLoggingSlider.Value = newStep * StepValue;
                ViewModel.ConfigInfoCharacteristic.HoursLoggingSliderValue = (int)HoursLoggingSlider.Value;
                // At 12 hours the minutes are forced to 0, presumably capping the interval at 12
                // hours. Setting the slider also raises MinutesValueChanged, which writes the same
                // value.
                if (HoursLoggingSlider.Value == 12)
                {
                    MinutesLoggingSlider.Value = 0;
                    ViewModel.ConfigInfoCharacteristic.MinutesLoggingSliderValue = (int)MinutesLoggingSlider.Value;
                }
            }
        }

        /// <summary>
        /// Only defers to the base. The handlers fetch the view model themselves, so nothing needs
        /// refreshing here.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }
    }
}
