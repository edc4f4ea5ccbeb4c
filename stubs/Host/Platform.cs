// Part of stubs/Host, the stand-in for the Android host: the Xamarin.Forms platform services a
// renderer would give (main-thread loop, ticker, timers, system resources).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelteNor.Host
{
    /// <summary>
    /// The app's main thread: runs posted work one item at a time, as Android's looper does.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue = new();
        readonly Thread thread;
        volatile bool running;

        /// <summary>Called on the loop after every item, to follow the pages shown.</summary>
        public Action AfterEach;

        /// <summary>An exception that escaped app code (an unhandled one in async void).</summary>
        public event Action<Exception> Crashed;

        public MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        public bool Busy => running || queue.Count > 0;

        int operations;

        /// <summary>The app's async void handlers started on the loop that have not finished yet.</summary>
        public int Operations => Volatile.Read(ref operations);

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>A new app starts: the old one's handlers wait on dialogs nobody will answer.</summary>
        public void ForgetOperations() => Interlocked.Exchange(ref operations, 0);

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                running = true;
                try
                {
                    callback(state);
                    AfterEach?.Invoke();
                }
                catch (Exception e)
                {
                    // An exception that reaches the Android main thread ends the process. This
                    // loop reports it through Crashed and goes on with the next item.
                    Crashed?.Invoke(e);
                }
                finally
                {
                    running = false;
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ =>
            {
                try { d(state); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, null);
            done.Wait();
            if (error != null) throw new InvalidOperationException(error.Message, error);
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Send(_ => result = func(), null);
            return result;
        }

        public void Stop() => queue.CompleteAdding();
    }

    /// <summary>Drives Xamarin.Forms animations from a timer, about 60 times a second.</summary>
    class HostTicker : Ticker
    {
        readonly MainLoop loop;
        Timer timer;

        public HostTicker(MainLoop loop) => this.loop = loop;

        public bool Active => timer != null;

        protected override void EnableTimer()
        {
            timer ??= new Timer(_ => loop.Post(__ => SendSignals(), null), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class HostPlatformServices : IPlatformServices
    {
        readonly MainLoop loop;
        readonly HostTicker ticker;
        static readonly HttpClient http = new();

        public HostPlatformServices(MainLoop loop)
        {
            this.loop = loop;
            ticker = new HostTicker(loop);
        }

        public bool AnimationsRunning => ticker.Active;

        public bool IsInvokeRequired => !loop.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always dark, where Android follows the system night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);

        public Ticker CreateTicker() => ticker;

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Large => 22,
            NamedSize.Title => 24,
            _ => 17
        };

        /// <summary>
        /// Every name gives Color.Default, where Android looks the name up among its platform
        /// colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new HostStorage();

        /// <summary>
        /// Android starts an activity for the URI. Here it only becomes a note above the next
        /// screen.
        /// </summary>
        public void OpenUriAction(Uri uri) => Driver.Note($"(open {uri})");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => loop.Post(__ =>
            {
                if (!callback()) timer.Dispose();
            }, null), null, interval, interval);
        }

        /// <summary>
        /// Empty, where Android finishes the activity.
        /// </summary>
        public void QuitApplication() { }

        /// <summary>
        /// Every view measures 100 by 40 whatever the constraints, where Android measures the
        /// native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
    }

    /// <summary>The app's private storage (image cache), in a temporary folder.</summary>
    class HostStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "weltenor-host-storage");

        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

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

    class HostDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        /// <summary>
        /// A fixed screen, where Android reads the device's display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    class HostSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Android fills this with system styles. Here it is empty.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Counts HTTP requests in flight, so the driver knows when the app is waiting on a server.
    /// </summary>
    class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int inFlight;
        static IDisposable subscription;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start() => subscription ??= DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref inFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref inFlight);
        }

        public void OnCompleted() { }

        public void OnError(Exception error) { }
    }
}
