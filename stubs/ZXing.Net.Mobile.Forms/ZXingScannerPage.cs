// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerPage (not served here): a plain Xamarin.Forms page with
// no camera. The camera is a device: the phone host hands a scanned text in through RaiseScanResult,
// which raises OnScanResult with a ZXing.Result (served ZXing.Net package) while the page is scanning.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public void RaiseScanResult(Result result)
        {
            if (IsScanning)
                OnScanResult?.Invoke(result);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
