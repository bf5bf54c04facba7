// Stand-in for Syncfusion's chart series (Syncfusion.SfChart.XForms, not served here): ChartSeries and
// LineSeries hold their items, binding paths and looks; they draw nothing.
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// Syncfusion's ChartLegendIcon also offers shapes such as Circle and Rectangle; this stub
    /// declares only SeriesType.
    /// </summary>
    public enum ChartLegendIcon
    {
        SeriesType
    }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries));

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ChartSeries), Color.Default);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public string Label { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public bool EnableAnimation { get; set; }
        public double AnimationDuration { get; set; }
        public ChartLegendIcon LegendIcon { get; set; }
        public DataTemplate TrackballLabelTemplate { get; set; }
    }

    public class LineSeries : ChartSeries
    {
    }
}
