using Xamarin.Forms;

namespace Melvavel.Renderers
{
    /// <summary>
    /// An Entry that asks the keyboard for a particular return key; a platform renderer reads
    /// ReturnKeyType.
    /// </summary>
    public class EntryExt : Entry
    {
        public static readonly BindableProperty ReturnKeyTypeProperty =
            BindableProperty.Create(nameof(ReturnKeyType), typeof(ReturnKeyTypes), typeof(EntryExt), ReturnKeyTypes.Default);

        public ReturnKeyTypes ReturnKeyType
        {
            get => (ReturnKeyTypes)GetValue(ReturnKeyTypeProperty);
            set => SetValue(ReturnKeyTypeProperty, value);
        }
    }
}
