// Stand-in for the app's Android project (not shipped): its MainActivity, which sets up Forms, the push
// service and the Bluetooth adapter and loads App, and its concrete Firebase messaging service.
using System;
using System.IO;
using Ble;
using BridaRa;
using Common.Push.Droid;
using Xamarin.Forms.Platform.Android;

namespace PhoneHost
{
    public class MainActivity : FormsAppCompatActivity
    {
        public App App { get; private set; }

        public AndroidPushService PushService { get; private set; }

        public SimulatedBluetoothLowEnergyAdapter Adapter { get; private set; }

        /// <summary>OnCreate: Essentials and Forms init, push service, Bluetooth adapter, LoadApplication(new App(adapter)). On the main thread.</summary>
        public void OnCreate(MainLoop loop)
        {
            Xamarin.Essentials.Platform.Init(this);
            FormsPlatform.Install(loop);

            PushService = new AndroidPushService(this, AppEnvironment.Current.NotificationHubName, AppEnvironment.Current.NotificationHubConnectionString);
            Common.Push.PushService.Current = PushService;

            Adapter = new SimulatedBluetoothLowEnergyAdapter();
            App = new App(Adapter);
        }

        /// <summary>OnStart and OnResume: the application starts, the Play-services check runs again.</summary>
        public void OnStartAndResume()
        {
            App.SendStart();
            PushService.OnResume();
        }
    }

    /// <summary>The app's Firebase messaging service: a push message becomes a notification that opens MainActivity.</summary>
    public class AppFirebaseMessagingService : BaseAppFirebaseMessagingService
    {
        /// <summary>Resource id of the notification icon (Resource.Drawable.ic_notification in the app's Android project).</summary>
        public const int NotificationIconResourceId = 0x7f020001;

        protected override Type MainActivityType => typeof(MainActivity);
        protected override string Ticker => "BridaRa";
        protected override string Title => "BridaRa";
        protected override int SmallIconResourceId => NotificationIconResourceId;
    }

    public sealed partial class Phone
    {
        private MainActivity _activity;

        public AndroidPushService PushService => _activity.PushService;

        public SimulatedBluetoothLowEnergyAdapter Adapter => _activity.Adapter;

        /// <summary>
        /// Boots the phone: main loop, Forms platform, MainActivity (push service, adapter, App), start;
        /// waits for the app's first work. output is where Run prints (Console.Out when null).
        /// </summary>
        public static Phone Start(TextWriter output = null)
        {
            var phone = new Phone(output);
            phone._messagingService = new AppFirebaseMessagingService();
            phone._activity = new MainActivity();
            phone.Loop.MarkWorkStart();
            phone.Loop.Invoke(() =>
            {
                phone._activity.OnCreate(phone.Loop);
                phone.Application = phone._activity.App;
                phone._activity.OnStartAndResume();
            });
            phone.WaitForIdle();
            return phone;
        }
    }
}
