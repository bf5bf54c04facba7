using System;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Negates a bool, e.g. to show a view only while IsBusy is false.
	/// </summary>
	public class InverseBooleanValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !(value is bool b && b);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !(value is bool b && b);
		}
	}
}
