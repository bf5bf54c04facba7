/*
 * Shows the selected device's battery level as a progress bar whose track colour follows that
 * level. The constructor copies the current level and binds a page property to the view model's
 * battery value, so each change reaches OnPropertyChanged, which re-reads the level and sets one
 * colour on both the bar and the view model.
 */
using System;
using BridaRa.Graphs;
using BridaRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceGraphInfoPage : ContentPage
    {
        public static readonly BindableProperty BatteryProperty =
            BindableProperty.Create("Battery", typeof(double), typeof(DeviceGraphInfoPage), 0d);

        public DeviceGraphInfoPage()
        {
            InitializeComponent();
            
            // BindingContext must already be a DeviceGraphInfoPageViewModel with a SelectedDevice,
            // or this cast or member access throws.
            Battery.Progress = ((DeviceGraphInfoPageViewModel)this.BindingContext).SelectedDevice.Battery;
            this.SetBinding(BatteryProperty, new Binding("SelectedDevice.Battery", BindingMode.OneWay, source: BindingContext));
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == BatteryProperty.PropertyName)
            {
                // Below 25 gives red and below 50 gives amber, so 24.9 is red, 30 is amber and 50
                // is green; each assignment returns its colour to BatteryIconColor.
                Battery.Progress = ((DeviceGraphInfoPageViewModel)this.BindingContext).SelectedDevice.Battery;
                ((DeviceGraphInfoPageViewModel)this.BindingContext).BatteryIconColor = (Battery.Progress < 25)
                    ? Battery.TrackColor = Color.FromHex("#FF0000")
                    : (Battery.Progress < 50)
                        ? Battery.TrackColor = Color.FromHex("#FFC000")
                        : Battery.TrackColor = Color.FromHex("#17CC00");
            }
            base.OnPropertyChanged(propertyName);
        }

        private static DataTemplate CreateGraphDataTemplate()
        {
            // The factory runs once per item, so each item gets its own labels bound to its
            // Message and timestamp.
            return new DataTemplate(() =>
            {
                var messageLabel = new Label();
                messageLabel.SetBinding(Label.TextProperty, nameof(GraphDataModel.Message));

                var timestampLabel = new Label();
                // Shows the day, abbreviated month, two-digit year and 12-hour time with an AM/PM
                // marker.
                timestampLabel.SetBinding(Label.TextProperty, nameof(GraphDataModel.timestamp), stringFormat: "{0:dd-MMM-yy h:mm tt}");

                return new StackLayout
                {
                    Children = { messageLabel, timestampLabel }
                };
            });
        }
    }
}
