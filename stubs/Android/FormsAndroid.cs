// Stand-in for the Xamarin.Forms Android platform's activity base (Xamarin.Forms.Platform.Android),
// which the app's MainActivity derives from; here it is only an Activity.
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
    }
}
