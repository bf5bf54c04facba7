/*
 * A ListView subclass that adds nothing; its constructor only runs the base constructor.
 */
using Xamarin.Forms;

namespace BridaRa.CustomControl
{
    public class NonNestedScrollingListView : ListView
    {
        public NonNestedScrollingListView()
        {

        }


    }
}
