using System;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Turns a selection flag into the checked or unchecked option image.
	/// </summary>
	public class RadioButtonSelectionConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return ImageSource.FromFile(value is bool selected && selected ? "checked.png" : "unchecked.png");
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
