// STAND-IN for the phone platform (no phone runs here): a headless Xamarin.Forms host. It plays the
// platform's part only: a single-thread main loop, ticker and timers, system resources, a file
// that keeps Application.Properties, printed and answered alerts, pages marked platform-enabled
// and the visible Shell content realised.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>The UI thread: actions posted to it run one by one on a single thread.</summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        public MainLoop()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (Action action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Console.WriteLine("UI thread exception: " + e); }
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Run(() => { d(state); return 0; });

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public T Run<T>(Func<T> func)
        {
            if (IsMainThread) return func();
            var done = new TaskCompletionSource<T>();
            queue.Add(() => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } });
            return done.Task.GetAwaiter().GetResult();
        }
    }

    class HostTicker : Ticker
    {
        readonly MainLoop loop;
        Timer timer;
        public HostTicker(MainLoop loop) { this.loop = loop; }
        protected override void EnableTimer() => timer = new Timer(_ => loop.Post(__ => SendSignals(), null), null, 0, 16);
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    class HostPlatformServices : IPlatformServices
    {
        readonly MainLoop loop;
        public HostPlatformServices(MainLoop loop) { this.loop = loop; }

        public bool IsInvokeRequired => !loop.IsMainThread;
        /// <summary>
        /// The theme is fixed at Light here, while Android and iOS report the device's current
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => "Headless";
        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);
        public Ticker CreateTicker() => new HostTicker(loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)));
        /// <summary>
        /// Every named color gives Color.Default in this stub, where Android and iOS look the name
        /// up among the system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Each native view measures as 100 by 20 whatever the constraints, unlike a phone, which
        /// measures the real control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("no network streams in the headless host");
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage in the headless host");
        /// <summary>
        /// The URI is only printed; a phone would hand it to the browser or another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("OPEN URI: " + uri);
        public void QuitApplication() => Environment.Exit(0);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => loop.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }
    }

    class HostResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, so system styles such as Device.Styles.BodyStyle find no value
        /// here, unlike on a phone.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties (the app's settings) in a JSON file.</summary>
    class FileProperties : IDeserializer
    {
        readonly string path;
        public FileProperties(string path) { this.path = path; }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(path))
            {
                foreach (var item in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)))
                    result[item.Key] = item.Value;
            }
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            // Every value is saved as its ToString text and read back as a string, so a number or
            // bool in Application.Properties comes back as text after a restart, unlike Xamarin's
            // own store, which keeps the types.
            File.WriteAllText(path, JsonSerializer.Serialize(properties.ToDictionary(p => p.Key, p => p.Value?.ToString())));
            return Task.CompletedTask;
        }
    }

    /// <summary>Starts the app on the headless platform and keeps its pages realised.</summary>
    public class Host
    {
        public static MainLoop Loop { get; private set; }
        public static readonly List<string> Alerts = new List<string>();
        public static Action<string> Output = Console.WriteLine;

        public Application App { get; private set; }
        public Shell Shell => App.MainPage as Shell;

        /// <summary>Sets up the platform (once a process) and starts a new App.</summary>
        public static Host Start(string propertiesFile)
        {
            if (Loop == null)
            {
                Loop = new MainLoop();
                Loop.Run(() =>
                {
                    Device.PlatformServices = new HostPlatformServices(Loop);
                    DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HostResources());
                    MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Host), Page.AlertSignalName, (page, args) =>
                    {
                        string text = $"ALERT: {args.Title}: {args.Message} [{args.Cancel}]";
                        lock (Alerts) Alerts.Add(text);
                        Output(text);
                        // Each alert is answered with false, as if the cancel button were pressed,
                        // where on a phone a person chooses.
                        args.SetResult(false);
                    });
                    return 0;
                });
            }
            var host = new Host();
            Loop.Run(() =>
            {
                DependencyService.RegisterSingleton<IDeserializer>(new FileProperties(propertiesFile));
                // Routes are registered again by each new Shell.
                typeof(Routing).GetMethod("Clear", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                host.App = (Application)Activator.CreateInstance(Type.GetType("IXRAREX.App, IXRAREX"));
                host.App.DescendantAdded += (s, e) => host.Realise();
                host.App.ModalPushed += (s, e) => host.Realise();
                host.Shell.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentItem) || e.PropertyName == nameof(Shell.CurrentState)) host.Realise();
                };
                host.Realise();
                host.App.MainPage.SendAppearing();
                return 0;
            });
            return host;
        }

        /// <summary>Creates the visible Shell content and marks every page platform-enabled.</summary>
        public void Realise()
        {
            Loop.Run(() =>
            {
                App.MainPage.IsPlatformEnabled = true;
                var content = Shell.CurrentItem?.CurrentItem?.CurrentItem;
                if (content != null) ((IShellContentController)content).GetOrCreateContent();
                var pages = Shell.Items.SelectMany(i => i.Items).SelectMany(s => s.Items.Select(c => ((IShellContentController)c).Page).Concat(s.Stack))
                    .Concat(Shell.Navigation.ModalStack).Where(p => p != null);
                foreach (var page in pages)
                {
                    page.IsPlatformEnabled = true;
                    if (page is TabbedPage tabs) foreach (var child in tabs.Children) child.IsPlatformEnabled = true;
                }
                return 0;
            });
        }

        /// <summary>The page a person sees: the top modal page, else the Shell's current page.</summary>
        public Page CurrentPage => Loop.Run(() =>
        {
            Page page = Shell.Navigation.ModalStack.LastOrDefault() ?? Shell.CurrentPage;
            return page is TabbedPage tabs ? tabs.CurrentPage ?? page : page;
        });

        /// <summary>Waits (up to the timeout) until the condition, checked on the main thread, holds.</summary>
        public static bool WaitFor(Func<bool> condition, double seconds = 15)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                if (Loop.Run(condition)) return true;
                Thread.Sleep(50);
            }
            return Loop.Run(condition);
        }
    }
}
