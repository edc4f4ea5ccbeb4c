// Part of stubs/Host, the stand-in for the Android host. The driver starts the app as Android
// does, runs the page lifecycle as renderers do, shows alerts, action sheets and prompts, prints
// the current page as text and takes typed commands. The tests start it in-process.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using Switch = Xamarin.Forms.Switch;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using WelteNor.Interfaces;
using WelteNor.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelteNor.Host
{
    public class Driver
    {
        static MainLoop loop;
        static HostPlatformServices services;
        static readonly ConcurrentQueue<string> notes = new();
        static readonly List<object> dialogs = new();

        public static QrScanningService Scanner { get; } = new();
        public static ApkInstaller Installer { get; } = new();
        public static Keyboard Keyboard { get; } = new();

        /// <summary>Exceptions that escaped app code since this driver started.</summary>
        public List<Exception> Crashes { get; } = new();

        List<Page> shown = new();

        // how many of the notes the last screen showed; the next command drops them
        static int notesShown;

        /// <summary>A line shown above the screen until a screen after it has shown it (what a device shows outside the app).</summary>
        public static void Note(string text) => notes.Enqueue(text);

        /// <summary>
        /// Sets the Xamarin.Forms platform services once per process, then creates the app's own
        /// App, as Android's activity does, and waits until the app is idle.
        /// </summary>
        public static Driver Start(Action<string> firstScreen = null)
        {
            if (loop == null)
            {
                loop = new MainLoop();
                services = new HostPlatformServices(loop);
                HttpWatch.Start();
                loop.Send(_ =>
                {
                    Device.PlatformServices = services;
                    Device.Info = new HostDeviceInfo();
                    DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HostSystemResources());
                    DependencyService.RegisterSingleton<IStatusBarColor>(new StatusBarColor());
                    DependencyService.RegisterSingleton<INavigationBarColor>(new NavigationBarColor());
                    DependencyService.RegisterSingleton<IQrScanningService>(Scanner);
                    DependencyService.RegisterSingleton<ISoftwareKeyboardService>(Keyboard);
                    DependencyService.RegisterSingleton<IVirtualKeyboard>(Keyboard);
                    DependencyService.RegisterSingleton<IDownloader>(new Downloader());
                    DependencyService.RegisterSingleton<IApkInstaller>(Installer);
                    // On Android the platform shows a native dialog for each alert, action sheet
                    // or prompt signal. Here the arguments only join a list, and the page's
                    // awaited result stays unset until an answer or cancel command sets it.
                    MessagingCenter.Subscribe<Page, AlertArguments>(loop, Page.AlertSignalName, (page, args) => dialogs.Add(args));
                    MessagingCenter.Subscribe<Page, ActionSheetArguments>(loop, Page.ActionSheetSignalName, (page, args) => dialogs.Add(args));
                    MessagingCenter.Subscribe<Page, PromptArguments>(loop, Page.PromptSignalName, (page, args) => dialogs.Add(args));
                }, null);
            }
            var driver = new Driver();
            loop.Crashed += driver.Crashes.Add;
            loop.Crashed += e => Note($"CRASH: {e.GetBaseException().GetType().Name}: {e.GetBaseException().Message}");
            loop.AfterEach = driver.FollowPages;
            loop.Send(_ =>
            {
                dialogs.Clear();
                notes.Clear();
                notesShown = 0;
                loop.ForgetOperations();
                Scanner.Next = null;
                new App();
            }, null);
            firstScreen?.Invoke(driver.Screen());
            driver.WaitIdle();
            return driver;
        }

        /// <summary>
        /// Waits until the main loop is empty, every async void handler has finished or waits on an
        /// open alert, action sheet or prompt, no animation runs and no request is in flight, for a
        /// quiet spell in a row.
        /// </summary>
        public void WaitIdle(int quietMs = 300, int timeoutMs = 30000)
        {
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (total.ElapsedMilliseconds < timeoutMs)
            {
                if (loop.Busy || loop.Operations > dialogs.Count || services.AnimationsRunning || HttpWatch.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0)
                    quiet.Restart();
                else if (quiet.ElapsedMilliseconds >= quietMs)
                    return;
                Thread.Sleep(5);
            }
        }

        /// <summary>Runs one command, waits for the app to settle and returns the screen.</summary>
        public string Run(string command)
        {
            string error = null;
            for (; notesShown > 0; notesShown--) notes.TryDequeue(out _);
            loop.Send(_ =>
            {
                try { error = Execute(command.Trim()); }
                catch (Exception e) { error = e.Message; }
            }, null);
            WaitIdle();
            var screen = Screen();
            return error == null ? screen : $"?? {error}\n{screen}";
        }

        /// <summary>The current screen as text.</summary>
        public string Screen() => loop.Invoke(Render);

        /// <summary>Waits until the screen shows the text; returns the screen either way.</summary>
        public string WaitFor(string text, int timeoutMs = 20000)
        {
            var total = Stopwatch.StartNew();
            string screen;
            while (!(screen = Screen()).Contains(text) && total.ElapsedMilliseconds < timeoutMs)
                Thread.Sleep(50);
            return screen;
        }

        // ---- page lifecycle, as the renderers do it ----

        static List<Page> Chain(Page page)
        {
            var chain = new List<Page>();
            while (page != null)
            {
                chain.Add(page);
                page = page switch
                {
                    FlyoutPage flyout => flyout.Detail,
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabbed => tabbed.CurrentPage,
                    _ => null
                };
            }
            return chain;
        }

        void FollowPages()
        {
            for (int i = 0; i < 10; i++)
            {
                var chain = Chain(Application.Current?.MainPage);
                if (chain.SequenceEqual(shown)) return;
                var leaving = shown.Where(p => !chain.Contains(p)).Reverse().ToList();
                shown = chain;
                foreach (var page in leaving) page.SendDisappearing();
                foreach (var page in chain)
                {
                    // Renderers set IsPlatformEnabled when they create a native view for a page.
                    // Here every page on the current chain, each page in its navigation stack and
                    // a flyout's menu page are marked, with no native view behind them.
                    page.IsPlatformEnabled = true;
                    foreach (var stacked in page.Navigation.NavigationStack) stacked.IsPlatformEnabled = true;
                    if (page is FlyoutPage flyout) flyout.Flyout.IsPlatformEnabled = true;
                }
                foreach (var page in chain) page.SendAppearing();
            }
        }

        static Page Leaf => Chain(Application.Current?.MainPage).LastOrDefault();

        // ---- commands ----

        string Execute(string command)
        {
            var parts = command.Split(' ', 2);
            var verb = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1] : "";
            var split = rest.Split(' ', 2);
            var name = split[0];
            var text = split.Length > 1 ? split[1] : null;
            switch (verb)
            {
                case "":
                case "show":
                    return null;
                case "type":
                    Find<InputView>(name).Text = text ?? "";
                    return null;
                case "enter":
                    var entry = Find<Entry>(name);
                    if (text != null) entry.Text = text;
                    entry.SendCompleted();
                    return null;
                case "click":
                    if (int.TryParse(text, out var rowNumber))
                    {
                        // click LIST N: the button in row N of a list
                        var rows = Items(Find<ListView>(name));
                        if (rowNumber < 1 || rowNumber > rows.Count) return $"{name} has no row {text}";
                        var cell = RowCell(Find<ListView>(name), rows[rowNumber - 1]) as ViewCell;
                        var rowButton = cell == null ? null : Descendants(cell.View).OfType<Button>().FirstOrDefault();
                        if (rowButton == null) return $"row {text} of {name} has no button";
                        rowButton.SendClicked();
                        return null;
                    }
                    var clickable = FindClickable(rest);
                    if (clickable == null) return $"no button {rest}";
                    if (!((VisualElement)clickable).IsEnabled) return $"{rest} is disabled";
                    clickable.SendClicked();
                    return null;
                case "tap":
                    var view = Find<View>(name);
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
                    return null;
                case "select":
                    var list = Find<ListView>(name);
                    var row = int.Parse(text ?? "1") - 1;
                    if (row < 0 || row >= Items(list).Count) return $"{name} has no row {text}";
                    // On a device the tapped cell is passed along with the row index. This passes
                    // null, so handlers that read the cell see none.
                    list.NotifyRowTapped(row, null);
                    return null;
                case "toggle":
                    var toggle = Find<Switch>(name);
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case "tab":
                    var tabbed = Chain(Application.Current.MainPage).OfType<TabbedPage>().LastOrDefault();
                    var tab = tabbed?.Children.FirstOrDefault(p => string.Equals(p.Title, rest, StringComparison.OrdinalIgnoreCase));
                    if (tab == null) return $"no tab {rest}";
                    tabbed.CurrentPage = tab;
                    return null;
                case "menu":
                    if (!(Application.Current.MainPage is FlyoutPage menu)) return "no menu here";
                    if (rest == "")
                    {
                        menu.IsPresented = true;
                        return null;
                    }
                    var menuList = Descendants(menu.Flyout).OfType<ListView>().First();
                    var index = Items(menuList).FindIndex(i => string.Equals(i?.ToString(), rest, StringComparison.OrdinalIgnoreCase));
                    if (index < 0) return $"no menu entry {rest}";
                    menuList.NotifyRowTapped(index, null);
                    return null;
                case "toolbar":
                    var item = Chain(Application.Current.MainPage).SelectMany(p => p.ToolbarItems)
                        .FirstOrDefault(t => string.Equals(t.Text, rest, StringComparison.OrdinalIgnoreCase));
                    if (item == null) return $"no toolbar item {rest}";
                    ((IMenuItemController)item).Activate();
                    return null;
                case "back":
                    // On Android a false result from SendBackButtonPressed lets the activity
                    // finish. Here the result is ignored and the app stays open.
                    Application.Current.MainPage.SendBackButtonPressed();
                    return null;
                case "answer":
                case "cancel":
                    return Answer(verb == "cancel" ? null : rest);
                case "scan":
                    Scanner.Next = rest;
                    Note($"(the next scan reads \"{rest}\")");
                    return null;
                default:
                    return $"unknown command {verb}";
            }
        }

        string Answer(string text)
        {
            if (dialogs.Count == 0) return "nothing to answer";
            var dialog = dialogs[0];
            switch (dialog)
            {
                case AlertArguments alert:
                    if (text == null || Same(text, alert.Cancel)) alert.SetResult(false);
                    else if (Same(text, alert.Accept)) alert.SetResult(true);
                    else return $"the alert has no button {text}";
                    break;
                case ActionSheetArguments sheet:
                    var choice = text == null ? sheet.Cancel
                        : sheet.Buttons.Append(sheet.Cancel).Append(sheet.Destruction).FirstOrDefault(b => Same(text, b));
                    if (choice == null && text != null) return $"the action sheet has no button {text}";
                    sheet.SetResult(choice);
                    break;
                case PromptArguments prompt:
                    prompt.SetResult(text);
                    break;
            }
            dialogs.Remove(dialog);
            return null;
        }

        static bool Same(string a, string b) => b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        // ---- finding views ----

        static Dictionary<object, string> Names(Page page)
        {
            var names = new Dictionary<object, string>();
            foreach (var scoped in new[] { page }.Concat(Chain(Application.Current.MainPage)))
            {
                if (NameScope.GetNameScope(scoped) is NameScope scope
                    && typeof(NameScope).GetField("_names", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(scope) is Dictionary<string, object> map)
                    foreach (var pair in map) names.TryAdd(pair.Value, pair.Key);
            }
            return names;
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in Children(element))
            {
                yield return child;
                foreach (var grandchild in Descendants(child)) yield return grandchild;
            }
        }

        static IEnumerable<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren.ToList();
            if (element is ContentPage page && page.Content != null && !children.Contains(page.Content)) children.Insert(0, page.Content);
            if (element is Grid)
                return children.OrderBy(c => Grid.GetRow((BindableObject)c)).ThenBy(c => Grid.GetColumn((BindableObject)c));
            return children;
        }

        static bool Visible(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (e is VisualElement visual && !visual.IsVisible) return false;
            return true;
        }

        static T Find<T>(string name) where T : Element
        {
            var leaf = Leaf;
            var names = Names(leaf);
            var found = Descendants(leaf).OfType<T>()
                .Where(e => names.TryGetValue(e, out var n) ? n == name : e.StyleId == name || name == "list" && e is ListView || name == "switch" && e is Switch)
                .OrderByDescending(Visible).FirstOrDefault();
            return found ?? throw new InvalidOperationException($"no {typeof(T).Name.ToLowerInvariant()} named {name} on this page");
        }

        static IButtonController FindClickable(string nameOrText)
        {
            var leaf = Leaf;
            var names = Names(leaf);
            var candidates = Descendants(leaf).Where(Visible).ToList();
            return candidates.OfType<IButtonController>().FirstOrDefault(e => names.TryGetValue(e, out var n) && n == nameOrText)
                ?? (IButtonController)candidates.OfType<Button>().FirstOrDefault(b => Same(nameOrText, b.Text))
                ?? candidates.OfType<ImageButton>().FirstOrDefault(b => Same(nameOrText, ImageName(b)));
        }

        static string ImageName(ImageButton button) => (button.Source as FileImageSource)?.File;

        static List<object> Items(ListView list) => list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        // ---- the screen ----

        string Render()
        {
            var screen = new StringBuilder();
            var shownNotes = notes.ToArray();
            notesShown = shownNotes.Length;
            foreach (var note in shownNotes) screen.AppendLine(note);
            var main = Application.Current?.MainPage;
            if (main == null) return screen.Append("(no page)").ToString();
            var chain = Chain(main);
            var leaf = chain.Last();
            screen.AppendLine($"=== {leaf.Title ?? leaf.GetType().Name} ===");
            var toolbar = chain.SelectMany(p => p.ToolbarItems).Select(t => $"[{t.Text}]").ToList();
            if (chain.OfType<NavigationPage>().Any() && toolbar.Count > 0) screen.AppendLine("toolbar: " + string.Join(" ", toolbar));
            foreach (var tabbed in chain.OfType<TabbedPage>())
                screen.AppendLine("tabs: " + string.Join(" ", tabbed.Children.Select(p => p == tabbed.CurrentPage ? $"*{p.Title}*" : p.Title)));
            if (leaf.BackgroundColor != Color.Default) screen.AppendLine($"(background {leaf.BackgroundColor.ToHex()})");
            var names = Names(leaf);
            Write(leaf, screen, names, "");
            if (main is FlyoutPage flyout && flyout.IsPresented)
            {
                var menu = Descendants(flyout.Flyout).OfType<ListView>().FirstOrDefault();
                if (menu != null) screen.AppendLine("menu: " + string.Join(" | ", Items(menu)));
            }
            foreach (var dialog in dialogs)
            {
                screen.AppendLine(dialog switch
                {
                    AlertArguments a => $"-- alert \"{a.Title}\": {Flat(a.Message)} " + Buttons(a.Accept, a.Cancel),
                    ActionSheetArguments s => $"-- action sheet \"{s.Title}\": " + Buttons(s.Buttons.Append(s.Destruction).Append(s.Cancel).ToArray()),
                    PromptArguments p => $"-- prompt \"{p.Title}\": {Flat(p.Message)} (text{(p.InitialValue != null ? " " + p.InitialValue : "")}) " + Buttons(p.Accept, p.Cancel),
                    _ => ""
                });
            }
            return screen.ToString().TrimEnd();
        }

        static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => b != null).Select(b => $"[{b}]"));

        /// <summary>Icon glyphs (private-use characters) are written as \uXXXX; line breaks as " / ".</summary>
        static string Flat(string text) => string.Concat((text ?? "").Replace("\r", "").Replace("\n", " / ")
            .Select(c => c >= '\ue000' && c <= '\uf8ff' ? $"\\u{(int)c:x4}" : c.ToString()));

        static void Write(Element element, StringBuilder screen, Dictionary<object, string> names, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            names.TryGetValue(element, out var name);
            var label = name != null ? name + " " : "";
            var disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case OverviewViewTile tile:
                    screen.AppendLine($"{indent}[tile {label}{Flat(tile.Title)}: {Flat(tile.Value)}]");
                    return;
                case Label text:
                    var content = text.FormattedText != null ? string.Concat(text.FormattedText.Spans.Select(s => s.Text)) : text.Text;
                    if (!string.IsNullOrWhiteSpace(content)) screen.AppendLine(indent + Flat(content));
                    return;
                case Entry entry:
                    var value = string.IsNullOrEmpty(entry.Text) ? $"({Flat(entry.Placeholder)})" : entry.IsPassword ? new string('*', entry.Text.Length) : $"\"{entry.Text}\"";
                    screen.AppendLine($"{indent}[entry {label}{value}]{disabled}");
                    return;
                case Button button:
                    screen.AppendLine($"{indent}[button {label}\"{Flat(button.Text)}\"]{disabled}");
                    return;
                case Image picture:
                    screen.AppendLine($"{indent}[image {(picture.Source as FileImageSource)?.File}]");
                    return;
                case ImageButton image:
                    screen.AppendLine($"{indent}[image button {name ?? ImageName(image)}]{disabled}");
                    return;
                case Switch toggle:
                    screen.AppendLine($"{indent}[switch {label}{(toggle.IsToggled ? "on" : "off")}]{disabled}");
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) screen.AppendLine(indent + "(busy)");
                    return;
                case ListView list:
                    screen.AppendLine($"{indent}[list {name ?? "list"}]");
                    var items = Items(list);
                    for (int i = 0; i < items.Count; i++)
                        screen.AppendLine($"{indent}  {i + 1}. {Row(list, items[i])}");
                    return;
            }
            foreach (var child in Children(element)) Write(child, screen, names, indent);
        }

        static Cell RowCell(ListView list, object item)
        {
            var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
            if (template == null) return null;
            var cell = (Cell)template.CreateContent();
            // Android's list adapter reuses cells. Here each call builds a fresh cell from the
            // template, bound to the item, that nothing else holds.
            cell.Parent = list;
            cell.BindingContext = item;
            return cell;
        }

        static string Row(ListView list, object item)
        {
            var cell = RowCell(list, item);
            if (cell == null) return Flat(item?.ToString());
            if (cell is TextCell textCell) return Flat(string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t))));
            var lines = new StringBuilder();
            Write(((ViewCell)cell).View, lines, new Dictionary<object, string>(), "");
            return string.Join(" | ", lines.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        }
    }
}
