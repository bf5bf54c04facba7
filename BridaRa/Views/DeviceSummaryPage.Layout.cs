/*
 * Builds the device summary page in code as a white grid with four columns and three rows. The top
 * row shows the current reading's name, a numbered column of per-channel readings and their
 * values. Below that is a 24hr/30d header row and a list of the other readings, with an error
 * panel and reload button laid over everything. Two such grids are built, one sized for phones and
 * one for tablets, and the page shows the one matching the device idiom. Every value comes from
 * bindings against the page's binding context, and colors and styles are read from the
 * application's resources while the page is constructed.
 */
using System.Net.Http;

using Common.DeviceCloud.APIClient;

using Newtonsoft.Json;

using BridaRa.Services;
using BridaRa.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceSummaryPage : ContentPage
    {
        /// <summary>
        /// Only the phone layout stores its list and reload button in these fields; the tablet
        /// layout's instances are not kept.
        /// </summary>
        private ListView summaryList;
        private Button ReloadBtn;

        public DeviceSummaryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both layouts are built before OnIdiom picks one, so every resource lookup in either
        /// layout must succeed even on a device that only shows one of them.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Summary";

            View phoneLayout = BuildPhoneLayout();
            View tabletLayout = BuildTabletLayout();

            Content = new OnIdiom<View>
            {
                Phone = phoneLayout,
                Tablet = tabletLayout
            };
        }

        private View BuildPhoneLayout()
        {
            // Phone widths are 100 for the name column and 20 for the channel-number column, and
            // the two remaining columns share the leftover width equally.
            Grid grid = CreateSummaryGrid(100, 20);

            var nameLabel = new Label
            {
                Margin = new Thickness(20, 0, 0, 0),
                FontSize = 14,
                TextColor = FromResources<Color>("PrimaryColor"),
                Style = FromResources<Style>("CenterIt")
            };
            nameLabel.SetBinding(Label.TextProperty, "CurrentReading.SummaryName");
            AddToGrid(grid, nameLabel, 0, 0);

            // Channel numbers go in column 1 and current readings in column 3 of row 0, so a
            // channel's number and value line up only while both stacks keep the same spacing,
            // font size and visibility bindings.
            AddToGrid(grid, CreateChannelNumbers(), 0, 1);
            AddToGrid(grid, CreateCurrentReadings(LayoutOptions.EndAndExpand), 0, 3);
            // The header bar fills all of row 1, and the period labels added after it into that
            // row draw on top of it because later children render above earlier ones.
            AddToGrid(grid, CreateHeaderBar(), 1, 0, columnSpan: 4);
            AddToGrid(grid, CreatePeriodLabel("24hr", new Thickness(0, 0, 20, 0), LayoutOptions.EndAndExpand), 1, 2);
            AddToGrid(grid, CreatePeriodLabel("30d", new Thickness(0, 0, 30, 0), LayoutOptions.EndAndExpand), 1, 3);

            summaryList = CreateReadingList(new DataTemplate(new SummaryRowTemplate().LoadDataTemplate));
            AddToGrid(grid, summaryList, 2, 0, columnSpan: 4);

            ReloadBtn = CreateReloadButton();
            // Added last and spanning all three rows and four columns, the white error panel
            // covers the whole grid whenever ErrorLoadingData is true, leaving only the reload
            // button usable.
            AddToGrid(grid, CreateErrorPanel(ReloadBtn), 0, 0, rowSpan: 3, columnSpan: 4);

            return grid;
        }

        private View BuildTabletLayout()
        {
            Grid grid = CreateSummaryGrid(200, 40);

            var nameLabel = new Label
            {
                Margin = new Thickness(20, 0, 0, 0),
                FontSize = 14,
                TextColor = FromResources<Color>("PrimaryColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            nameLabel.SetBinding(Label.TextProperty, "CurrentReading.SummaryName");
            AddToGrid(grid, nameLabel, 0, 0);

            AddToGrid(grid, CreateChannelNumbers(), 0, 1);
            AddToGrid(grid, CreateCurrentReadings(LayoutOptions.CenterAndExpand), 0, 3);
            AddToGrid(grid, CreateHeaderBar(), 1, 0, columnSpan: 4);
            AddToGrid(grid, CreatePeriodLabel("24hr", new Thickness(0), LayoutOptions.CenterAndExpand), 1, 2);
            // The negative left margin pulls the 30d label left of its centered position in column
            // 3.
            AddToGrid(grid, CreatePeriodLabel("30d", new Thickness(-10, 0, 0, 0), LayoutOptions.CenterAndExpand), 1, 3);

            AddToGrid(grid, CreateReadingList(CreateSummaryTemplate()), 2, 0, columnSpan: 4);
            AddToGrid(grid, CreateErrorPanel(CreateReloadButton()), 0, 0, rowSpan: 3, columnSpan: 4);

            return grid;
        }

        /// <summary>
        /// The rows are auto-sized for the current-reading block, a fixed 25 for the header and
        /// star for the list, which takes the remaining height.
        /// </summary>
        private static Grid CreateSummaryGrid(double nameWidth, double numberWidth)
        {
            var grid = new Grid
            {
                BackgroundColor = Color.White,
                RowSpacing = 2
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(nameWidth) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(numberWidth) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            return grid;
        }

        private static StackLayout CreateChannelNumbers()
        {
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Creates ChannelCount labels numbered from 1, and a count of zero or less leaves the
            // stack empty. Each label hides with its channel; for example, channel 2 binds to
            // CurrentReading.Channel2.ReadingVisible.
            for (int channel = 1; channel <= ChannelCount; channel++)
            {
                var label = new Label
                {
                    Text = channel.ToString(),
                    // The reading's font size, so the rows stay as tall as the readings beside them.
                    FontSize = 14,
                    TextColor = FromResources<Color>("TextGreyActive")
                };
                label.SetBinding(VisualElement.IsVisibleProperty, $"CurrentReading.Channel{channel}.ReadingVisible");
                stack.Children.Add(label);
            }

            return stack;
        }

        private static StackLayout CreateCurrentReadings(LayoutOptions horizontalOptions)
        {
            var stack = new StackLayout
            {
                Margin = new Thickness(0, 10, 20, 10),
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                HorizontalOptions = horizontalOptions,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            for (int channel = 1; channel <= ChannelCount; channel++)
            {
                // The trailing dot lets each property name be appended directly, giving for
                // example CurrentReading.Channel3.Reading30Data.
                string channelPath = $"CurrentReading.Channel{channel}.";

                var label = new Label { FontSize = 14 };
                label.SetBinding(Label.TextProperty, channelPath + "Reading30Data");
                label.SetBinding(Label.TextColorProperty, channelPath + "Reading30Color");
                label.SetBinding(VisualElement.IsVisibleProperty, channelPath + "ReadingVisible");
                stack.Children.Add(label);
            }

            return stack;
        }

        private static StackLayout CreateHeaderBar()
        {
            return new StackLayout
            {
                BackgroundColor = FromResources<Color>("HeaderBarColor")
            };
        }

        private static Label CreatePeriodLabel(string text, Thickness margin, LayoutOptions horizontalOptions)
        {
            return new Label
            {
                Text = text,
                Margin = margin,
                TextColor = FromResources<Color>("PrimaryColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = horizontalOptions
            };
        }

        private static ListView CreateReadingList(DataTemplate itemTemplate)
        {
            var list = new ListView
            {
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The list shows AllReadingsButCurrent because the current reading is already shown in
            // row 0. HasUnevenRows lets each row take its template's height.
            list.SetBinding(ListView.ItemsSourceProperty, "AllReadingsButCurrent");
            list.ItemTemplate = itemTemplate;

            return list;
        }

        private static Button CreateReloadButton()
        {
            var button = new Button
            {
                Margin = new Thickness(20, 0, 0, 0),
                Text = "Reload Data"
            };
            // With a command bound, the button's enabled state follows that command's CanExecute.
            button.SetBinding(Button.CommandProperty, "RefreshCommand");

            return button;
        }

        private static StackLayout CreateErrorPanel(Button reloadButton)
        {
            var panel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            panel.SetBinding(VisualElement.IsVisibleProperty, "ErrorLoadingData");
            panel.Children.Add(reloadButton);

            return panel;
        }

        /// <summary>
        /// Sets the grid's attached properties on the view before adding it, and both spans default
        /// to a single cell.
        /// </summary>
        private static void AddToGrid(Grid grid, View view, int row, int column, int rowSpan = 1, int columnSpan = 1)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetRowSpan(view, rowSpan);
            Grid.SetColumnSpan(view, columnSpan);
            grid.Children.Add(view);
        }

        private static T FromResources<T>(string key)
        {
            // Application.Current must exist when the page is built. A missing key makes the
            // resource indexer throw, and a value of another type makes the cast throw.
            return (T)Application.Current.Resources[key];
        }
    }
}
