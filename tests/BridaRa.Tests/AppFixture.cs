using System;
using System.IO;
using System.Linq;
using DeviceCloudServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PhoneHost;
using Xunit;

// One phone per process (Xamarin.Forms statics): every phone test runs in the "Phone" collection, one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BridaRa.Tests
{
    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>
    /// The server stand-in in-process on http://localhost:5000 (what Environment.txt "localhost" selects),
    /// HOME in a temp folder (saved credentials), and the phone started as MainActivity starts it.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public AppFixture()
        {
            Home = Path.Combine(Path.GetTempPath(), "bridara-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Server = StartServer();
            Phone = Phone.Start(TextWriter.Null);
        }

        // Other runs on this machine may hold the port for a while: wait for it up to a minute.
        private static WebApplication StartServer()
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return ServerHost.Start();
                }
                catch (IOException) when (attempt < 60)
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        public string Home { get; }

        public WebApplication Server { get; }

        /// <summary>The server's state: what the app sent ends up here.</summary>
        public CloudState Cloud => Server.Services.GetRequiredService<CloudState>();

        public Phone Phone { get; private set; }

        /// <summary>Who is signed in now (null on the login page).</summary>
        public string User { get; private set; }

        /// <summary>A new start of the app (as after closing it), with the same HOME and server.</summary>
        public string Restart()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetIn(new StringReader(""));
            Console.SetOut(output);
            try
            {
                Phone = Phone.Start(TextWriter.Null);
            }
            finally
            {
                Console.SetOut(console);
            }
            User = Phone.Capture().Page is Views.LoginPageXaml ? null : User;
            return output.ToString();
        }

        /// <summary>
        /// Runs one phone command; dialogs read the given answers (then end of input = cancel).
        /// Returns the command's result, the device events and what dialogs printed.
        /// </summary>
        public string Try(string command, params string[] answers)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetIn(new StringReader(string.Join("\n", answers) + (answers.Length > 0 ? "\n" : "")));
            Console.SetOut(output);
            try
            {
                var result = Phone.Execute(command);
                return result + Environment.NewLine + output;
            }
            finally
            {
                Console.SetOut(console);
                Console.SetIn(new StringReader(""));
            }
        }

        /// <summary>Try, asserting the screen had what the command names.</summary>
        public string Do(string command, params string[] answers)
        {
            var result = Try(command, answers);
            Assert.False(result.StartsWith("error:"), command + " -> " + result + Environment.NewLine + Phone.Render());
            return result;
        }

        /// <summary>Signs in through the login page (logging out first if someone else is signed in).</summary>
        public string SignIn(string user = "admin", string password = null)
        {
            if (User == user)
                return "";
            if (User != null)
                Logout();
            Do("type EmailEntry " + user);
            Do("type PasswordEntry " + (password ?? (user == "admin" ? "Admin123!" : user == "user" ? "User123!" : "Other123!")));
            var result = Do("tap SignInButton");
            if (!(Phone.Capture().Page is Views.LoginPageXaml))
                User = user;
            return result;
        }

        /// <summary>Logout from the menu.</summary>
        public string Logout()
        {
            var result = Do("tap Logout");
            User = null;
            return result;
        }

        /// <summary>Signs in (if needed) and opens a menu entry by its x:Name (Devices, Users, Reports, ...).</summary>
        public string Open(string menu, string user = "admin")
        {
            SignIn(user);
            return Do("tap " + menu);
        }

        /// <summary>The page on screen.</summary>
        public Xamarin.Forms.Page Page => Phone.Capture().Page;

        /// <summary>The view model of the page on screen.</summary>
        public T ViewModel<T>() where T : class => Phone.Invoke(() => Page.BindingContext as T);

        /// <summary>The screen as text.</summary>
        public string Screen => Phone.Render();

        public void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
