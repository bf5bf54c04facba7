// Stand-in for the device cloud: starts ServerHost on http://localhost:5000 (or the address given as
// the first argument) and runs until stopped.
using Microsoft.Extensions.Hosting;

namespace DeviceCloudServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = ServerHost.Start(args.Length > 0 ? args[0] : "http://localhost:5000");
            System.Console.WriteLine("[cloud] device cloud stand-in listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }
}
