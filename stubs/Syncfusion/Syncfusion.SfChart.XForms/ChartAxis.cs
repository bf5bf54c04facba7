// Stand-in for Syncfusion's chart axes (Syncfusion.SfChart.XForms, not served here): ChartAxis,
// DateTimeAxis, NumericalAxis with strip lines, axis title and label style. They hold values only;
// an axis passes its BindingContext on to its title and strip lines.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartAxis : BindableObject
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ChartAxis), true);

        public static readonly BindableProperty LabelStyleProperty =
            BindableProperty.Create(nameof(LabelStyle), typeof(ChartAxisLabelStyle), typeof(ChartAxis),
                defaultValueCreator: bindable => new ChartAxisLabelStyle());

        ChartAxisTitle _title;

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public ChartAxisLabelStyle LabelStyle
        {
            get => (ChartAxisLabelStyle)GetValue(LabelStyleProperty);
            set => SetValue(LabelStyleProperty, value);
        }

        public ChartAxisTitle Title
        {
            get => _title;
            set { _title = value; Chart.PassContext(BindingContext, value); }
        }

        public bool ShowTrackballInfo { get; set; }

        public double LabelRotationAngle { get; set; }

        /// <summary>
        /// Nothing in this stub raises LabelCreated, so its handlers never run and LabelContent
        /// changes show nowhere; Syncfusion's chart raises it for each axis label it creates,
        /// letting a handler rewrite the label text.
        /// </summary>
        public event EventHandler<ChartAxisLabelEventArgs> LabelCreated;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Chart.PassContext(BindingContext, _title);
        }
    }

    public class ChartAxisLabelEventArgs : EventArgs
    {
        public string LabelContent { get; set; }
    }

    public class ChartAxisLabelStyle
    {
        public string LabelFormat { get; set; }
        public double FontSize { get; set; }
    }

    public class ChartAxisTitle : BindableObject
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ChartAxisTitle));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
    }

    public enum DateTimeIntervalType
    {
        Auto,
        Milliseconds,
        Seconds,
        Minutes,
        Hours,
        Days,
        Months,
        Years
    }

    public class DateTimeAxis : ChartAxis
    {
        public double Interval { get; set; }
        public DateTimeIntervalType IntervalType { get; set; }
        public DateTime? Minimum { get; set; }
        public DateTime? Maximum { get; set; }
    }

    /// <summary>
    /// Syncfusion's NumericalPadding has more values, such as Round and Additional; this stub
    /// declares only Auto and None.
    /// </summary>
    public enum NumericalPadding
    {
        Auto,
        None
    }

    public class NumericalAxis : ChartAxis
    {
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double?), typeof(NumericalAxis));

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double?), typeof(NumericalAxis));

        public NumericalAxis()
        {
            StripLines.CollectionChanged += OnStripLinesChanged;
        }

        public double? Minimum
        {
            get => (double?)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double? Maximum
        {
            get => (double?)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public NumericalPadding RangePadding { get; set; }

        public ObservableCollection<ChartStripLine> StripLines { get; } = new ObservableCollection<ChartStripLine>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var stripLine in StripLines)
                Chart.PassContext(BindingContext, stripLine);
        }

        void OnStripLinesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (ChartStripLine stripLine in e.NewItems)
                    Chart.PassContext(BindingContext, stripLine);
        }
    }

    public abstract class ChartStripLine : BindableObject
    {
        public static readonly BindableProperty FillColorProperty =
            BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(ChartStripLine), Color.Default);

        // DeviceGraphInfoPage.3 binds the fill through this name; it is the same property as FillColor.
        public static readonly BindableProperty FillProperty = FillColorProperty;

        public Color FillColor
        {
            get => (Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }
    }

    public class NumericalStripLine : ChartStripLine
    {
        public static readonly BindableProperty StartProperty =
            BindableProperty.Create(nameof(Start), typeof(double), typeof(NumericalStripLine), 0d);

        public static readonly BindableProperty WidthProperty =
            BindableProperty.Create(nameof(Width), typeof(double), typeof(NumericalStripLine), 0d);

        public double Start
        {
            get => (double)GetValue(StartProperty);
            set => SetValue(StartProperty, value);
        }

        public double Width
        {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }
    }
}
