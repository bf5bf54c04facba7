/*
 * Formats a bound number as a whole-percent label for one-way binding.
 */
using System;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Shows a 0-100 value as a whole percent, e.g. 87.4 gives "87%".
	/// </summary>
	public class BatteryValueToPercentConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
				return string.Empty;
			return $"{System.Convert.ToDouble(value):0}%";
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
