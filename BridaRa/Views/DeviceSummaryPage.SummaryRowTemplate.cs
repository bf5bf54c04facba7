/*
 * Builds in code the cell for one row of a device summary list. The cell is a white grid holding a
 * name label and three vertical stacks: channel numbers 1 to 6, then two reading columns. Every
 * label is bound by path into the row's binding context, so channel i's labels read properties
 * under "Channel" followed by i. The two static helpers give each stack and reading label the same
 * layout.
 */
using Xamarin.Forms;

namespace BridaRa.Views
{
    public partial class DeviceSummaryPage : ContentPage
    {
        private sealed class SummaryRowTemplate
        {
            /// <summary>
            /// Returns the ViewCell as object, the shape a DataTemplate load function takes; each
            /// call builds a new grid, so rows share no views.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid { BackgroundColor = Color.White };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The name gets a fixed 100 units and the channel numbers 20, while the two
                // reading columns split the rest equally.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var nameLabel = new Label
                {
                    Margin = new Thickness(20, 20, 0, 20),
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, "SummaryName");
                // A dynamic resource, so the name colour follows any runtime change to
                // "PrimaryColor".
                nameLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
                grid.Children.Add(nameLabel, 0, 0);

                var channelNumbers = CreateColumn(new Thickness(0, 20, 0, 20), LayoutOptions.Fill);
                var readings24 = CreateColumn(new Thickness(0, 20, 0, 20), LayoutOptions.CenterAndExpand);
                var readings30 = CreateColumn(new Thickness(0, 20, 20, 20), LayoutOptions.CenterAndExpand);

                // Six channels; with i = 3 the bindings read paths such as
                // "Channel3.ReadingVisible".
                for (int i = 1; i <= 6; i++)
                {
                    string channel = "Channel" + i;

                    var numberLabel = new Label { Text = i.ToString(), FontSize = 8 };
                    numberLabel.SetDynamicResource(Label.TextColorProperty, "TextGreyActive");
                    // Binding the same ReadingVisible path as the reading labels hides a channel's
                    // number together with both of its readings.
                    numberLabel.SetBinding(VisualElement.IsVisibleProperty, channel + ".ReadingVisible");
                    channelNumbers.Children.Add(numberLabel);

                    readings24.Children.Add(CreateReadingLabel(channel, "Reading24"));
                    readings30.Children.Add(CreateReadingLabel(channel, "Reading30"));
                }

                grid.Children.Add(channelNumbers, 1, 0);
                grid.Children.Add(readings24, 2, 0);
                grid.Children.Add(readings30, 3, 0);

                return new ViewCell { View = grid };
            }

            private static StackLayout CreateColumn(Thickness margin, LayoutOptions horizontalOptions)
            {
                return new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = margin,
                    Spacing = 10,
                    HorizontalOptions = horizontalOptions,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
            }

            private static Label CreateReadingLabel(string channel, string reading)
            {
                var label = new Label
                {
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // For "Channel2" and "Reading30" this reads "Channel2.Reading30Data", and the
                // colour reads "Channel2.Reading30Color" from the data, not from a resource.
                label.SetBinding(Label.TextProperty, channel + "." + reading + "Data");
                label.SetBinding(Label.TextColorProperty, channel + "." + reading + "Color");
                label.SetBinding(VisualElement.IsVisibleProperty, channel + ".ReadingVisible");
                return label;
            }
        }
    }
}
