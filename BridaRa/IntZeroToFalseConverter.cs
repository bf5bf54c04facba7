using System;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Turns a count into a visibility flag: zero gives false, any other number true.
	/// </summary>
	public class IntZeroToFalseConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value is int count && count != 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
