using System;
using System.Collections;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Gives a top margin that centres a list of channel rows (about 40 high each) in the 100 high
	/// summary row: one channel 30, two 10, more none.
	/// </summary>
	public class ChannelsCountToMarginConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var count = (value as ICollection)?.Count ?? 0;
			return new Thickness(0, Math.Max(0, (100 - count * 40) / 2), 0, 0);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
