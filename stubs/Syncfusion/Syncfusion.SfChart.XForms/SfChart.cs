// Stand-in for Syncfusion's SfChart (Syncfusion.SfChart.XForms, not served here): a plain Xamarin.Forms
// view that holds its axes, series and behaviours and passes its BindingContext on to them, so their
// bindings work; it draws nothing.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class SfChart : View
    {
        ChartAxis _primaryAxis;
        ChartAxis _secondaryAxis;

        public SfChart()
        {
            Series.CollectionChanged += OnPartsChanged;
        }

        public ChartAxis PrimaryAxis
        {
            get => _primaryAxis;
            set { _primaryAxis = value; Chart.PassContext(BindingContext, value); }
        }

        public ChartAxis SecondaryAxis
        {
            get => _secondaryAxis;
            set { _secondaryAxis = value; Chart.PassContext(BindingContext, value); }
        }

        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();

        public ObservableCollection<ChartBehavior> ChartBehaviors { get; } = new ObservableCollection<ChartBehavior>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Chart.PassContext(BindingContext, _primaryAxis);
            Chart.PassContext(BindingContext, _secondaryAxis);
            foreach (var series in Series)
                Chart.PassContext(BindingContext, series);
        }

        void OnPartsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (BindableObject item in e.NewItems)
                    Chart.PassContext(BindingContext, item);
        }
    }

    static class Chart
    {
        public static void PassContext(object context, BindableObject part)
        {
            if (part != null)
                BindableObject.SetInheritedBindingContext(part, context);
        }
    }

    public abstract class ChartBehavior
    {
    }

    /// <summary>
    /// Here the behaviour does nothing; in Syncfusion's chart it lets the user zoom and pan the
    /// plot.
    /// </summary>
    public class ChartZoomPanBehavior : ChartBehavior
    {
    }

    /// <summary>
    /// This stub shows no trackball, so ShowLabel and ShowLine change nothing; in Syncfusion's
    /// chart a touch shows a line and labels at that point.
    /// </summary>
    public class ChartTrackballBehavior : ChartBehavior
    {
        public bool ShowLabel { get; set; }
        public bool ShowLine { get; set; }
    }
}
