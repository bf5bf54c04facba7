using Xamarin.Forms;

namespace Melvavel.Renderers
{
    /// <summary>
    /// An Entry that asks the keyboard for a particular return key; a platform renderer reads
    /// ReturnKeyType.
    /// </summary>
    public class EntryExt : Entry
    {
        public ReturnKeyTypes ReturnKeyType { get; set; }
    }
}
