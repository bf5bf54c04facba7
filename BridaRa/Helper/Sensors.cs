/*
 * Holds two static sensor key strings shared across the app.
 */
namespace BridaRa.Helper
{
    public static class Sensors
    {
        public static string Sensor1 = "sensor1";
        public static string Sensor2 = "sensor2";
    }
}
