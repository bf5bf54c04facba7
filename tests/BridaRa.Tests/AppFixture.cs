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
            // A dialog reading the test host's own standard input would wait forever: end of input = cancel.
            Console.SetIn(new StringReader(""));
            Server = StartServer();
            Restart();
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
            var result = Capture(() =>
            {
                Phone = Phone.Start(TextWriter.Null);
                return "";
            }, new string[0]);
            if (Page is Views.LoginPageXaml)
                User = null;
            return result;
        }

        /// <summary>
        /// Runs one phone command; dialogs read the given answers (then end of input = cancel).
        /// Returns the command's result, the device events and what dialogs printed.
        /// </summary>
        public string Try(string command, params string[] answers) => Capture(() => Phone.Execute(command), answers);

        /// <summary>Runs action on the phone's main thread (e.g. a view model's command), waits for the app, returns what dialogs printed.</summary>
        public string Act(Action action, params string[] answers) => Capture(() =>
        {
            Phone.Loop.MarkWorkStart();
            Phone.Invoke(action);
            Phone.WaitForIdle();
            return "";
        }, answers);

        private string Capture(Func<string> run, string[] answers)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetIn(new StringReader(string.Join("\n", answers) + (answers.Length > 0 ? "\n" : "")));
            Console.SetOut(output);
            try
            {
                var result = run();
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

        /// <summary>Signs in through the login page with the seeded password (logging out first if someone else is signed in).</summary>
        public string SignIn(string user = "admin", string password = null)
        {
            if (User == user && !(Page is Views.LoginPageXaml))
                return "";
            SignOut();
            Do("type EmailEntry " + user);
            Do("type PasswordEntry " + (password ?? Cloud.Users.First(u => u.User.UserName == user).Password));
            var result = Do("tap SignInButton");
            Assert.False(Page is Views.LoginPageXaml, "sign-in as " + user + " failed: " + result);
            User = user;
            return result;
        }

        /// <summary>Logout from the menu.</summary>
        public string Logout()
        {
            var result = Do("tap Button_GoToLogout");
            User = null;
            return result;
        }

        /// <summary>Back on the login page with no saved credentials.</summary>
        public void SignOut()
        {
            if (!(Page is Views.LoginPageXaml))
                Logout();
        }

        /// <summary>The rows a list on screen shows (Item = the row's object).</summary>
        public System.Collections.Generic.List<ScreenItem> Rows(string list) =>
            Phone.Capture().Items.Where(i => i.Kind == "row" && i.List != null && (i.List.StyleId == list || i.List.AutomationId == list)).ToList();

        /// <summary>The index of the first row of list whose text contains text.</summary>
        public int RowOf(string list, string text) => Rows(list).First(r => r.Text.Contains(text)).Index;

        /// <summary>A private field of one of the app's objects (services the pages hold).</summary>
        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);

        /// <summary>The cloud API as the app calls it, with a token of the given seeded user.</summary>
        public Common.DeviceCloud.APIClient.IDataAPI Api => Common.DeviceCloud.APIClient.DeviceCloudClient.CreateLocalhost().Api;

        public string Token(string user = "admin") => Api.GetToken(new System.Collections.Generic.Dictionary<string, string>
        {
            { "grant_type", "password" }, { "username", user }, { "password", Cloud.Users.First(u => u.User.UserName == user).Password }
        }).GetAwaiter().GetResult().AccessToken;

        /// <summary>A factory serial/key pair of the model not yet registered; AddDeviceViewModel verifies only 9-character serials and keys.</summary>
        public static FactoryEntry FreeFactoryPair(CloudState cloud, long modelId)
        {
            var free = cloud.Factory.Where(e => e.DeviceModelId == modelId && cloud.Devices.All(d => d.Device.SerialNumber != e.SerialNumber)).ToList();
            Assert.True(free.Any(e => e.SerialNumber.Length == 9 && e.DeviceKey.Length == 9),
                "the server has no free 9-character serial/key pair of model " + modelId + ": " + string.Join(", ", free.Select(e => e.SerialNumber + "/" + e.DeviceKey)));
            return free.First(e => e.SerialNumber.Length == 9 && e.DeviceKey.Length == 9);
        }

        /// <summary>A deep copy of a cloud record.</summary>
        public static T Copy<T>(T record) =>
            System.Text.Json.JsonSerializer.Deserialize<T>(System.Text.Json.JsonSerializer.Serialize(record, CloudState.Json), CloudState.Json);

        /// <summary>Puts a cloud record back as it was when the returned object is disposed (tests share the server).</summary>
        public IDisposable Keep<T>(T record, Action<T, T> restore) where T : class
        {
            var copy = Copy(record);
            return new Undo(() => { lock (Cloud.Lock) restore(record, copy); });
        }

        private sealed class Undo : IDisposable
        {
            private readonly Action _undo;
            public Undo(Action undo) { _undo = undo; }
            public void Dispose() => _undo();
        }

        /// <summary>Signs in (if needed) and opens a menu entry by its x:Name (Devices, InactiveDevices, TripsGo, Locations, Users, Reports, About, ...).</summary>
        public string Open(string menu, string user = "admin", params string[] answers)
        {
            SignIn(user);
            var menuPage = (Xamarin.Forms.MasterDetailPage)Phone.Application.MainPage;
            return Do("tap " + Phone.Invoke(() => ((Xamarin.Forms.View)menuPage.FindByName(menu)).AutomationId), answers);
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
