// Stand-in for the Xamarin.Forms Android platform's activity base (Xamarin.Forms.Platform.Android),
// which the app's MainActivity derives from; here it is only a Context.
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Context
    {
    }
}
