/*
 * Maps a start mode to a fixed English label for display, and conversion back is not supported.
 */
using System;
using BridaRa.ViewModels;
using Xamarin.Forms;

namespace BridaRa
{
	public class StartModeConverter : IValueConverter
	{
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value makes the unboxing cast throw. Undefined and any unnamed value both
			// yield "Unknown".
			switch ((StartMode)value)
			{
				case StartMode.ImmediateStart:
					return "Immediate Start";
				case StartMode.PushButtonStart:
					return "Push Button Start";
				case StartMode.DelayedTimeStart:
					return "Delayed Time Start";
				case StartMode.Undefined:
					return "Unknown";
				default:
					return "Unknown";
			}
		}
	}
}
