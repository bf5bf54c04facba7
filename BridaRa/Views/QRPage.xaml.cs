using System;
using System.Threading.Tasks;
using BridaRa;
using BridaRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRPage : ZXingScannerPage
    {
        /// <summary>
        /// Completed at most once: the first of a recognised scan or the page disappearing wins,
        /// and later TrySetResult calls are ignored.
        /// </summary>
        private readonly TaskCompletionSource<QRDeviceViewModel> _scanningDevicesCompletionSource;

        public QRPage()
        {
            InitializeComponent();

            _scanningDevicesCompletionSource = new TaskCompletionSource<QRDeviceViewModel>();
            OnScanResult += OnScanned;
        }

        private void OnScanned(ZXing.Result result)
        {
            // Unrecognised codes are ignored so scanning continues.
            if (QRDeviceViewModel.TryCreateFromQRText(result.Text, out var qrDevice))
            {
                // this method is called on a background thread as a Task.Run could be used to analyse the image
                // means we have to dispatch to the UI thread
                Device.BeginInvokeOnMainThread(async () =>
                {
                    _scanningDevicesCompletionSource.TrySetResult(qrDevice);

                    // closes the page
                    await Navigation.PopAsync();
                });
            }
        }

        /// <summary>
        /// Every caller gets the same task, which finishes once with the scanned device or null.
        /// </summary>
        public Task<QRDeviceViewModel> GetDevicesAsync()
        {
            return _scanningDevicesCompletionSource.Task;
        }

        protected override void OnDisappearing()
        {
            // we need to explicitely set IsScanning to false at this place because the scanner
            // would keep trying to find a value
            IsScanning = false;

            // Leaving without a valid scan resolves the awaiting caller with null; after a
            // successful scan this call has no effect.
            _scanningDevicesCompletionSource.TrySetResult(null);

            base.OnDisappearing();
        }
    }
}
