using System;
using Common.Xamarin.Device.Channel;
using DeviceCloud.Domain;
using BridaRa.Helper;
using Xamarin.Forms;

namespace BridaRa
{
	public class AlarmStateToColorConverter : IValueConverter
	{
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Determines the color of unit for channel's last reading
		/// </summary>
		/// <param name="value">ChannelState object</param>
		/// <returns>"#FF7042" (orange) when there is no reading or the channel is in a Hi2 or IP alarm, otherwise "#8DC63F" (green). Grey when the value is not a channel state.</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Orange is used when there is no reading ("--") or the alarm is Hi2 or IP. Other view
			// models get green, and anything else gets the app's active grey.
			if (value is ChannelStateViewModel channelVM)
			{
				if (channelVM.Reading == "--" || channelVM.AlarmState == AlarmState.Hi2 || channelVM.AlarmState == AlarmState.IP)
					return AppStyles.Orange;
				return AppStyles.Green;
			}

			return AppStyles.FormsTextGreyActive; //grey
		}
	}
}
