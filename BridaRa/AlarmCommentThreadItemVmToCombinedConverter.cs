using System;
using DeviceCloud.Domain;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Joins a comment's author and time into one line, e.g. "Jane Doe - March 05 - 3:07 PM".
	/// </summary>
	public class AlarmCommentThreadItemVmToCombinedConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is AlarmCommentThreadItemVm comment)
				return $"{comment.Author} - {comment.CreatedAt:MMMM dd - h:mm tt}";
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
