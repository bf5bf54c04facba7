using Xamarin.Forms;

namespace Common.Xamarin.Utils
{
    /// <summary>
    /// A named list entry that can be ticked, with the colour the report screen gives its text.
    /// </summary>
    public class SelectableItem : BindableBase
    {
        private bool _selected;

        public string Name { get; set; }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public Color TextColor { get; set; }
    }
}
