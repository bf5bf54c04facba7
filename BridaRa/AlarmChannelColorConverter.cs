/*
 * Maps a bound alarm state to a color name string for a header panel, in one direction only.
 */
using System;
using Common.Xamarin.Device.Channel;
using DeviceCloud.Domain;
using Xamarin.Forms;
using BridaRa;

namespace BridaRa
{
    public class AlarmChannelColorConverter : IValueConverter
    {
        /// <summary>
        /// Converts alarm state into color to display on header panel.
        /// </summary>
        /// <param name="value">Alarm State. </param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // The value must be a boxed AlarmState. A null value makes this unboxing cast throw
            // instead of reaching the default branch.
            switch ((AlarmState)value)
            {
                // Hi1, Hi2 and Lo1 give "Red", IP gives "Blue" and StartPending gives "Green".
                // Every other named state, and any unnamed value, gives "Gray".
                case AlarmState.Hi1:
                case AlarmState.Hi2:
                    return "Red";      
                case AlarmState.IP:
                    return "Blue";     
                case AlarmState.Lo1:
					return "Red";
				case AlarmState.Normal:
                    return "Gray";    
                case AlarmState.StartPending:
                    return "Green";
                case AlarmState.Unknown:
                case AlarmState.AlarmTooShort:
                case AlarmState.Lo2:
                case AlarmState.SensorFault:
                case AlarmState.TimeGap:
                case AlarmState.Complete:
                case AlarmState.AlarmAccepted:
                    return "Gray"; 
                default:
                    return "Gray";
            }
        }

        /// <summary>
        /// Reverse conversion is not supported, so a two-way binding that writes back throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
