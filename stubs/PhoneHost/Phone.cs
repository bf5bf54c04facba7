// Stand-in for the phone itself: its main loop, its screen as text, typed commands in place of touches and
// keys, push messages and token refreshes from Firebase, and the device state (notifications, hub
// registrations, preferences) kept by the Android stand-in. Phone.Start (MainActivity.cs) boots the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Common.Push.Droid;
using Firebase.Iid;
using Firebase.Messaging;
using WindowsAzure.Messaging;
using Application = Xamarin.Forms.Application;

namespace PhoneHost
{
    public sealed partial class Phone
    {
        private readonly List<string> _lastRegistrations = new List<string>();
        private readonly Dictionary<string, int> _lastPreferences = new Dictionary<string, int>();
        // How long a step waits at most for the app to finish its work, and how long nothing must happen before it counts as idle.
        private static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan QuietPeriod = TimeSpan.FromMilliseconds(250);

        private readonly TextWriter _output;
        private int _notificationsSeen;
        private BaseAppFirebaseMessagingService _messagingService;

        private Phone(TextWriter output)
        {
            _output = output ?? Console.Out;
            Loop = new MainLoop { ErrorOutput = _output };
            var lifecycle = new PageLifecycle();
            Loop.AfterEachItem = () => lifecycle.Update(Application);
            DeviceEvents();
        }

        /// <summary>The phone's main (UI) thread.</summary>
        public MainLoop Loop { get; }

        /// <summary>The running Xamarin.Forms application.</summary>
        public Application Application { get; private set; }

        /// <summary>The notification service of the Android stand-in (channels, posted notifications).</summary>
        public static NotificationManager NotificationManager =>
            (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

        /// <summary>Notifications posted so far, with their ids.</summary>
        public IReadOnlyList<KeyValuePair<int, Notification>> Notifications => NotificationManager.Posted;

        /// <summary>What the notification hubs hold.</summary>
        public IReadOnlyList<Registration> HubRegistrations => NotificationHub.Registrations;

        /// <summary>Runs func on the main thread and returns its result (a step: WaitForIdle then waits for what it started).</summary>
        public T Invoke<T>(Func<T> func)
        {
            Loop.MarkWorkStart();
            return Loop.Invoke(func);
        }

        public void Invoke(Action action)
        {
            Loop.MarkWorkStart();
            Loop.Invoke(action);
        }

        /// <summary>The screen now (captured on the main thread).</summary>
        public Screen Capture() => Loop.Invoke(() => Screen.Capture(Application));

        /// <summary>The screen now, as text.</summary>
        public string Render() => Capture().Text;

        /// <summary>
        /// Waits until the app has no pending work (see MainLoop.WaitForIdle); while a dialog on the main
        /// thread waits for its line of input it keeps waiting. False when IdleTimeout passed first.
        /// </summary>
        public bool WaitForIdle()
        {
            var deadline = DateTime.UtcNow + IdleTimeout;
            while (true)
            {
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                    return false;
                if (!Loop.WaitForIdle(left, QuietPeriod))
                    return false;
                if (!Loop.IsWaitingForInput)
                    return true;
                while (Loop.IsWaitingForInput)
                    Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Carries out one typed command (tap, type, pick, row, back, push; see ScreenCommands), waits for
        /// the app's pending work and returns what happened: the command's result, and the notifications,
        /// hub registrations and preferences that changed. An unknown or impossible command returns "error: ...".
        /// </summary>
        public string Execute(string command)
        {
            var line = (command ?? "").Trim();
            string result;
            Loop.MarkWorkStart();
            try
            {
                if (line.Split(' ')[0].Equals("push", StringComparison.OrdinalIgnoreCase))
                {
                    ReceivePush(line.Substring(4).Trim());
                    result = "push message received";
                }
                else
                {
                    result = Loop.Invoke(() => ScreenCommands.Execute(Application, line));
                }
            }
            catch (CommandException e)
            {
                result = "error: " + e.Message;
            }
            catch (Exception e)
            {
                var cause = e.GetBaseException();
                var frames = (cause.StackTrace ?? "").Split('\n').Take(3).Select(f => f.TrimEnd());
                result = $"error: the app threw {cause.GetType().FullName}: {cause.Message}{Environment.NewLine}{string.Join(Environment.NewLine, frames)}";
            }

            if (!WaitForIdle())
                result += Environment.NewLine + $"(still busy after {IdleTimeout.TotalSeconds:0} s)";
            var events = DeviceEvents();
            return events.Length > 0 ? result + Environment.NewLine + events : result;
        }

        /// <summary>
        /// A push message as the phone receives it from Firebase: data {"message": message}, delivered to
        /// the app's messaging service (which posts a notification).
        /// </summary>
        private void ReceivePush(string message)
        {
            _messagingService.OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { { "message", message } }));
        }

        /// <summary>Firebase issues the device a new token and tells AppFirebaseInstanceIdService; then waits for idle.</summary>
        public string RefreshToken()
        {
            var token = FirebaseInstanceId.Instance.RenewToken();
            Loop.MarkWorkStart();
            Loop.Invoke(() => new AppFirebaseInstanceIdService().OnTokenRefresh());
            WaitForIdle();
            return token;
        }

        /// <summary>Notifications posted, hub registrations and preferences changed since the last call, one line each.</summary>
        public string DeviceEvents()
        {
            var lines = new List<string>();
            var posted = NotificationManager.Posted;
            for (int i = _notificationsSeen; i < posted.Count; i++)
            {
                var notification = posted[i].Value;
                lines.Add($"[notification {posted[i].Key}] {notification.Title}: {notification.Text}");
            }
            _notificationsSeen = posted.Count;

            var registrations = HubRegistrations.Select(r => $"{r.NotificationHubPath} handle {r.PNSHandle} tags [{string.Join(", ", r.Tags)}]").ToList();
            if (!registrations.SequenceEqual(_lastRegistrations))
            {
                lines.Add(registrations.Count == 0 ? "[hub] no registration" : "[hub] " + string.Join("; ", registrations));
                _lastRegistrations.Clear();
                _lastRegistrations.AddRange(registrations);
            }

            foreach (var file in Context.SharedPreferencesSnapshot)
                foreach (var value in file.Value)
                {
                    var key = file.Key + "/" + value.Key;
                    if (!_lastPreferences.TryGetValue(key, out var last) || last != value.Value)
                    {
                        lines.Add($"[preferences] {key} = {value.Value}");
                        _lastPreferences[key] = value.Value;
                    }
                }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Reads commands line by line and prints each result and the screen after it, until `quit` or the
        /// end of the input. Dialogs read their answers from the same input: pass the InputReader that
        /// Console.In reads from (Console.SetIn), as Program does.
        /// </summary>
        public void Run(InputReader reader)
        {
            var echo = Console.IsInputRedirected;

            _output.WriteLine(Render());
            while (true)
            {
                WaitForIdle();
                if (!echo)
                    _output.Write("> ");
                var line = reader.ReadLine();
                if (line == null)
                    break;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (echo)
                    _output.WriteLine("> " + line);
                if (line.Equals("quit", StringComparison.OrdinalIgnoreCase))
                    break;
                _output.WriteLine(Execute(line));
                _output.WriteLine();
                _output.WriteLine(Render());
            }
        }
    }
}
