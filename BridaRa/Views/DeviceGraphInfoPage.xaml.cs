/*
 * Shows a device's data on a chart with a date-time axis, and lets the user switch channels and
 * pick a 24-hour, 30-day or 365-day window. Taps on the arrows and range labels run the view
 * model's commands. The range taps also reset the axis label format, interval type and bounds,
 * with each window ending at the moment of the tap. On phones, page size changes set the view
 * model's ShowAllViews flag. Hourly axis labels are turned into 12-hour text as they are created.
 */
using System;
using BridaRa.Helper;
using BridaRa.ViewModels;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace BridaRa.Views
{
    public partial class DeviceGraphInfoPage : ContentPage
    {
        /// <summary>
        /// Casts with as, so this is null if the binding context is any other type, and every tap
        /// handler below would then throw.
        /// </summary>
        DeviceGraphInfoPageViewModel ViewModel => BindingContext as DeviceGraphInfoPageViewModel;

        public DeviceGraphInfoPage(DeviceGraphInfoPageViewModel viewModel)
        {
            this.WireViewModel(viewModel);
            InitializeComponent();

            leftArrow.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => ViewModel.PreviousChannelCommand.Execute(null)),
                NumberOfTapsRequired = 1,
            });

            rightArrow.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => ViewModel.NextChannelCommand.Execute(null)),
                NumberOfTapsRequired = 1,
            });

            // The range handlers run the view model command first and then reset the axis. For
            // example, a tap at 15:00 gives an axis from 15:00 yesterday to 15:00 now, with hourly
            // labels.
            OneDay.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                                      {
                                          ViewModel.OneDayCommand.Execute(null);
                                          dateTimeAxis.LabelStyle.LabelFormat = "HH:mm";
                                          dateTimeAxis.IntervalType = DateTimeIntervalType.Hours;
                                          dateTimeAxis.Minimum = DateTime.Now.Subtract(TimeSpan.FromHours(24));
                                          dateTimeAxis.Maximum = DateTime.Now;
                                      }),
                NumberOfTapsRequired = 1,
            });

            OneMonth.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                                      {
                                          ViewModel.OneMonthCommand.Execute(null);
                                          dateTimeAxis.LabelStyle.LabelFormat = "dd-MMM";
                                          dateTimeAxis.IntervalType = DateTimeIntervalType.Days;
                                          dateTimeAxis.Minimum = DateTime.Now.Subtract(TimeSpan.FromDays(30));
                                          dateTimeAxis.Maximum = DateTime.Now;
                                      }),
                NumberOfTapsRequired = 1,
            });

            OneYear.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                                      {
                                          ViewModel.OneYearCommand.Execute(null);
                                          dateTimeAxis.LabelStyle.LabelFormat = "dd-MMM-yy";
                                          dateTimeAxis.IntervalType = DateTimeIntervalType.Months;
                                          dateTimeAxis.Minimum = DateTime.Now.Subtract(TimeSpan.FromDays(365));
                                          dateTimeAxis.Maximum = DateTime.Now;
                                      }),
                NumberOfTapsRequired = 1,
            });
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Tablets and desktops skip this, so ShowAllViews keeps whatever value it had.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                // Portrait or square sets the flag true. For example, 400x800 gives true and
                // 800x400 gives false.
                ViewModel.ShowAllViews = height >= width;
            }
        }

        /// <summary>
        /// Each time the page appears, the axis resets to the 24-hour window, even if a longer
        /// range was picked earlier.
        /// </summary>
        protected override void OnAppearing()
        {
            dataAxis.LabelStyle.LabelFormat = "#.##";
            dateTimeAxis.LabelStyle.LabelFormat = "HH:mm";
            dateTimeAxis.IntervalType = DateTimeIntervalType.Hours;
            dateTimeAxis.Minimum = DateTime.Now.Subtract(TimeSpan.FromHours(24));
            dateTimeAxis.Maximum = DateTime.Now;
            dateTimeAxis.LabelStyle.FontSize = 15;
            dateTimeAxis.LabelRotationAngle = -45;
            dataAxis.LabelStyle.FontSize = 15;
            dataAxis.LabelStyle.LabelFormat = "#.##";

        }

        private void OnDateTimeLabelCreated(object sender, ChartAxisLabelEventArgs e)
        {
            // Only hourly labels change, so day and month labels keep the format set by the range
            // handlers.
            if (((DateTimeAxis)sender).IntervalType == DateTimeIntervalType.Hours)
            {
                // The label is the "HH:mm" text, which DateTime.Parse reads as a time today. For
                // example, "14:30" becomes "2:30 PM".
                DateTime labelDate = DateTime.Parse(e.LabelContent);
                e.LabelContent = labelDate.ToString("h:mm tt");
            }
        }
    }
}
