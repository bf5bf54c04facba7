/*
 * Connects the page's controls to the view model through bindings set in code. The arrows and the
 * date axis show only while ShowAllViews is true. Each period label turns teal while its selected
 * flag is true. The value axis range and the alarm band follow the view model's boundaries, and
 * the Wifi and Battery bars take their colours from it. No source is given, so every path resolves
 * against the page's BindingContext.
 */
using System.Linq;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.ProgressBar;
using BridaRa.ViewModels;
using Xamarin.Forms;

namespace BridaRa.Views
{
    public partial class DeviceGraphInfoPage : ContentPage
    {
        private void InitializeBindings()
        {
            leftArrow.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceGraphInfoPageViewModel.ShowAllViews));
            rightArrow.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceGraphInfoPageViewModel.ShowAllViews));

            OneDay.Triggers.Add(CreateSelectedTrigger(nameof(DeviceGraphInfoPageViewModel.OneDaySelected)));
            OneMonth.Triggers.Add(CreateSelectedTrigger(nameof(DeviceGraphInfoPageViewModel.OneMonthSelected)));
            OneYear.Triggers.Add(CreateSelectedTrigger(nameof(DeviceGraphInfoPageViewModel.OneYearSelected)));

            dateTimeAxis.SetBinding(ChartAxis.IsVisibleProperty, nameof(DeviceGraphInfoPageViewModel.ShowAllViews));

            dataAxis.SetBinding(NumericalAxis.MinimumProperty, nameof(DeviceGraphInfoPageViewModel.GraphMinBoundary));
            dataAxis.SetBinding(NumericalAxis.MaximumProperty, nameof(DeviceGraphInfoPageViewModel.GraphMaxBoundary));

            // Only the first numerical strip line on the value axis is bound; if none is declared,
            // the alarm band stays unbound and no error is raised.
            var alarmStrip = dataAxis.StripLines.OfType<NumericalStripLine>().FirstOrDefault();
            if (alarmStrip != null)
            {
                alarmStrip.SetBinding(NumericalStripLine.StartProperty, nameof(DeviceGraphInfoPageViewModel.MinAlarm));
                // The band runs from MinAlarm across WidthAlarm axis units, so a start of 10 and a
                // width of 5 shades 10 to 15.
                alarmStrip.SetBinding(NumericalStripLine.WidthProperty, nameof(DeviceGraphInfoPageViewModel.WidthAlarm), BindingMode.OneWay);
                alarmStrip.SetBinding(ChartStripLine.FillProperty, nameof(DeviceGraphInfoPageViewModel.StripFillColor));
            }

            Wifi.SetBinding(SfLinearProgressBar.ProgressColorProperty, nameof(DeviceGraphInfoPageViewModel.WifiIconColor));
            // This nested path through SelectedDevice is the only one not checked by nameof, so a
            // renamed property there is not caught at compile time.
            Wifi.SetBinding(SfLinearProgressBar.ProgressProperty, "SelectedDevice.WifiStrength");

            Battery.SetBinding(SfLinearProgressBar.ProgressColorProperty, nameof(DeviceGraphInfoPageViewModel.BatteryIconColor));
        }

        /// <summary>
        /// While the bound flag equals true the setter applies a teal background; when it turns
        /// false, the label returns to its previous background.
        /// </summary>
        private static DataTrigger CreateSelectedTrigger(string path)
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(path),
                Value = true
            };
            trigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Teal });
            return trigger;
        }
    }
}
