// Stand-in for the Xamarin.Forms Android platform's set-up (Forms.Init): platform services on the main
// loop, device info of a phone, the system resources, a ticker that finishes animations at once, and the
// platform's dialogs (page alerts, a picker's list) shown as the Acr.UserDialogs stand-in shows its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public static class FormsPlatform
    {
        // The activity's popup manager: a page's DisplayAlert is a dialog; its answer is the alert's result.
        static FormsPlatform()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(FormsPlatform), Page.AlertSignalName, (page, alert) =>
            {
                if (alert.Accept == null)
                    UserDialogs.Instance.AlertAsync(alert.Message, alert.Title, alert.Cancel);
                alert.SetResult(alert.Accept != null && UserDialogs.Instance.ConfirmAsync(alert.Message, alert.Title, alert.Accept, alert.Cancel).Result);
            });
        }

        /// <summary>What Forms.Init does on the phone: Device.PlatformServices, Device.Info, idiom, system resources.</summary>
        public static void Install(MainLoop loop)
        {
            Device.PlatformServices = new HostPlatformServices(loop);
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, HostSystemResourcesProvider>();
        }
    }

    /// <summary>
    /// What the Android renderers do as pages come and go: a page that becomes visible is platform-enabled
    /// (its alerts show) and gets SendAppearing, one that is no longer visible SendDisappearing
    /// (Xamarin.Forms itself sends neither); its pickers open their list when focused.
    /// </summary>
    public sealed class PageLifecycle
    {
        private List<Page> _visible = new List<Page>();

        /// <summary>Brings the visible pages up to date; call on the main thread.</summary>
        public void Update(Application application)
        {
            for (int round = 0; round < 10; round++)
            {
                var now = new List<Page>();
                if (application?.MainPage != null)
                {
                    var modals = application.MainPage.Navigation.ModalStack;
                    AddVisible(modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage, now);
                }
                if (now.SequenceEqual(_visible))
                    return;

                var before = _visible;
                _visible = now;
                foreach (var page in Enumerable.Reverse(before))
                    if (!now.Contains(page))
                        page.SendDisappearing();
                foreach (var page in now)
                    if (!before.Contains(page))
                    {
                        page.IsPlatformEnabled = true;
                        OpenOnFocus(page);
                        page.SendAppearing();
                    }
            }
        }

        private static void OpenOnFocus(Element element)
        {
            if (element is Picker picker)
            {
                picker.FocusChangeRequested -= OpenPicker;
                picker.FocusChangeRequested += OpenPicker;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                if (!(child is Page))
                    OpenOnFocus(child);
        }

        // The picker's list opens after Focus() returns; a choice selects its item, cancel leaves the selection.
        private static void OpenPicker(object sender, VisualElement.FocusRequestArgs request)
        {
            var picker = (Picker)sender;
            request.Result = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                var index = picker.Items.IndexOf(await UserDialogs.Instance.ActionSheetAsync(picker.Title, "Cancel", null, null, picker.Items.ToArray()));
                if (index >= 0)
                    picker.SelectedIndex = index;
            });
        }

        private static void AddVisible(Page page, List<Page> visible)
        {
            visible.Add(page);
            switch (page)
            {
                case FlyoutPage flyout:
                    if (flyout.Detail != null)
                        AddVisible(flyout.Detail, visible);
                    if (flyout.Flyout != null)
                        AddVisible(flyout.Flyout, visible);
                    break;
                case IPageContainer<Page> container:
                    if (container.CurrentPage != null)
                        AddVisible(container.CurrentPage, visible);
                    break;
            }
        }
    }

    public sealed class HostPlatformServices : IPlatformServices
    {
        private readonly MainLoop _loop;

        public HostPlatformServices(MainLoop loop)
        {
            _loop = loop;
        }

        public bool IsInvokeRequired => !_loop.IsMainThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _loop.BeginInvoke(action);

        public Ticker CreateTicker() => new HostTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var builder = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }

        // Nothing is drawn, so every named font size is one size.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("The host loads no images from the web.");

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the host.");

        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => _loop.StartTimer(interval, callback);

        public void QuitApplication() => Console.WriteLine("[quit application]");

        // Nothing is drawn, so every view measures as nothing.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    /// <summary>A 1080x1920 phone at 2.625 (a 411x731 dp screen), portrait.</summary>
    public sealed class HostDeviceInfo : DeviceInfo
    {
        public HostDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);
        public override double ScalingFactor => 2.625;
    }

    public sealed class HostSystemResourcesProvider : ISystemResourcesProvider
    {
        // The app uses none of the platform's styles (Device.Styles).
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Animations are switched off (as in the phone's settings), so they jump to their end.</summary>
    public sealed class HostTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            SendFinish();
        }

        protected override void DisableTimer()
        {
        }
    }
}
