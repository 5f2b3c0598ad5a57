// Stand-in for the phone that runs the app: Android's UI thread (a looper, with a
// SynchronizationContext posting to it), the activity stack and the Back key, the renderer's part
// (the pages shown are platform-enabled, a Shell's current tab gets its page, alerts and action
// sheets arrive by MessagingCenter), and the screen and touch on the console. The screen is
// printed after each change and each alert; touch comes one command a line (README), from
// standard input or from tests.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Activity = Android.App.Activity;
using ActivityAttribute = Android.App.ActivityAttribute;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidStub
{
    public static class Phone
    {
        public static TextWriter Screen { get; set; } = Console.Out;

        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly HashSet<Timer> timers = new HashSet<Timer>();
        static readonly List<Activity> activities = new List<Activity>();
        static readonly Queue<object> questions = new Queue<object>();
        static readonly object subscriber = new object();
        static Thread uiThread;
        static Timer display;
        static bool listening;
        static string shown, candidate;

        public static bool IsUiThread => Thread.CurrentThread == uiThread;

        /// <summary>Starts the app's MainLauncher activity, or the one given, and draws the screen from then on.</summary>
        public static void Launch(Assembly app, Type activity = null)
        {
            activity = activity ?? app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Invoke(() =>
            {
                activities.Clear();
                questions.Clear();
                shown = candidate = null;
                Start(activity);
            });
            display = display ?? new Timer(_ => Post(Refresh), null, 100, 100);
        }

        /// <summary>Launches the app, then takes touch commands a line at a time until the input ends or says quit.</summary>
        public static void Run(Assembly app, TextReader input)
        {
            Launch(app);
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
                try
                {
                    if (line.Trim().Length > 0)
                        Execute(line);
                }
                catch (Exception e)
                {
                    Screen.WriteLine("cannot: " + e.Message);
                }
        }

        public static void Post(Action action)
        {
            lock (queue)
                if (uiThread == null)
                {
                    uiThread = new Thread(Loop) { IsBackground = true, Name = "main" };
                    uiThread.Start();
                }
            queue.Add(action);
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Screen.WriteLine("FATAL EXCEPTION: main " + e);
                }
            }
        }

        class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Runs work on the UI thread, then waits for it and for what it posted there meanwhile.</summary>
        public static void Invoke(Action work)
        {
            if (IsUiThread)
            {
                work();
                return;
            }
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    work();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            done.Task.GetAwaiter().GetResult();
            var idle = new ManualResetEventSlim();
            Post(idle.Set);
            idle.Wait();
        }

        /// <summary>Calls back on the UI thread after each interval while the callback returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (timers)
                        timers.Remove(timer);
            }));
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        static void Start(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activities.Add(activity);
            activity.Create(null);
            Post(() => activity.OnWindowFocusChanged(true));
        }

        internal static void StartActivity(Activity from, Type type)
        {
            Start(type);
            if (from.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                Finish(from);
        }

        internal static void Finish(Activity activity)
        {
            activities.Remove(activity);
            // Closing the last activity only prints a line and never sends Xamarin.Forms' OnSleep,
            // unlike Android, where leaving the activity puts the app to sleep.
            if (activities.Count == 0)
                Screen.WriteLine("(the app is closed)");
        }

        internal static void Quit() => Environment.Exit(0);

        // The screen.

        static void Refresh()
        {
            var text = Draw();
            if (text == candidate && text != shown)
                Screen.Write(shown = text);
            candidate = text;
        }

        static void Flush()
        {
            var text = Draw();
            if (text != shown)
                Screen.Write(shown = text);
        }

        static string Draw()
        {
            var top = activities.LastOrDefault();
            var sb = new StringBuilder();
            if (top is FormsAppCompatActivity && Application.Current?.MainPage != null)
            {
                var page = Current(Application.Current.MainPage);
                sb.AppendLine($"== {page.Title} ({page.GetType().Name}) ==");
                if (Application.Current.MainPage is Shell shell)
                    sb.AppendLine("tabs: " + string.Join(" ", shell.CurrentItem.Items.Select(s => s == shell.CurrentItem.CurrentItem ? "[" + s.Title + "]" : s.Title)));
                if (page.ToolbarItems.Count > 0)
                    sb.AppendLine("toolbar: " + string.Join(" ", page.ToolbarItems.Select(t => t.Text)));
                DrawElement(sb, page, Names(page));
            }
            else if (top != null)
            {
                sb.AppendLine($"== {top.GetType().Name} ==");
                DrawView(sb, top.ContentView);
            }
            return sb.ToString();
        }

        static void DrawView(StringBuilder sb, Android.Views.View view)
        {
            if (view == null)
                return;
            sb.AppendLine(view.Describe());
            foreach (var child in view.Children)
                DrawView(sb, child);
        }

        /// <summary>The page on show: a Shell's current tab (its page made now, as the renderer
        /// does) or the top of its stack, a NavigationPage's or TabbedPage's current page.</summary>
        static Page Current(Page page)
        {
            page.IsPlatformEnabled = true;
            switch (page)
            {
                case Shell shell when shell.CurrentItem?.CurrentItem is ShellSection section:
                    return Current(section.Stack.Count > 1 ? section.Stack.Last() : ((IShellContentController)section.CurrentItem).GetOrCreateContent());
                case NavigationPage navigation when navigation.CurrentPage != null:
                    return Current(navigation.CurrentPage);
                case TabbedPage tabs when tabs.CurrentPage != null:
                    return Current(tabs.CurrentPage);
                default:
                    return page;
            }
        }

        static Dictionary<object, string> Names(object owner) => owner.GetType()
            .GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
            .Where(f => typeof(Element).IsAssignableFrom(f.FieldType))
            .Select(f => (f.Name, Value: f.GetValue(owner)))
            .Where(p => p.Value != null)
            .GroupBy(p => p.Value)
            .ToDictionary(g => g.Key, g => g.First().Name);

        static string Source(ImageSource source) =>
            source is FileImageSource file ? file.File : source is StreamImageSource ? "(photo)" : "(none)";

        static void DrawElement(StringBuilder sb, Element element, Dictionary<object, string> names)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var name = names.TryGetValue(element, out var n) ? n + " " : "";
            var disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text))
                        sb.AppendLine($"label {name}{label.Text}");
                    return;
                case Entry entry:
                    var text = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    sb.AppendLine($"entry {name}[{text}] ({entry.Placeholder}){disabled}");
                    return;
                case Button button:
                    sb.AppendLine($"button {name}{button.Text}{disabled}");
                    return;
                case CheckBox check:
                    sb.AppendLine($"check {name}[{(check.IsChecked ? "x" : " ")}]");
                    return;
                case Picker picker:
                    var selected = picker.SelectedIndex < 0 ? "none" : picker.Items[picker.SelectedIndex];
                    sb.AppendLine($"picker {name}{picker.Title}: {string.Join(" / ", picker.Items)}; selected: {selected}{disabled}");
                    return;
                case ProgressBar bar:
                    sb.AppendLine($"progress {name}{bar.Progress:0.0}");
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        sb.AppendLine("busy");
                    return;
                case Image image:
                    sb.AppendLine($"image {name}{Source(image.Source)}");
                    return;
                case ItemsView items:
                    DrawRows(sb, name, items.ItemsSource, items.ItemTemplate);
                    return;
                case ListView list:
                    DrawRows(sb, name, list.ItemsSource, list.ItemTemplate);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                DrawElement(sb, child, names);
        }

        /// <summary>Each row drawn through the item template, its parts on one line.</summary>
        static void DrawRows(StringBuilder sb, string name, IEnumerable items, DataTemplate template)
        {
            var rows = items?.Cast<object>().ToList() ?? new List<object>();
            sb.AppendLine($"list {name}({rows.Count} row(s))");
            foreach (var item in rows)
            {
                var content = template.CreateContent();
                var view = content is ViewCell cell ? cell.View : (View)content;
                view.BindingContext = item;
                var row = new StringBuilder();
                DrawElement(row, view, new Dictionary<object, string>());
                var parts = row.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.StartsWith("label ") ? p.Substring(6) : p);
                sb.AppendLine("  row: " + string.Join(" | ", parts));
            }
        }

        internal static void ListenForAlerts()
        {
            if (listening)
                return;
            listening = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, alert) =>
            {
                Flush();
                var buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null);
                Screen.WriteLine($"alert: {alert.Title}: {alert.Message} [{string.Join("] [", buttons)}]");
                // An alert with only a cancel button is answered false at once, so the code after
                // DisplayAlert runs immediately, unlike Android, where the dialog waits for a tap.
                if (alert.Accept == null)
                    alert.SetResult(false);
                else
                    questions.Enqueue(alert);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, sheet) =>
            {
                Flush();
                var buttons = new[] { sheet.Destruction }.Concat(sheet.Buttons).Append(sheet.Cancel).Where(b => b != null);
                Screen.WriteLine($"sheet: {sheet.Title} [{string.Join("] [", buttons)}]");
                questions.Enqueue(sheet);
            });
        }

        // Touch.

        /// <summary>Carries out one touch command (README), or answers the alert or sheet on show.</summary>
        public static void Execute(string line)
        {
            line = line.Trim();
            Screen.WriteLine("> " + line);
            var command = line.Split(' ')[0];
            var rest = line.Substring(command.Length).Trim();
            if (command == "wait")
                Thread.Sleep(int.Parse(rest));
            else if (command == "set")
            {
                var setting = rest.Split(' ', 2);
                Environment.SetEnvironmentVariable(setting[0], setting.Length > 1 ? setting[1] : null);
            }
            else
                Invoke(() =>
                {
                    if (questions.Count > 0)
                        Answer(questions.Dequeue(), line);
                    else
                        Touch(command, rest);
                });
        }

        static void Answer(object question, string button)
        {
            if (question is AlertArguments alert)
                alert.SetResult(button == alert.Accept);
            else
                ((ActionSheetArguments)question).SetResult(button);
        }

        static void Touch(string command, string rest)
        {
            var page = Application.Current?.MainPage == null ? null : Current(Application.Current.MainPage);
            if (page == null && command != "show" && command != "back")
            {
                Screen.WriteLine("not on the screen: " + rest);
                return;
            }
            switch (command)
            {
                case "show":
                    Screen.Write(shown = Draw());
                    return;
                case "back":
                    activities.LastOrDefault()?.OnBackPressed();
                    return;
                case "tab":
                    var shell = (Shell)Application.Current.MainPage;
                    shell.CurrentItem.CurrentItem = shell.CurrentItem.Items.First(s => s.Title == rest);
                    return;
                case "pull":
                    var refresh = Find<RefreshView>(page, null);
                    ((IElementController)refresh).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
                    return;
                case "type":
                    // The whole text is set in one change between focus and unfocus, so
                    // TextChanged fires once, where typing on a phone changes the text a character
                    // at a time.
                    var words = rest.Split(' ', 2);
                    var entry = Find<Entry>(page, words[0]);
                    if (Usable(entry, words[0]))
                    {
                        var controller = (IElementController)entry;
                        controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                        controller.SetValueFromRenderer(Entry.TextProperty, words.Length > 1 ? words[1] : "");
                        controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    }
                    return;
                case "pick":
                    var index = rest.LastIndexOf(' ');
                    var picker = Find<Picker>(page, rest.Substring(0, index));
                    if (Usable(picker, rest))
                        ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, int.Parse(rest.Substring(index + 1)));
                    return;
                case "tap":
                    Tap(page, rest);
                    return;
                default:
                    Screen.WriteLine("unknown command: " + command);
                    return;
            }
        }

        static void Tap(Page page, string name)
        {
            var names = Names(page);
            var item = page.ToolbarItems.FirstOrDefault(t => t.Text == name || names.TryGetValue(t, out var n) && n == name);
            if (item != null)
            {
                if (item.IsEnabled)
                    ((IMenuItemController)item).Activate();
                else
                    Screen.WriteLine(name + " is disabled");
                return;
            }
            var target = Find<View>(page, name, v => v is Button || v is CheckBox || v.GestureRecognizers.Count > 0);
            if (!Usable(target, name))
                return;
            switch (target)
            {
                case Button button:
                    ((IButtonController)button).SendClicked();
                    break;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    break;
                default:
                    foreach (var tap in target.GestureRecognizers.OfType<TapGestureRecognizer>())
                        tap.SendTapped(target);
                    break;
            }
        }

        static bool Usable(VisualElement element, string name)
        {
            if (element == null)
                Screen.WriteLine("not on the screen: " + name);
            else if (!element.IsEnabled)
                Screen.WriteLine(name + " is disabled");
            return element != null && element.IsEnabled;
        }

        /// <summary>A visible element of the page, by its x:Name or what it shows (text, placeholder, title).</summary>
        static T Find<T>(Page page, string name, Func<T, bool> kind = null) where T : Element
        {
            var names = Names(page);
            return Visible(page).OfType<T>().FirstOrDefault(e => (kind == null || kind(e)) && (name == null
                || names.TryGetValue(e, out var n) && n == name
                || e is Button b && b.Text == name || e is Entry en && en.Placeholder == name || e is Picker p && p.Title == name));
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var descendant in Visible(child))
                    yield return descendant;
        }
    }
}
