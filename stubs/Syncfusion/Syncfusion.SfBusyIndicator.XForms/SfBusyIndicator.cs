// Stand-in for Syncfusion's SfBusyIndicator (Syncfusion.SfBusyIndicator.XForms, not served here): a plain
// Xamarin.Forms view holding IsBusy, its title and looks; it animates nothing.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    // In Syncfusion's order, so a number in XAML (AnimationType="14") names the same animation.
    public enum AnimationTypes
    {
        Ball,
        Battery,
        DoubleCircle,
        ECG,
        Globe,
        HorizontalPulsingBox,
        MovieTimer,
        Print,
        Rectangle,
        RollingBall,
        SingleCircle,
        SlicedCircle,
        ZoomingTarget,
        Gear,
        Box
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
