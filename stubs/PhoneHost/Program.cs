// Stand-in for the phone: boots the app as its MainActivity would and runs it on a text screen, reading
// typed commands (tap, type, pick, row, scroll, back, push, quit) from standard input.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var input = new InputReader(Console.In);
            Console.SetIn(input);
            var phone = Phone.Start(Console.Out);
            var events = phone.DeviceEvents();
            if (events.Length > 0)
                Console.WriteLine(events);
            phone.Run(input);
            return 0;
        }
    }
}
