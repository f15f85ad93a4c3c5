// Stand-in for the phone's screen and touch input under Xamarin.Forms' Android platform: it keeps
// the app's page and modal stack as the platform does (appearing and disappearing included),
// prints the page on top as text, numbering what can be tapped or typed into, and reads
// `tap N`, `type N text`, `back` and `quit` from standard input, and the commands that the
// launcher adds for the phone around the app (`Commands`). A tap does what the Android
// renderer would do (SendClicked, SendTapped, a list row's tapped path, a tab's selection).
// Forms' own alerts, action sheets and prompts are printed and answered through DeviceConsole.
using System;
using System.Collections;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceStandIn
{
    public static class TextScreen
    {
        static readonly object printGate = new object();
        static readonly object subscriber = new object();
        static readonly List<Page> modals = new List<Page>();
        static readonly ModalNavigation navigation = new ModalNavigation();
        static readonly ConditionalWeakTable<VisualElement, object> natives = new ConditionalWeakTable<VisualElement, object>();
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static readonly ConditionalWeakTable<ScrollView, object> scrolling = new ConditionalWeakTable<ScrollView, object>();
        static Application app;
        static List<Page> appeared = new List<Page>();
        static bool subscribed;
        static string printed;
        static List<Target> targets = new List<Target>();
        static LineBroker broker;
        static volatile bool commandRunning;
        static Func<bool> waitUntil;

        static UiThread Ui => HeadlessForms.Ui;

        /// <summary>More commands by their use ("open N"); each gets the rest of the line and runs on the UI thread.</summary>
        public static Dictionary<string, Action<string>> Commands { get; } = new Dictionary<string, Action<string>>();

        /// <summary>Shows the app: its main page (and modals on top) become the screen, and the app's OnStart is raised.</summary>
        public static void Load(Application application)
        {
            HeadlessForms.Init();
            Ui.Run(() =>
            {
                if (app != null)
                    app.PropertyChanged -= AppPropertyChanged;
                app = application;
                modals.Clear();
                app.NavigationProxy.Inner = navigation;
                app.PropertyChanged += AppPropertyChanged;
                Subscribe();
                app.SendStart();
                // The page appears once the activity is up, as after the phone's first layout.
                Ui.Post(_ => Reconcile(), null);
            });
        }

        /// <summary>Prints the screen and runs commands from DeviceConsole.Input until `quit` or the input ends.</summary>
        public static void Run()
        {
            HeadlessForms.Init();
            var input = DeviceConsole.Input;
            broker = new LineBroker(input);
            DeviceConsole.Input = broker.ReadForDialog;
            var watcher = new Thread(Watch) { IsBackground = true, Name = "screen watcher" };
            try
            {
                commandRunning = true;
                Settle();
                Print(true);
                commandRunning = false;
                watcher.Start();
                while (true)
                {
                    var line = broker.ReadForCommand();
                    if (line == null)
                        break;
                    line = line.Trim();
                    if (line == "quit" || line == "exit")
                        break;
                    commandRunning = true;
                    try
                    {
                        bool force = Execute(line);
                        Settle();
                        Print(force);
                    }
                    finally
                    {
                        commandRunning = false;
                    }
                }
            }
            finally
            {
                commandRunning = true;
                broker = null;
                DeviceConsole.Input = input;
            }
        }

        // ---- commands ----

        static bool Execute(string line)
        {
            try
            {
                return Command(line);
            }
            catch (Exception e)
            {
                DeviceConsole.Print("(exception) " + e);
                return false;
            }
        }

        static bool Command(string line)
        {
            var parts = line.Split(new[] { ' ' }, 3);
            string verb = parts[0].ToLowerInvariant();
            if (line.Length == 0)
                return true;
            if (verb == "back")
            {
                Ui.Run(Back);
                return false;
            }
            if ((verb == "tap" || verb == "type") && parts.Length >= 2 && int.TryParse(parts[1], out int n))
            {
                List<Target> shown;
                lock (printGate)
                    shown = targets;
                if (n < 1 || n > shown.Count)
                {
                    DeviceConsole.Print($"(no number {n} on the screen)");
                    return false;
                }
                var target = shown[n - 1];
                try
                {
                    if (verb == "tap")
                    {
                        if (target.Tap == null)
                            DeviceConsole.Print($"({n} is typed into: type {n} text)");
                        else
                            Ui.Run(target.Tap);
                    }
                    else
                    {
                        if (target.Type == null)
                            DeviceConsole.Print($"({n} cannot be typed into: tap {n})");
                        else
                        {
                            string text = parts.Length > 2 ? parts[2] : "";
                            Ui.Run(() => target.Type(text));
                        }
                    }
                }
                catch (Exception e)
                {
                    DeviceConsole.Print("(exception) " + e);
                }
                return false;
            }
            var command = Commands.FirstOrDefault(c => c.Key.Split(' ')[0] == verb).Value;
            if (command != null)
            {
                Ui.Run(() => command(line.Substring(verb.Length).Trim()));
                return false;
            }
            DeviceConsole.Print($"(commands: tap N, type N text, back, {string.Concat(Commands.Keys.Select(k => k + ", "))}quit)");
            return false;
        }

        // What the Android back button does: the page on top may handle it; else the top modal is popped.
        static void Back()
        {
            var top = Top();
            if (top == null)
                return;
            if (top.SendBackButtonPressed())
                return;
            if (modals.Count > 0)
                app.NavigationProxy.PopModalAsync();
            else
                DeviceConsole.Print("(back: the app would go to the background; the screen stays)");
        }

        // ---- settling and printing ----

        // Waits until the UI thread has nothing left to do and the screen has stopped changing
        // (shorter when no async handler is still running), while a dialog waits for an answer.
        static void Settle()
        {
            var clock = Stopwatch.StartNew();
            string last = null;
            long changed = 0;
            while (true)
            {
                Thread.Sleep(50);
                long now = clock.ElapsedMilliseconds;
                if (broker != null && broker.Asking)
                {
                    clock.Restart();
                    last = null;
                    continue;
                }
                if (now > 30000)
                    break;
                if (Ui.HasWork)
                    continue;
                Screen screen;
                try
                {
                    screen = Ui.Invoke(() => Build());
                }
                catch (Exception e)
                {
                    screen = new Screen { Text = e.ToString() };
                }
                if (screen.Text != last)
                {
                    last = screen.Text;
                    changed = now;
                }
                bool waiting = screen.Loading || waitUntil != null && !waitUntil();
                if (waiting && now < 10000)
                    continue;
                if (!Ui.Busy && now - changed >= 500)
                    break;
                if (now - changed >= 3000)
                    break;
            }
            waitUntil = null;
        }

        static void Print(bool force)
        {
            lock (printGate)
            {
                Screen screen;
                try
                {
                    screen = Ui.Invoke(() => Build());
                }
                catch (Exception e)
                {
                    DeviceConsole.Print("(the screen could not be drawn) " + e);
                    return;
                }
                if (!force && screen.Text == printed)
                    return;
                printed = screen.Text;
                targets = screen.Targets;
                DeviceConsole.Print("\n" + screen.Text);
            }
        }

        // Reprints the screen when it changes by itself (a timer, a late answer from the server).
        static void Watch()
        {
            while (broker != null)
            {
                Thread.Sleep(250);
                if (commandRunning || Ui.HasWork || broker == null || broker.Asking)
                    continue;
                Print(false);
            }
        }

        // ---- the page stack, as the Android platform keeps it ----

        static void AppPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                modals.Clear();
                Ui.Post(_ => Reconcile(), null);
            }
        }

        static Page Top() => modals.Count > 0 ? modals[modals.Count - 1] : app?.MainPage;

        static Page Inner(Page page)
        {
            switch (page)
            {
                case NavigationPage navigationPage: return navigationPage.CurrentPage;
                case FlyoutPage flyoutPage: return flyoutPage.IsPresented ? flyoutPage.Flyout : flyoutPage.Detail;
                case IPageContainer<Page> container: return container.CurrentPage;
                default: return null;
            }
        }

        // The pages shown now get Appearing (once), the ones no longer shown Disappearing.
        static void Reconcile()
        {
            var chain = new List<Page>();
            for (var page = Top(); page != null && !chain.Contains(page); page = Inner(page))
                chain.Add(page);
            for (int i = appeared.Count - 1; i >= 0; i--)
                if (!chain.Contains(appeared[i]))
                    appeared[i].SendDisappearing();
            foreach (var page in chain)
            {
                page.IsPlatformEnabled = true;
                // As on the platform, a page's renderers (here: its web views') exist before it appears.
                Builder.CreateWebRenderers(page);
                page.SendAppearing();
            }
            appeared = chain;
        }

        sealed class ModalNavigation : INavigation
        {
            public IReadOnlyList<Page> ModalStack => modals.ToList();
            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            public Task PushModalAsync(Page page, bool animated)
            {
                // The animated flag is ignored: the modal joins the stack at once, appears on the
                // next UI turn, and the returned task is already complete. On Android the task
                // ends after the page's transition.
                modals.Add(page);
                Ui.Post(_ => Reconcile(), null);
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                if (modals.Count == 0)
                    return Task.FromResult<Page>(null);
                // As with a push, no transition runs and the task is already complete. The popped
                // page gets Disappearing on the next UI turn, when Reconcile no longer finds it in
                // the chain.
                var page = modals[modals.Count - 1];
                modals.RemoveAt(modals.Count - 1);
                Ui.Post(_ => Reconcile(), null);
                return Task.FromResult(page);
            }

            static Exception NotGlobal() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            public void InsertPageBefore(Page page, Page before) => throw NotGlobal();
            public Task<Page> PopAsync() => throw NotGlobal();
            public Task<Page> PopAsync(bool animated) => throw NotGlobal();
            public Task PopToRootAsync() => throw NotGlobal();
            public Task PopToRootAsync(bool animated) => throw NotGlobal();
            public Task PushAsync(Page page) => throw NotGlobal();
            public Task PushAsync(Page page, bool animated) => throw NotGlobal();
            public void RemovePage(Page page) => throw NotGlobal();
        }

        // ---- Forms' own dialogs ----

        static void Subscribe()
        {
            if (subscribed)
                return;
            subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
            {
                string text = Join(args.Title, args.Message);
                // An alert with only a cancel button is printed and answered false at once,
                // without waiting for input. On Android the dialog stays until it is dismissed,
                // and only then does DisplayAlert's task end.
                if (args.Accept == null)
                {
                    DeviceConsole.Print($"(alert) {text} [{args.Cancel}]");
                    args.SetResult(false);
                    return;
                }
                Task.Run(() =>
                {
                    var answer = DeviceConsole.Ask($"(alert) {text}  1 = {args.Accept}, 2 = {args.Cancel}; answer 1 or 2:")?.Trim();
                    args.SetResult(answer == "1" || string.Equals(answer, args.Accept, StringComparison.OrdinalIgnoreCase));
                });
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var choices = new List<string>();
                if (args.Destruction != null) choices.Add(args.Destruction);
                choices.AddRange(args.Buttons ?? Enumerable.Empty<string>());
                if (args.Cancel != null) choices.Add(args.Cancel);
                Task.Run(() =>
                {
                    var list = string.Join(", ", choices.Select((c, i) => $"{i + 1} = {c}"));
                    var answer = DeviceConsole.Ask($"(choose) {args.Title}  {list}; answer a number:")?.Trim();
                    string result = int.TryParse(answer, out int n) && n >= 1 && n <= choices.Count ? choices[n - 1]
                        : choices.FirstOrDefault(c => string.Equals(c, answer, StringComparison.OrdinalIgnoreCase)) ?? args.Cancel;
                    args.SetResult(result);
                });
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) =>
            {
                Task.Run(() =>
                {
                    var answer = DeviceConsole.Ask($"(prompt) {Join(args.Title, args.Message)}  [{args.Placeholder}] (a line; an empty line = {args.Cancel}):");
                    // An empty line gives null, as a cancel would. So an empty text can't be
                    // entered, unlike the Android prompt, whose OK button returns an empty string.
                    args.SetResult(string.IsNullOrEmpty(answer) ? null : answer);
                });
            });
        }

        static string Join(string title, string message) =>
            string.IsNullOrEmpty(title) ? message : string.IsNullOrEmpty(message) ? title : title + ": " + message;

        // ---- drawing the screen as text ----

        sealed class Target
        {
            public Action Tap;
            public Action<string> Type;
        }

        sealed class Screen
        {
            public string Text;
            public List<Target> Targets;
            public bool Loading;
        }

        static Screen Build()
        {
            var builder = new Builder(true);
            if (app == null)
            {
                builder.Line("(no app loaded)");
                return builder.Result();
            }
            Reconcile();
            var top = Top();
            if (top == null)
                builder.Line("(the app shows no page)");
            else
                builder.Page(top, modals.Count > 0);
            builder.Popups();
            return builder.Result();
        }

        sealed class Builder
        {
            readonly List<string> lines = new List<string>();
            readonly List<Target> targets;
            readonly HashSet<Element> seen = new HashSet<Element>();
            readonly List<VisualElement> popups = new List<VisualElement>();
            bool loading;
            int indent;

            public Builder(bool numbered)
            {
                targets = numbered ? new List<Target>() : null;
            }

            public Screen Result() => new Screen { Text = string.Join("\n", lines), Targets = targets ?? new List<Target>(), Loading = loading };

            // Icon-font glyphs (the private use area) are left out: they show nothing readable.
            public void Line(string text)
            {
                text = Regex.Replace(text ?? "", "[\uE000-\uF8FF]", "");
                foreach (var part in text.Replace("\r\n", "\n").Split('\n'))
                    if (part.Trim().Length > 0)
                        lines.Add(new string(' ', indent * 2) + part.TrimEnd());
            }

            // Numbers a target; without numbering (a header's text) it gets none.
            string Number(Action tap, Action<string> type = null)
            {
                if (targets == null)
                    return "";
                targets.Add(new Target { Tap = tap, Type = type });
                return $"[{targets.Count}] ";
            }

            // Draws the content one level in, then puts the mark before its first line.
            void Marked(string mark, Action content, string empty = null)
            {
                int start = lines.Count;
                indent++;
                content();
                indent--;
                string pad = new string(' ', indent * 2);
                if (lines.Count == start)
                    lines.Add(pad + mark + "(" + (empty ?? "empty") + ")");
                else
                    lines[start] = pad + mark + lines[start].TrimStart();
            }

            public void Page(Page page, bool modal)
            {
                if (page == null || !seen.Add(page))
                    return;
                switch (page)
                {
                    case NavigationPage navigationPage:
                        Page(navigationPage.CurrentPage, modal);
                        return;
                    case FlyoutPage flyoutPage:
                        Page(flyoutPage.IsPresented ? flyoutPage.Flyout : flyoutPage.Detail, modal);
                        return;
                }

                string title = string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title;
                Line($"=== {page.GetType().Name}{(modal ? " (modal)" : "")}{title} ===");
                if (page.IsBusy)
                    Line("(busy …)");
                foreach (var item in page.ToolbarItems)
                    if (item.IsEnabled)
                        Line(Number(() => ((IMenuItemController)item).Activate()) + "(toolbar) " + item.Text);

                if (page is MultiPage<Page> multiPage)
                {
                    var tabs = multiPage.Children.Select(child =>
                        Number(() => multiPage.CurrentPage = child) + child.Title + (child == multiPage.CurrentPage ? " *" : ""));
                    Line("(tabs) " + string.Join("  ", tabs.ToList()));
                    if (multiPage.CurrentPage != null)
                        Page(multiPage.CurrentPage, false);
                    return;
                }
                foreach (var child in Children(page))
                    Walk(child);
            }

            public void Popups()
            {
                for (int i = 0; i < popups.Count; i++)
                {
                    Line("--- popup ---");
                    Walk(popups[i]);
                    Line("---");
                }
            }

            void Walk(Element element)
            {
                if (element == null)
                    return;
                if (element is WebView)
                    Native((VisualElement)element);
                // Not shown: hidden, or fully transparent (a view stacked under the one shown).
                if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
                {
                    CreateWebRenderers(element);
                    return;
                }
                if (!seen.Add(element))
                    return;

                var view = element as View;
                var tap = view != null && view.IsEnabled ? view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() : null;
                if (tap != null && targets != null)
                    Marked(Number(() => tap.SendTapped(view)), () => Content(element), "tap area: " + element.GetType().Name + ImageName(element));
                else
                    Content(element);
            }

            void Content(Element element)
            {
                if (element is ScrollView scrollView)
                    Scrolls(scrollView);
                switch (element)
                {
                    case Label label:
                        LabelText(label);
                        return;
                    case Button button:
                        Line((button.IsEnabled ? Number(() => { button.SendPressed(); button.SendReleased(); button.SendClicked(); }) : "") + "(button) " + button.Text + (button.IsEnabled ? "" : " (disabled)"));
                        return;
                    case ImageButton imageButton:
                        Line((imageButton.IsEnabled ? Number(() => { imageButton.SendPressed(); imageButton.SendReleased(); imageButton.SendClicked(); }) : "") + "(image button) " + (imageButton.AutomationId ?? ""));
                        return;
                    case Entry entry:
                        Line(Typed(entry, entry.IsEnabled && !entry.IsReadOnly, () => entry.SendCompleted()) + "(entry) " + Caption(entry.Placeholder) + Masked(entry.Text, entry.IsPassword));
                        return;
                    case Editor editor:
                        Line(Typed(editor, editor.IsEnabled && !editor.IsReadOnly, () => editor.SendCompleted()) + "(editor) " + Caption(editor.Placeholder) + (editor.Text ?? ""));
                        return;
                    case SearchBar searchBar:
                        Line(Typed(searchBar, searchBar.IsEnabled && !searchBar.IsReadOnly, () => searchBar.OnSearchButtonPressed()) + "(search) " + Caption(searchBar.Placeholder) + (searchBar.Text ?? ""));
                        return;
                    case Switch toggle:
                        Line((toggle.IsEnabled ? Number(() => Set(toggle, Switch.IsToggledProperty, !toggle.IsToggled)) : "") + (toggle.IsToggled ? "[x]" : "[ ]") + " (switch)");
                        return;
                    case CheckBox checkBox:
                        Line((checkBox.IsEnabled ? Number(() => Set(checkBox, CheckBox.IsCheckedProperty, !checkBox.IsChecked)) : "") + (checkBox.IsChecked ? "[x]" : "[ ]") + " (check box)");
                        return;
                    case RadioButton radio:
                        Line((radio.IsEnabled ? Number(() => Set(radio, RadioButton.IsCheckedProperty, true)) : "") + (radio.IsChecked ? "(o) " : "( ) ") + (radio.Content is View ? "" : radio.Content?.ToString()));
                        if (radio.Content is View radioView)
                            Walk(radioView);
                        return;
                    case ActivityIndicator indicator:
                        if (indicator.IsRunning)
                            Line("(busy …)");
                        return;
                    case Picker picker:
                        // Pickers, date pickers and time pickers get no number here: they can't be
                        // opened or changed, while on Android a tap opens their selection dialog.
                        Line("(picker) " + Caption(picker.Title) + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : ""));
                        return;
                    case DatePicker datePicker:
                        Line("(date) " + datePicker.Date.ToString(string.IsNullOrEmpty(datePicker.Format) ? "d" : datePicker.Format));
                        return;
                    case TimePicker timePicker:
                        Line("(time) " + DateTime.Today.Add(timePicker.Time).ToString(string.IsNullOrEmpty(timePicker.Format) ? "t" : timePicker.Format));
                        return;
                    case WebView webView:
                        Web(webView);
                        return;
                    case ListView listView:
                        List(listView);
                        return;
                    case ItemsView itemsView:
                        Items(itemsView);
                        return;
                    case Image _:
                    case BoxView _:
                    case ProgressBar _:
                        return;
                    // A pull sets IsRefreshing, as the renderer does; the content is printed below it.
                    case RefreshView refresh:
                        if (refresh.IsEnabled && !refresh.IsRefreshing)
                            Line(Number(() => Set(refresh, RefreshView.IsRefreshingProperty, true)) + "(pull to refresh)");
                        break;
                }
                if (TabView(element))
                    return;
                Popup(element);
                foreach (var child in Children(element))
                    Walk(child);
            }

            // A shown scroll view scrolls when the app asks, as its renderer would, and reports the
            // scroll finished (ScrollToAsync waits for that); all its content is printed anyway.
            static void Scrolls(ScrollView view)
            {
                if (scrolling.TryGetValue(view, out _))
                    return;
                scrolling.Add(view, null);
                var controller = (IScrollViewController)view;
                controller.ScrollToRequested += (sender, e) =>
                {
                    // The scroll jumps to its place at once, even when the request asks for
                    // animation, and ScrollFinished follows straight away. The Android renderer
                    // animates and reports when the animation ends.
                    var to = e.Mode == ScrollToMode.Element
                        ? controller.GetScrollPositionForElement((VisualElement)e.Element, e.Position)
                        : new Point(e.ScrollX, e.ScrollY);
                    controller.SetScrolledPosition(to.X, to.Y);
                    controller.SendScrollFinished();
                };
            }

            void LabelText(Label label)
            {
                if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
                {
                    var text = string.Concat(label.FormattedText.Spans.Select(s => s.Text));
                    Line(text);
                    IconName(label);
                    foreach (var span in label.FormattedText.Spans)
                    {
                        var spanTap = span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                        if (spanTap != null && label.IsEnabled && targets != null)
                            Line(Number(() => spanTap.SendTapped(label)) + "(link) " + span.Text);
                    }
                    return;
                }
                var plain = label.Text ?? "";
                if (label.TextType == TextType.Html)
                    plain = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(plain, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", ""));
                Line(plain);
                IconName(label);
            }

            // A label that shows only an icon glyph: the name of its icon, where it has an Icon property.
            void IconName(Label label)
            {
                string shown = Regex.Replace(label.FormattedText != null && label.FormattedText.Spans.Count > 0
                    ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text ?? "", "[\uE000-\uF8FF\\s]", "");
                if (shown.Length > 0)
                    return;
                var icon = Property(label.GetType(), "Icon")?.GetValue(label);
                if (icon != null && !(icon is Enum && Convert.ToInt64(icon) == 0) && label.TextColor != Color.Transparent)
                    Line("(icon " + icon + ")");
            }

            // An image's file or address, so that an icon-only tap area can be told apart.
            static string ImageName(Element element)
            {
                var source = Property(element.GetType(), "Source")?.GetValue(element);
                string name = source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : source?.ToString();
                if (name == source?.GetType().ToString())
                    name = null;
                return string.IsNullOrEmpty(name) ? "" : " " + name;
            }

            static string Caption(string text) => string.IsNullOrEmpty(text) ? "" : text + ": ";

            static string Masked(string text, bool password) => password ? new string('*', (text ?? "").Length) : text ?? "";

            static void Set(BindableObject element, BindableProperty property, object value) =>
                ((IElementController)element).SetValueFromRenderer(property, value);

            // Typing: focus, the text, the keyboard's done key, focus gone.
            string Typed(InputView input, bool enabled, Action completed)
            {
                if (!enabled)
                    return "";
                return Number(null, text =>
                {
                    var controller = (IElementController)input;
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    // The whole text replaces the old one in a single step, so TextChanged fires
                    // once. Typing on the phone's keyboard inserts at the cursor and fires it for
                    // each key.
                    controller.SetValueFromRenderer(InputView.TextProperty, text);
                    completed();
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                });
            }

            // ---- lists ----

            void List(ListView listView)
            {
                if (listView.HeaderElement != null)
                    Walk(listView.HeaderElement);
                var items = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
                if (listView.IsGroupingEnabled)
                {
                    // Every group and row is printed, where the Android list view creates views
                    // only for the rows that fit on the screen.
                    for (int g = 0; g < items.Count; g++)
                    {
                        var group = items.GetGroup(g);
                        if (group.HeaderContent != null)
                            Marked("# ", () => Cell(group.HeaderContent));
                        for (int i = 0; i < group.Count; i++)
                            Row(listView, group[i], g, i);
                    }
                }
                else
                {
                    for (int i = 0; i < items.Count; i++)
                        Row(listView, items[i], -1, i);
                }
                if (listView.FooterElement != null)
                    Walk(listView.FooterElement);
            }

            void Row(ListView listView, Cell cell, int group, int index)
            {
                bool selected = cell.BindingContext != null && Equals(listView.SelectedItem, cell.BindingContext);
                string mark = listView.IsEnabled && cell.IsEnabled
                    ? Number(() =>
                    {
                        if (group < 0)
                            listView.NotifyRowTapped(index, cell);
                        else
                            listView.NotifyRowTapped(group, index, cell);
                    })
                    : "- ";
                Marked(mark + (selected ? "* " : ""), () => Cell(cell));
            }

            void Cell(Cell cell)
            {
                switch (cell)
                {
                    case ViewCell viewCell:
                        Walk(viewCell.View);
                        break;
                    case SwitchCell switchCell:
                        Line(Number(() => Set(switchCell, SwitchCell.OnProperty, !switchCell.On)) + (switchCell.On ? "[x] " : "[ ] ") + switchCell.Text);
                        break;
                    case EntryCell entryCell:
                        Line(Number(null, text => { Set(entryCell, EntryCell.TextProperty, text); entryCell.SendCompleted(); }) + Caption(entryCell.Label) + entryCell.Text);
                        break;
                    case TextCell textCell:
                        Line(textCell.Text);
                        Line(textCell.Detail);
                        break;
                }
            }

            void Items(ItemsView itemsView)
            {
                var structured = itemsView as StructuredItemsView;
                Decoration(itemsView, structured?.Header, structured?.HeaderTemplate);
                var source = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                var cache = itemViews.GetValue(itemsView, _ => new Dictionary<object, View>());
                var used = new HashSet<object>();
                if (source.Count == 0)
                {
                    if (itemsView.EmptyView is View emptyView)
                        Walk(emptyView);
                    else if (itemsView.EmptyView != null)
                        Line(itemsView.EmptyView.ToString());
                }
                var groupable = itemsView as GroupableItemsView;
                // Every item is built and printed, where the Android renderer creates views only
                // for the items on the screen. Views come from the cache, so an item keeps the
                // same view (and its state) from one drawing to the next.
                foreach (var entry in source)
                {
                    if (groupable != null && groupable.IsGrouped && entry is IEnumerable group)
                    {
                        if (groupable.GroupHeaderTemplate != null)
                            Marked("# ", () => Walk(ItemView(itemsView, cache, used, entry, groupable.GroupHeaderTemplate, true)));
                        else
                            Line("# " + entry);
                        foreach (var item in group)
                            Item(itemsView, cache, used, item);
                    }
                    else
                        Item(itemsView, cache, used, entry);
                }
                foreach (var key in cache.Keys.Where(k => !used.Contains(k)).ToList())
                {
                    itemsView.RemoveLogicalChild(cache[key]);
                    cache.Remove(key);
                }
                Decoration(itemsView, structured?.Footer, structured?.FooterTemplate);
            }

            void Item(ItemsView itemsView, Dictionary<object, View> cache, HashSet<object> used, object item)
            {
                var selectable = itemsView as SelectableItemsView;
                bool canSelect = selectable != null && selectable.SelectionMode != SelectionMode.None && itemsView.IsEnabled;
                bool selected = selectable != null && (Equals(selectable.SelectedItem, item) || selectable.SelectedItems?.Contains(item) == true);
                string mark = canSelect ? Number(() => Select(selectable, item)) : "- ";
                // A carousel's items are all printed, with the current one marked; the phone shows
                // one item at a time and changes it by swiping, which has no command here.
                if (itemsView is CarouselView carousel && Equals(carousel.CurrentItem, item))
                    mark += "(current) ";
                Marked(mark + (selected ? "* " : ""), () =>
                {
                    var view = ItemView(itemsView, cache, used, item, itemsView.ItemTemplate, false);
                    if (view != null)
                        Walk(view);
                    else
                        Line(item?.ToString());
                });
            }

            static void Select(SelectableItemsView view, object item)
            {
                if (view.SelectionMode == SelectionMode.Multiple)
                {
                    var selected = view.SelectedItems.ToList();
                    if (!selected.Remove(item))
                        selected.Add(item);
                    view.UpdateSelectedItems(selected);
                }
                else
                    view.SelectedItem = item;
            }

            // An item's view, built once from the item template with the item as binding context.
            static View ItemView(ItemsView itemsView, Dictionary<object, View> cache, HashSet<object> used, object item, DataTemplate template, bool header)
            {
                if (template == null || item == null)
                    return null;
                object key = header ? (object)new HeaderKey(item) : item;
                used.Add(key);
                if (cache.TryGetValue(key, out var view))
                    return view;
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, itemsView);
                var content = template?.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                if (view == null)
                    return null;
                view.BindingContext = item;
                itemsView.AddLogicalChild(view);
                cache[key] = view;
                return view;
            }

            sealed class HeaderKey
            {
                readonly object group;
                public HeaderKey(object group) { this.group = group; }
                public override bool Equals(object obj) => obj is HeaderKey other && Equals(other.group, group);
                public override int GetHashCode() => group.GetHashCode() ^ 17;
            }

            void Decoration(ItemsView itemsView, object value, DataTemplate template)
            {
                if (value is View view)
                    Walk(view);
                else if (value != null && template != null)
                {
                    var content = template.CreateContent() as View;
                    if (content != null)
                    {
                        content.BindingContext = value;
                        Walk(content);
                    }
                }
                else if (value != null)
                    Line(value.ToString());
            }

            // ---- the app's tab view and popups, found by their shape ----

            // A view with SelectedIndex and Items whose items have a Content (Syncfusion's SfTabView).
            bool TabView(Element element)
            {
                var type = element.GetType();
                var selectedIndex = Property(type, "SelectedIndex");
                var itemsProperty = Property(type, "Items");
                if (selectedIndex == null || selectedIndex.PropertyType != typeof(int) || !selectedIndex.CanWrite || itemsProperty == null)
                    return false;
                if (!(itemsProperty.GetValue(element) is IEnumerable itemList))
                    return false;
                var items = itemList.Cast<object>().ToList();
                if (items.Any(i => i == null || Property(i.GetType(), "Content") == null))
                    return false;
                int selected = (int)selectedIndex.GetValue(element);
                var tabs = new List<string>();
                object current = null;
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    if (item is VisualElement visual && !visual.IsVisible)
                        continue;
                    int index = i;
                    tabs.Add(Number(() =>
                    {
                        if (!RaiseTapped(element))
                            selectedIndex.SetValue(element, index);
                    }) + TabTitle(item) + (i == selected ? " *" : ""));
                    if (i == selected)
                        current = item;
                }
                Line("(tabs) " + string.Join("  ", tabs));
                if (current != null && Property(current.GetType(), "Content").GetValue(current) is Element content)
                    Walk(content);
                return true;
            }

            // Raises the view's TabItemTapped event as its header strip would; true when a handler cancelled the tap.
            static bool RaiseTapped(Element element)
            {
                FieldInfo field = null;
                for (var type = element.GetType(); type != null && field == null; type = type.BaseType)
                    field = type.GetField("TabItemTapped", BindingFlags.Instance | BindingFlags.NonPublic);
                if (!(field?.GetValue(element) is Delegate handler))
                    return false;
                var argsType = handler.Method.GetParameters().Last().ParameterType;
                var args = Activator.CreateInstance(argsType);
                try
                {
                    handler.DynamicInvoke(element, args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    throw e.InnerException;
                }
                return argsType.GetProperty("Cancel")?.GetValue(args) is bool cancel && cancel;
            }

            static string TabTitle(object item)
            {
                foreach (var name in new[] { "Title", "Header", "HeaderText", "Text" })
                    if (Property(item.GetType(), name)?.GetValue(item) is string text && text.Length > 0)
                        return text;
                foreach (var name in new[] { "HeaderContent", "Header" })
                    if (Property(item.GetType(), name)?.GetValue(item) is Element header)
                    {
                        var builder = new Builder(false);
                        builder.Walk(header);
                        return string.Join(" ", builder.lines.Select(l => l.Trim()));
                    }
                return "(tab)";
            }

            // An open popup (IsOpen true): its views that are children but not logical ones are drawn on top.
            void Popup(Element element)
            {
                var isOpen = Property(element.GetType(), "IsOpen");
                if (isOpen?.PropertyType != typeof(bool) || !(bool)isOpen.GetValue(element))
                    return;
                var logical = ((IElementController)element).LogicalChildren;
                foreach (var property in element.GetType().GetProperties())
                    if (typeof(VisualElement).IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0
                        && property.GetValue(element) is VisualElement popup && popup.Parent == element && !logical.Contains(popup))
                        popups.Add(popup);
            }

            // ---- web views ----

            void Web(WebView webView)
            {
                if (!(Native(webView) is IWebPageHost host))
                {
                    Line("(web view) " + Describe(webView.Source));
                    return;
                }
                var page = host.Page;
                if (page == null)
                {
                    loading = true;
                    Line("(web view loading) " + Describe(webView.Source));
                    return;
                }
                Line("(web page) " + (string.IsNullOrEmpty(page.Title) ? "" : page.Title + " ") + $"<{page.Url}>");
                indent++;
                Line(page.Text);
                foreach (var form in page.Forms)
                    foreach (var field in form.Fields)
                    {
                        // Hidden fields are left out. A file field can't be used here at all,
                        // where a phone's web view would open a file chooser.
                        if (field.Type == "hidden" || field.Type == "file")
                            continue;
                        bool usable = !field.Disabled && !field.ReadOnly && targets != null;
                        // Only submit buttons get a number; other buttons, which on a phone could
                        // run the page's script, are printed but can't be clicked.
                        if (field.IsButton)
                            Line((usable && field.IsSubmit ? Number(() => Submit(host, form.Index)) : "") + "(button) " + field.Label);
                        else if (field.IsToggle)
                            Line((usable ? Number(() => field.Set(field.Type == "radio" || !field.Checked ? "on" : "off"), field.Set) : "") + field.Display + " " + field.Label);
                        else
                            Line((usable ? Number(null, field.Set) : "") + $"({field.Type}) {field.Label}: " + (field.Type == "password" ? Masked(field.Value, true) : field.Display));
                    }
                foreach (var link in page.Links)
                    Line(Number(() => Open(host, link)) + "(link) " + (string.IsNullOrEmpty(link.Text) ? link.Url?.ToString() : link.Text));
                indent--;
            }

            static void Submit(IWebPageHost host, int formIndex)
            {
                var before = host.Page;
                waitUntil = () => host.Page != before;
                host.Submit(formIndex);
            }

            static void Open(IWebPageHost host, WebLink link)
            {
                var before = host.Page;
                var calls = host.Open(link);
                waitUntil = () => calls.IsCompleted && (link.Url == null || host.Page != before);
            }

            static string Describe(WebViewSource source)
            {
                switch (source)
                {
                    case UrlWebViewSource url: return url.Url;
                    case HtmlWebViewSource html: return "(html) " + html.BaseUrl;
                    default: return "";
                }
            }

            internal static void CreateWebRenderers(Element element)
            {
                if (element is WebView webView)
                    Native(webView);
                foreach (var child in Children(element))
                    CreateWebRenderers(child);
            }

            static object Native(VisualElement element)
            {
                if (natives.TryGetValue(element, out var native))
                    return native;
                native = Renderers.Create?.Invoke(element);
                natives.Add(element, native);
                return native;
            }

            // ---- the generic walk ----

            // The most derived public property of that name (a hiding `new` property wins).
            static PropertyInfo Property(Type type, string name)
            {
                for (; type != null; type = type.BaseType)
                {
                    var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (property != null && property.GetIndexParameters().Length == 0 && property.CanRead)
                        return property;
                }
                return null;
            }

            static IEnumerable<Element> Children(Element element)
            {
                IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
                if (!children.Any())
                {
                    var type = element.GetType();
                    if (Property(type, "Children")?.GetValue(element) is IEnumerable list && !(element is Page))
                        children = list.OfType<Element>().ToList();
                    else if (Property(type, "Content")?.GetValue(element) is Element content)
                        children = new[] { content };
                }
                if (element is Grid)
                    children = children.OrderBy(c => c is BindableObject b ? Grid.GetRow(b) : 0).ThenBy(c => c is BindableObject b ? Grid.GetColumn(b) : 0).ToList();
                return children.ToList();
            }
        }

        // ---- one reader of the input, for commands and for dialogs ----

        // A dialog that waits for an answer gets the next line before the command loop does; no
        // line is read before someone waits for it.
        sealed class LineBroker
        {
            readonly Func<string> source;
            readonly object gate = new object();
            readonly Queue<string> dialogLines = new Queue<string>();
            int dialogsWaiting, dialogRequests;
            bool commandRequested, commandReady, ended;
            string commandLine;

            public LineBroker(Func<string> source)
            {
                this.source = source;
                new Thread(Read) { IsBackground = true, Name = "input reader" }.Start();
            }

            public bool Asking
            {
                get { lock (gate) return dialogsWaiting > 0; }
            }

            void Read()
            {
                while (true)
                {
                    lock (gate)
                        while (dialogRequests == 0 && !commandRequested)
                            Monitor.Wait(gate);
                    string line;
                    try { line = source?.Invoke(); }
                    catch { line = null; }
                    lock (gate)
                    {
                        if (line == null)
                            ended = true;
                        else if (dialogRequests > 0)
                        {
                            dialogRequests--;
                            dialogLines.Enqueue(line);
                        }
                        else
                        {
                            commandRequested = false;
                            commandLine = line;
                            commandReady = true;
                        }
                        Monitor.PulseAll(gate);
                        if (ended)
                            return;
                    }
                }
            }

            public string ReadForDialog()
            {
                lock (gate)
                {
                    dialogsWaiting++;
                    dialogRequests++;
                    Monitor.PulseAll(gate);
                    try
                    {
                        while (dialogLines.Count == 0 && !ended)
                            Monitor.Wait(gate);
                        return dialogLines.Count > 0 ? dialogLines.Dequeue() : null;
                    }
                    finally
                    {
                        dialogsWaiting--;
                    }
                }
            }

            public string ReadForCommand()
            {
                lock (gate)
                {
                    commandRequested = true;
                    Monitor.PulseAll(gate);
                    while (!commandReady && !ended)
                        Monitor.Wait(gate);
                    commandRequested = false;
                    if (!commandReady)
                        return null;
                    commandReady = false;
                    return commandLine;
                }
            }
        }
    }
}
