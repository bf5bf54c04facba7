using Xamarin.Forms;

namespace Melvavel.Renderers
{
    /// <summary>
    /// A check box view; a platform renderer draws it from Checked.
    /// </summary>
    public class Checkbox : View
    {
        public bool Checked { get; set; }
    }
}
