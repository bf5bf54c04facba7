using System;
using System.Collections.Generic;
using System.Linq;

using Common.DeviceCloud.APIClient;

namespace BridaRa
{
	/// <summary>
	/// Base for the backend environments. Exactly one subclass is chosen once, when the type first
	/// loads, and exposed through Current.
	/// </summary>
	public abstract class AppEnvironment
	{
		public static readonly AppEnvironment Current;

		private const string DevNotificationHubName = "bridarahub-dev";
		private const string DevNotificationHubConnectionString = "Endpoint=sb://notifications-ns.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<dev-shared-access-key>";
		
		/// <summary>
		/// See the Notification Hubs Environment and Sas Key Google Sheet for a list of Notification Hub Name and associated shared HubConnectionStrings
		/// </summary>
		public abstract string NotificationHubName { get; }

		/// <summary>
		/// See the Notification Hubs Environment and Sas Key Google Sheet for a list of Notification Hub Name and associated shared HubConnectionStrings
		/// </summary>
		public abstract string NotificationHubConnectionString { get; }

		/// <summary>
		/// On Android, this must be false until the OneSignal extension package is resolved.  They don't work together and produce a fatal crash on startup.
		/// </summary>
		public abstract bool EnableAppCenterIntegrations { get; }
		protected abstract Lazy<DeviceCloudClient> DeviceCloudClientLazy { get; }
		protected abstract ISet<string> AcceptedEnvironmentTxtStringsLower { get; }

		/// <summary>
		/// Runs once, on first use of AppEnvironment. If the embedded Environment.txt resource is
		/// missing, the stream is null and StreamReader throws. If no environment accepts the text,
		/// First throws. Either error surfaces as a TypeInitializationException on every later
		/// access.
		/// </summary>
		static AppEnvironment()
		{
			string environmentStringLower;
			// The resource name must match the embedded file's namespace-qualified name exactly.
			using (var environmentTxtStream = typeof(AppEnvironment).Assembly.GetManifestResourceStream("BridaRa.Environment.txt"))
			using (var reader = new System.IO.StreamReader(environmentTxtStream))
				environmentStringLower = reader.ReadToEnd().Trim().ToLower();

			// Each accepted string appears in only one set, so the order here does not change
			// which environment is picked.
			var environments = new AppEnvironment[]
			{
				new ProdEnvironment(),
				new UatEnvironment(),
				new DevEnvironment(),
				new LocalhostEnvironment(),
				new AndroidLocalhostEnvironment(),
				new UiTestEnvironment()
			};

			Current = environments.First(environment => environment.AcceptedEnvironmentTxtStringsLower.Contains(environmentStringLower));
		}

		/// <summary>
		/// Reading this creates the client for the selected environment, through its factory, if it
		/// is not built yet.
		/// </summary>
		public Uri BaseApiUri => DeviceCloudClientLazy.Value.BaseAddress;

		/// <summary>
		/// All web requests for this environment should go through this API client.
		/// </summary>
		public IDataAPI Api => DeviceCloudClientLazy.Value.Api;

		protected AppEnvironment()
		{ }

		public class ProdEnvironment : AppEnvironment
		{
			public override string NotificationHubName => "bridarahub";
			public override string NotificationHubConnectionString => "Endpoint=sb://notifications-ns.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<prod-shared-access-key>";
			/// <summary>
			/// Production keeps App Center integrations off for the Android startup crash
			/// described on the base property.
			/// </summary>
			public override bool EnableAppCenterIntegrations => false; // On Android, this must be false until the OneSignal extension package is resolved.  They don't work together and produce a fatal crash on startup.
			protected override Lazy<DeviceCloudClient> DeviceCloudClientLazy => new Lazy<DeviceCloudClient>(DeviceCloudClient.CreateProd);
			protected override ISet<string> AcceptedEnvironmentTxtStringsLower => new HashSet<string> { "p", "prod", "production" };
		}

		public class UatEnvironment : AppEnvironment
		{
			public override string NotificationHubName => "bridarahub";
			/// <summary>
			/// UAT uses the production notification hub name and connection string, but its own UAT
			/// API client.
			/// </summary>
			public override string NotificationHubConnectionString => "Endpoint=sb://notifications-ns.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<prod-shared-access-key>";
			public override bool EnableAppCenterIntegrations => true;
			protected override Lazy<DeviceCloudClient> DeviceCloudClientLazy => new Lazy<DeviceCloudClient>(DeviceCloudClient.CreateUat);
			protected override ISet<string> AcceptedEnvironmentTxtStringsLower => new HashSet<string> { "uat" };
		}

		public class DevEnvironment : AppEnvironment
		{
			public override string NotificationHubName => DevNotificationHubName;
			public override string NotificationHubConnectionString => DevNotificationHubConnectionString;
			public override bool EnableAppCenterIntegrations => true;
			protected override Lazy<DeviceCloudClient> DeviceCloudClientLazy => new Lazy<DeviceCloudClient>(DeviceCloudClient.CreateDev);
			protected override ISet<string> AcceptedEnvironmentTxtStringsLower => new HashSet<string> { "d", "dev", "develop", "development" };
		}

		public class LocalhostEnvironment : AppEnvironment
		{
			public override string NotificationHubName => DevNotificationHubName;
			public override string NotificationHubConnectionString => DevNotificationHubConnectionString;
			public override bool EnableAppCenterIntegrations => false;
			protected override Lazy<DeviceCloudClient> DeviceCloudClientLazy => new Lazy<DeviceCloudClient>(DeviceCloudClient.CreateLocalhost);
			protected override ISet<string> AcceptedEnvironmentTxtStringsLower => new HashSet<string> { "localhost" };
		}

		public class AndroidLocalhostEnvironment : AppEnvironment
		{
			public override string NotificationHubName => DevNotificationHubName;
			public override string NotificationHubConnectionString => DevNotificationHubConnectionString;
			public override bool EnableAppCenterIntegrations => false;
			protected override Lazy<DeviceCloudClient> DeviceCloudClientLazy => new Lazy<DeviceCloudClient>(DeviceCloudClient.CreateAndroidLocalhost);
			/// <summary>
			/// Both the joined and the spaced spelling are accepted.
			/// </summary>
			protected override ISet<string> AcceptedEnvironmentTxtStringsLower => new HashSet<string> { "androidlocalhost", "android localhost" };
		}

		public class UiTestEnvironment : AppEnvironment
		{
			public override string NotificationHubName => DevNotificationHubName;
			public override string NotificationHubConnectionString => DevNotificationHubConnectionString;
			public override bool EnableAppCenterIntegrations => false;
			/// <summary>
			/// UI tests call the dev API, but with integrations turned off.
			/// </summary>
			protected override Lazy<DeviceCloudClient> DeviceCloudClientLazy => new Lazy<DeviceCloudClient>(DeviceCloudClient.CreateDev);
			protected override ISet<string> AcceptedEnvironmentTxtStringsLower => new HashSet<string> { "uitest" };
		}
	}
}
