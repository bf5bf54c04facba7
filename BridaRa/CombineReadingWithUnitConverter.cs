using System;
using Common.Xamarin.Device.Channel;
using BridaRa.Helper;
using Xamarin.Forms;

namespace BridaRa
{
	public class CombineReadingWithUnitConverter : IValueConverter
	{
		/// <summary>
		/// This shouldn't be used!!  
		/// What this does is combine the string value of a sensor reading along with its units should it be applicable. 
		/// ie 33 + C = 33 C.  
		/// Use this datapoint extension method only for market displayed to users such as maps.
		/// For console readings use the UnitLabel and Reading individually.  
		/// The Console does not need the unit and value combined.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var stateViewModel = value as ChannelStateViewModel;
			
			if (stateViewModel == null)
			{
				return "";
			}

			// A missing reading is shown alone, without the unit. Null or a non-view-model value
			// gives an empty string.
			if (stateViewModel.Reading == "--")
			{
				return stateViewModel.Reading;
			}
			
			return stateViewModel.Reading + stateViewModel.UnitLabel;

		}
	}
}
