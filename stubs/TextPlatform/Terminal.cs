// Stands in for the phone's screen and the Xamarin.Forms platform renderer.
// Here: the terminal that plays the phone. It starts Forms headless, loads the app on the UI
// thread, sends Appearing/Disappearing as pages come and go (as page renderers do), answers
// DisplayAlert/DisplayActionSheet/DisplayPromptAsync, reads commands (tap, type, pick, back, ok,
// cancel, say, wait, open, quit) and prints the shown page after each one. Tests drive the same
// object in-process through its public members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TextPlatform
{
    public sealed class Terminal : IDisposable
    {
        static readonly object s_lock = new object(), s_subscriber = new object();
        static bool s_formsStarted;
        static TextWriter s_originalOut;
        static TeeWriter s_consoleTee;
        static int s_uiUsers;
        internal static UiThread Ui;

        /// <summary>The latest terminal created (and not disposed).</summary>
        public static Terminal Current { get; private set; }

        readonly TeeWriter _out;
        readonly UiThread _ui;
        readonly List<Dialog> _dialogs = new List<Dialog>();
        List<Page> _shown = new List<Page>();
        ScreenShot _last;
        bool _quit, _disposed;

        /// <summary>
        /// Starts the UI thread and Forms headless (once per process; a later terminal reuses them).
        /// Everything goes to <paramref name="output"/> (default: the process's console). Console.Out
        /// is redirected to the same writer too, so what other stand-ins print with Console.WriteLine
        /// (toasts, loading, calls, speech) lands in this output and in the transcript Execute returns.
        /// </summary>
        public Terminal(TextWriter output = null)
        {
            lock (s_lock)
            {
                s_originalOut ??= Console.Out;
                _out = new TeeWriter(output ?? s_originalOut);
                Console.SetOut(s_consoleTee = _out);
                if (Ui == null || Ui.Stopped)
                {
                    Ui = new UiThread { AfterItem = () => Current?.Reconcile(), Crashed = e => Current?.Report("error: unhandled ", e) };
                    s_uiUsers = 0;
                }
                _ui = Ui;
                s_uiUsers++;
                if (!s_formsStarted) StartForms();
                s_formsStarted = true;
                Current = this;
            }
        }

        static void StartForms()
        {
            Device.PlatformServices = new TextPlatformServices();
            Device.Info = new TextDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            Ticker.SetDefault(new TextTicker());
            DependencyService.Register<ISystemResourcesProvider, TextSystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(s_subscriber, Page.AlertSignalName, (p, a) => Current?.Raise(new Dialog
            { Alert = a, Line = $"alert: {a.Title} | {a.Message} [{(a.Accept == null ? a.Cancel : a.Accept + "/" + a.Cancel)}]" }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_subscriber, Page.ActionSheetSignalName, (p, a) => Current?.Raise(new Dialog
            { Sheet = a, Line = $"choose: {a.Title} [{string.Join(" / ", Choices(a))}]" }));
            MessagingCenter.Subscribe<Page, PromptArguments>(s_subscriber, Page.PromptSignalName, (p, a) => Current?.Raise(new Dialog
            {
                Prompt = a,
                Line = $"prompt: {a.Title} | {a.Message} [{a.Accept}/{a.Cancel}]" + (string.IsNullOrEmpty(a.Placeholder) ? "" : $" (placeholder: {a.Placeholder})")
                       + (string.IsNullOrEmpty(a.InitialValue) ? "" : $" (initial: {a.InitialValue})")
            }));
        }

        public TextWriter Output => _out;

        /// <summary>The phone's back button comes here first, on the UI thread, with the shown page; true = handled.
        /// Otherwise: the page's SendBackButtonPressed, then a pop of the navigation (or modal) stack.</summary>
        public Func<Page, bool> BackHandler { get; set; }

        /// <summary>The microphone: raised with the text of a `say` line.</summary>
        public event Action<string> Said;

        public void Invoke(Action action) => _ui.Invoke(action);
        public T Invoke<T>(Func<T> func) { T result = default; _ui.Invoke(() => result = func()); return result; }
        public void WaitIdle(int settleMs = 300) => _ui.WaitIdle(settleMs, () => { lock (_dialogs) return _dialogs.Count > 0; },
            () => _out.Captured + Invoke(() => ScreenWriter.Take(Chain(), Pending()).Text));

        /// <summary>The shown page: the top of the modal stack or MainPage, through navigation pages.</summary>
        public Page CurrentPage => Invoke(() => Chain().LastOrDefault());

        /// <summary>Creates the app on the UI thread (its constructor sets Application.Current), starts it, prints the screen.</summary>
        public void LoadApplication(Func<Application> create)
        {
            Invoke(() => create().SendStart());
            WaitIdle();
            _out.Write(Screen());
        }

        public string Screen() => Invoke(() => (_last = ScreenWriter.Take(Chain(), Pending())).Text);

        internal void WriteLine(string line) => _out.WriteLine(line);

        void Report(string prefix, Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            WriteLine($"{prefix}{e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
        }

        /// <summary>Reads lines and runs each, until `quit` or the end of the input.</summary>
        public void Run(TextReader input)
        {
            string line;
            while (!_quit && (line = input.ReadLine()) != null) Execute(line);
        }

        /// <summary>Runs one command line, waits until the UI thread is idle, prints the screen. Returns all that
        /// was printed meanwhile, by the terminal and by anyone on Console.Out. Not for the UI thread.</summary>
        public string Execute(string command)
        {
            if (_ui.IsCurrent) throw new InvalidOperationException("Execute waits for the UI thread: call it from another thread.");
            var line = (command ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            _out.BeginCapture();
            try
            {
                WriteLine("> " + line);
                var space = line.IndexOf(' ');
                var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
                var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                if (verb == "quit") { _quit = true; return _out.EndCapture(); }
                try
                {
                    switch (verb)
                    {
                        case "tap": WithInput(verb, rest, (item, _) => Tap(item)); break;
                        case "type": WithInput(verb, rest, Type); break;
                        case "pick": WithInput(verb, rest, Pick); break;
                        case "back": Invoke(Back); break;
                        case "wait": Wait(rest); break;
                        case "open": Invoke(() => Open(rest)); break;
                        case "ok": Answer(verb, d => { d.Alert?.SetResult(true); d.Sheet?.SetResult(Choices(d.Sheet).FirstOrDefault()); d.Prompt?.SetResult(d.Prompt.InitialValue ?? ""); }); break;
                        case "cancel": Answer(verb, d => { d.Alert?.SetResult(false); d.Sheet?.SetResult(d.Sheet.Cancel); d.Prompt?.SetResult(null); }); break;
                        case "say":
                            if (Said == null) WriteLine("say: nobody is listening");
                            else Said(rest);
                            break;
                        default:
                            if (!AnswerLine(line)) WriteLine("unknown command: " + line);
                            break;
                    }
                }
                catch (Exception e) { Report("error: ", e); }
                WaitIdle();
                _out.Write(Screen());
                return _out.EndCapture();
            }
            finally { _out.EndCapture(); }
        }

        // ---- pages coming and going ----

        /// <summary>Root first, shown page last: MainPage (or the top modal page), then through navigation, tabs and flyouts.</summary>
        static List<Page> Chain()
        {
            var chain = new List<Page>();
            var app = Application.Current;
            var modals = app?.NavigationProxy?.ModalStack;
            for (var p = modals?.Count > 0 ? modals[modals.Count - 1] : app?.MainPage; p != null && !chain.Contains(p);
                 p = p is FlyoutPage f ? f.Detail : (p as IPageContainer<Page>)?.CurrentPage)
                chain.Add(p);
            return chain;
        }

        /// <summary>As a renderer does: lets the pages' DisplayAlert calls through (they wait for IsPlatformEnabled).</summary>
        static void EnablePlatform(Page page)
        {
            if (page == null) return;
            if (!page.IsPlatformEnabled) page.IsPlatformEnabled = true;
            var children = page is NavigationPage nav ? nav.Pages : page is FlyoutPage f ? new[] { f.Flyout, f.Detail }
                         : page is MultiPage<Page> m ? m.Children : Enumerable.Empty<Page>();
            foreach (var child in children.ToList()) EnablePlatform(child);
        }

        /// <summary>Runs after every UI work item: pages that left the shown chain get SendDisappearing (top first),
        /// pages that joined it get SendAppearing (root first), as page renderers do on a phone.</summary>
        void Reconcile()
        {
            for (int round = 0; round < 10; round++)
            {
                var chain = Chain();
                var gone = _shown.Where(p => !chain.Contains(p)).Reverse().ToList();
                var added = chain.Where(p => !_shown.Contains(p)).ToList();
                if (gone.Count == 0 && added.Count == 0) return;
                _shown = chain;
                EnablePlatform(Application.Current?.MainPage);
                foreach (var m in Application.Current?.NavigationProxy?.ModalStack ?? new List<Page>()) EnablePlatform(m);
                foreach (var p in gone) p.SendDisappearing();
                foreach (var p in added) p.SendAppearing();
            }
        }

        // ---- dialogs ----

        sealed class Dialog
        {
            public string Line;
            public AlertArguments Alert;
            public ActionSheetArguments Sheet;
            public PromptArguments Prompt;
        }

        static IEnumerable<string> Choices(ActionSheetArguments a) =>
            (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }).Where(b => !string.IsNullOrEmpty(b));

        void Raise(Dialog d)
        {
            lock (_dialogs) _dialogs.Add(d);
            WriteLine(d.Line);
        }

        IEnumerable<string> Pending() { lock (_dialogs) return _dialogs.Select(d => "waiting " + d.Line).ToList(); }

        Dialog Take(Func<Dialog, bool> match)
        {
            lock (_dialogs)
            {
                var d = _dialogs.FirstOrDefault(match);
                if (d != null) _dialogs.Remove(d);
                return d;
            }
        }

        /// <summary>`ok` / `cancel`: answers the oldest waiting dialog.</summary>
        void Answer(string verb, Action<Dialog> answer)
        {
            var d = Take(_ => true);
            if (d == null) WriteLine($"{verb}: no alert is waiting");
            else Invoke(() => answer(d));
        }

        /// <summary>A plain line answers the oldest waiting prompt, or chooses the action sheet button it names.</summary>
        bool AnswerLine(string line)
        {
            bool Names(string c) => string.Equals(c, line, StringComparison.OrdinalIgnoreCase);
            var d = Take(x => x.Prompt != null || (x.Sheet != null && Choices(x.Sheet).Any(Names)));
            if (d?.Prompt != null) Invoke(() => d.Prompt.SetResult(d.Prompt.MaxLength >= 0 && line.Length > d.Prompt.MaxLength ? line.Substring(0, d.Prompt.MaxLength) : line));
            else if (d != null) Invoke(() => d.Sheet.SetResult(Choices(d.Sheet).First(Names)));
            return d != null;
        }

        // ---- input commands ----

        /// <summary>Parses "N [text]" and finds input [N] of the screen last drawn (drawn anew if another page shows now).</summary>
        void WithInput(string verb, string rest, Action<InputItem, string> act)
        {
            var space = rest.IndexOf(' ');
            if (!int.TryParse(space < 0 ? rest : rest.Substring(0, space), out var n)) { WriteLine($"{verb}: give the number of an input, e.g. `{verb} 1`"); return; }
            var item = Invoke(() =>
            {
                var chain = Chain();
                if (_last == null || _last.Page != chain.LastOrDefault()) _last = ScreenWriter.Take(chain, Pending());
                return n >= 1 && n <= _last.Inputs.Count ? _last.Inputs[n - 1] : null;
            });
            if (item == null) WriteLine($"{verb}: there is no [{n}]");
            else if (!item.Enabled) WriteLine($"{verb}: [{n}] is disabled");
            else act(item, space < 0 ? "" : rest.Substring(space + 1));
        }

        void Tap(InputItem item) => Invoke(() =>
        {
            switch (item.Kind)
            {
                case InputKind.Button:
                case InputKind.ImageButton: ((IButtonController)item.Target).SendClicked(); break;
                case InputKind.Toolbar: ((IMenuItemController)item.Target).Activate(); break;
                case InputKind.Row: ((ListView)item.Target).NotifyRowTapped(item.Row, item.Cell); break; // sets SelectedItem, raises ItemSelected and ItemTapped
                case InputKind.Text: WriteLine("tap: that is a text field: use `type N text`"); break;
                case InputKind.Picker: WriteLine("tap: that is a picker: use `pick N option`"); break;
                default: // a tappable view or a checkbox: its tap gestures
                    var view = (View)item.Target;
                    var taps = ScreenWriter.Taps(view).ToList();
                    var single = taps.Where(t => t.NumberOfTapsRequired <= 1).ToList();
                    foreach (var t in single.Count > 0 ? single : taps.Take(1)) t.SendTapped(view);
                    if (taps.Count == 0 && view.GetType().GetProperty("IsChecked", typeof(bool)) is PropertyInfo p) p.SetValue(view, !(bool)p.GetValue(view));
                    break;
            }
        });

        /// <summary>Focus, change, unfocus: one UI work item each, as a user's typing or choosing does.</summary>
        void Edit(VisualElement view, BindableProperty property, object value)
        {
            var controller = (IElementController)view;
            Invoke(() => controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true));
            Invoke(() => controller.SetValueFromRenderer(property, value));
            Invoke(() => controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false));
        }

        void Type(InputItem item, string text)
        {
            if (!(item.Target is InputView view)) { WriteLine("type: that is not a text field"); return; }
            Edit(view, InputView.TextProperty, view.MaxLength >= 0 && text.Length > view.MaxLength ? text.Substring(0, view.MaxLength) : text);
        }

        /// <summary>Chooses the option by its text, else by its position (from 1).</summary>
        void Pick(InputItem item, string option)
        {
            if (!(item.Target is Picker picker)) { WriteLine("pick: that is not a picker"); return; }
            var items = Invoke(() => picker.Items.ToList());
            var i = items.FindIndex(o => o == option);
            if (i < 0) i = items.FindIndex(o => string.Equals(o, option, StringComparison.OrdinalIgnoreCase));
            if (i < 0 && int.TryParse(option, out var k) && k >= 1 && k <= items.Count) i = k - 1;
            if (i < 0) WriteLine($"pick: no option \"{option}\"");
            else Edit(picker, Picker.SelectedIndexProperty, i);
        }

        void Back()
        {
            var chain = Chain();
            var page = chain.LastOrDefault();
            if (page != null && (BackHandler?.Invoke(page) == true || page.SendBackButtonPressed())) return;
            var nav = chain.OfType<NavigationPage>().LastOrDefault();
            if (nav != null && nav.StackDepth > 1) Observe(nav.PopAsync());
            else if (Application.Current?.NavigationProxy?.ModalStack.Count > 0) Observe(Application.Current.MainPage.Navigation.PopModalAsync());
            else WriteLine("back: nothing to go back to");
        }

        /// <summary>`open PageClass`: a page of the loaded app, pushed as a link from the phone opens it.</summary>
        void Open(string name)
        {
            var app = Application.Current;
            if (app == null) { WriteLine("open: no application is loaded"); return; }
            var types = app.GetType().Assembly.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(Page).IsAssignableFrom(t) && t.GetConstructor(System.Type.EmptyTypes) != null).ToList();
            var type = types.FirstOrDefault(t => t.Name == name) ?? types.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            if (type == null) { WriteLine($"open: no page named {name}"); return; }
            var page = (Page)Activator.CreateInstance(type);
            if (app.MainPage is NavigationPage nav) Observe(nav.PushAsync(page));
            else app.MainPage = page;
        }

        void Observe(Task task) => task.ContinueWith(t => Report("error: ", t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);

        /// <summary>`wait text`: until the screen, or anything printed since the command, shows the text (20 s at most).</summary>
        void Wait(string text)
        {
            var start = _out.Captured.Length;
            for (var deadline = DateTime.UtcNow.AddSeconds(20); ; Thread.Sleep(100))
            {
                if (_out.Captured.Substring(start).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                    || Screen().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) return;
                if (DateTime.UtcNow > deadline) { WriteLine("wait: timed out"); return; }
            }
        }

        /// <summary>Answers waiting dialogs false / null, gives Console.Out back, stops the UI thread when no other terminal uses it.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            for (Dialog d; (d = Take(_ => true)) != null;)
            {
                d.Alert?.SetResult(false);
                d.Sheet?.SetResult(null);
                d.Prompt?.SetResult(null);
            }
            lock (s_lock)
            {
                if (s_consoleTee == _out) { Console.SetOut(s_originalOut); s_consoleTee = null; }
                if (--s_uiUsers <= 0 && Ui == _ui) { _ui.Stop(); Ui = null; }
                if (Current == this) Current = null;
            }
            _out.Flush();
        }

        /// <summary>Writes through to the output, one write at a time, and keeps what a command printed (its transcript).</summary>
        sealed class TeeWriter : TextWriter
        {
            readonly TextWriter _inner;
            readonly object _gate = new object();
            StringBuilder _capture;

            public TeeWriter(TextWriter inner) { _inner = inner; NewLine = "\n"; }
            public override Encoding Encoding => _inner.Encoding;
            public override void Write(char value) => Write(value.ToString());
            public override void Write(char[] buffer, int index, int count) => Write(new string(buffer, index, count));
            public override void WriteLine(string value) => Write((value ?? "") + NewLine);
            public override void Write(string value)
            {
                if (string.IsNullOrEmpty(value)) return;
                lock (_gate) { _inner.Write(value); _inner.Flush(); _capture?.Append(value); }
            }
            public override void Flush() { lock (_gate) _inner.Flush(); }
            public void BeginCapture() { lock (_gate) _capture = new StringBuilder(); }
            public string Captured { get { lock (_gate) return _capture?.ToString() ?? ""; } }
            public string EndCapture() { lock (_gate) { var text = _capture?.ToString() ?? ""; _capture = null; return text; } }
        }
    }
}
