/*
 * Builds the graph page's whole view tree in code. It fills a three-row grid with a channel
 * header, a middle section, and a device status panel. The middle section holds the time-span
 * labels, a chart and a no-data message. Nearly every value comes from bindings resolved against
 * the page's BindingContext, so the view model is expected to supply properties such as
 * ShowAllViews, SelectedChannel, SfDataPoints, GraphMinBoundary and SelectedDevice. The builder
 * methods also store the controls that other code reaches by name in fields, and
 * InitializeComponent registers those fields in a name scope once every builder has run.
 */
using BridaRa.Graphs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;
using BridaRa.ViewModels;
using Xamarin.Forms.Internals;

namespace BridaRa.Views
{
    public partial class DeviceGraphInfoPage : ContentPage
    {
        /// <summary>
        /// Assigned by GraphInfoHeader; an Image with no tap handling set up here, exposed through
        /// the name scope under the same name.
        /// </summary>
        private Image leftArrow;
        private Image rightArrow;
        /// <summary>
        /// Assigned by GraphButtonView; the three time-span Labels act as buttons, with their text
        /// colour driven by the matching *Selected property through GraphButtonConverter.
        /// </summary>
        private Label OneDay;
        private Label OneMonth;
        private Label OneYear;
        /// <summary>
        /// Both chart axes are assigned by GraphView so the name scope can expose them after layout
        /// is built.
        /// </summary>
        private DateTimeAxis dateTimeAxis;
        private NumericalAxis dataAxis;
        /// <summary>
        /// Wifi and Battery point to the progress bars created in DeviceInfoView.
        /// </summary>
        private Syncfusion.XForms.ProgressBar.SfLinearProgressBar Wifi;
        private Syncfusion.XForms.ProgressBar.SfLinearProgressBar Battery;

        /// <summary>
        /// Sets the page's colour and title, builds the three grid rows, then registers named
        /// controls and assigns Content.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Color.White;
            Title = "Graph";
            Resources.Add("TrackballTemplate", CreateGraphDataTemplate());

            Grid rootView = new Grid();
            rootView.BackgroundColor = Color.White;
            rootView.ColumnSpacing = 10;
            rootView.VerticalOptions = LayoutOptions.FillAndExpand;
            rootView.HorizontalOptions = LayoutOptions.FillAndExpand;
            rootView.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            rootView.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(10, GridUnitType.Star) });
            rootView.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            rootView.ColumnDefinitions.Add(new ColumnDefinition() { Width =new GridLength(10, GridUnitType.Star)});

            rootView.Children.Add(GraphInfoHeader());
            rootView.Children.Add(GraphButtonView());
            rootView.Children.Add(DeviceInfoView());

            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("leftArrow", leftArrow);
            nameScope.RegisterName("rightArrow", rightArrow);
            nameScope.RegisterName("OneDay", OneDay);
            nameScope.RegisterName("OneMonth", OneMonth);
            nameScope.RegisterName("OneYear", OneYear);
            nameScope.RegisterName("dateTimeAxis", dateTimeAxis);
            nameScope.RegisterName("dataAxis", dataAxis);
            nameScope.RegisterName("Wifi", Wifi);
            nameScope.RegisterName("Battery", Battery);

            Content = rootView;
        }

        #region subviews

        /// <summary>
        /// Returns row 0 of the root grid: left arrow, channel name and reading, right arrow, laid
        /// out horizontally and hidden whenever ShowAllViews is false.
        /// </summary>
        private StackLayout GraphInfoHeader()
        {
            StackLayout headerView = new StackLayout();
            headerView.SetBinding(IsVisibleProperty, new Binding("ShowAllViews"));
            headerView.Orientation = StackOrientation.Horizontal;
            headerView.Spacing = 20;
            headerView.VerticalOptions = LayoutOptions.FillAndExpand;
            headerView.HorizontalOptions = LayoutOptions.FillAndExpand;
            headerView.SetValue(Grid.RowProperty, 0);
            headerView.SetValue(Grid.ColumnProperty, 0);

            leftArrow = new Image();
            leftArrow.AutomationId = "Button_GoToPreviousChannel";
            leftArrow.Source = ImageSource.FromFile("LeftArrow.png");
            leftArrow.WidthRequest = 40;
            leftArrow.HeightRequest = 40;
            leftArrow.HorizontalOptions = LayoutOptions.Start;
            headerView.Children.Add(leftArrow);

            // CenterAndExpand takes up the width left between the two 40-unit arrows, which pushes
            // the arrows to the outer edges.
            StackLayout channelInfoView = new StackLayout();
            channelInfoView.Margin = new Thickness(0, 20, 0, 0);
            channelInfoView.HorizontalOptions = LayoutOptions.CenterAndExpand;

            Label deviceChannelName = new Label();
            deviceChannelName.AutomationId = "Label_DeviceChannelName";
            // Alias goes through SensorToChannelNamingConverter from the application resources; a
            // missing key or a resource of the wrong type throws here while the page is built.
            deviceChannelName.SetBinding(Label.TextProperty, new Binding("SelectedChannel.Alias", converter: (IValueConverter)Application.Current.Resources["SensorToChannelNamingConverter"]));
            deviceChannelName.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
            deviceChannelName.FontSize = 16;
            deviceChannelName.HorizontalOptions = LayoutOptions.CenterAndExpand;
            channelInfoView.Children.Add(deviceChannelName);

            Label deviceChannelValueAndUnit = new Label();
            deviceChannelValueAndUnit.AutomationId = "Label_DeviceChannelValueAndUnit";
            // Binds the whole SelectedChannel object so the converter can combine reading and
            // unit; because the path ends at SelectedChannel, the text refreshes when that
            // property changes, not when a member inside the channel changes.
            deviceChannelValueAndUnit.SetBinding(Label.TextProperty, new Binding("SelectedChannel", converter: (IValueConverter)Application.Current.Resources["CombineReadingWithUnitConverter"]));
            deviceChannelValueAndUnit.SetBinding(Label.TextColorProperty, new Binding("SelectedChannel.ChannelReadingColor"));
            deviceChannelValueAndUnit.FontSize = 26;
            deviceChannelValueAndUnit.HorizontalOptions = LayoutOptions.CenterAndExpand;
            channelInfoView.Children.Add(deviceChannelValueAndUnit);
            headerView.Children.Add(channelInfoView);

            rightArrow = new Image();
            rightArrow.AutomationId = "Button_GoToNextChannel";
            rightArrow.Source = ImageSource.FromFile("RightArrow.png");
            rightArrow.WidthRequest = 40;
            rightArrow.HeightRequest = 40;
            rightArrow.HorizontalOptions = LayoutOptions.End;
            headerView.Children.Add(rightArrow);
            return headerView;
        }

        /// <summary>
        /// Builds a fresh 2-unit-high divider on each call, since one view instance can have only
        /// one parent and GraphButtonView adds three of them.
        /// </summary>
        private BoxView HorizontalRule()
        {
            BoxView horizontalRule = new BoxView();
            horizontalRule.SetBinding(IsVisibleProperty, new Binding("ShowAllViews"));
            horizontalRule.Color = (Color)Application.Current.Resources["HeaderBarColor"];
            horizontalRule.HeightRequest = 2;
            return horizontalRule;
        }

        /// <summary>
        /// Returns row 1, the star-sized row that takes all height left by the two Auto rows. Its
        /// children stack in this order: divider, time-span labels, divider, chart, no-data label,
        /// divider.
        /// </summary>
        private StackLayout GraphButtonView()
        {
            StackLayout buttonView = new StackLayout();
            buttonView.SetValue(Grid.RowProperty, 1);
            buttonView.SetValue(Grid.ColumnProperty, 0);
            buttonView.VerticalOptions = LayoutOptions.FillAndExpand;
            buttonView.HorizontalOptions = LayoutOptions.FillAndExpand;

            //horizontal rule above buttons
            buttonView.Children.Add(HorizontalRule());

            //one day button
            StackLayout timeSpanButtonsView = new StackLayout();
            timeSpanButtonsView.SetBinding(IsVisibleProperty, new Binding("ShowAllViews"));
            timeSpanButtonsView.Orientation = StackOrientation.Horizontal;

            // Tap handling for these labels is not set up here; only text, colour binding and
            // automation ids are.
            OneDay = new Label();
            OneDay.AutomationId = "Button_SelectOneDayGraphTimespan";
            OneDay.FontSize = 18;
            OneDay.SetBinding(Label.TextColorProperty, new Binding("OneDaySelected", converter: (IValueConverter)Application.Current.Resources["GraphButtonConverter"]));
            OneDay.HorizontalOptions = LayoutOptions.Start;
            OneDay.Margin = new Thickness(10, 0, 0, 0);
            OneDay.Text = "1 Day";
            timeSpanButtonsView.Children.Add(OneDay);

            //one month button
            OneMonth = new Label();
            OneMonth.AutomationId = "Button_SelectOneMonthGraphTimespan";
            OneMonth.FontSize = 18;
            OneMonth.SetBinding(Label.TextColorProperty, new Binding("OneMonthSelected", converter: (IValueConverter)Application.Current.Resources["GraphButtonConverter"]));
            OneMonth.HorizontalOptions = LayoutOptions.Start;
            OneMonth.Margin = new Thickness(10, 0, 0, 0);
            OneMonth.Text = "30 Day";
            timeSpanButtonsView.Children.Add(OneMonth);

            //one year button
            OneYear = new Label();
            OneYear.AutomationId = "Button_SelectOneYearGraphTimespan";
            OneYear.FontSize = 18;
            OneYear.SetBinding(Label.TextColorProperty, new Binding("OneYearSelected", converter: (IValueConverter)Application.Current.Resources["GraphButtonConverter"]));
            // StartAndExpand on the last label soaks up the remaining width, so all three labels
            // stay packed at the left, each with a 10-unit left margin.
            OneYear.HorizontalOptions = LayoutOptions.StartAndExpand;
            OneYear.Margin = new Thickness(10, 0, 0, 0);
            OneYear.Text = "1 Year";
            timeSpanButtonsView.Children.Add(OneYear);

            buttonView.Children.Add(timeSpanButtonsView);

            //horizontal rule under buttons
            buttonView.Children.Add(HorizontalRule());

            buttonView.Children.Add(GraphView());
            buttonView.Children.Add(NoGraphDataInfoView());

            //horizontal rule under graph
            buttonView.Children.Add(HorizontalRule());

            return buttonView;
        }

        /// <summary>
        /// Creates the chart with a date-time X axis, a numeric Y axis carrying an alarm band,
        /// zoom/pan and trackball behaviours, and a single line series of readings.
        /// </summary>
        private SfChart GraphView()
        {
            SfChart graphView = new SfChart();
            // Chart visibility runs ShowNoDataView through InverseBooleanValueConverter, while
            // NoGraphDataInfoView binds the same flag directly, so the chart and the no-data label
            // are toggled against each other.
            graphView.SetBinding(IsVisibleProperty, new Binding("ShowNoDataView", converter: (IValueConverter)Application.Current.Resources["InverseBooleanValueConverter"]));
            graphView.VerticalOptions = LayoutOptions.FillAndExpand;
            graphView.HorizontalOptions = LayoutOptions.FillAndExpand;
            dateTimeAxis = new DateTimeAxis()
            {
                Interval = 4
            };
            // OnDateTimeLabelCreated is attached before the axis is put on the chart, so every
            // label the axis produces passes through it.
            dateTimeAxis.LabelCreated += OnDateTimeLabelCreated;
            dateTimeAxis.SetValue(ChartAxis.LabelStyleProperty, new ChartAxisLabelStyle());
            graphView.PrimaryAxis = dateTimeAxis;

            dataAxis = new NumericalAxis();
            // With padding set to None, the visible Y range is exactly the bound GraphMinBoundary
            // to GraphMaxBoundary, with no extra margin added by the chart.
            dataAxis.RangePadding = NumericalPadding.None;
            dataAxis.ShowTrackballInfo = true;
            dataAxis.SetBinding(NumericalAxis.MinimumProperty, new Binding("GraphMinBoundary"));
            dataAxis.SetBinding(NumericalAxis.MaximumProperty, new Binding("GraphMaxBoundary"));
            dataAxis.SetValue(ChartAxis.LabelStyleProperty, new ChartAxisLabelStyle());

            //line around data for min alarms 
            NumericalStripLine minAlarmLine = new NumericalStripLine();
            // The strip starts at MinAlarm and spans WidthAlarm along the Y axis; for example,
            // MinAlarm 10 and WidthAlarm 5 shade the band from 10 to 15.
            minAlarmLine.SetBinding(NumericalStripLine.StartProperty, new Binding("MinAlarm"));
            minAlarmLine.SetBinding(NumericalStripLine.WidthProperty, new Binding("WidthAlarm"));
            minAlarmLine.SetBinding(NumericalStripLine.FillColorProperty, new Binding("StripFillColor"));

            dataAxis.StripLines.Add(minAlarmLine);
            graphView.SecondaryAxis = dataAxis;

            graphView.ChartBehaviors.Add(new ChartZoomPanBehavior());

            //trackball behavior
            ChartTrackballBehavior trackballBehavior = new ChartTrackballBehavior();
            trackballBehavior.ShowLabel = true;
            trackballBehavior.ShowLine = true;
            graphView.ChartBehaviors.Add(trackballBehavior);

            // Each item in SfDataPoints must expose properties named exactly "timestamp" for X and
            // "Data" for Y, because the series looks them up by these strings.
            LineSeries series = new LineSeries();
            series.EnableAnimation = true;
            series.Label = "Reading";
            // Casts the template registered at the start of InitializeComponent; the trackball
            // uses it for its label on this series.
            series.TrackballLabelTemplate = (DataTemplate)Resources["TrackballTemplate"];
            series.SetBinding(ChartSeries.ItemsSourceProperty, new Binding("SfDataPoints"));
            // Shares SelectedChannel.ChannelReadingColor with the header reading, so the line and
            // the value text use the same colour.
            series.SetBinding(ChartSeries.ColorProperty, new Binding("SelectedChannel.ChannelReadingColor"));
            series.XBindingPath = "timestamp";
            series.YBindingPath = "Data";
            series.LegendIcon = ChartLegendIcon.SeriesType;
            series.AnimationDuration = 1.5;
            graphView.Series.Add(series);
            return graphView;
        }

        /// <summary>
        /// Centred message whose text comes from StringResources and which is shown only while
        /// ShowNoDataView is true.
        /// </summary>
        private Label NoGraphDataInfoView()
        {
            Label noGraphDataLabel = new Label();
            noGraphDataLabel.SetBinding(IsVisibleProperty, new Binding("ShowNoDataView"));
            noGraphDataLabel.Text = StringResources.DeviceGraphInfoPage_NoData;
            noGraphDataLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            noGraphDataLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            noGraphDataLabel.HorizontalTextAlignment = TextAlignment.Center;
            noGraphDataLabel.VerticalTextAlignment = TextAlignment.Center;
            return noGraphDataLabel;
        }

        /// <summary>
        /// Returns row 2, a 2×3 grid: a 40-unit icon column, a star-sized progress bar column and a
        /// 60-unit value column. Wifi sits in row 0 and battery in row 1, and both rows are split
        /// equally by their 2-star heights.
        /// </summary>
        private Grid DeviceInfoView()
        {
            Grid deviceInfoView = new Grid();
            deviceInfoView.SetBinding(IsVisibleProperty, new Binding("ShowAllViews"));
            deviceInfoView.BackgroundColor = Color.White;
            deviceInfoView.RowSpacing = 10;
            deviceInfoView.VerticalOptions = LayoutOptions.FillAndExpand;
            deviceInfoView.HorizontalOptions = LayoutOptions.FillAndExpand;
            deviceInfoView.SetValue(Grid.RowProperty, 2);
            deviceInfoView.SetValue(Grid.ColumnProperty, 0);
            deviceInfoView.Margin = new Thickness(10, 10, 10, 10);
            deviceInfoView.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
            deviceInfoView.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
            deviceInfoView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) });
            deviceInfoView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10, GridUnitType.Star) });
            deviceInfoView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Absolute) });

            Label wifiLabel = new Label();
            // The icon glyph and its colour both come from the view model, so one label shows
            // different wifi states without changing layout.
            wifiLabel.SetBinding(Label.TextProperty, new Binding("WifiIconUnicode"));
            wifiLabel.FontSize = 20;
            wifiLabel.SetBinding(Label.TextColorProperty, new Binding("WifiIconColor"));
            wifiLabel.SetValue(Grid.RowProperty, 0);
            wifiLabel.SetValue(Grid.ColumnProperty, 0);
            wifiLabel.HorizontalOptions = LayoutOptions.Center;
            wifiLabel.Style = (Style)Application.Current.Resources["CenterIt"];

            // Android resolves the font as "file#name" while iOS uses the registered font name;
            // the string cast picks the value for the running platform.
            var wifiUnicodeIconFontFamily = new OnPlatform<string>
            {
                Android = "FontAwesomeProRegular.otf#FontAwesomeProRegular",
                iOS = "FontAwesomeProRegular"
            };
            wifiLabel.SetValue(Label.FontFamilyProperty, (string)wifiUnicodeIconFontFamily);
            deviceInfoView.Children.Add(wifiLabel);

            var wifiBar = new Syncfusion.XForms.ProgressBar.SfLinearProgressBar();
            wifiBar.SetValue(Grid.RowProperty, 0);
            // The track colour is fixed, while the filled part follows WifiIconColor so the bar,
            // the icon and the value text match.
            wifiBar.TrackColor = new Xamarin.Forms.Color(0.9098039269447327, 0.9098039269447327, 0.9098039269447327, 1);
            wifiBar.SetBinding(Syncfusion.XForms.ProgressBar.ProgressBarBase.ProgressColorProperty, new Binding("WifiIconColor"));
            wifiBar.SetValue(Grid.ColumnProperty, 1);
            wifiBar.VerticalOptions = LayoutOptions.Center;
            // The bar's progress and the value label in column 2 both read
            // SelectedDevice.WifiStrength, so the bar and the number show the same reading.
            wifiBar.SetBinding(Syncfusion.XForms.ProgressBar.ProgressBarBase.ProgressProperty, new Binding("SelectedDevice.WifiStrength"));
            deviceInfoView.Children.Add(wifiBar);
            Wifi = wifiBar;

            var wifiValueLabel = new Label();
            wifiValueLabel.AutomationId = "Label_WifiStrength";
            // Wifi strength is formatted with the same BatteryValueToPercentConverter used for the
            // battery value below.
            wifiValueLabel.SetBinding(Label.TextProperty, new Binding("SelectedDevice.WifiStrength", converter: (IValueConverter)Application.Current.Resources["BatteryValueToPercentConverter"]));
            wifiValueLabel.FontSize = 16;
            wifiValueLabel.FontAttributes = FontAttributes.Bold;
            wifiValueLabel.SetBinding(Label.TextColorProperty, new Binding("WifiIconColor"));
            wifiValueLabel.SetValue(Grid.RowProperty, 0);
            wifiValueLabel.SetValue(Grid.ColumnProperty, 2);
            wifiValueLabel.VerticalOptions = LayoutOptions.Center;
            wifiValueLabel.HorizontalOptions = LayoutOptions.Center;
            deviceInfoView.Children.Add(wifiValueLabel);

            //Battery stuff
            Label batteryIconLabel = new Label();
            batteryIconLabel.SetBinding(Label.TextProperty, new Binding("BatteryIconUnicode"));
            batteryIconLabel.FontSize = 20;
            batteryIconLabel.SetBinding(Label.TextColorProperty, new Binding("BatteryIconColor"));
            batteryIconLabel.SetValue(Grid.RowProperty, 1);
            batteryIconLabel.SetValue(Grid.ColumnProperty, 0);
            batteryIconLabel.Style = (Style)Application.Current.Resources["CenterIt"];
            batteryIconLabel.HorizontalOptions = LayoutOptions.Center;

            var batteryUnicodeIconFontFamily = new OnPlatform<string>
            {
                Android = "FontAwesomeProRegular.otf#FontAwesomeProRegular",
                iOS = "FontAwesomeProRegular"
            };
            batteryIconLabel.SetValue(Label.FontFamilyProperty, (string)batteryUnicodeIconFontFamily);
            deviceInfoView.Children.Add(batteryIconLabel);

            var batteryProgressBar = new Syncfusion.XForms.ProgressBar.SfLinearProgressBar();
            batteryProgressBar.SetValue(Grid.RowProperty, 1);
            batteryProgressBar.TrackColor = new Xamarin.Forms.Color(0.9098039269447327, 0.9098039269447327, 0.9098039269447327, 1);
            batteryProgressBar.SetBinding(Syncfusion.XForms.ProgressBar.ProgressBarBase.ProgressColorProperty, new Binding("BatteryIconColor"));
            batteryProgressBar.SetValue(Grid.ColumnProperty, 1);
            batteryProgressBar.VerticalOptions = LayoutOptions.Center;
            batteryProgressBar.SetBinding(Syncfusion.XForms.ProgressBar.ProgressBarBase.ProgressProperty, new Binding("SelectedDevice.Battery"));
            deviceInfoView.Children.Add(batteryProgressBar);
            // Storing the bar in the field lets InitializeComponent register it under the name
            // "Battery".
            Battery = batteryProgressBar;

            var batteryValueLabel = new Label();
            batteryValueLabel.AutomationId = "Label_Battery";
            batteryValueLabel.SetBinding(Label.TextProperty, new Binding("SelectedDevice.Battery", converter: (IValueConverter)Application.Current.Resources["BatteryValueToPercentConverter"]));
            batteryValueLabel.FontSize = 16;
            batteryValueLabel.FontAttributes = FontAttributes.Bold;
            batteryValueLabel.SetBinding(Label.TextColorProperty, new Binding("BatteryIconColor"));
            batteryValueLabel.SetValue(Grid.RowProperty, 1);
            batteryValueLabel.SetValue(Grid.ColumnProperty, 2);
            batteryValueLabel.VerticalOptions = LayoutOptions.Center;
            batteryValueLabel.HorizontalOptions = LayoutOptions.Center;
            deviceInfoView.Children.Add(batteryValueLabel);

            return deviceInfoView;
        }

        #endregion subviews
    }
}
