/*
 * Turns a logging interval into the matching StringResources text for display, in one direction
 * only.
 */
using System;
using Xamarin.Forms;
using Common.Xamarin.Device;

namespace BridaRa
{
	public class LoggingIntervalToTextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The type check fails for null or for other types, and the switch handles only Five,
			// Ten, Fifteen and Thirty. All other cases fall through to an empty string.
			if (value is LoggingInterval loggingInterval)
				switch (loggingInterval)
				{
					case LoggingInterval.Five:
						return StringResources.FiveMinutes;
					case LoggingInterval.Ten:
						return StringResources.TenMinutes;
					case LoggingInterval.Fifteen:
						return StringResources.FifteenMinutes;
					case LoggingInterval.Thirty:
						return StringResources.ThirtyMinutes;
				}

			return string.Empty; //unknown;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
