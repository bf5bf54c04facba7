// Stand-in for nexus.core (nexus.core.logging), the logging ble.net ships with.
using System.Diagnostics;

namespace nexus.core.logging
{
    public static class Log
    {
        public static void Trace(string message, params object[] args)
        {
            Debug.WriteLine(args == null || args.Length == 0 ? message : string.Format(message, args));
        }
    }
}
