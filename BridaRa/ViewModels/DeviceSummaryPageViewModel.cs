/*
 * Loads one device's channel summary from the data service and shapes it into grouped rows for
 * display. Navigating to the page runs RefreshCommand, which calls DoRefresh. Unless IsBusy is
 * already set, LoadSummaryData fetches the channel details and all device settings, and keeps the
 * settings that match this device. It then builds five summary groups through
 * ToDeviceSummaryItems: current, maximum, minimum, kinetic mean and time in alarm. GetColor reads
 * the filtered settings field, so that field must be assigned before the items are enumerated.
 * Grouping pairs a key with an observable collection of items for grouped list binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Common.Xamarin.Device;
using Common.Xamarin.Utils;
using DeviceCloud.Domain;
using Refit;
using BridaRa.Helper;
using BridaRa.Models;
using BridaRa.Services;
using Xamarin.Forms;

namespace BridaRa.ViewModels
{
	public class DeviceSummaryPageViewModel : BaseViewModel, IRefreshData
	{
		/// <summary>
		/// Settings for this device's named channels, replaced on each successful load and read by
		/// GetColor while readings are coloured; it is null until the first load gets past the null
		/// check.
		/// </summary>
		private List<DeviceSettingVm> _channelSettings;
		private readonly DeviceViewModel _device;
		private readonly IDataService _dataService;
		private readonly IUserDialogs _dialogService;
		private ObservableCollection<Grouping<string, DeviceSummaryItem>> _summaryItems;
		private DeviceSummaryItem _currentReading;
		private List<DeviceSummaryItem> _allReadingsButCurrent;
		private bool _loadingInProgress;
		private bool _errorLoadingData;

		public Command RefreshCommand { get; }

		public DeviceSummaryPageViewModel(DeviceViewModel device, IUserDialogs dialogService, IDataService dataService)
		{
			_device = device;
			_dataService = dataService;
			_dialogService = dialogService;

			// Every refresh goes through DoRefresh, which ignores the request while IsBusy is set.
			RefreshCommand = new Command(DoRefresh);
		}

		/// <summary>
		/// Gets or sets the list of <see cref="DeviceSummaryItem"/>s of the device, grouped by the <see cref="DeviceSummaryItem.SummaryName"/> property.
		/// </summary>
		public ObservableCollection<Grouping<string, DeviceSummaryItem>> SummaryItems
		{
			get => _summaryItems;
			set => SetProperty(ref _summaryItems, value);
		}

		/// <summary>
		/// Gets or sets the current reading of the device. It is the <see cref="DeviceSummaryItem"/>, with the name specified in the <see cref="StringResources.Current"/> resource key.
		/// </summary>
		public DeviceSummaryItem CurrentReading
		{
			get => _currentReading;
			set => SetProperty(ref _currentReading, value);
		}

		/// <summary>
		/// Gets or sets all the readings of the device. Everything but the <see cref="CurrentReading"/>.
		/// </summary>
		public List<DeviceSummaryItem> AllReadingsButCurrent
		{
			get => _allReadingsButCurrent;
			set => SetProperty(ref _allReadingsButCurrent, value);
		}

		public bool LoadingInProgress
		{
			get => _loadingInProgress;
			set => SetProperty(ref _loadingInProgress, value);
		}
		public bool ErrorLoadingData
		{
			get => _errorLoadingData;
			set => SetProperty(ref _errorLoadingData, value);
		}

		public override void OnNavigatedTo()
		{
			base.OnNavigatedTo();

			// Each navigation to the page starts a fresh load.
			RefreshCommand.Execute(null);
		}

		/// <summary>
		/// async void, so callers cannot await it; every exception is caught here and turned into
		/// ErrorLoadingData instead of propagating.
		/// </summary>
		private async void LoadSummaryData(string serialNumber)
		{
			try
			{
				IsBusy = true;
				ErrorLoadingData = false;
				LoadingInProgress = true;

				IReadOnlyCollection<ChannelDetailVm> sensors;
				IReadOnlyCollection<DeviceSettingVm> channelSettings;

				// The loading dialog covers both requests and is disposed when they finish or when
				// one of them throws.
				using (_dialogService.Loading())
				{
					sensors = await _dataService.GetDeviceSummary(serialNumber);
					channelSettings = await _dataService.GetAllDeviceSettings();
				}

				// A null result from either request ends the load without setting ErrorLoadingData
				// and keeps the previous items; finally still clears both busy flags.
				if (sensors == null || channelSettings == null)
				{
					return;
				}

				// Spaces are stripped from each stored serial number but not from the requested
				// one, so a stored "AB 12" matches a requested "AB12". Settings without a channel
				// name are dropped because GetColor matches by name.
				_channelSettings = channelSettings.Where(x => x.SerialNumber.Replace(" ", "") == serialNumber && x.ChannelName != null).ToList();

				// ToList runs the lazy iterator here, after _channelSettings is assigned, because
				// GetColor inside it reads that field. GroupBy keeps first-seen order, so the
				// groups stay in the order the iterator yields them.
				var list = ToDeviceSummaryItems(sensors)
					.ToList()
					.GroupBy(dev => dev.SummaryName)
					.Select(devicesGroup => new Grouping<string, DeviceSummaryItem>(devicesGroup.Key, devicesGroup)).ToList();

				SummaryItems = new ObservableCollection<Grouping<string, DeviceSummaryItem>>(list);

				// Setting up the CurrentReading and AllReadingsButCurrent properties.
				CurrentReading = list.SelectMany(arg => arg).Where(arg => arg.SummaryName == StringResources.Current).ToList()[0];
				// Flattens the other four groups. CurrentReading above takes element [0] of the
				// current items, which ToDeviceSummaryItems always yields once.
				AllReadingsButCurrent = list.SelectMany(arg => arg).Where(arg => arg.SummaryName != StringResources.Current).ToList();
			}
			catch (Exception)
			{
				// Any exception, including a failed request, marks the page as failed and keeps
				// the items already shown.
				ErrorLoadingData = true;
			}
			finally
			{
				IsBusy = false;
				LoadingInProgress = false;
			}
		}

		/// <summary>
		/// Lazy iterator yielding five items in fixed order, each holding one ChannelSummaryItem
		/// per channel, so channels is walked once per group. "--" marks a missing value and is
		/// shown without a unit; any other value gets the unit label appended, so "21.5" with "°C"
		/// becomes "21.5°C".
		/// </summary>
		private IEnumerable<DeviceSummaryItem> ToDeviceSummaryItems(IReadOnlyCollection<ChannelDetailVm> channels)
		{
			var current = new DeviceSummaryItem
			{
				SummaryName = StringResources.Current,
				Channels = new ObservableCollection<ChannelSummaryItem>()
			};

			foreach (var channel in channels)
			{
				var channelSummaryItem = new ChannelSummaryItem
				{
					Reading30 =
					{
						Text = channel.Current != "--" ? $"{channel.Current}{channel.UnitLabel}" : channel.Current
					},
					ChannelName = channel.Name
				};
				// The current group fills only Reading30. Color is set after the initializer
				// because it reads ChannelName from the new item.
				channelSummaryItem.Reading30.Color = GetColor(channel.Current, channelSummaryItem.ChannelName); channelSummaryItem.SummaryName = StringResources.Current;
				current.Channels.Add(channelSummaryItem);
			}

			yield return current;

			var max = new DeviceSummaryItem
			{
				SummaryName = StringResources.Maximum,
				Channels = new ObservableCollection<ChannelSummaryItem>()
			};

			// Reading24 holds the 24-hour value and Reading30 the 30-day value; the minimum and
			// kinetic-mean groups use the same layout.
			foreach (var channel in channels)
			{
				var channelSummaryItem = new ChannelSummaryItem
				{
					Reading24 =
					{
						Text = channel.Max24Hour != "--" ? $"{channel.Max24Hour}{channel.UnitLabel}" : channel.Max24Hour, Color = GetColor(channel.Max24Hour, channel.Name)
					},
					Reading30 =
					{
						Text = channel.Max30Day != "--" ? $"{channel.Max30Day}{channel.UnitLabel}" : channel.Max30Day, Color = GetColor(channel.Max30Day, channel.Name)
					},
					ChannelName = channel.Name,
					SummaryName = StringResources.Maximum
				};
				max.Channels.Add(channelSummaryItem);
			}

			yield return max;

			var min = new DeviceSummaryItem
			{
				SummaryName = StringResources.Minimum,
				Channels = new ObservableCollection<ChannelSummaryItem>()
			};

			foreach (var channel in channels)
			{
				var channelSummaryItem = new ChannelSummaryItem
				{
					Reading24 =
					{
						Text = channel.Min24Hour != "--" ? $"{channel.Min24Hour}{channel.UnitLabel}" : channel.Min24Hour,
						Color = GetColor(channel.Min24Hour, channel.Name)
					},
					Reading30 =
					{
						Text = channel.Min30Day != "--" ? $"{channel.Min30Day}{channel.UnitLabel}" : channel.Min30Day,
						Color = GetColor(channel.Min30Day, channel.Name)
					},
					SummaryName = StringResources.Minimum,
					ChannelName = channel.Name,
				};
				min.Channels.Add(channelSummaryItem);
			}

			yield return min;

			var mkt = new DeviceSummaryItem
			{
				SummaryName = StringResources.KineticMean,
				Channels = new ObservableCollection<ChannelSummaryItem>()
			};

			foreach (var channel in channels)
			{
				// Kinetic-mean values may also be "N/A", which, like "--", is shown as is without
				// a unit; GetColor gives both green because neither parses as a number.
				var channelSummaryItem = new ChannelSummaryItem
				{
					Reading24 =
					{
						Text = channel.Mkt24Hour != "--" && channel.Mkt24Hour != "N/A" ? $"{channel.Mkt24Hour}{channel.UnitLabel}" : channel.Mkt24Hour, Color = GetColor(channel.Mkt24Hour, channel.Name)
					},
					Reading30 =
					{
						Text = channel.Mkt30Day != "--" && channel.Mkt30Day != "N/A" ? $"{channel.Mkt30Day}{channel.UnitLabel}" : channel.Mkt30Day, Color = GetColor(channel.Mkt30Day, channel.Name)
					},
					ChannelName = channel.Name,
					SummaryName = StringResources.KineticMean
				};
				mkt.Channels.Add(channelSummaryItem);
			}

			yield return mkt;

			var til = new DeviceSummaryItem
			{
				SummaryName = StringResources.TimeInAlarm,
				Channels = new ObservableCollection<ChannelSummaryItem>()
			};

			foreach (var channel in channels)
			{
				// Time-in-alarm text comes from FormatDateString and always uses the grey text
				// colour rather than limit-based colouring.
				var channelSummaryItem = new ChannelSummaryItem
				{
					Reading24 =
					{
						Text = FormatDateString(channel.TimeInAlarm24Hour), Color = AppStyles.FormsTextGreyActive
					},
					Reading30 =
					{
						Text = FormatDateString(channel.TimeInAlarm30Day), Color = AppStyles.FormsTextGreyActive
					},
					ChannelName = channel.Name,
					SummaryName = StringResources.TimeInAlarm
				};
				til.Channels.Add(channelSummaryItem);
			}

			yield return til;
		}

		/// <summary>
		/// Turns a TimeSpan string into compact text and drops zero parts. "1.02:00:30" gives "1d
		/// 2h " with a trailing space and the seconds ignored, "00:45:00" gives "45m", and
		/// "00:00:30" gives "0m". Null, whitespace, "--" or unparsable input returns "--".
		/// </summary>
		private string FormatDateString(string inString)
		{
			if (string.IsNullOrWhiteSpace(inString) || inString == "--")
			{
				return "--";
			}

			try
			{
				var returnString = string.Empty;

				// Parse throws on malformed text, which the catch turns into "--". A negative span
				// has no positive parts and ends up as "0m".
				var time = TimeSpan.Parse(inString);

				if (time.Days > 0)
				{
					returnString = time.Days + "d ";
				}
				if (time.Hours > 0)
				{
					returnString += time.Hours + "h ";
				}
				if (time.Minutes > 0)
				{
					returnString += time.Minutes + "m";
				}

				if (string.IsNullOrEmpty(returnString))
				{
					returnString = "0m";
				}

				return returnString;
			}
			catch (Exception)
			{
				return "--";
			}
		}

		/// <summary>
		/// Returns green unless the reading parses as a double and falls outside this channel's
		/// setting Min–Max, in which case it returns orange. For example, 9 against Min 2 and Max 8
		/// is orange, while 8 stays green because both bounds count as inside. Text such as "--"
		/// stays green.
		/// </summary>
		private Color GetColor(string reading, string channelName)
		{
			var result = AppStyles.FormsGreen;

			if (!double.TryParse(reading, out var doubleResult))
			{
				return result;
			}

			// A channel without a setting has no limits to check against.
			var setting = _channelSettings.FirstOrDefault(x => x.ChannelName == channelName);

			if (setting != null && (doubleResult < setting.Min || doubleResult > setting.Max))
			{
				result = AppStyles.FormsOrange;
			}

			return result;
		}

		private void DoRefresh()
		{
			// Blocks overlapping loads: LoadSummaryData sets IsBusy before its first await, so a
			// repeated command during a load returns here.
			if (IsBusy)
			{
				return;
			}

			LoadSummaryData(_device.SerialNumber);
		}

		/// <summary>
		/// Explicit interface member that forwards to the base view model's IsBusy, so refresh
		/// callers share one flag.
		/// </summary>
		bool IRefreshData.IsBusy
		{
			get => IsBusy;
			set => IsBusy = value;
		}
	}

	/// <summary>
	/// Observable collection tagged with a key, such as a summary name, used as one group of a
	/// grouped list. The constructor adds through the protected Items list, so no change
	/// notifications are raised while it fills.
	/// </summary>
	public class Grouping<K, T> : ObservableCollection<T>
	{
		public K Key { get; private set; }

		public Grouping(K key, IEnumerable<T> items)
		{
			Key = key;
			foreach (var item in items)
			{
				Items.Add(item);
			}
		}
	}
}
