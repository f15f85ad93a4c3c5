using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using WelsaNia.Controls;
using WelsaNia.Droid;
using WelsaNia.Droid.Effects;
using WelsaNia.Droid.Renderer;
using WelsaNia.Droid.Services;
using WelsaNia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// The Android head (WelsaNia.Droid) on the Android and device stand-ins: started as the launcher starts it.
    /// </summary>
    [Collection(nameof(AppTests))]
    public class AndroidHeadTests
    {
        /// <summary>
        /// Lazy runs the factory at most once per test process. The variable is set before Launch
        /// because FileSystem.AppDataDirectory reads APP_DATA_DIRECTORY on its first use and then
        /// keeps that folder.
        /// </summary>
        static readonly Lazy<Android.App.Activity> launched = new Lazy<Android.App.Activity>(() =>
        {
            Environment.SetEnvironmentVariable("APP_DATA_DIRECTORY", Path.Combine(Path.GetTempPath(), "WelsaNia.Tests." + Guid.NewGuid().ToString("N")));
            HeadlessForms.Init();
            return Activities.Launch(typeof(SplashActivity));
        });

        static Android.App.Activity Launch() => launched.Value;

        [Fact]
        public void TheLauncherStartsMainActivityThroughTheSplash()
        {
            var top = Launch();

            // Launch returns the top activity, so a MainActivity here, with no SplashActivity left
            // on the back stack, shows that the splash passed control on and finished.
            var main = Assert.IsType<MainActivity>(top);
            Assert.Same(main, MainActivity.Instance);
            Assert.DoesNotContain(Activities.BackStack, a => a is SplashActivity);
            Assert.True(Xamarin.Forms.Forms.IsInitialized);
        }

        [Fact]
        public void ServicesRenderersAndTheEffectAreRegistered()
        {
            Launch();

            Assert.IsType<AppLauncher>(DependencyService.Get<IAppLauncher>());
            Assert.IsType<KeyboardState>(DependencyService.Get<IKeyboardState>());
            Assert.IsType<PixelMapHelper>(DependencyService.Get<IPixelMapHelper>());
            Assert.IsType<AndroidStatusBarService>(DependencyService.Get<IStatusBarService>());
            Assert.IsType<NotificationDeviceRegistration>(DependencyService.Get<INotificationDeviceRegistration>());
            Assert.IsType<AndroidCookieManager>(DependencyService.Get<ICookieManager>());
            // The renderers are checked through the Forms registrar, keyed by view type, and the
            // effect by its resolve name.
            Assert.Equal(typeof(CustomSPWebViewRenderer), Registrar.Registered.GetHandlerType(typeof(SPWebView)));
            Assert.Equal(typeof(CustomSPMScrollViewRenderer), Registrar.Registered.GetHandlerType(typeof(SPScrollView)));
            Assert.Equal(typeof(CustomEditorRenderer), Registrar.Registered.GetHandlerType(typeof(Editor)));
            Assert.IsType<AndroidTransparentSelectableEffect>(Effect.Resolve("SPMobile.TransparentSelectableEffect"));
        }

        [Fact]
        public async Task TheWebViewHandsThePagesBridgeCallToTheApp()
        {
            Launch();
            int port;
            // Binding port 0 lets the system choose a free loopback port; the probe is stopped so
            // that HttpListener can then take that port.
            using (var probe = new TcpListener(IPAddress.Loopback, 0))
            {
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            try
            {
                // The server answers one request only, with a page whose script calls
                // jsBridge.invokeAction with a JSON string; the test expects that string to reach
                // ReceiveScriptMessage unchanged.
                _ = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var body = Encoding.UTF8.GetBytes("<html><body><p>Signed in</p><script>jsBridge.invokeAction('{\"accessToken\":\"a\"}');</script></body></html>");
                    context.Response.ContentType = "text/html";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on
                // whichever thread raises ReceiveScriptMessage.
                var received = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                // The handler is attached and the renderer created on the main thread before
                // Source is set, so both are in place when loading starts and the page's call can
                // be received.
                var webView = await Device.InvokeOnMainThreadAsync(() =>
                {
                    var view = new SPWebView();
                    view.ReceiveScriptMessage += message => received.TrySetResult(message);
                    Renderers.Create(view);
                    view.Source = $"http://127.0.0.1:{port}/done";
                    return view;
                });

                // WhenAny with a 20-second delay: if the message never comes, done is the delay
                // task and the next assertion fails instead of the test hanging.
                var done = await Task.WhenAny(received.Task, Task.Delay(TimeSpan.FromSeconds(20)));
                Assert.Same(received.Task, done);
                Assert.Equal("{\"accessToken\":\"a\"}", received.Task.Result);
                // The listener's root prefix also serves /done, so the current URL is expected to
                // be the Source as it was set.
                Assert.Equal($"http://127.0.0.1:{port}/done", await webView.GetCurrentUrl());
            }
            finally
            {
                // The listener is stopped in finally so that the port is freed even when an
                // assertion fails.
                listener.Stop();
            }
        }
    }

    /// <summary>
    /// The Android head's push jobs, through the launcher and the text screen; apart from the
    /// tests above, which share one launch.
    /// </summary>
    public class AndroidPushJobTests
    {
        /// <summary>
        /// Jobs A2 and A3: after the sign-in the phone registers for pushes with the user's tags,
        /// again on a new token; a push in the background is posted, and its tap brings the app
        /// back on the message it is about.
        /// </summary>
        [Fact]
        public void APushRegistersWithTheUsersTagsAndItsTapOpensItsMessage()
        {
            // Disposing the AppUser sends quit to the screen and kills the portal process.
            using var user = new AppUser();
            user.SignIn();
            user.WaitFor("Altersguthaben");
            // Both tokens are sent one after the other; T2 is printed only if the app registers
            // again, with the same tags, when the token changes.
            foreach (var token in new[] { "T1", "T2" })
            {
                user.Send("token " + token);
                WaitForOutput(user, $"registered {token}, tags: user:anna.muster, language:D");
            }

            // The app is sent home first, so the push arrives in the background and is printed as
            // a posted notification; open 1 then acts on that printed entry.
            user.Send("home");
            user.Send("push title=Postfach message=Neue Nachricht actiondata.type=MessageExchange actiondata.id=402");
            WaitForOutput(user, "] Postfach: Neue Nachricht");
            user.Send("open 1");
            user.WaitFor("Der Einkauf ist nun verbucht");
        }

        /// <summary>
        /// Searches all of Output rather than Screen, because a line printed before a later screen
        /// redraw is no longer part of Screen. It polls every 100 ms for up to 30 seconds and fails
        /// with everything printed so far.
        /// </summary>
        private static void WaitForOutput(AppUser user, string text)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!user.Output.Contains(text))
            {
                Assert.True(DateTime.UtcNow < until, $"The device does not print \"{text}\":\n{user.Output}");
                Thread.Sleep(100);
            }
        }
    }
}
