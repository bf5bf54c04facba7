using System;
using BridaRa.Helper;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Colours a graph span label: blue when its span is selected, light grey otherwise.
	/// </summary>
	public class GraphButtonConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value is bool selected && selected ? AppStyles.Blue : AppStyles.LightGreyInactive;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
