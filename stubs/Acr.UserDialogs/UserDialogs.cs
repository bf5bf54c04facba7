// Stand-in for Acr.UserDialogs' UserDialogs.Instance (the package is not served here). Dialogs run on the
// console: alerts, toasts and loading print; confirm, action sheet and prompt print their choices and read
// the answer as one line from Console.In (a number or the choice's text), then run the chosen action.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new ConsoleUserDialogs();
    }

    public class ConsoleUserDialogs : IUserDialogs
    {
        public void Alert(string message, string title = null)
        {
            AlertAsync(message, title);
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Console.WriteLine($"[alert] {Heading(title)}{message} [{okText ?? "OK"}]");
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            Console.WriteLine($"[confirm] {Heading(title)}{message}");
            return Task.FromResult(Choose(new[] { okText ?? "OK" }, cancelText ?? "Cancel") == 0);
        }

        public void ActionSheet(ActionSheetConfig config)
        {
            Console.WriteLine($"[action sheet] {config.Title}");
            var index = Choose(config.Options.Select(o => o.Text).ToList(), config.Cancel?.Text);
            var chosen = index >= 0 ? config.Options[index] : config.Cancel;
            chosen?.Action?.Invoke();
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            Console.WriteLine($"[action sheet] {title}");
            var index = Choose(buttons, cancel);
            return Task.FromResult(index >= 0 ? buttons[index] : cancel);
        }

        public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, bool showMask = false)
        {
            Console.WriteLine($"[loading] {title ?? "Loading..."}");
            return new Done();
        }

        public void Toast(string message)
        {
            Console.WriteLine($"[toast] {message}");
        }

        public void Prompt(PromptConfig config)
        {
            Console.WriteLine($"[prompt] {Heading(config.Title)}{config.Message}");
            Console.WriteLine("  type the value, or Cancel");
            var line = Console.In.ReadLine();
            var cancelled = line == null || string.Equals(line.Trim(), "Cancel", StringComparison.OrdinalIgnoreCase);
            config.OnAction?.Invoke(new PromptResult(!cancelled, cancelled ? null : line));
        }

        static string Heading(string title) => string.IsNullOrEmpty(title) ? "" : title + ": ";

        // Prints the choices numbered from 1 (cancel as 0) and reads one line; returns the chosen index,
        // or -1 for cancel, an unknown answer or the end of the input.
        static int Choose(IList<string> choices, string cancel)
        {
            for (int i = 0; i < choices.Count; i++)
                Console.WriteLine($"  {i + 1}) {choices[i]}");
            if (cancel != null)
                Console.WriteLine($"  0) {cancel}");
            var answer = Console.In.ReadLine()?.Trim();
            if (answer == null)
                return -1;
            if (int.TryParse(answer, out var number))
                return number >= 1 && number <= choices.Count ? number - 1 : -1;
            for (int i = 0; i < choices.Count; i++)
                if (string.Equals(choices[i], answer, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        class Done : IDisposable
        {
            public void Dispose() => Console.WriteLine("[loading done]");
        }
    }
}
