using System;
using BridaRa.ViewModels;
using Xamarin.Forms;

namespace BridaRa
{
	public class MemoryModeConverter : IValueConverter
	{
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The text to be shown on the WrapMode switch.
		/// 
		/// If the wrap mode is NOW (stop when memory full) then the text should be
		/// asking if you want to wrap when memory is full.
		/// 
		/// The value (current state) should allways be the opposite of what your text is 
		/// asking for. 
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The label offers the opposite of the current mode. StopWhenMemoryFull shows the
			// wrap option, and every other mode shows the stop option.
			if (((MemoryMode)value) == MemoryMode.StopWhenMemoryFull)
				return "Wrap when memory full";

			return "Stop when memory full";
		}
	}
}
