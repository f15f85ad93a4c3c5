using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DeviceStandIn;
using Newtonsoft.Json.Linq;
using WelsaNia.Resources;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelsaNia.Tests
{
    /// <summary>
    /// A person using the program: the portal stand-in runs on a free loopback port, the launcher
    /// starts the Android head (SplashActivity, MainActivity, App) and the text screen, and the
    /// person reads that screen and types its commands.
    /// </summary>
    public sealed class AppUser : IDisposable
    {
        public const string UserName = "anna.muster";
        public const string Password = "Portal-2026";

        private static readonly string Root = FindRoot();
        private readonly Process portal;
        private readonly BlockingCollection<string> input = new BlockingCollection<string>();
        private readonly StringBuilder output = new StringBuilder();
        private readonly Thread screen;

        public string Url { get; }

        /// <param name="seed">A change to a copy of the portal's seed file (given the portal's URL), which the portal then starts from.</param>
        public AppUser(Action<JObject, string> seed = null)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var server = Path.Combine(Root, "stubs", "PortalServer", "bin", "Debug", "net10.0", "PortalServer.dll");
            var arguments = $"\"{server}\" --urls {Url}";
            if (seed != null)
            {
                var copy = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(server), "seed.json")));
                seed(copy, Url);
                var path = Path.GetTempFileName();
                File.WriteAllText(path, copy.ToString());
                arguments += $" --seed \"{path}\"";
            }
            portal = Process.Start(new ProcessStartInfo("dotnet", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            portal.OutputDataReceived += (s, e) => { };
            portal.ErrorDataReceived += (s, e) => { };
            portal.BeginOutputReadLine();
            portal.BeginErrorReadLine();
            WaitForPortal();

            Environment.SetEnvironmentVariable("APP_DATA_DIRECTORY", Path.Combine(Path.GetTempPath(), "WelsaNia.Tests." + Guid.NewGuid().ToString("N")));
            DeviceConsole.Output = text => { lock (output) output.Append(text).Append('\n'); };
            DeviceConsole.Input = () => input.Take();
            Constants.Current.BaseUrl = Url;
            typeof(Constants).GetField("rsMgr", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Settings(Url));
            // A phone starts the app in a new process; this test process keeps the app's statics,
            // so the constants load again, the language is German and the shown news, the view
            // models, the hub connection and the granted permissions start empty and the app data
            // folder is the new one, as they would there.
            Constants.Current.Initialized = false;
            Constants.Current.PopupNewsShowed.Clear();
            HeadlessForms.Init();
            Locales.StringLocator.Sprache = "D";
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                ViewModel.ViewModelLocator.Initialize();
                ViewModel.ViewModelLocator.Cleanup();
            }).Wait();
            typeof(Web.SignalR.SignalRClient).GetField("connection", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ((System.Collections.IDictionary)typeof(Xamarin.Essentials.Permissions).GetField("statuses", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            typeof(Xamarin.Essentials.FileSystem).GetField("appDataDirectory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            screen = new Thread(() => DeviceStandIn.Launcher.Program.Main(new string[0])) { IsBackground = true };
            screen.Start();
            WaitFor("=== ");
        }

        /// <summary>Everything the screen printed so far.</summary>
        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        /// <summary>The screen as last printed.</summary>
        public string Screen
        {
            get
            {
                var all = Output;
                int start = all.LastIndexOf("\n=== ", StringComparison.Ordinal);
                return start < 0 ? all : all.Substring(start + 1);
            }
        }

        /// <summary>Waits until the screen shows the text and returns the screen.</summary>
        public string WaitFor(string text, int seconds = 60)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < until)
            {
                var shown = Screen;
                if (shown.Contains(text))
                    return shown;
                Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException($"The screen does not show \"{text}\":\n{Output}");
        }

        public void Send(string command) => input.Add(command);

        public void Tap(string text) => Send("tap " + Number(text));

        public void Type(string label, string value) => Send($"type {Number(label)} {value}");

        /// <summary>The number shown before the first line that holds the text, or on a line above it.</summary>
        public int Number(string text)
        {
            var lines = Screen.Split('\n');
            int line = Array.FindIndex(lines, l => l.Contains(text));
            for (int i = line; i >= 0; i--)
            {
                var number = Regex.Matches(i == line ? lines[i].Substring(0, lines[i].IndexOf(text, StringComparison.Ordinal)) : lines[i], @"\[(\d+)\]").Cast<Match>().LastOrDefault();
                if (number != null)
                    return int.Parse(number.Groups[1].Value);
            }
            throw new Xunit.Sdk.XunitException($"Nothing on the screen to tap or type at \"{text}\":\n{Screen}");
        }

        /// <summary>Signs in on the portal's page as the seed user and waits for the main page (or the text).</summary>
        public string SignIn(string password = Password, string text = null)
        {
            WaitFor("Anmelden");
            Tap("Anmelden");
            WaitFor("Benutzername");
            Type("Benutzername", UserName);
            WaitFor(UserName);
            Type("Kennwort", password);
            WaitFor("Kennwort: *");
            Tap("(button) Anmelden");
            return WaitFor(text ?? (password == Password ? "=== MainPage" : "falsch"));
        }

        /// <summary>An HTTP client signed in on the portal's page with a token of its own.</summary>
        public HttpClient SignedInClient()
        {
            var http = new HttpClient();
            var page = http.PostAsync(Url + "/?client=spm", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["username"] = UserName,
                ["password"] = Password,
            })).Result.Content.ReadAsStringAsync().Result;
            var token = Regex.Match(page, "\"accessToken\":\"([^\"]+)\"").Groups[1].Value;
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return http;
        }

        public void Dispose()
        {
            input.Add("quit");
            screen.Join(TimeSpan.FromSeconds(10));
            try
            {
                portal.Kill(true);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>The app's settings, with this portal as the built-in one and as the demo portal that answers the app settings before the start checks.</summary>
        private sealed class Settings : ResourceManager
        {
            private readonly string url;

            public Settings(string url) : base("WelsaNia.Resources.Configuration", typeof(App).Assembly) => this.url = url;

            public override string GetString(string name, CultureInfo culture) => name == "DemoUrl" || name == "BaseUrl" ? url : base.GetString(name, culture);
        }

        private void WaitForPortal()
        {
            using var http = new HttpClient();
            var until = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < until)
            {
                try
                {
                    if (http.GetAsync(Url + "/api/Identity/ping").Result.IsSuccessStatusCode)
                        return;
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(200);
            }
            throw new InvalidOperationException("The portal stand-in did not start at " + Url);
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "WelsaNia.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
