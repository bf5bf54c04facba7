using Xamarin.Forms;

namespace Melvavel.Renderers
{
    /// <summary>
    /// A check box view; a platform renderer draws it from Checked.
    /// </summary>
    public class Checkbox : View
    {
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(Checkbox), false, BindingMode.TwoWay);

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }
    }
}
