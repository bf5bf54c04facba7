/*
 * Builds display text by appending a channel's unit label directly to its reading, with no
 * separator.
 */
using System;
using Common.Xamarin.Device.Channel;
using Xamarin.Forms;

namespace BridaRa
{
	public class AttachUnitLabelToReadingConverter : IValueConverter
	{
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is ChannelStateViewModel channelStateViewModel)
			{
				return channelStateViewModel.Reading + channelStateViewModel.UnitLabel;
			}
			// Any value that is not a ChannelStateViewModel, null included, yields an empty
			// string.
			return "";
		}
	}
}
