// Stand-in for the Android phone that runs the app: one UI thread with its
// SynchronizationContext, a text screen printed whenever it changes, and the commands a person
// gives it (tap, type, pick, toggle, refresh, back, sms, scan/cancel, show, quit). Its parts:
// alerts, popups, the camera, toasts, the share sheet, incoming SMS and the browser.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// Runs the app's Xamarin.Forms code on one background thread that drains a queue of actions
    /// and carries a synchronization context that posts back to that queue; Send from another
    /// thread blocks until its action has run there and rethrows its exception. Whenever the queue
    /// empties and an app is set, the screen is rendered and printed if its text changed. Rendering
    /// numbers each item a command can act on, so tap, type and the rest reach only what the latest
    /// rendering listed. Load bumps a generation counter that stops timers from an earlier app, and
    /// the camera is a pending task that scan or cancel completes.
    /// </summary>
    public class Camera
    {
        System.Threading.Tasks.TaskCompletionSource<string> shot;

        public bool IsOpen => shot != null;

        public System.Threading.Tasks.Task<string> Open()
        {
            shot = new System.Threading.Tasks.TaskCompletionSource<string>();
            return shot.Task;
        }

        internal void Close(string text)
        {
            var pending = shot;
            shot = null;
            pending?.SetResult(text);
        }
    }

    public class Handset
    {
        static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        static readonly object starting = new object();

        public static Handset Current { get; private set; }

        public Camera Camera { get; } = new Camera();
        public TextWriter Out { get; set; } = Console.Out;
        /// <summary>The app's SMS receiver: sender and text of each incoming SMS.</summary>
        public Action<string, string> SmsReceiver { get; set; }
        public bool Closed { get; private set; }
        public Uri LastOpenedUri { get; private set; }
        public string LastShared { get; private set; }
        public string LastCrash { get; private set; }
        public List<string> Toasts { get; } = new List<string>();

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread ui;
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly HashSet<Timer> timers = new HashSet<Timer>();
        List<object> targets = new List<object>();
        StringBuilder screen;
        string printed, crash;
        bool exitOnClose;
        int generation;

        public static Handset Start()
        {
            lock (starting)
                return Current ?? (Current = new Handset());
        }

        Handset()
        {
            ui = new Thread(Loop) { IsBackground = true, Name = "phone UI" };
            ui.Start();
            Send(() =>
            {
                // Pins the UI thread to the invariant culture, where an Android phone starts in
                // the person's own locale.
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                Xamarin.Forms.Device.PlatformServices = new PlatformServices(this);
                Xamarin.Forms.Device.Info = new ScreenInfo();
                Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                // As on Android, only a page that is on the screen shows its alert.
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
                {
                    if (OnScreen(page))
                        alerts.Add(alert);
                });
            });
        }

        internal bool OnUiThread => Thread.CurrentThread == ui;

        static bool OnScreen(Page page)
        {
            var main = Application.Current?.MainPage;
            return page == main || main?.Navigation.ModalStack.Contains(page) == true || PopupNavigation.PopupStack.Contains(page);
        }

        public void Post(Action action) => queue.Add(action);

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public void Send(Action action)
        {
            if (OnUiThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            foreach (var work in queue.GetConsumingEnumerable())
            {
                try { work(); }
                catch (Exception e) { Crash(e); }
                if (queue.Count == 0 && Application.Current != null)
                {
                    try { Refresh(); }
                    catch (Exception e) { Out.WriteLine("!! the screen could not be drawn: " + e); }
                }
            }
        }

        void Crash(Exception e)
        {
            LastCrash = e.ToString();
            crash = e.GetType().Name + ": " + e.Message;
            Out.WriteLine("!! the app threw " + e);
        }

        /// <summary>Starts the app afresh on this phone.</summary>
        public void Load(Func<Application> create)
        {
            Send(() =>
            {
                generation++;
                alerts.Clear();
                PopupNavigation.PopAllAsync(false);
                Camera.Close(null);
                Closed = false;
                crash = null;
                printed = null;
                var app = create();
                app.PropertyChanged += (s, e) =>
                {
                    // A new root page replaces the whole screen, as the Android platform does.
                    if (e.PropertyName == nameof(Application.MainPage))
                        while (app.MainPage.Navigation.ModalStack.Count > 0)
                            app.MainPage.Navigation.PopModalAsync(false);
                };
            });
        }

        /// <summary>Reads commands until the input ends or the app closes.</summary>
        public void Run(TextReader input)
        {
            exitOnClose = true;
            string line;
            while (!Closed && (line = input.ReadLine()) != null)
            {
                Do(line);
            }
        }

        /// <summary>The screen as it is now, numbered as the commands read it.</summary>
        public string Screen
        {
            get
            {
                string text = null;
                Send(() => text = Render());
                return text;
            }
        }

        public void Do(string command) => Send(() => Execute(command));

        void Execute(string command)
        {
            crash = null;
            var parts = command.Trim().Split(new[] { ' ' }, 3);
            string rest = parts.Length > 2 ? parts[2] : "";
            try
            {
                switch (parts[0])
                {
                    case "tap": Tap(Target<object>(parts)); break;
                    case "type": Type(Target<Entry>(parts), rest); break;
                    case "pick": Target<Picker>(parts).SelectedIndex = int.Parse(rest); break;
                    case "toggle": var s = Target<Switch>(parts); s.IsToggled = !s.IsToggled; break;
                    case "refresh": ((IListViewController)Target<ListView>(parts)).SendRefreshing(); break;
                    case "back": Back(); break;
                    case "sms": SmsReceiver?.Invoke(parts.Length > 1 ? parts[1] : "", rest); break;
                    case "scan": Camera.Close(command.Trim().Substring(4).Trim()); break;
                    case "cancel": Camera.Close(null); break;
                    case "show": printed = null; break;
                    case "quit": Close(); break;
                    case "": break;
                    default: Out.WriteLine("?? commands: tap N, type N TEXT, pick N INDEX, toggle N, refresh N, back, sms FROM TEXT, scan TEXT, cancel, show, quit"); break;
                }
            }
            catch (CommandException e)
            {
                Out.WriteLine("?? " + e.Message);
            }
        }

        class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }

        T Target<T>(string[] parts) where T : class
        {
            if (parts.Length < 2 || !int.TryParse(parts[1], out int n) || n < 1 || n > targets.Count)
                throw new CommandException("no item with that number on the screen");
            return targets[n - 1] as T ?? throw new CommandException(parts[0] + " does not fit item " + n);
        }

        void Tap(object target)
        {
            switch (target)
            {
                case Answer answer:
                    alerts.Remove(answer.Alert);
                    answer.Alert.SetResult(answer.Accept);
                    break;
                case Row row:
                    row.List.NotifyRowTapped(row.Index, row.Cell);
                    break;
                case Button button:
                    button.SendClicked();
                    break;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    break;
                default:
                    throw new CommandException("that item does not answer a tap");
            }
        }

        static void Type(Entry entry, string text)
        {
            if (!entry.IsEnabled)
                throw new CommandException("the entry is disabled");
            if (!string.IsNullOrEmpty(entry.Text))
                entry.Text = "";
            // One key at a time, as a keyboard sends them, so the entry's handlers see each one.
            foreach (char c in text)
                entry.Text = (entry.Text ?? "") + c;
        }

        /// <summary>
        /// Closes the camera, else the newest alert as its cancel answer, else the top popup, else
        /// the top modal unless that page handles back; on the root page with nothing open nothing
        /// happens, where Android's back would leave the app.
        /// </summary>
        void Back()
        {
            if (Camera.IsOpen)
                Camera.Close(null);
            else if (alerts.Count > 0)
                Tap(new Answer(alerts[alerts.Count - 1], false));
            else if (PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopAsync();
            else if (Application.Current?.MainPage is Page main)
            {
                var modals = main.Navigation.ModalStack;
                var top = modals.Count > 0 ? modals[modals.Count - 1] : main;
                if (!top.SendBackButtonPressed() && modals.Count > 0)
                    main.Navigation.PopModalAsync();
            }
        }

        public void Toast(string message)
        {
            // Keeps every toast in Toasts and prints it at once, where an Android toast shows for
            // a moment and fades.
            Toasts.Add(message);
            Out.WriteLine("(toast) " + message);
        }

        /// <summary>The share sheet: the image, or a capture of the screen as shown now.</summary>
        public void Share(byte[] image)
        {
            // Writes a file under the temp folder instead of opening a share sheet; with no image
            // the capture is the screen's text, not a picture.
            string path = Path.Combine(Path.GetTempPath(), "phone-share-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + (image == null ? ".txt" : ".png"));
            if (image == null)
                File.WriteAllText(path, Screen);
            else
                File.WriteAllBytes(path, image);
            LastShared = path;
            Out.WriteLine("(share) the capture went to " + path);
        }

        internal void OpenUri(Uri uri)
        {
            // Only records and prints the address; no browser opens, unlike Android, which hands
            // it to one.
            LastOpenedUri = uri;
            Out.WriteLine("(browser) open " + uri);
        }

        internal void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            int started = generation;
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (started == generation && callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (timers) { timers.Remove(timer); timer.Dispose(); }
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        internal void Close()
        {
            Closed = true;
            Out.WriteLine("== the app has closed");
            Out.Flush();
            if (exitOnClose)
                Environment.Exit(0);
        }

        void Refresh()
        {
            string text = Render();
            if (text != printed)
                Out.WriteLine(text);
            printed = text;
        }

        string Render()
        {
            screen = new StringBuilder();
            targets = new List<object>();
            if (crash != null)
                screen.AppendLine("!! crash: " + crash);
            var main = Closed ? null : Application.Current?.MainPage;
            if (main == null)
            {
                screen.AppendLine("== the app is closed");
                return screen.ToString();
            }
            var pages = new List<Page> { main };
            pages.AddRange(main.Navigation.ModalStack);
            pages.AddRange(PopupNavigation.PopupStack);
            // Sets each shown page's IsPlatformEnabled flag through reflection, a flag the Android
            // platform sets itself when it builds the page's renderer.
            foreach (var page in pages.Where(p => !(bool)IsPlatformEnabled.GetValue(p)))
                IsPlatformEnabled.SetValue(page, true);

            if (Camera.IsOpen)
                screen.AppendLine("== camera: scan TEXT, or cancel");
            else if (alerts.Count > 0)
            {
                var alert = alerts[alerts.Count - 1];
                screen.AppendLine("== alert: " + alert.Title);
                screen.AppendLine(alert.Message);
                if (alert.Accept != null)
                    Line(new Answer(alert, true), "[answer: " + alert.Accept + "]");
                if (alert.Cancel != null)
                    Line(new Answer(alert, false), "[answer: " + alert.Cancel + "]");
            }
            else
            {
                var top = pages[pages.Count - 1];
                screen.AppendLine("== " + (top is Rg.Plugins.Popup.Pages.PopupPage ? "popup " : "") + top.GetType().Name);
                Walk(top);
            }
            return screen.ToString();
        }

        void Line(object target, string text)
        {
            targets.Add(target);
            screen.AppendLine(targets.Count + ". " + text);
        }

        static string Disabled(VisualElement e) => e.IsEnabled ? "" : " (disabled)";

        void Walk(Element e)
        {
            if (e is VisualElement visual && !visual.IsVisible)
                return;
            switch (e)
            {
                case Label label:
                    string text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                        Line(label, text);
                    return;
                case Entry entry:
                    string typed = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    Line(entry, "[entry: " + entry.Placeholder + "] " + typed + Disabled(entry));
                    return;
                case Button button:
                    Line(button, "[button: " + button.Text + "]" + Disabled(button));
                    return;
                case Image image:
                    Line(image, "[image: " + (image.Source as FileImageSource)?.File + "]");
                    return;
                case Picker picker:
                    string choices = string.Join(" | ", picker.Items.Select((item, i) => i + ") " + item));
                    Line(picker, "[picker: " + picker.Title + "] " + (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "") + Disabled(picker) + (choices.Length > 0 ? "   { " + choices + " }" : ""));
                    return;
                case Switch toggle:
                    Line(toggle, "[switch: " + (toggle.IsToggled ? "on" : "off") + "]");
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        screen.AppendLine("(busy)");
                    return;
                case ListView list:
                    Line(list, "[list" + (list.IsPullToRefreshEnabled ? ", pull to refresh" : "") + "]" + (list.IsRefreshing ? " (refreshing)" : ""));
                    var cells = list.TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i];
                        Line(new Row(list, i, cell), "[row " + (i + 1) + "]" + (cell is TextCell textCell ? " " + textCell.Text : ""));
                        if (cell is ViewCell viewCell && viewCell.View != null)
                            Walk(viewCell.View);
                    }
                    return;
            }
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                Line(view, "[tap]");
            switch (e)
            {
                case ContentPage page: if (page.Content != null) Walk(page.Content); break;
                case ContentView content: if (content.Content != null) Walk(content.Content); break;
                case ScrollView scroll: if (scroll.Content != null) Walk(scroll.Content); break;
                case Layout<View> layout: foreach (var child in layout.Children.ToList()) Walk(child); break;
            }
        }

        class Answer
        {
            public Answer(AlertArguments alert, bool accept) { Alert = alert; Accept = accept; }
            public AlertArguments Alert { get; }
            public bool Accept { get; }
        }

        class Row
        {
            public Row(ListView list, int index, Cell cell) { List = list; Index = index; Cell = cell; }
            public ListView List { get; }
            public int Index { get; }
            public Cell Cell { get; }
        }

        class UiContext : SynchronizationContext
        {
            readonly Handset phone;

            public UiContext(Handset phone) => this.phone = phone;

            public override void Post(SendOrPostCallback d, object state) => phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => phone.Send(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
