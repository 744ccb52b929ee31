// The phone's stand-in (a console platform for Xamarin.Forms, not a real device):
// runs any Xamarin.Forms Application on a main-thread loop and lets a person (Program) or a test
// drive it as a phone user would: read the screen as text, tap, type, go back, answer alerts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public sealed class Phone : IDisposable
    {
        static readonly TimeSpan InvokeTimeout = TimeSpan.FromSeconds(60);
        static readonly object s_startGate = new object();

        readonly List<Alert> _alerts = new List<Alert>();          // changed on the main thread; locked
        readonly List<string> _openedUris = new List<string>();    // locked
        readonly List<Exception> _errors = new List<Exception>();  // locked
        readonly ScreenRenderer _renderer;
        List<Page> _chain = new List<Page>();
        HashSet<Page> _attached = new HashSet<Page>();
        RenderResult _lastRender;
        VisualElement _focused;
        volatile bool _disposed;

        internal static Phone Current { get; private set; }

        /// <summary>
        /// The phone's locale (number, currency and date formats), set on every thread when a Phone starts.
        /// Null: the process's culture, or en-US where the process has none (an invariant culture is no phone's locale).
        /// </summary>
        public static CultureInfo Culture { get; set; }

        static CultureInfo EffectiveCulture()
        {
            if (Culture != null)
                return Culture;
            var current = CultureInfo.CurrentCulture;
            return string.IsNullOrEmpty(current.Name) ? new CultureInfo("en-US") : current;
        }

        Phone(string apiUrl, string dataDir)
        {
            ApiUrl = apiUrl;
            DataDir = dataDir;
            _renderer = new ScreenRenderer(this);
        }

        /// <summary>The running app.</summary>
        public Application App { get; private set; }

        public string ApiUrl { get; }

        public string DataDir { get; }

        /// <summary>How long Settle waits at most.</summary>
        public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(8);

        /// <summary>How long the main thread must have been idle (and no HTTP request in flight) for Settle to return.</summary>
        public int QuietMilliseconds { get; set; } = 300;

        /// <summary>Where host notes (ERROR, OPEN URI, ...) go; the console by default.</summary>
        public Action<string> Log { get; set; } = Console.WriteLine;

        public IReadOnlyList<string> OpenedUris
        {
            get { lock (_openedUris) return _openedUris.ToList(); }
        }

        public IReadOnlyList<Exception> Errors
        {
            get { lock (_errors) return _errors.ToList(); }
        }

        /// <summary>The page shown (the leaf of MainPage / the top modal page, through tabs and navigation stacks).</summary>
        public Page CurrentPage => Invoke(() => ComputeChain().LastOrDefault());

        /// <summary>The dialog shown over the app, or null.</summary>
        public Alert PendingAlert => Invoke(() => TopAlert());

        // ------------------------------------------------------------------ start / stop

        /// <summary>Creates the app on the phone's main thread (ending the Phone before, if any) and shows its first page.</summary>
        public static Phone Start(Func<Application> createApp, string apiUrl, string dataDir)
        {
            if (createApp == null)
                throw new ArgumentNullException(nameof(createApp));
            if (string.IsNullOrWhiteSpace(apiUrl))
                throw new ArgumentException("an api URL is required", nameof(apiUrl));
            if (string.IsNullOrWhiteSpace(dataDir))
                throw new ArgumentException("a data directory is required", nameof(dataDir));

            lock (s_startGate)
            {
                HostPlatform.EnsureInitialized();
                Current?.Dispose();

                dataDir = Path.GetFullPath(dataDir);
                Directory.CreateDirectory(dataDir);
                var culture = EffectiveCulture();
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
                var phone = new Phone(apiUrl, dataDir);
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore(dataDir, apiUrl));
                Current = phone;
                try
                {
                    UiLoop.Instance.Invoke(() =>
                    {
                        Thread.CurrentThread.CurrentCulture = culture;
                        Thread.CurrentThread.CurrentUICulture = culture;
                        phone.Subscribe();
                        var app = createApp();
                        if (app == null)
                            throw new InvalidOperationException("createApp returned no Application");
                        phone.App = app;
                        Application.SetCurrentApplication(app);
                        app.SendStart();
                        phone.SyncPages();
                        return 0;
                    }, InvokeTimeout);
                }
                catch
                {
                    UiLoop.Instance.Invoke(() => { phone.Unsubscribe(); return 0; }, InvokeTimeout);
                    phone._disposed = true;
                    Current = null;
                    throw;
                }
                phone.Settle();
                return phone;
            }
        }

        /// <summary>Ends this phone: the app goes to sleep (saving Application.Properties) and stops getting timer ticks.</summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            if (UiLoop.Instance.IsLoopThread)
            {
                // Called by the app itself: finish once the current work is done.
                UiLoop.Instance.Post(() => Shutdown(waitForSleep: false));
                return;
            }
            Shutdown(waitForSleep: true);
        }

        /// <summary>Same as Dispose.</summary>
        public void Quit() => Dispose();

        void Shutdown(bool waitForSleep)
        {
            try
            {
                var sleep = UiLoop.Instance.Invoke(() =>
                {
                    try { return App?.SendSleepAsync() ?? Task.CompletedTask; }
                    catch (Exception ex) { ReportError(ex); return Task.CompletedTask; }
                }, InvokeTimeout);
                if (waitForSleep && !sleep.Wait(TimeSpan.FromSeconds(10)))
                    Note("the app did not finish going to sleep within 10 s");
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
            try
            {
                UiLoop.Instance.Invoke(() => { Unsubscribe(); return 0; }, InvokeTimeout);
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
            Interlocked.Increment(ref HostPlatform.Generation);
            lock (s_startGate)
            {
                if (Current == this)
                    Current = null;
            }
        }

        void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => OnMainThread(() => OnAlert(page, args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => OnMainThread(() => OnActionSheet(page, args)));
        }

        void Unsubscribe()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
        }

        static void OnMainThread(Action action)
        {
            if (UiLoop.Instance.IsLoopThread)
                action();
            else
                UiLoop.Instance.Post(action);
        }

        // ------------------------------------------------------------------ errors and notes

        internal static void ReportLoopError(Exception ex)
        {
            var phone = Current;
            if (phone != null)
                phone.ReportError(ex);
            else
                Console.WriteLine("ERROR: " + Unwrap(ex).Message);
        }

        static Exception Unwrap(Exception ex)
        {
            while (true)
            {
                if (ex is TargetInvocationException tie && tie.InnerException != null)
                    ex = tie.InnerException;
                else if (ex is AggregateException agg && agg.InnerExceptions.Count == 1)
                    ex = agg.InnerExceptions[0];
                else
                    return ex;
            }
        }

        internal void ReportError(Exception ex)
        {
            ex = Unwrap(ex);
            lock (_errors)
                _errors.Add(ex);
            var where = new StackTrace(ex, false).GetFrames()?.Select(f => f.GetMethod()).FirstOrDefault(m => m != null);
            var place = where == null ? "" : $" in {where.DeclaringType?.FullName}.{where.Name}";
            Log?.Invoke("ERROR: " + ex.Message);
            Log?.Invoke($"       ({ex.GetType().FullName}{place})");
        }

        internal void Note(string message) => Log?.Invoke("NOTE: " + message);

        internal void RecordOpenedUri(string uri)
        {
            lock (_openedUris)
                _openedUris.Add(uri);
        }

        /// <summary>Runs app code (an event, a command) the way the platform does: an exception is reported, the app goes on.</summary>
        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }

        // ------------------------------------------------------------------ pages

        internal void OnLoopIdle()
        {
            if (_disposed || App == null)
                return;
            SyncPages();
        }

        List<Page> ComputeChain()
        {
            var chain = new List<Page>();
            if (App == null)
                return chain;
            var modal = App.NavigationProxy?.ModalStack;
            var page = modal != null && modal.Count > 0 ? modal[modal.Count - 1] : App.MainPage;
            while (page != null && !chain.Contains(page))
            {
                chain.Add(page);
                switch (page)
                {
                    case IPageContainer<Page> container:
                        page = container.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
            return chain;
        }

        HashSet<Page> AttachedPages()
        {
            var set = new HashSet<Page>();
            void Walk(Page page)
            {
                if (page == null || !set.Add(page))
                    return;
                foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>().ToList())
                    Walk(child);
                if (page is IPageContainer<Page> container)
                    Walk(container.CurrentPage);
            }
            Walk(App?.MainPage);
            var modal = App?.NavigationProxy?.ModalStack;
            if (modal != null)
            {
                foreach (var page in modal.ToList())
                    Walk(page);
            }
            return set;
        }

        /// <summary>
        /// What a phone's renderers do as pages come and go: pages in the app get their platform (so queued alerts show),
        /// pages that left the screen get Disappearing (leaf first), pages that came get Appearing (root first).
        /// </summary>
        internal void SyncPages()
        {
            if (App == null)
                return;
            var attached = AttachedPages();
            foreach (var page in _attached)
            {
                if (!attached.Contains(page) && page.IsPlatformEnabled)
                    Guard(() => page.IsPlatformEnabled = false);
            }
            _attached = attached;
            foreach (var page in attached.ToList())
            {
                if (!page.IsPlatformEnabled)
                    Guard(() => page.IsPlatformEnabled = true);
            }

            var chain = ComputeChain();
            var old = _chain;
            if (chain.SequenceEqual(old))
                return;
            _chain = chain;
            for (int i = old.Count - 1; i >= 0; i--)
            {
                if (!chain.Contains(old[i]))
                    Guard(old[i].SendDisappearing);
            }
            foreach (var page in chain)
            {
                if (!old.Contains(page))
                    Guard(page.SendAppearing);
            }
        }

        bool IsAttached(Page page)
        {
            for (Element element = page; element != null; element = element.Parent)
            {
                if (element == App)
                    return true;
            }
            return false;
        }

        // ------------------------------------------------------------------ dialogs

        Alert TopAlert()
        {
            lock (_alerts)
            {
                _alerts.RemoveAll(a => a.IsAnswered);
                return _alerts.FirstOrDefault();
            }
        }

        bool HasUnansweredDialog()
        {
            lock (_alerts)
                return _alerts.Any(a => !a.IsAnswered);
        }

        internal void ShowDialog(Alert alert)
        {
            lock (_alerts)
                _alerts.Add(alert);
        }

        void OnAlert(Page page, AlertArguments args)
        {
            if (!IsAttached(page))
            {
                Note($"alert \"{args.Title}\" came from a page that is not in the app any more; a phone does not show it");
                return;
            }
            var buttons = new List<string>();
            if (args.Accept != null)
                buttons.Add(args.Accept);
            buttons.Add(args.Cancel);
            Alert alert = null;
            alert = new Alert(AlertKind.Alert, args.Title, args.Message, buttons, answer =>
            {
                if (answer == null)
                {
                    args.SetResult(false);
                    return true;
                }
                var button = alert.MatchButton(answer);
                if (button == null)
                    return false;
                args.SetResult(args.Accept != null && button == args.Accept);
                return true;
            }, cancel: args.Cancel);
            ShowDialog(alert);
        }

        void OnActionSheet(Page page, ActionSheetArguments args)
        {
            if (!IsAttached(page))
            {
                Note($"action sheet \"{args.Title}\" came from a page that is not in the app any more; a phone does not show it");
                return;
            }
            var buttons = new List<string>();
            if (args.Destruction != null)
                buttons.Add(args.Destruction);
            if (args.Buttons != null)
                buttons.AddRange(args.Buttons);
            if (args.Cancel != null)
                buttons.Add(args.Cancel);
            Alert alert = null;
            alert = new Alert(AlertKind.ActionSheet, args.Title, null, buttons, answer =>
            {
                if (answer == null)
                {
                    args.SetResult(null);
                    return true;
                }
                var button = alert.MatchButton(answer);
                if (button == null)
                    return false;
                args.SetResult(button);
                return true;
            }, cancel: args.Cancel);
            ShowDialog(alert);
        }

        /// <summary>Answers the dialog shown: a button's 1-based number or its text (for a prompt: the text typed, or its cancel button).</summary>
        public void Answer(string buttonTextOrNumber)
        {
            Invoke(() =>
            {
                EnsureAlive();
                var alert = TopAlert() ?? throw new InvalidOperationException("no alert is showing");
                bool accepted = false;
                Exception appError = null;
                try
                {
                    accepted = alert.Resolve(buttonTextOrNumber);
                }
                catch (Exception ex)
                {
                    appError = ex;
                }
                if (appError != null)
                    ReportError(appError);
                else if (!accepted)
                    throw new ArgumentException($"\"{buttonTextOrNumber}\" is none of the buttons: {string.Join(", ", alert.Buttons)}");
                TopAlert();
            });
            Settle();
        }

        // ------------------------------------------------------------------ focus (what a renderer keeps)

        internal void FocusElement(VisualElement element)
        {
            if (_focused == element)
                return;
            UnfocusElement(_focused);
            _focused = element;
            Guard(() => element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true));
        }

        internal void UnfocusElement(VisualElement element)
        {
            if (element == null || _focused != element)
                return;
            _focused = null;
            Guard(() => element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false));
        }

        // ------------------------------------------------------------------ the screen

        /// <summary>The visible page as text; numbers [n] are valid until the next render.</summary>
        public string Screen() => Invoke(() => Render().Text);

        RenderResult Render()
        {
            EnsureAlive();
            SyncPages();
            var result = _renderer.Render(App, ComputeChain(), TopAlert());
            _lastRender = result;
            foreach (var action in result.After)
                Guard(action);
            return result;
        }

        Target TargetOf(int number)
        {
            var render = _lastRender ?? Render();
            return render.Targets.FirstOrDefault(t => t.Number == number)
                ?? throw new ArgumentOutOfRangeException(nameof(number), $"there is no [{number}] on the screen");
        }

        void EnsureAlive()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(Phone));
        }

        void EnsureNoAlert()
        {
            var alert = TopAlert();
            if (alert != null)
                throw new InvalidOperationException("a dialog is showing; answer it first:\n" + alert);
        }

        /// <summary>Runs a user action on the main thread, then waits for the app to settle.</summary>
        void Act(Action action)
        {
            Invoke(() =>
            {
                EnsureAlive();
                EnsureNoAlert();
                action();
            });
            Settle();
        }

        /// <summary>Taps [n]: presses a button, toggles a switch, opens a picker, taps a row, a menu item, a tappable view.</summary>
        public void Tap(int n) => Act(() =>
        {
            var target = TargetOf(n);
            if (target.Tap == null)
                throw new InvalidOperationException($"[{n}] {target.Text} cannot be tapped; type into it");
            Guard(target.Tap);
        });

        /// <summary>Types into [n] (an entry / editor: its text, then Completed) or picks in [n] (a picker, time).</summary>
        public void Type(int n, string text) => Act(() =>
        {
            var target = TargetOf(n);
            if (target.Type == null)
                throw new InvalidOperationException($"[{n}] {target.Text} does not take text");
            try
            {
                target.Type(text);
            }
            catch (InputException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        });

        /// <summary>The number of the first numbered thing whose line shows text (exact case first, then any case); -1 if none.</summary>
        public int Find(string text)
        {
            return Invoke(() =>
            {
                var render = Render();
                var target = render.Targets.FirstOrDefault(t => t.Text != null && t.Text.Contains(text, StringComparison.Ordinal))
                    ?? render.Targets.FirstOrDefault(t => t.Text != null && t.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
                return target?.Number ?? -1;
            });
        }

        public void TapText(string text)
        {
            int n = Find(text);
            if (n < 0)
                throw new ArgumentException($"nothing to tap shows \"{text}\" on the screen:\n{Screen()}");
            Tap(n);
        }

        /// <summary>Types into the entry whose placeholder (or line) shows labelOrPlaceholder, or the first one after a label showing it.</summary>
        public void TypeInto(string labelOrPlaceholder, string text)
        {
            int n = Invoke(() =>
            {
                var render = Render();
                foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                {
                    var direct = render.Targets.FirstOrDefault(t => t.Type != null && t.Text != null && t.Text.Contains(labelOrPlaceholder, comparison));
                    if (direct != null)
                        return direct.Number;
                    int at = render.Lines.FindIndex(l => l.Text != null && l.Text.Contains(labelOrPlaceholder, comparison));
                    if (at >= 0)
                    {
                        var next = render.Lines.Skip(at).FirstOrDefault(l => l.Target?.Type != null);
                        if (next != null)
                            return next.Target.Number;
                    }
                }
                return -1;
            });
            if (n < 0)
                throw new ArgumentException($"no entry for \"{labelOrPlaceholder}\" on the screen:\n{Screen()}");
            Type(n, text);
        }

        /// <summary>The phone's back button: dismisses a dialog, else pops the navigation stack, else the modal page.</summary>
        public void Back()
        {
            Invoke(() =>
            {
                EnsureAlive();
                var alert = TopAlert();
                if (alert != null)
                {
                    Guard(() => alert.Resolve(null));
                    TopAlert();
                    return;
                }
                var modal = App.NavigationProxy?.ModalStack;
                var top = modal != null && modal.Count > 0 ? modal[modal.Count - 1] : App.MainPage;
                if (top != null)
                    Guard(() => top.SendBackButtonPressed());
            });
            Settle();
        }

        /// <summary>Pull-to-refresh on the first list on screen that allows it.</summary>
        public void Refresh() => Act(() =>
        {
            var render = Render();
            if (render.Refreshers.Count == 0)
                throw new InvalidOperationException("nothing on the screen can be pulled to refresh");
            Guard(render.Refreshers[0]);
        });

        /// <summary>Selects tab n (1-based) of the TabbedPage shown.</summary>
        public void Tab(int n) => Act(() =>
        {
            var tabs = ComputeChain().OfType<TabbedPage>().LastOrDefault()
                ?? throw new InvalidOperationException("no tabs on the screen");
            if (n < 1 || n > tabs.Children.Count)
                throw new ArgumentOutOfRangeException(nameof(n), $"there are {tabs.Children.Count} tabs");
            var page = tabs.Children[n - 1];
            Guard(() => tabs.CurrentPage = page);
        });

        // ------------------------------------------------------------------ waiting and the main thread

        /// <summary>Checks condition on the main thread until it holds (true) or timeout passes (false).</summary>
        public bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                if (Invoke(condition))
                    return true;
                if (clock.Elapsed >= timeout)
                    return false;
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Waits until the main thread has been idle for QuietMilliseconds, with no HTTP request in flight and no async
        /// handler (async void) still running unless a dialog waits for an answer; at most SettleTimeout.
        /// </summary>
        public void Settle()
        {
            if (UiLoop.Instance.IsLoopThread)
                return;
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < SettleTimeout)
            {
                // Idle, no request in flight, and every async handler done (or waiting for the user to answer a dialog).
                if (UiLoop.Instance.IsQuiet(QuietMilliseconds) && HttpTracker.InFlight == 0
                    && (UiLoop.Instance.PendingOperations == 0 || HasUnansweredDialog()))
                    return;
                Thread.Sleep(20);
            }
        }

        public T Invoke<T>(Func<T> func) => UiLoop.Instance.Invoke(func, InvokeTimeout);

        public void Invoke(Action action) => UiLoop.Instance.Invoke(() => { action(); return 0; }, InvokeTimeout);
    }
}
