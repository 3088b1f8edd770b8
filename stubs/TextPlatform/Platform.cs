// Stands in for the phone's screen and the Xamarin.Forms platform renderer.
// Here: the headless Forms platform. One UI thread with its own SynchronizationContext (it serves
// Device.BeginInvokeOnMainThread, Device.StartTimer and `await` continuations), the
// IPlatformServices that Forms calls (RuntimePlatform "Text"), the device info, a Ticker that is
// never enabled (animations end at once), the system resources and a small isolated store.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TextPlatform
{
    /// <summary>The app's UI thread: a queue of work items run one by one on a dedicated thread.</summary>
    internal sealed class UiThread : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback Callback, object State, bool Timer)> _queue = new Queue<(SendOrPostCallback, object, bool)>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly HashSet<Timer> _timers = new HashSet<Timer>();
        readonly Thread _thread;
        bool _running, _stopped;
        long _lastActivity;
        int _asyncVoidOps;

        /// <summary>Runs after every work item (the terminal matches page appearances there).</summary>
        public Action AfterItem;
        /// <summary>Gets an exception that escaped a work item (an async void handler's, say).</summary>
        public Action<Exception> Crashed;

        public UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;
        public bool Stopped { get { lock (_queue) return _stopped; } }
        /// <summary>Async void methods started on this thread and not finished yet.</summary>
        public int AsyncVoidOperations => Volatile.Read(ref _asyncVoidOps);

        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref _asyncVoidOps);
        public override void OperationCompleted() => Interlocked.Decrement(ref _asyncVoidOps);
        public override void Post(SendOrPostCallback d, object state) => Enqueue(d, state, false);

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        void Enqueue(SendOrPostCallback d, object state, bool timer)
        {
            lock (_queue)
            {
                if (_stopped) return;
                _queue.Enqueue((d, state, timer));
                if (!timer) _lastActivity = _clock.ElapsedMilliseconds;
                Monitor.PulseAll(_queue);
            }
        }

        public void Post(Action action) => Enqueue(_ => action(), null, false);

        /// <summary>Runs the action on the UI thread and waits for it; its exception is rethrown.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(_ =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null, false);
                while (!done.Wait(100))
                    if (Stopped) throw new ObjectDisposedException("UI thread", "The terminal's UI thread has stopped.");
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Device.StartTimer: the callback runs on this thread, again while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var due = (int)Math.Max(0, interval.TotalMilliseconds);
            timer = new Timer(_ => Enqueue(__ =>
            {
                bool again = false;
                try { again = callback(); }
                finally
                {
                    if (again && !Stopped) timer.Change(due, Timeout.Infinite);
                    else { lock (_timers) _timers.Remove(timer); timer.Dispose(); }
                }
            }, null, true));
            lock (_timers) _timers.Add(timer);
            timer.Change(due, Timeout.Infinite);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback Callback, object State, bool Timer) item;
                lock (_queue)
                {
                    while (_queue.Count == 0 && !_stopped) Monitor.Wait(_queue);
                    if (_stopped) return;
                    item = _queue.Dequeue();
                    _running = true;
                }
                foreach (var step in new Action[] { () => item.Callback(item.State), AfterItem })
                    try { step?.Invoke(); } catch (Exception e) { Crashed?.Invoke(e); }
                lock (_queue)
                {
                    _running = false;
                    if (!item.Timer) _lastActivity = _clock.ElapsedMilliseconds;
                }
            }
        }

        /// <summary>
        /// Waits until the queue is empty and nothing was posted for settleMs (timer ticks do not
        /// count). While async void handlers are still running (an HTTP call, a Task.Delay) and no
        /// dialog waits for an answer, it waits for a longer quiet time, so their continuations
        /// land first. 20 s at most.
        /// </summary>
        /// <summary>Returns once nothing has been posted for settleMs (1.2 s while an async void handler runs),
        /// or once what the terminal would print (snapshot, taken off the UI thread) has stayed the same for 1.5 s,
        /// as a page that polls on a timer never goes quiet; 20 s at most.</summary>
        public void WaitIdle(int settleMs, Func<bool> dialogPending, Func<string> snapshot)
        {
            var deadline = _clock.ElapsedMilliseconds + 20000;
            string seen = null;
            long seenSince = 0, nextLook = _clock.ElapsedMilliseconds + 300;
            while (_clock.ElapsedMilliseconds < deadline)
            {
                long quiet;
                lock (_queue)
                {
                    if (_stopped) return;
                    quiet = _queue.Count == 0 && !_running ? _clock.ElapsedMilliseconds - _lastActivity : -1;
                }
                var need = settleMs;
                if (AsyncVoidOperations > 0 && !dialogPending()) need = Math.Max(settleMs, 1200);
                if (quiet >= need) return;
                if (_clock.ElapsedMilliseconds >= nextLook)
                {
                    var now = snapshot();
                    if (now != seen) { seen = now; seenSince = _clock.ElapsedMilliseconds; }
                    else if (_clock.ElapsedMilliseconds - seenSince >= 1500) return;
                    nextLook = _clock.ElapsedMilliseconds + 150;
                }
                Thread.Sleep(15);
            }
        }

        public void Stop()
        {
            lock (_queue) { _stopped = true; _queue.Clear(); Monitor.PulseAll(_queue); }
            lock (_timers) { foreach (var t in _timers) t.Dispose(); _timers.Clear(); }
        }
    }

    /// <summary>What Xamarin.Forms asks of the platform (Device.PlatformServices).</summary>
    internal sealed class TextPlatformServices : IPlatformServices
    {
        static UiThread Ui => Terminal.Ui;

        public bool IsInvokeRequired => Ui == null || !Ui.IsCurrent;
        public string RuntimePlatform => "Text";
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Ui?.Post(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Ui?.StartTimer(interval, callback);
        public Ticker CreateTicker() => new TextTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public Color GetNamedColor(string name) => Color.Default;
        public void QuitApplication() => Terminal.Current?.WriteLine("quit: the app asked to close");
        public void OpenUriAction(Uri uri) => Terminal.Current?.WriteLine("open: " + uri);
        public IIsolatedStorageFile GetUserStoreForApplication() => new TextIsolatedStore();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input ?? ""))).ToLowerInvariant();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Caption => 12, NamedSize.Medium => 16,
            NamedSize.Large => 20, NamedSize.Subtitle => 18, NamedSize.Header => 22, NamedSize.Title => 24, _ => 14,
        };

        /// <summary>No real widgets: every native view measures as a line of text.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(100, 20));
    }

    /// <summary>A phone-sized screen, scaling factor 1.</summary>
    internal sealed class TextDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(360, 640);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 1;
    }

    /// <summary>A ticker that is never enabled: Forms then ends every animation at once.</summary>
    internal sealed class TextTicker : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    /// <summary>The system styles that Device.Styles names (plain Label styles here).</summary>
    internal sealed class TextSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                                        Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey, Device.Styles.CaptionStyleKey })
                dictionary[key] = new Style(typeof(Label));
            return dictionary;
        }
    }

    /// <summary>Forms' cache for downloaded images: a folder under the temp directory.</summary>
    internal sealed class TextIsolatedStore : IIsolatedStorageFile
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "TextPlatform-store");
        static string Full(string path) => Path.Combine(Root, path ?? "");

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
