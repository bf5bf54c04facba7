// Stand-in for Syncfusion's SfLinearProgressBar (Syncfusion.XForms.ProgressBar, in Syncfusion.SfProgressBar.XForms,
// not served here; kept in this project because no XAML names its assembly): a plain Xamarin.Forms view
// holding the progress value and colours; it draws nothing.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public abstract class ProgressBarBase : View
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressBarBase), 0d);

        public static readonly BindableProperty ProgressColorProperty =
            BindableProperty.Create("ProgressColor", typeof(Color), typeof(ProgressBarBase), Color.Default);

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public Color TrackColor { get; set; }
    }

    public class SfLinearProgressBar : ProgressBarBase
    {
    }
}
