// Stand-in for the phone's screen and touch: it shows the app's pages through TextRenderer,
// sends the pages' appearing and disappearing as a platform does when the page in front
// changes, shows the app's alerts and action sheets until they are answered, and carries out
// touches (tap, type, toggle, pick, swipe, row, pull, scroll, back, menu, answer) and a web view's pages (browse), and loads the address
// that the app sets on a web view. The console and the tests make the same calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Capture.Host
{
    public sealed class Screen : IDisposable
    {
        static readonly HttpClient Http = new HttpClient();
        readonly List<object> _dialogs = new List<object>();
        readonly HashSet<WebView> _webViews = new HashSet<WebView>();
        UrlWebViewSource _browsed;
        List<Page> _live = new List<Page>();
        List<Item> _items = new List<Item>();
        string _text = "";

        public Screen(MainLoop loop)
        {
            Loop = loop;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => Open(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => Open(sheet));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, prompt) => Open(prompt));
            Loop.WaitsForUser = () => _dialogs.Count > 0;
            Loop.Drained += Refresh;
        }

        public MainLoop Loop { get; }

        /// <summary>How long a touch waits for the app to settle before it returns.</summary>
        public TimeSpan Settle { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>Raised on the main thread with the new text whenever the screen changes.</summary>
        public event Action<string> Changed;

        /// <summary>The activity's own back handling, run first; true when it took the press.</summary>
        public Func<bool> BackPressed { get; set; }

        /// <summary>Creates the app on the main thread and starts it, as LoadApplication and OnStart do.</summary>
        public void Load(Func<Application> createApp) => Do(() => createApp().SendStart());

        public void Sleep() => Do(true, () => Application.Current.SendSleep());

        public void Resume() => Do(true, () => Application.Current.SendResume());

        /// <summary>The screen as text: the page in front, then any open alert.</summary>
        public string Text() => Loop.Invoke(() => { Refresh(); return _text; });

        /// <summary>The screen's items, for a test that needs the element behind a line.</summary>
        public IReadOnlyList<Item> Items() => Loop.Invoke(() => { Refresh(); return _items.ToList(); });

        /// <summary>Waits until the screen shows the text; false when the time runs out first.</summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!Text().Contains(text))
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                System.Threading.Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Taps the button, toolbar item, tappable label or image, list row or entry with this text.</summary>
        public void Tap(string text) => Do(() => Touch(Find(text, "tap", "button", "toolbar", "image", "label", "row", "entry")));

        /// <summary>Types into the entry (or date picker) whose placeholder or name (x:Name, automation id) is field: the entry
        /// takes the focus (and the app settles), gets the text, then loses the focus, as a finger leaves it.</summary>
        public void Type(string field, string value)
        {
            Item item = null;
            Do(() => Focus(item = Find(field, "type into", "entry", "date"), true));
            Do(() =>
            {
                if (item.Target is InputView input)
                {
                    input.Text = value;
                }
                else if (item.Target is EntryCell cell)
                {
                    cell.Text = value;
                }
                else if (item.Target is DatePicker date)
                {
                    // A date picker takes the date as it shows it (its format).
                    date.Date = DateTime.ParseExact(value, date.Format ?? "d", System.Globalization.CultureInfo.InvariantCulture);
                }
                Focus(item, false);
            });
        }

        // The platform sets an element's focus; Focused and Unfocused follow from it.
        static void Focus(Item item, bool focused) => (item.Target as VisualElement)?.SetValue(VisualElement.IsFocusedPropertyKey, focused);

        public void Toggle(string text) => Do(() =>
        {
            switch (Find(text, "toggle", "switch").Target)
            {
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
                case CheckBox check: check.IsChecked = !check.IsChecked; break;
                case SwitchCell cell: cell.On = !cell.On; break;
                case AsNum.XFControls.CheckBox box: box.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(t => t.SendTapped(box)); break;
            }
        });

        /// <summary>Picks the item with this text in the first picker that offers it.</summary>
        public void Pick(string text) => Do(() =>
        {
            foreach (var picker in _items.Select(i => i.Target).OfType<Picker>())
            {
                var index = picker.Items.ToList().FindIndex(i => Same(i, text));
                if (index >= 0)
                {
                    picker.SelectedIndex = index;
                    // A picker that the app opened closes with the choice.
                    picker.SetValue(VisualElement.IsFocusedPropertyKey, false);
                    return;
                }
            }
            throw new TouchException("no picker offers '" + text + "'");
        });

        /// <summary>Swipes along the nearest view under this text that takes swipes, in its direction.</summary>
        public void Swipe(string text) => Do(() =>
        {
            for (var element = Find(text, "swipe", "label", "image", "button", "row").Target as Element; element != null; element = element.Parent)
            {
                var swipe = (element as View)?.GestureRecognizers.OfType<SwipeGestureRecognizer>().FirstOrDefault();
                if (swipe != null)
                {
                    swipe.SendSwiped((View)element, swipe.Direction);
                    return;
                }
            }
            throw new TouchException("'" + text + "' does nothing when swiped");
        });

        /// <summary>Taps the list row with this number (from 1, as printed).</summary>
        public void Row(int number) => Do(() =>
        {
            var row = _items.FirstOrDefault(i => i.Kind == "row" && i.Row == number);
            TapRow(row ?? throw new TouchException("no row " + number));
        });

        /// <summary>Pulls the list in front down, as a finger does to refresh it.</summary>
        public void Pull() => Do(() =>
        {
            var list = _items.Select(i => ListOf(i.Target as Element)).FirstOrDefault(l => l?.IsPullToRefreshEnabled == true)
                ?? throw new TouchException("no list to pull on this screen");
            ((IListViewController)list).SendRefreshing();
        });

        static ListView ListOf(Element element) => element == null || element is ListView ? element as ListView : ListOf(element.Parent);

        /// <summary>Scrolls the list in front to its end: its last row comes into view.</summary>
        public void Scroll() => Do(() =>
        {
            var cell = _items.LastOrDefault(i => i.Kind == "row" && (i.Target as Cell)?.Parent is ListView)?.Target as Cell
                ?? throw new TouchException("no list to scroll on this screen");
            ((IListViewController)cell.Parent).SendCellAppearing(cell);
        });

        /// <summary>The phone's back button.</summary>
        public void Back() => Do(() =>
        {
            if (BackPressed?.Invoke() == true)
            {
                return;
            }
            var open = Shown().OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (open != null)
            {
                open.IsPresented = false;
                return;
            }
            var app = Application.Current;
            var modals = app.NavigationProxy.ModalStack;
            if ((modals.Count > 0 ? modals.Last() : app.MainPage).SendBackButtonPressed())
            {
                return;
            }
            if (modals.Count > 0)
            {
                app.NavigationProxy.PopModalAsync();
            }
            else
            {
                Console.WriteLine("[back] on the first page: the phone would leave the app");
            }
        });

        /// <summary>Opens the menu (the flyout) of the page in front.</summary>
        public void Menu() => Do(() =>
        {
            var flyout = Shown().OfType<FlyoutPage>().LastOrDefault() ?? throw new TouchException("no menu on this screen");
            flyout.IsPresented = true;
        });

        /// <summary>Answers the open alert, action sheet or prompt with this button (a prompt: with this text).</summary>
        public void Answer(string button) => Do(true, () =>
        {
            var dialog = _dialogs.FirstOrDefault() ?? throw new TouchException("no alert is open");
            switch (dialog)
            {
                case AlertArguments alert when Same(alert.Accept, button) || Same(alert.Cancel, button):
                    alert.SetResult(Same(alert.Accept, button));
                    break;
                case ActionSheetArguments sheet when Buttons(sheet).Any(b => Same(b, button)):
                    sheet.SetResult(Buttons(sheet).First(b => Same(b, button)));
                    break;
                case PromptArguments prompt:
                    prompt.SetResult(Same(prompt.Cancel, button) ? null : button);
                    break;
                default:
                    throw new TouchException("the alert has no button '" + button + "'");
            }
            _dialogs.Remove(dialog);
        });

        /// <summary>The web view on screen goes to this address, as a link or the site's redirect takes it: Navigating, then,
        /// unless the app cancels, the new page and Navigated.</summary>
        public void Browse(string url) => Do(() =>
        {
            var web = _items.Select(i => i.Target).OfType<WebView>().FirstOrDefault() ?? throw new TouchException("no web view on this screen");
            var source = new UrlWebViewSource { Url = url };
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (!navigating.Cancel)
            {
                _browsed = source;
                web.Source = source;
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
            }
        });

        /// <summary>The web view loads the address that the app sets, as a phone's does: Navigating, then, unless the app cancels,
        /// the page is fetched off the main thread and Navigated tells whether it answered (unless the view has gone on meanwhile).</summary>
        void Load(WebView web)
        {
            if (!(web.Source is UrlWebViewSource source) || source == _browsed || string.IsNullOrWhiteSpace(source.Url))
            {
                return;
            }
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, source.Url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel)
            {
                return;
            }
            Task.Run(async () =>
            {
                var result = WebNavigationResult.Failure;
                try
                {
                    using (var response = await Http.GetAsync(source.Url, HttpCompletionOption.ResponseHeadersRead))
                        result = response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure;
                }
                catch (Exception) { }
                Loop.Post(() =>
                {
                    if (web.Source == source)
                        ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, source.Url, result));
                });
            });
        }

        /// <summary>Carries out one console command; false for quit.</summary>
        public bool Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "tap": Tap(rest); break;
                case "type":
                    // The value keeps its spaces, as a keyboard types them.
                    var typed = line.TrimStart().Substring(parts[0].Length);
                    var split = typed.IndexOf(" = ", StringComparison.Ordinal);
                    if (split < 0)
                    {
                        throw new TouchException("type FIELD = VALUE");
                    }
                    Type(typed.Substring(0, split).Trim(), typed.Substring(split + 3));
                    break;
                case "toggle": Toggle(rest); break;
                case "pick": Pick(rest); break;
                case "swipe": Swipe(rest); break;
                case "row": Row(int.Parse(rest)); break;
                case "pull": Pull(); break;
                case "scroll": Scroll(); break;
                case "back": Back(); break;
                case "menu": Menu(); break;
                case "answer": Answer(rest); break;
                case "browse": Browse(rest); break;
                case "sleep": Sleep(); break;
                case "resume": Resume(); break;
                case "show": Console.WriteLine(Text()); break;
                case "quit": return false;
                case "": break;
                default: throw new TouchException("commands: tap TEXT, type FIELD = VALUE, toggle TEXT, pick TEXT, swipe TEXT, row N, pull, scroll, back, menu, answer BUTTON, browse URL, sleep, resume, show, quit");
            }
            return true;
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            Loop.Drained -= Refresh;
            Loop.Dispose();
        }

        // An alert opens on the main thread, whichever thread asked for it.
        void Open(object dialog)
        {
            if (Loop.IsMainThread)
            {
                _dialogs.Add(dialog);
            }
            else
            {
                Loop.Post(() => _dialogs.Add(dialog));
            }
        }

        // A touch runs on the main thread on the screen as it is now, then the app settles. While
        // an alert is open, it alone takes touches.
        void Do(Action touch) => Do(false, touch);

        void Do(bool dialog, Action touch)
        {
            Loop.Invoke(() =>
            {
                Refresh();
                if (!dialog && _dialogs.Count > 0)
                {
                    throw new TouchException("an alert is open: answer it first");
                }
                try
                {
                    touch();
                }
                catch (Exception e) when (!(e is TouchException))
                {
                    Loop.Report(e);
                }
            });
            Loop.WaitIdle(Settle);
        }

        // "NAME #N" is the N-th of several things with the same name (from 1, in screen order).
        Item Find(string text, string verb, params string[] kinds)
        {
            var nth = System.Text.RegularExpressions.Regex.Match(text, @"^(.+) #(\d+)$");
            if (nth.Success)
            {
                return _items.Where(i => kinds.Contains(i.Kind) && Same(i.Text, nth.Groups[1].Value)).Skip(int.Parse(nth.Groups[2].Value) - 1).FirstOrDefault()
                    ?? throw new TouchException("nothing to " + verb + " named '" + text + "' on this screen");
            }
            // "N. TEXT" looks in list row N only.
            var numbered = System.Text.RegularExpressions.Regex.Match(text, @"^(\d+)\. (.+)$");
            text = numbered.Success ? numbered.Groups[2].Value : text;
            bool Names(Item i) => Same(i.Text, text) || (i.Target is Element e && (Same(e.StyleId, text) || Same(e.AutomationId, text)));
            var candidates = _items.Where(i => kinds.Contains(i.Kind) && (!numbered.Success || i.Row == int.Parse(numbered.Groups[1].Value))).OrderBy(i => Array.IndexOf(kinds, i.Kind)).ToList();
            return candidates.FirstOrDefault(Names)
                ?? candidates.FirstOrDefault(i => i.Text != null && i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new TouchException("nothing to " + verb + " named '" + text + "' on this screen");
        }

        void Touch(Item item)
        {
            // A disabled view takes the touches meant for the views inside it, as the platforms' renderers do.
            for (var element = (item.Target as Element)?.Parent; element != null; element = element.Parent)
            {
                if (element is VisualElement visual)
                {
                    Enabled(visual, item.Text);
                }
            }
            switch (item.Target)
            {
                case Button button:
                    Enabled(button, item.Text);
                    ((IButtonController)button).SendClicked();
                    return;
                case ToolbarItem tool:
                    Enabled(tool.IsEnabled, item.Text);
                    ((IMenuItemController)tool).Activate();
                    return;
                case InputView input:
                    // A tap on an entry gives it the focus; it is left again at once.
                    Focus(item, true);
                    Focus(item, false);
                    return;
            }
            if (item.Kind == "row")
            {
                TapRow(item);
                return;
            }
            // A tap goes to the nearest element under the finger that has a tap recogniser.
            for (var element = item.Target as Element; element != null && !(element is Page) && !(element is ItemsView); element = element.Parent)
            {
                if (element is View view && TextRenderer.IsTappable(view))
                {
                    Enabled(view, item.Text);
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        tap.SendTapped(view);
                    }
                    return;
                }
            }
            if (item.Row > 0)
            {
                TapRow(_items.First(i => i.Kind == "row" && i.Row == item.Row));
                return;
            }
            throw new TouchException("'" + item.Text + "' does nothing when tapped");
        }

        static void TapRow(Item row)
        {
            // A finger on the row lands on its view; where that view (or its only child, and so
            // on) takes taps, it gets the tap instead of the list.
            for (Element inner = (row.Target as ViewCell)?.View ?? row.Target as View; inner is View view; inner = Only(view))
            {
                if (TextRenderer.IsTappable(view))
                {
                    view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(t => t.SendTapped(view));
                    return;
                }
            }
            if (row.Target is Cell cell && cell.Parent is ListView list)
            {
                var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                var groups = list.IsGroupingEnabled ? Enumerable.Range(0, templated.Count).Select(templated.GetGroup).ToList() : new List<ITemplatedItemsList<Cell>> { templated };
                var group = groups.FindIndex(g => g.IndexOf(cell) >= 0);
                list.NotifyRowTapped(group, groups[group].IndexOf(cell), cell);
                return;
            }
            switch (row.Owner)
            {
                case SelectableItemsView selectable when selectable.SelectionMode == SelectionMode.Single:
                    selectable.SelectedItem = row.Value;
                    return;
                case SelectableItemsView selectable when selectable.SelectionMode == SelectionMode.Multiple:
                    if (!selectable.SelectedItems.Remove(row.Value))
                    {
                        selectable.SelectedItems.Add(row.Value);
                    }
                    return;
                case CarouselView carousel:
                    carousel.CurrentItem = row.Value;
                    return;
            }
            throw new TouchException("row " + row.Row + " does nothing when tapped");
        }

        static Element Only(View view)
        {
            var children = ((IElementController)view).LogicalChildren.OfType<View>().Where(c => c.IsVisible).ToList();
            return children.Count == 1 ? children[0] : null;
        }

        static void Enabled(VisualElement element, string text) => Enabled(element.IsEnabled, text);

        static void Enabled(bool enabled, string text)
        {
            if (!enabled)
            {
                throw new TouchException("'" + text + "' is disabled");
            }
        }

        // The pages in front: the top modal page or the main page, then each container's current page.
        List<Page> Shown()
        {
            var shown = new List<Page>();
            var app = Application.Current;
            var modals = app?.NavigationProxy.ModalStack;
            for (var page = modals?.Count > 0 ? modals.Last() : app?.MainPage; page != null;)
            {
                shown.Add(page);
                page = page is FlyoutPage flyout ? (flyout.IsPresented ? flyout.Flyout : flyout.Detail) : (page as IPageContainer<Page>)?.CurrentPage;
            }
            return shown;
        }

        // The pages that are live on the platform: as shown, but a flyout page keeps both its menu
        // and its detail.
        static void Live(Page page, List<Page> live)
        {
            if (page == null)
            {
                return;
            }
            live.Add(page);
            if (page is FlyoutPage flyout)
            {
                Live(flyout.Flyout, live);
                Live(flyout.Detail, live);
            }
            else
            {
                Live((page as IPageContainer<Page>)?.CurrentPage, live);
            }
        }

        // On the main thread after the app's work: lifecycle, then the text, then Changed.
        void Refresh()
        {
            // A page that changes the pages in front while it appears gets another round.
            var shown = Shown();
            for (var round = 0; round < 10; round++)
            {
                var after = Lifecycle(shown);
                if (after.SequenceEqual(shown))
                {
                    break;
                }
                shown = after;
            }
            _items = shown.Count > 0 ? TextRenderer.Render(shown) : new List<Item>();
            foreach (var web in _items.Select(i => i.Target).OfType<WebView>().Where(_webViews.Add).ToList())
            {
                web.PropertyChanged += (sender, e) => { if (e.PropertyName == WebView.SourceProperty.PropertyName) Load(web); };
                Load(web);
            }
            var lines = _items.Select(i => i.Line).Where(l => l != null).ToList();
            foreach (var dialog in _dialogs)
            {
                lines.AddRange(Lines(dialog));
            }
            var text = string.Join(Environment.NewLine, lines);
            if (text != _text)
            {
                _text = text;
                Changed?.Invoke(text);
            }
        }

        // Disappearing for the pages no longer live (the one in front first), then appearing for
        // the live ones (containers first); returns the pages in front afterwards.
        List<Page> Lifecycle(List<Page> shown)
        {
            var live = new List<Page>();
            Live(shown.FirstOrDefault(), live);
            foreach (var gone in _live.Except(live).Reverse())
            {
                gone.SendDisappearing();
            }
            _live = live;
            foreach (var page in live)
            {
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.SendAppearing();
            }
            return Shown();
        }

        static IEnumerable<string> Lines(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    return new[] { "** alert: " + alert.Title, "   " + alert.Message, "   " + string.Concat(new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "] ")) };
                case ActionSheetArguments sheet:
                    return new[] { "** choose: " + sheet.Title, "   " + string.Concat(Buttons(sheet).Select(b => "[" + b + "] ")) };
                case PromptArguments prompt:
                    return new[] { "** prompt: " + prompt.Title, "   " + prompt.Message + " (answer TEXT, or " + prompt.Cancel + ")" };
            }
            return new string[0];
        }

        static IEnumerable<string> Buttons(ActionSheetArguments sheet) =>
            (sheet.Buttons ?? new string[0]).Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null);

        static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>A touch that finds nothing to touch on the screen.</summary>
    public sealed class TouchException : Exception
    {
        public TouchException(string message) : base(message)
        {
        }
    }
}
