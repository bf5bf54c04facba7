using Xamarin.Forms;

namespace Common.Xamarin.Utils
{
    /// <summary>
    /// A named list entry that can be ticked; the text turns dark grey when selected and light grey
    /// otherwise (the shape of the app's ReportItem).
    /// </summary>
    public class SelectableItem : BindableBase
    {
        private static readonly Color ActiveColor = Color.FromRgb(120, 120, 120);
        private static readonly Color InactiveColor = Color.FromRgb(180, 180, 180);

        private bool _selected;
        private Color _textColor = InactiveColor;

        public string Name { get; set; }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                TextColor = _selected ? ActiveColor : InactiveColor;
                RaisePropertyChanged(nameof(Selected));
            }
        }

        public Color TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                RaisePropertyChanged(nameof(TextColor));
            }
        }
    }
}
