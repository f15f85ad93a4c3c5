// Stand-in for the part of Xamarin.Forms.Platform.Android's Forms.Init that makes Xamarin.Forms
// usable: Device.PlatformServices (UI thread, timers, hashes, named font sizes, native sizes,
// opening URIs, isolated storage), Device.Info, the idiom, the flow direction, the regional
// format, the phone's language, and the DependencyService entries that Forms itself asks for. Nothing is drawn; no
// console is needed, so tests can call Init as well.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceStandIn
{
    public static class HeadlessForms
    {
        static readonly object gate = new object();
        static UiThread ui;

        internal static UiThread Ui
        {
            get
            {
                Init();
                return ui;
            }
        }

        /// <summary>Sets Xamarin.Forms up headless; calling it again does nothing.</summary>
        public static void Init()
        {
            lock (gate)
            {
                if (ui != null)
                    return;
                // The phone's regional format: Swiss dates (dd.MM.yyyy, as the portal writes
                // them, so a date field reads its value back); everything else invariant.
                var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
                culture.DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
                culture.DateTimeFormat.DateSeparator = ".";
                CultureInfo.DefaultThreadCurrentCulture = culture;
                // The phone's language: Swiss German, unless the environment names one (LANG, LC_ALL).
                if (CultureInfo.CurrentUICulture.Equals(CultureInfo.InvariantCulture))
                    CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("de-CH");
                ui = new UiThread();
                Device.PlatformServices = new PlatformServices(ui);
                Device.Info = new HeadlessDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlowDirection(FlowDirection.LeftToRight);
                Device.SetFlags(new List<string>());
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.Register<IDeserializer, PropertiesStore>();
            }
        }

        sealed class PlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            readonly UiThread ui;

            public PlatformServices(UiThread ui) { this.ui = ui; }

            public bool IsInvokeRequired => !ui.IsCurrent;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light in this stub, whatever is asked; on Android the requested theme follows
            /// the phone's night mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

            public Ticker CreateTicker() => new HeadlessTicker(ui);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? ""));
                    var sb = new StringBuilder();
                    foreach (var b in bytes)
                        sb.Append(b.ToString("x2"));
                    return sb.ToString();
                }
            }

            // Android's sizes in scaled pixels.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

            /// <summary>
            /// Only printed in this stub; on Android this starts an activity that views the URI
            /// (the browser for a web address), and the app loses the screen.
            /// </summary>
            public void OpenUriAction(Uri uri) => DeviceConsole.Print("(opens URI) " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                System.Threading.Timer timer = null;
                timer = new System.Threading.Timer(_ =>
                {
                    ui.Timers.Post(__ =>
                    {
                        if (callback())
                            timer.Change(interval, Timeout.InfiniteTimeSpan);
                        else
                            timer.Dispose();
                    }, null);
                }, null, interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => DeviceConsole.Print("(the app quits)");

            // A rough measure: text takes 8 by 20 per character line, anything else 40 by 40.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? (view as Editor)?.Text;
                double width = text != null ? Math.Max(8, text.Length * 8) : 40, height = text != null ? 20 : 40;
                if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
                {
                    // On Android the native view measures itself. Here a 30-character label under
                    // a 100 constraint measures 240 wide, so it takes 3 lines: 60 high and 100
                    // wide.
                    height *= Math.Ceiling(width / widthConstraint);
                    width = widthConstraint;
                }
                return new SizeRequest(new Size(width, height));
            }
        }

        sealed class HeadlessDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed portrait phone metrics in this stub; on Android they are read from the display
            /// and change when the phone rotates.
            /// </summary>
            public HeadlessDeviceInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
            public override Size PixelScreenSize => new Size(1080, 2220);
            public override Size ScaledScreenSize => new Size(411.43, 845.71);
            public override double ScalingFactor => 2.625;
        }

        // Animations tick every 16 ms on the UI thread (uncounted, like timers).
        sealed class HeadlessTicker : Ticker
        {
            readonly UiThread ui;
            System.Threading.Timer timer;
            public HeadlessTicker(UiThread ui) { this.ui = ui; }

            protected override void EnableTimer()
            {
                timer?.Dispose();
                // A thread-pool timer stands in for Android's animator, which ticks with the
                // display's frames rather than every 16 ms by the clock.
                timer = new System.Threading.Timer(_ => ui.Timers.Post(__ => SendSignals(), null), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // Fixed font sizes in this stub; on Android these device styles take their sizes
                // from the theme's text appearances.
                var styles = new ResourceDictionary();
                void Add(string key, double size)
                {
                    var style = new Style(typeof(Label));
                    style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                    styles[key] = style;
                }
                Add(Device.Styles.TitleStyleKey, 24);
                Add(Device.Styles.SubtitleStyleKey, 16);
                Add(Device.Styles.BodyStyleKey, 16);
                Add(Device.Styles.CaptionStyleKey, 12);
                Add(Device.Styles.ListItemTextStyleKey, 16);
                Add(Device.Styles.ListItemDetailTextStyleKey, 14);
                return styles;
            }
        }

        // Application.Properties live as long as the process.
        sealed class PropertiesStore : IDeserializer
        {
            static IDictionary<string, object> saved = new Dictionary<string, object>();

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
                Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                // Forms on Android writes the properties to a file in the app's storage, so they
                // survive a restart; this stub keeps only a copy in memory.
                saved = new Dictionary<string, object>(properties);
                return Task.CompletedTask;
            }
        }

        // The app's private storage: a folder under the temp folder.
        sealed class IsolatedStorage : IIsolatedStorageFile
        {
            static readonly string root = Path.Combine(Path.GetTempPath(), "device-stand-in", "isolated");

            static string Full(string path)
            {
                Directory.CreateDirectory(root);
                return Path.Combine(root, path ?? "");
            }

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path)), TimeSpan.Zero));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(File.Open(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }
    }
}
