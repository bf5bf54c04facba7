// Stand-in for Syncfusion's SfBusyIndicator (Syncfusion.SfBusyIndicator.XForms, not served here): a plain
// Xamarin.Forms view holding IsBusy, its title and looks; it animates nothing.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    // Box keeps Syncfusion's number, so AnimationType="14" in XAML names it too.
    public enum AnimationTypes
    {
        Box = 14
    }

    public class SfBusyIndicator : View
    {
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), false);

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public AnimationTypes AnimationType { get; set; }
        public string Title { get; set; }
        public Color TextColor { get; set; }
        public double ViewBoxWidth { get; set; }
        public double ViewBoxHeight { get; set; }
    }
}
