/*
 * Turns an AlarmState bound in XAML into its display name for a label; converting back is not
 * supported and throws.
 */
using System;
using DeviceCloud.Domain;
using BridaRa.Helper;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Shows an alarm state by its name from Extensions.GetName.
	/// </summary>
	public class AlarmStateTextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is AlarmState alarmState)
				return alarmState.GetName();
			// Null or any value that is not an AlarmState gives an empty label instead of an
			// error.
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
