/*
 * A refresh Command paired with a settable busy flag for views.
 */
using Xamarin.Forms;

namespace BridaRa.Services
{
    public interface IRefreshData
    {
        Command RefreshCommand { get; }
        bool IsBusy { get; set; }
    }
}
