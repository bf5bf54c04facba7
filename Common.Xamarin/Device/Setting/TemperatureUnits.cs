using System;

namespace Common.Xamarin.Device.Setting
{
    /// <summary>
    /// Celsius/Fahrenheit conversions, rounded to one decimal with halves away from zero, and how a
    /// unit label names a temperature unit ("C", "°C", "F", "°F").
    /// </summary>
    internal static class TemperatureUnits
    {
        public static double FahrenheitToCelsius(double fahrenheit)
        {
            return Math.Round(5d * (fahrenheit - 32d) / 9d, 1, MidpointRounding.AwayFromZero);
        }

        public static double CelsiusToFahrenheit(double celsius)
        {
            return Math.Round(1.8 * celsius + 32, 1, MidpointRounding.AwayFromZero);
        }

        public static bool IsFahrenheit(string unitLabel)
        {
            return unitLabel != null && unitLabel.Trim().TrimStart('°').Equals("F", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsCelsius(string unitLabel)
        {
            return unitLabel != null && unitLabel.Trim().TrimStart('°').Equals("C", StringComparison.OrdinalIgnoreCase);
        }
    }
}
