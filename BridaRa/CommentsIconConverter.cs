using System;
using Common.Xamarin.Device.Alarm;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Gives the icon-font comment glyph for an alarm that has comments, and nothing otherwise.
	/// </summary>
	public class CommentsIconConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is DeviceAlarmViewModel deviceAlarm && deviceAlarm.CommentThread?.Count > 0)
				return "\uf075";
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
