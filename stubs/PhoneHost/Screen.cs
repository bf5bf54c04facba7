// Stand-in for the phone's screen (the Xamarin.Forms Android renderers): what the app shows, read from
// the Xamarin.Forms visual tree as lines of text (pages, labels, entries, buttons, list rows with their
// x:Name/AutomationId), and the elements a typed command can reach.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melvavel.Renderers;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace PhoneHost
{
    /// <summary>One thing on the screen: a page title, a label, an entry, a button, a list row, a tab...</summary>
    public sealed class ScreenItem
    {
        internal ScreenItem(string kind, Element element, string text, bool shown)
        {
            Kind = kind;
            Element = element;
            Text = text ?? "";
            Shown = shown;
            Name = Screen.NameOf(element);
        }

        /// <summary>page, tab, toolbar, menu, label, link, button, check, switch, entry, search, picker, date, list, row, busy, value, chart, tap, view.</summary>
        public string Kind { get; }

        /// <summary>x:Name (StyleId) and/or AutomationId, "x:Name/AutomationId" when both differ; "" when none.</summary>
        public string Name { get; }

        public string Text { get; internal set; }

        public Element Element { get; }

        /// <summary>The list a row belongs to (rows only).</summary>
        public Element List { get; internal set; }

        /// <summary>The row's index in its list, from 0 (rows only).</summary>
        public int Index { get; internal set; } = -1;

        /// <summary>The row's item (rows only).</summary>
        public object Item { get; internal set; }

        /// <summary>The row (or tappable area) this item is inside, if any.</summary>
        public ScreenItem Row { get; internal set; }

        /// <summary>False for items only reachable by commands (inside a row's line, or the closed menu).</summary>
        public bool Shown { get; }

        internal string Line { get; set; }

        public bool HasName(string name)
        {
            if (string.IsNullOrEmpty(name) || Element == null)
                return false;
            return string.Equals(Element.StyleId, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Element.AutomationId, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Name, name, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString() => Line ?? Text;
    }

    /// <summary>A snapshot of the screen. Capture it on the main thread.</summary>
    public sealed class Screen
    {
        private readonly List<ScreenItem> _items = new List<ScreenItem>();
        private readonly StringBuilder _text = new StringBuilder();

        private Screen()
        {
        }

        /// <summary>Everything on the screen, in order, including items only commands reach.</summary>
        public IReadOnlyList<ScreenItem> Items => _items;

        /// <summary>The page the user looks at (innermost current page; the top modal page if any).</summary>
        public Page Page { get; private set; }

        /// <summary>The screen as text, one line an item.</summary>
        public string Text => _text.ToString();

        public override string ToString() => Text;

        public static Screen Capture(Application application)
        {
            var screen = new Screen();
            var root = application?.MainPage;
            if (root == null)
            {
                screen._text.AppendLine("(no page)");
                return screen;
            }

            var modals = root.Navigation.ModalStack;
            var top = modals.Count > 0 ? modals[modals.Count - 1] : root;
            if (modals.Count > 0)
                screen._text.AppendLine($"(modal {modals.Count} over {Title(root)})");
            screen.WalkPage(top, 0);
            return screen;
        }

        /// <summary>The element's x:Name (StyleId) and/or AutomationId.</summary>
        public static string NameOf(Element element)
        {
            if (element == null)
                return "";
            var styleId = element.StyleId;
            var automationId = element.AutomationId;
            if (string.IsNullOrEmpty(styleId))
                return automationId ?? "";
            if (string.IsNullOrEmpty(automationId) || automationId == styleId)
                return styleId;
            return styleId + "/" + automationId;
        }

        private static string Title(Page page)
        {
            // A page with an empty Title is labelled here by its type name, while a real Android
            // title bar would show no text for it.
            return string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title;
        }

        private ScreenItem Add(string kind, Element element, string text, int depth, bool shown = true, ScreenItem row = null, bool ownLine = true)
        {
            var item = new ScreenItem(kind, element, WithoutIcons(text), shown) { Row = row };
            var name = item.Name.Length > 0 ? " " + item.Name : "";
            item.Line = $"{new string(' ', depth * 2)}{kind}{name}: {item.Text}";
            _items.Add(item);
            if (shown && ownLine)
                _text.AppendLine(item.Line);
            return item;
        }

        private void WalkPage(Page page, int depth)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    foreach (var toolbarItem in flyout.ToolbarItems)
                        Add("toolbar", toolbarItem, toolbarItem.Text, depth);
                    if (flyout.Detail != null)
                        WalkPage(flyout.Detail, depth);
                    if (flyout.Flyout != null)
                    {
                        if (flyout.IsPresented)
                        {
                            _text.AppendLine(Indent(depth) + "--- menu (open) ---");
                            WalkPage(flyout.Flyout, depth + 1);
                        }
                        else
                        {
                            // On a phone the entries of a closed flyout cannot be touched. Here
                            // the menu is still walked into a separate Screen, and all its items
                            // are copied in as not shown, so commands can reach them. Only its
                            // tap, button, toolbar and link entries are summarised on the single
                            // menu line.
                            var menu = new Screen();
                            menu.WalkPage(flyout.Flyout, depth + 1);
                            var entries = menu._items.Where(i => i.Kind == "tap" || i.Kind == "button" || i.Kind == "toolbar" || i.Kind == "link").ToList();
                            foreach (var entry in menu._items)
                                _items.Add(new ScreenItem(entry.Kind, entry.Element, entry.Text, false) { Line = entry.Line });
                            _text.AppendLine(Indent(depth) + "menu: " + string.Join(" | ", entries.Select(e => e.Name.Length > 0 ? $"{e.Text} ({e.Name})" : e.Text)));
                        }
                    }
                    if (Page == null)
                        Page = flyout;
                    break;

                case NavigationPage navigation:
                    var stack = navigation.Navigation.NavigationStack;
                    if (stack.Count > 1)
                        _text.AppendLine(Indent(depth) + "nav: " + string.Join(" > ", stack.Select(Title)) + "   (back)");
                    if (navigation.CurrentPage != null)
                        WalkPage(navigation.CurrentPage, depth);
                    break;

                case TabbedPage tabbed:
                    Add("page", tabbed, $"{Title(tabbed)} ({tabbed.GetType().Name})", depth);
                    AddToolbar(tabbed, depth);
                    var tabs = new StringBuilder();
                    foreach (var child in tabbed.Children)
                    {
                        var selected = child == tabbed.CurrentPage;
                        Add("tab", child, Title(child), depth + 1, ownLine: false);
                        tabs.Append(selected ? $"[{Title(child)}] " : $" {Title(child)}  ");
                    }
                    _text.AppendLine(Indent(depth + 1) + "tabs: " + tabs.ToString().TrimEnd());
                    if (tabbed.CurrentPage != null)
                        WalkPage(tabbed.CurrentPage, depth + 1);
                    break;

                case ContentPage content:
                    if (Page == null)
                        Page = content;
                    Add("page", content, $"{Title(content)} ({content.GetType().Name})" + (content.IsBusy ? " [busy]" : ""), depth);
                    AddToolbar(content, depth);
                    if (content is ZXingScannerPage scanner && scanner.IsScanning)
                        _text.AppendLine(Indent(depth + 1) + "camera: scanning (type camera TEXT: the camera reads TEXT)");
                    if (content.Content != null)
                        WalkView(content.Content, depth + 1, null);
                    break;

                default:
                    if (Page == null)
                        Page = page;
                    Add("page", page, $"{Title(page)} ({page.GetType().Name})", depth);
                    break;
            }
        }

        private void AddToolbar(Page page, int depth)
        {
            foreach (var toolbarItem in page.ToolbarItems)
                Add("toolbar", toolbarItem, toolbarItem.Text, depth + 1);
        }

        private static string Indent(int depth) => new string(' ', depth * 2);

        private static bool IsTappable(View view)
        {
            return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        private static IEnumerable<Element> Children(Element element)
        {
            return ((IElementController)element).LogicalChildren;
        }

        // Walks one view; row is set while walking inside a list row (then nothing is shown on its own).
        private void WalkView(Element element, int depth, ScreenItem row)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var shown = row == null;

            switch (element)
            {
                case ListView listView:
                    WalkListView(listView, depth, row);
                    return;
                case Label label:
                    var text = WithoutIcons(label.Text);
                    if (IsTappable(label))
                        Add("link", label, text, depth, shown, row);
                    else if (!string.IsNullOrWhiteSpace(text) || NameOf(label).Length > 0)
                        Add("label", label, text, depth, shown, row);
                    return;
                case Button button:
                    if (button is SfCheckBox checkBox)
                        Add("check", button, $"[{(checkBox.IsChecked == true ? "x" : " ")}] {button.Text}", depth, shown, row);
                    else
                        Add("button", button, button.Text + (button.IsEnabled ? "" : " (disabled)"), depth, shown, row);
                    return;
                case SearchBar searchBar:
                    Add("search", searchBar, $"\"{searchBar.Text}\"" + Placeholder(searchBar.Placeholder), depth, shown, row);
                    return;
                case Entry entry:
                    // Android draws a masked password with dots. Here each character becomes one
                    // '*', so the text's length stays visible, as it does on a phone.
                    var value = entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text;
                    Add("entry", entry, $"\"{value}\"" + Placeholder(entry.Placeholder) + (entry.IsEnabled ? "" : " (disabled)"), depth, shown, row);
                    return;
                case Picker picker:
                    // A real Picker shows only the selected item and lists its choices in a dialog
                    // when tapped. Here every choice is written on the line with its index from 0.
                    // A SelectedIndex of -1, or one past the end of Items, is shown as "(none)".
                    var choices = string.Join(" ", picker.Items.Select((choice, index) => $"{index}) {choice}"));
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)";
                    Add("picker", picker, $"{selected}   [{choices}]" + (string.IsNullOrEmpty(picker.Title) ? "" : $" ({picker.Title})"), depth, shown, row);
                    return;
                case DatePicker datePicker:
                    // A real DatePicker shows its date through its Format property, which is "d"
                    // by default and so depends on the culture. This line always writes
                    // yyyy-MM-dd, whatever Format holds.
                    Add("date", datePicker, datePicker.Date.ToString("yyyy-MM-dd"), depth, shown, row);
                    return;
                case Switch toggle:
                    Add("switch", toggle, toggle.IsToggled ? "on" : "off", depth, shown, row);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Add("busy", indicator, "...", depth, shown, row);
                    return;
                case Slider slider:
                    Add("value", slider, $"{slider.Value:0.##}", depth, shown, row);
                    return;
                case Image image:
                    if (IsTappable(image))
                        Add("tap", image, image.Source?.ToString() ?? "", depth, shown, row);
                    return;
                case BoxView _:
                    return;
            }

            switch (element)
            {
                case SfListView listView:
                    // Its rows are its children.
                    var rows = Children(listView).ToList();
                    Add("list", listView, $"{rows.Count} rows", depth, shown, row);
                    for (int i = 0; i < rows.Count; i++)
                        AddRow(listView, i, rows[i].BindingContext, rows[i], depth + 1, row);
                    return;
                case SfBusyIndicator busy:
                    if (busy.IsBusy)
                        Add("busy", busy, busy.Title ?? "...", depth, shown, row);
                    return;
                case Checkbox box:
                    Add("check", box, box.Checked ? "[x]" : "[ ]", depth, shown, row);
                    return;
                case ProgressBarBase progress:
                    Add("value", progress, $"{progress.Progress:0.##}", depth, shown, row);
                    return;
                case SfChart chart:
                    Add("chart", chart, string.Join(", ", chart.Series.Select(series =>
                        $"{series.Label ?? series.GetType().Name} ({series.ItemsSource?.Cast<object>().Count() ?? 0} points)")), depth, shown, row);
                    return;
            }

            if (element is View view && IsTappable(view))
            {
                // A tappable area: shown as one line with its texts, unless it holds controls of its own.
                var inner = new Screen();
                foreach (var child in Children(element))
                    inner.WalkView(child, depth + 1, null);
                var texts = inner._items.Where(i => i.Text.Length > 0).Select(i => i.Text);
                var tap = Add("tap", element, string.Join(" ", texts), depth, shown, row);
                var hasControls = inner._items.Any(i => i.Kind != "label" && i.Kind != "tap" && i.Kind != "link");
                foreach (var child in Children(element))
                    WalkView(child, depth + 1, hasControls ? row : tap);
                return;
            }

            var before = _items.Count;
            foreach (var child in Children(element))
                WalkView(child, depth, row);
            if (_items.Count == before && element is View && !(element is Layout) && NameOf(element).Length > 0 && !(element is ContentView) && !(element is ScrollView))
                Add("view", element, element.GetType().Name, depth, shown, row);
        }

        // Icon-font glyphs (Unicode private use area) show as nothing on a text screen.
        private static string WithoutIcons(string text)
        {
            if (text == null || !text.Any(c => c >= '\uE000' && c <= '\uF8FF'))
                return text;
            return new string(text.Where(c => c < '\uE000' || c > '\uF8FF').ToArray()).Trim();
        }

        private static string Placeholder(string placeholder)
        {
            return string.IsNullOrEmpty(placeholder) ? "" : $" ({placeholder})";
        }

        private void WalkListView(ListView listView, int depth, ScreenItem outerRow)
        {
            ITemplatedItemsList<Cell> templated = listView.TemplatedItems;
            Add("list", listView, (listView.IsRefreshing ? "refreshing, " : "") + $"{templated.Count} rows", depth, outerRow == null, outerRow);
            if (listView.Header is string headerText)
                Add("label", null, headerText, depth + 1, outerRow == null, outerRow);
            // Every templated row is written here. A phone's ListView shows only the rows that fit
            // on the screen, and the rest are reached by scrolling.
            for (int i = 0; i < templated.Count; i++)
                AddRow(listView, i, templated[i].BindingContext, templated[i], depth + 1, outerRow);
        }

        // One row: a line with the texts of its view; its controls stay reachable by name or text.
        private void AddRow(Element list, int index, object item, Element content, int depth, ScreenItem outerRow)
        {
            var shown = outerRow == null;
            var row = new ScreenItem("row", content, "", shown) { List = list, Index = index, Item = item, Row = outerRow };
            _items.Add(row);
            var rowStart = _items.Count;

            var texts = new List<string>();
            if (content is TextCell textCell)
                texts.Add(textCell.Text);
            var view = content is ViewCell viewCell ? viewCell.View : content as View;
            if (view != null)
                WalkView(view, depth + 1, row);
            foreach (var inner in _items.Skip(rowStart).Where(i => i.Row == row).ToList())
            {
                if (inner.Kind == "button")
                    texts.Add($"[{inner.Text}]");
                else if (inner.Kind == "row")
                    texts.Add($"({inner.Text})");
                else if (inner.Kind != "list")
                    texts.Add(inner.Text);
            }

            var line = string.Join(" | ", texts.Where(t => !string.IsNullOrWhiteSpace(t)));
            if (content is Cell withActions && withActions.ContextActions.Count > 0)
            {
                foreach (var action in withActions.ContextActions)
                    _items.Add(new ScreenItem("menu", action, action.Text, false) { Row = row, Line = "menu: " + action.Text });
                line += "   (actions: " + string.Join(", ", withActions.ContextActions.Select(a => a.Text)) + ")";
            }
            row.Text = line;
            row.Line = $"{Indent(depth)}row {index}: {line}";
            if (shown)
                _text.AppendLine(row.Line);
        }
    }
}
