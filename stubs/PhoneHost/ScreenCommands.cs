// Stand-in for the user's finger and keyboard on the phone's screen: the typed commands tap, type, pick,
// row, scroll and back, carried out on the Xamarin.Forms elements the screen shows (as the Android renderers
// would pass a touch or a key on to them).
using System;
using System.Collections.Generic;
using System.Linq;
using Melvavel.Renderers;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace PhoneHost
{
    /// <summary>A command that names nothing on the screen, or that the element cannot do.</summary>
    public sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }

    public static class ScreenCommands
    {
        /// <summary>
        /// Carries out one command on the main thread: `tap NAME|TEXT`, `type NAME TEXT` (entries, search
        /// bars, date pickers, sliders; a TEXT ending in \n also presses the return key; on a scanner
        /// page the camera reads TEXT), `pick NAME INDEX`, `row LIST INDEX` (or `row INDEX`: the first list
        /// shown), `scroll [LIST]` (to its end), `back`. NAME#N names the N-th (from 0) of the controls so named.
        /// Returns what was done; throws CommandException when the screen has no such thing.
        /// </summary>
        public static string Execute(Application application, string command)
        {
            var line = (command ?? "").Trim();
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var screen = Screen.Capture(application);

            switch (verb)
            {
                case "tap":
                    return Tap(screen, rest);
                case "type":
                    return Type(screen, rest);
                case "pick":
                    return Pick(screen, rest);
                case "row":
                    return Row(screen, rest);
                case "scroll":
                    return Scroll(screen, rest);
                case "back":
                    return Back(application);
                default:
                    throw new CommandException($"unknown command \"{verb}\" (tap, type, pick, row, scroll, back, push, quit)");
            }
        }

        private static string Tap(Screen screen, string target)
        {
            if (target.Length == 0)
                throw new CommandException("tap what? (tap NAME|TEXT)");
            var item = Find(screen.Items, target, IsTappable) ?? Find(screen.Items, target, i => true);
            if (item == null)
                throw new CommandException($"nothing named or reading \"{target}\" on the screen");
            return TapItem(screen, item);
        }

        private static bool IsTappable(ScreenItem item)
        {
            switch (item.Kind)
            {
                case "button":
                case "check":
                case "toolbar":
                case "menu":
                case "tab":
                case "tap":
                case "link":
                case "row":
                    return true;
                default:
                    return false;
            }
        }

        // What is shown before what only commands reach (a closed menu, a row's inner parts); by name, then by text.
        private static ScreenItem Find(IReadOnlyList<ScreenItem> items, string target, Func<ScreenItem, bool> filter)
        {
            foreach (var shown in new[] { true, false })
            {
                var candidates = items.Where(i => i.Shown == shown && filter(i)).ToList();
                var found = Nth(candidates, target)
                    ?? Nth(candidates, target, (i, text) => string.Equals(ShownText(i).Trim(), text, StringComparison.OrdinalIgnoreCase));
                if (found != null)
                    return found;
            }
            return null;
        }

        // NAME or NAME#N: the N-th (from 0) item that matches NAME (by name unless told), shown ones first.
        private static ScreenItem Nth(IEnumerable<ScreenItem> items, string target, Func<ScreenItem, string, bool> matches = null)
        {
            var hash = target.LastIndexOf('#');
            if (hash > 0 && int.TryParse(target.Substring(hash + 1), out var n))
                target = target.Substring(0, hash);
            else
                n = 0;
            return items.Where(i => matches?.Invoke(i, target) ?? i.HasName(target)).OrderBy(i => i.Shown ? 0 : 1).ElementAtOrDefault(n);
        }

        private static string ShownText(ScreenItem item)
        {
            return item.Element is Button button ? button.Text ?? "" : item.Text;
        }

        private static string Describe(ScreenItem item)
        {
            return item.Name.Length > 0 ? $"{item.Kind} {item.Name}" : $"{item.Kind} \"{item.Text}\"";
        }

        private static string TapItem(Screen screen, ScreenItem item)
        {
            switch (item.Element)
            {
                case MenuItem menuItem:
                    if (!menuItem.IsEnabled)
                        throw new CommandException($"{Describe(item)} is disabled");
                    ((IMenuItemController)menuItem).Activate();
                    return "tapped " + Describe(item);
                case Page page when page.Parent is TabbedPage tabbed:
                    tabbed.CurrentPage = page;
                    return "tab " + page.Title;
                case Button button:
                    if (!button.IsEnabled)
                        throw new CommandException($"{Describe(item)} is disabled");
                    // SendClicked raises Clicked and runs the button's Command, but not Pressed or
                    // Released, which a touch on the Android button renderer also sends.
                    button.SendClicked();
                    return "tapped " + Describe(item);
            }

            if (item.Kind == "row")
                return TapRow(item);

            if (item.Element is Checkbox box)
            {
                box.Checked = !box.Checked;
                return $"{Describe(item)} {(box.Checked ? "checked" : "unchecked")}";
            }

            // A label, image or area: the nearest tap gesture up to its row, else the row itself.
            for (var element = item.Element; element != null && !(element is Page) && !(element is Cell); element = element.Parent)
            {
                if (element is View view)
                {
                    var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps.Count > 0)
                    {
                        // Every tap gesture found here fires on this one tap, even one with
                        // NumberOfTapsRequired 2, which the phone fires only on a double tap.
                        foreach (var tap in taps)
                            tap.SendTapped(view);
                        return "tapped " + Describe(item);
                    }
                }
            }

            var row = item.Row;
            while (row != null && row.Kind != "row")
                row = row.Row;
            if (row != null)
                return TapRow(row);
            throw new CommandException($"{Describe(item)} does nothing when tapped");
        }

        private static string TapRow(ScreenItem row)
        {
            switch (row.List)
            {
                case ListView listView:
                    listView.NotifyRowTapped(row.Index, (Cell)row.Element);
                    return $"row {row.Index} of list {Screen.NameOf(listView)}: {row.Text}";
                default:
                    var view = row.Element is ViewCell viewCell ? viewCell.View : row.Element as View;
                    var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
                    if (taps.Count == 0)
                        throw new CommandException($"row {row.Index} does nothing when tapped");
                    // As above, each recognizer fires on a single tap whatever its
                    // NumberOfTapsRequired.
                    foreach (var tap in taps)
                        tap.SendTapped(view);
                    return $"row {row.Index} of list {Screen.NameOf(row.List)}: {row.Text}";
            }
        }

        private static string Type(Screen screen, string rest)
        {
            var space = rest.IndexOf(' ');
            var name = space < 0 ? rest : rest.Substring(0, space);
            var text = space < 0 ? "" : rest.Substring(space + 1);
            var pressReturn = text.EndsWith("\\n", StringComparison.Ordinal);
            if (pressReturn)
                text = text.Substring(0, text.Length - 2);
            if (name.Length == 0)
                throw new CommandException("type into what? (type NAME TEXT)");

            Func<ScreenItem, bool> isInput = i => i.Kind == "entry" || i.Kind == "search" || i.Kind == "date" || i.Element is Slider;
            var item = Nth(screen.Items.Where(isInput), name)
                ?? Nth(screen.Items.Where(isInput), name, (i, text) => i.Element is InputView input && string.Equals(input.Placeholder, text, StringComparison.OrdinalIgnoreCase));

            if (item == null)
            {
                // A scanner page: its camera reads the text.
                if (screen.Page is ZXingScannerPage scanner)
                {
                    var scanned = space < 0 ? name : text;
                    // The result always claims QR_CODE and carries only the text, with no raw
                    // bytes or result points, whatever code a real camera would have seen.
                    scanner.RaiseScanResult(new ZXing.Result(scanned, null, null, ZXing.BarcodeFormat.QR_CODE));
                    return "the camera read " + scanned;
                }
                throw new CommandException($"no entry named \"{name}\" on the screen");
            }
            // The phone passes no touch to a disabled control or into a disabled layout.
            for (var element = item.Element; element != null; element = element.Parent)
                if (element is VisualElement visual && !visual.IsEnabled)
                    throw new CommandException($"{Describe(item)} is disabled");

            switch (item.Element)
            {
                case DatePicker datePicker:
                    if (!DateTime.TryParse(text, out var date))
                        throw new CommandException($"\"{text}\" is not a date (yyyy-MM-dd)");
                    datePicker.Date = date.Date;
                    return $"{Describe(item)} = {datePicker.Date:yyyy-MM-dd}";
                case Slider slider:
                    if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var sliderValue))
                        throw new CommandException($"\"{text}\" is not a number");
                    slider.Value = sliderValue;
                    return $"{Describe(item)} = {slider.Value:0.##}";
                case SearchBar searchBar:
                    // As with an entry below, the whole text replaces the old one in a single
                    // change.
                    searchBar.Text = text;
                    if (pressReturn)
                        searchBar.OnSearchButtonPressed();
                    return $"typed \"{text}\" into {Describe(item)}";
                case Entry entry:
                    // The text replaces the entry's content in one step, so TextChanged is raised
                    // once, where typing on the phone's keyboard adds to the text and raises it
                    // per key.
                    entry.Text = text;
                    if (pressReturn)
                        entry.SendCompleted();
                    return $"typed \"{(entry.IsPassword ? new string('*', text.Length) : text)}\" into {Describe(item)}";
                default:
                    throw new CommandException($"{Describe(item)} takes no text");
            }
        }

        private static string Pick(Screen screen, string rest)
        {
            var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !int.TryParse(parts[1], out var index))
                throw new CommandException("pick NAME INDEX (INDEX from 0)");
            var item = Nth(screen.Items.Where(i => i.Element is Picker), parts[0]);
            if (item == null)
                throw new CommandException($"no picker named \"{parts[0]}\" on the screen");
            var picker = (Picker)item.Element;
            if (index < -1 || index >= picker.Items.Count)
                throw new CommandException($"{Describe(item)} has {picker.Items.Count} items (0..{picker.Items.Count - 1})");
            // INDEX -1 clears the choice, and the reply reads (none); the picker's dialog on the
            // phone offers no such choice.
            picker.SelectedIndex = index;
            return $"{Describe(item)} = {(index >= 0 ? picker.Items[index] : "(none)")}";
        }

        private static string Row(Screen screen, string rest)
        {
            var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts.Length > 2 || !int.TryParse(parts[parts.Length - 1], out var index))
                throw new CommandException("row LIST INDEX or row INDEX (the first list; INDEX from 0)");
            var list = List(screen, parts.Length == 2 ? parts[0] : "");
            var row = screen.Items.FirstOrDefault(i => i.Kind == "row" && i.List == list.Element && i.Index == index);
            if (row == null)
                throw new CommandException($"list {list.Name} has no row {index} ({list.Text})");
            return TapRow(row);
        }

        // The list so named; no name: the first list shown.
        private static ScreenItem List(Screen screen, string name)
        {
            var list = name.Length == 0 ? screen.Items.FirstOrDefault(i => i.Kind == "list" && i.Shown) : Nth(screen.Items.Where(i => i.Kind == "list"), name);
            return list ?? throw new CommandException(name.Length == 0 ? "no list on the screen" : $"no list named \"{name}\" on the screen");
        }

        private static string Scroll(Screen screen, string name)
        {
            var list = List(screen, name);
            if (!(list.Element is ListView listView))
                throw new CommandException($"list {list.Name} shows all its rows at once ({list.Text})");
            // From its top to its end every row comes into view, and the list's renderer tells the list so.
            var cells = listView.TemplatedItems.ToList();
            foreach (var cell in cells)
                ((IListViewController)listView).SendCellAppearing(cell);
            return $"scrolled list {list.Name} to its end (row {cells.Count - 1})";
        }

        private static string Back(Application application)
        {
            var root = application.MainPage;
            if (root == null)
                throw new CommandException("no page");
            var modals = root.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                var top = modals[modals.Count - 1];
                if (!top.SendBackButtonPressed())
                    root.Navigation.PopModalAsync();
                return "back";
            }
            if (!root.SendBackButtonPressed())
                return "back on the first page (the phone would leave the app; the host stays)";
            return "back";
        }
    }
}
