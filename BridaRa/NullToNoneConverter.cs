using System;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Shows "None" for a name that is not set.
	/// </summary>
	public class NullToNoneConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value ?? StringResources.None;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
