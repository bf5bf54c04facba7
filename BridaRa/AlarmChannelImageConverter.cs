/*
 * Turns a bound alarm state into a one-character icon string for a channel header panel, or into
 * null when no icon applies.
 */
using System;
using Common.Xamarin.Device.Channel;
using DeviceCloud.Domain;
using Xamarin.Forms;

namespace BridaRa
{
    public class AlarmChannelImageConverter : IValueConverter
    {
        /// <summary>
        /// Converts alarm state into icons to display for Channel header panel.
        /// </summary>
        /// <param name="value">Alarm State. </param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
		
            // The value must be a boxed AlarmState, and a null value makes this unboxing cast
            // throw.
            switch ((AlarmState)value)
            {
                // Eight states each get their own private-use code point, so the glyph shown
                // depends on the font of the bound view.
                case AlarmState.Hi1:
                    return "\uf6ac";
                case AlarmState.Hi2:
                    return "\uf769";
                case AlarmState.IP:
                    return "\uf76b"; 
                case AlarmState.Lo1:
                    return "\uf377";
                case AlarmState.Normal:
                    return "\uf00c";
                case AlarmState.StartPending:
                    return "\uf1eb";
                case AlarmState.Complete:
                    return "\uf013";
                case AlarmState.AlarmAccepted:
                    return "\uf14a";
                // Unknown, AlarmTooShort, Lo2, SensorFault, TimeGap and any unnamed value all
                // return null, so no icon character is supplied.
                case AlarmState.Unknown:
                case AlarmState.AlarmTooShort:
                case AlarmState.Lo2:
                case AlarmState.SensorFault:
                case AlarmState.TimeGap:
                    return null; // No Icons
                default:
					return null;
            }
        }

        /// <summary>
        /// Only one-way binding is supported, and a write-back throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
