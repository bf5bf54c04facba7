// Stand-in for nexus.core (nexus.core.logging), the logging ble.net ships with.
using System.Diagnostics;

namespace nexus.core.logging
{
    public static class Log
    {
        public static void Trace(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
