/*
 * Builds the row template for a summary list, where each cell is a four-column grid holding a
 * bound name, a column of channel numbers and two columns of per-channel readings. The channel
 * number and both reading labels of a channel bind visibility to the same ReadingVisible path, so
 * that channel's entries hide together and the rows stay aligned. Each run of the template lambda
 * creates fresh views for one cell.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
	public partial class DeviceSummaryPage : ContentPage
	{
		/// <summary>
		/// Sets both the loop bounds and the binding paths, so channels 1 to 6 bind to Channel1
		/// through Channel6.
		/// </summary>
		private const int ChannelCount = 6;

		private static DataTemplate CreateSummaryTemplate ()
		{
			return new DataTemplate (() =>
			{
				var grid = new Grid { BackgroundColor = Color.White };
				grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
				// The name and number columns have fixed widths of 200 and 40, and the two reading
				// columns split the remaining width equally.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (200) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (40) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

				var nameLabel = new Label {
					FontSize = 14,
					Margin = new Thickness (20, 20, 0, 20),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				nameLabel.SetBinding (Label.TextProperty, "SummaryName");
				nameLabel.SetDynamicResource (Label.TextColorProperty, "PrimaryColor");
				grid.Children.Add (nameLabel, 0, 0);

				var numberStack = CreateColumnStack (new Thickness (0, 20, 0, 20), LayoutOptions.Fill);
				for (int channel = 1; channel <= ChannelCount; channel++) {
					// The same font size as the readings, so each number is as tall as its reading.
					var numberLabel = new Label {
						Text = channel.ToString (),
						FontSize = 14
					};
					numberLabel.SetDynamicResource (Label.TextColorProperty, "TextGreyActive");
					numberLabel.SetBinding (VisualElement.IsVisibleProperty, $"Channel{channel}.ReadingVisible");
					numberStack.Children.Add (numberLabel);
				}
				grid.Children.Add (numberStack, 1, 0);

				var reading24Stack = CreateColumnStack (new Thickness (0, 20, 0, 20), LayoutOptions.CenterAndExpand);
				for (int channel = 1; channel <= ChannelCount; channel++) {
					reading24Stack.Children.Add (CreateReadingLabel (channel, "Reading24"));
				}
				grid.Children.Add (reading24Stack, 2, 0);

				// This right margin of 20 mirrors the name label's left margin.
				var reading30Stack = CreateColumnStack (new Thickness (0, 20, 20, 20), LayoutOptions.CenterAndExpand);
				for (int channel = 1; channel <= ChannelCount; channel++) {
					reading30Stack.Children.Add (CreateReadingLabel (channel, "Reading30"));
				}
				grid.Children.Add (reading30Stack, 3, 0);

				return new ViewCell { View = grid };
			});
		}

		/// <summary>
		/// Every column uses a spacing of 10, so each channel's row lines up across the stacks.
		/// </summary>
		private static StackLayout CreateColumnStack (Thickness margin, LayoutOptions horizontalOptions)
		{
			return new StackLayout {
				Orientation = StackOrientation.Vertical,
				Margin = margin,
				Spacing = 10,
				HorizontalOptions = horizontalOptions,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
		}

		private static Label CreateReadingLabel (int channel, string reading)
		{
			var label = new Label {
				FontSize = 14,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			// For example, channel 2 with "Reading30" binds Channel2.Reading30Data and
			// Channel2.Reading30Color.
			label.SetBinding (Label.TextProperty, $"Channel{channel}.{reading}Data");
			label.SetBinding (Label.TextColorProperty, $"Channel{channel}.{reading}Color");
			label.SetBinding (VisualElement.IsVisibleProperty, $"Channel{channel}.ReadingVisible");
			return label;
		}
	}
}
