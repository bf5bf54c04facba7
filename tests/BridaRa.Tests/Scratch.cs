using System;
using System.IO;
using Xunit;
using Xunit.Abstractions;

namespace BridaRa.Tests
{
    [Collection("Phone")]
    public class Scratch
    {
        readonly AppFixture f;
        public Scratch(AppFixture f) { this.f = f; }

        [Fact]
        public void Explore()
        {
            var log = new StringWriter();
            var script = File.ReadAllLines("/tmp/tests_scratch/script.txt");
            EventHandler<System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs> h = (s, e) => { lock (log) log.WriteLine("[first chance] " + e.Exception.GetType().Name + ": " + e.Exception.Message + " @ " + new System.Diagnostics.StackTrace(1, true).ToString().Split('\n')[0]); };
            AppDomain.CurrentDomain.FirstChanceException += h;
            foreach (var line in script)
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                var parts = line.Split(" || ");
                string r;
                if (parts[0] == "signin") r = f.SignIn(parts.Length > 1 ? parts[1] : "admin");
                else if (parts[0] == "restart") r = f.Restart();
                else r = f.Try(parts[0], parts[1..]);
                lock (log) log.WriteLine("> " + line + "\n" + r + "\n" + f.Screen);
            }
            AppDomain.CurrentDomain.FirstChanceException -= h;
            File.WriteAllText("/tmp/tests_scratch/out.txt", log.ToString());
        }
    }
}
