/*
 * Code-behind for a page that plots trip data points against time on a Syncfusion chart. The
 * constructor attaches the view model, builds the XAML controls, listens for view-model property
 * changes and gives the arrow images tap handlers that run a view-model command. When the data
 * points change, the time span they cover sets the date axis label format and interval type, and
 * hour labels are rewritten as 12-hour clock text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Syncfusion.SfChart.XForms;
using BridaRa.Graphs;
using BridaRa.Helper;
using BridaRa.ViewModels;
using Xamarin.Forms;
using XFX = Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
    [XFX.XamlCompilation(XFX.XamlCompilationOptions.Compile)]
    public partial class TripGraphInfoPage
    {
        /// <summary>
        /// Yields null when the binding context is not this view model type; the tap lambdas read
        /// it at tap time, so they use whatever context is current then.
        /// </summary>
        TripGraphInfoPageViewModel ViewModel => BindingContext as TripGraphInfoPageViewModel;

        public TripGraphInfoPage(TripGraphInfoPageViewModel vm)
        {
            this.WireViewModel(vm);

            InitializeComponent();

            vm.PropertyChanged += OnViewModelPropertyChanged;

            leftArrow.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => ViewModel.PreviousChannelCommand.Execute(null)),
                NumberOfTapsRequired = 1
            });

            rightArrow.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => ViewModel.PreviousChannelCommand.Execute(null)),
                NumberOfTapsRequired = 1
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Boundries.LabelStyle = new ChartAxisLabelStyle { FontSize = 15 };
            dateTimeAxis.LabelStyle = new ChartAxisLabelStyle { FontSize = 15 };
            dateTimeAxis.LabelRotationAngle = -45;
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is nameof(TripGraphInfoPageViewModel.SfDataPoints))
            {
                // Min and Max throw on an empty sequence, so an empty set returns here and the
                // axis keeps its earlier settings.
                if (!ViewModel.SfDataPoints.Any()) return;

                var firstTime = ViewModel.SfDataPoints.Min(dataPoint => dataPoint.timestamp);
                var lastTime = ViewModel.SfDataPoints.Max(dataPoint => dataPoint.timestamp);

                var timeRange = lastTime - firstTime;

                // For example, points from 08:00 to 20:00 span 12 hours and get HH:mm hourly
                // labels, a 3-day span gets daily labels, and anything over 365 days gets monthly
                // labels.
                if (timeRange <= TimeSpan.FromHours(24))
                {
                    dateTimeAxis.LabelStyle.LabelFormat = "HH:mm";
                    dateTimeAxis.IntervalType = DateTimeIntervalType.Hours;
                }
                else if (timeRange <= TimeSpan.FromDays(365))
                {
                    dateTimeAxis.LabelStyle.LabelFormat = "dd-MMM";
                    dateTimeAxis.IntervalType = DateTimeIntervalType.Days;
                }
                else
                {
                    dateTimeAxis.LabelStyle.LabelFormat = "dd-MMM-yy";
                    dateTimeAxis.IntervalType = DateTimeIntervalType.Months;
                }
            }
        }

        void OnDateTimeLabelCreated(object sender, ChartAxisLabelEventArgs e)
        {
            // Only hourly labels are changed: the generated text is parsed back to a DateTime, so
            // a label such as 14:30 becomes 2:30 PM.
            if (((DateTimeAxis)sender).IntervalType is DateTimeIntervalType.Hours)
            {
                var dateTimeLabel = DateTime.Parse(e.LabelContent);

                e.LabelContent = dateTimeLabel.ToString("h:mm tt");
            }
        }
    }
}
