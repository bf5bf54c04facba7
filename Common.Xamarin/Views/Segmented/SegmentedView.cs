/*
 * Draws its string options as equal-width buttons in a one-row grid and colours the one at
 * SelectedIndex. Setting Options rebuilds every button. Setting SelectedIndex, from a tap or from
 * the bound source, only recolours the existing buttons. A tap writes SelectedIndex, which flows
 * back to the source through the two-way binding.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Common.Xamarin.Views.Segmented
{
    /// <summary>
    /// A row of buttons, one per option, of which one is selected; tapping a button selects it.
    /// SelectedIndex binds two-way.
    /// </summary>
    public class SegmentedView : ContentView
    {
        /// <summary>
        /// One colour serves as the border of every button, the fill of the selected one and the
        /// text of the others.
        /// </summary>
        private static readonly Color AccentColor = Color.FromHex("#14AAD5");

        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create(nameof(Options), typeof(IList<string>), typeof(SegmentedView),
                propertyChanged: (bindable, oldValue, newValue) => ((SegmentedView)bindable).BuildButtons());

        /// <summary>
        /// The default is 0, so the first button shows as selected until something else is set.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SegmentedView), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SegmentedView)bindable).ShowSelection());

        private readonly Grid _grid = new Grid { ColumnSpacing = 0 };
        private readonly List<Button> _buttons = new List<Button>();

        public SegmentedView()
        {
            Content = _grid;
        }

        public IList<string> Options
        {
            get => (IList<string>)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// All three collections are cleared together because ShowSelection indexes _buttons and
        /// expects it to match the grid's buttons.
        /// </summary>
        private void BuildButtons()
        {
            _grid.Children.Clear();
            _grid.ColumnDefinitions.Clear();
            _buttons.Clear();

            if (Options == null)
            {
                return;
            }

            for (var i = 0; i < Options.Count; i++)
            {
                // Copies the loop counter, because the lambda captures the variable and not its
                // value; without the copy every button would set SelectedIndex to Options.Count.
                var index = i;
                var button = new Button
                {
                    Text = Options[i],
                    CornerRadius = 0,
                    BorderWidth = 1,
                    BorderColor = AccentColor
                };
                button.Clicked += (sender, e) => SelectedIndex = index;

                _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                _grid.Children.Add(button, i, 0);
                _buttons.Add(button);
            }

            // Needed here because SelectedIndex is usually unchanged by a rebuild, so its
            // propertyChanged callback does not fire to colour the new buttons.
            ShowSelection();
        }

        private void ShowSelection()
        {
            for (var i = 0; i < _buttons.Count; i++)
            {
                // A SelectedIndex outside 0 to Count - 1, such as -1, leaves every button white
                // with accent text.
                var selected = i == SelectedIndex;
                _buttons[i].BackgroundColor = selected ? AccentColor : Color.White;
                _buttons[i].TextColor = selected ? Color.White : AccentColor;
            }
        }
    }
}
