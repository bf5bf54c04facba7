/*
 * Maps a stop mode to one of two fixed English labels for display.
 */
using System;
using BridaRa.ViewModels;
using Xamarin.Forms;

namespace BridaRa
{
	public class StopModeConverter : IValueConverter
	{
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any value other than NeverStop, including unnamed ones, gets the push-button label,
			// and a null value makes the cast throw.
			if (((StopMode)value) == StopMode.NeverStop)
				return "Never Stop";

			return "Push Button Stop ";
		}
	}
}
