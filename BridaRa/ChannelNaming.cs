using System;
using Xamarin.Forms;

namespace BridaRa
{
	/// <summary>
	/// Converter is unparameterized. You don't pass in a parameter. 
	/// It takes values such as:  sensor1  (which is used for binding data to device channels), and
	/// converts it to (2)  for display purposes.  A channel name is an alphanumaric between 2-16 characters.  
	/// The data structure used to hold a channel's data to display requires a name thta is filled by the sensor number.  
	/// This converter is to gives a number to go along with the channel name.
	/// </summary>
	public class ChannelNumberNamingConverter : IValueConverter
	{
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value throws here.
			var name = value.ToString();
			// Only the last character is kept, and it is returned as a char, not a string.
			// "sensor1" gives '1', and "sensor12" gives '2'. Names not starting with "sensor" pass
			// through unchanged.
			if (name.StartsWith("sensor"))
				return name[name.Length - 1];
			return name;
		}
	}
	
	
	/// <summary>
	/// Converts channel naming to one with spaces cmming off the channel1
	/// </summary>
	public class SensorToChannelNamingConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var result = value.ToString();
			// Uses the same last-character rule: "sensor3" gives "Channel 3".
			if (result.StartsWith("sensor"))
				return "Channel " + result[result.Length - 1];
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
