/*
 * Formats a bound timestamp for display, and shows StringResources.UpdatedDate instead when the
 * time is DateTime.MinValue.
 */
using System;
using Xamarin.Forms;

namespace BridaRa
{
    public class PointTimeStampConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime time = (DateTime)value;
			if(time == DateTime.MinValue)
			{
				return StringResources.UpdatedDate;
			}
            // The am/pm designator is lowercased and joined without a space, so under an English
            // current culture a time of 14:05 ends in "2:05pm".
            return time.ToString("MMM d, yyyy - h:mm") + time.ToString("tt").ToLower();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
