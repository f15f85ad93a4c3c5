using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using WelsaNia.Web;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// The handler under every request of the app sends the stored access token.
    /// </summary>
    public class WebHandlerTests
    {
        public WebHandlerTests()
        {
            // SecureStorage asks Device.RuntimePlatform, which needs platform services; the store
            // itself lives in a file of the app data folder, kept apart for the tests.
            if (Environment.GetEnvironmentVariable("APP_DATA_DIRECTORY") == null)
                Environment.SetEnvironmentVariable("APP_DATA_DIRECTORY", Path.Combine(Path.GetTempPath(), "WelsaNia.Tests." + Guid.NewGuid().ToString("N")));
            try
            {
                _ = Device.PlatformServices;
            }
            catch (InvalidOperationException)
            {
                Device.PlatformServices = new AndroidPlatformServices();
            }
        }

        [Fact]
        public async Task HandlerSendsTheStoredAccessTokenAsBearer()
        {
            await Tools.SecureStorage.SetAsync("AccessToken", "token-123");
            try
            {
                Assert.Equal("Bearer token-123", await SendAndReadAuthorization());
            }
            finally
            {
                Tools.SecureStorage.Remove("AccessToken");
            }
        }

        /// <summary>
        /// Sends one GET through the handler to a listener on 127.0.0.1 and returns the
        /// Authorization header the listener received.
        /// </summary>
        private static async Task<string> SendAndReadAuthorization()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            var received = Task.Run(async () =>
            {
                var context = await server.GetContextAsync();
                var authorization = context.Request.Headers["Authorization"];
                context.Response.StatusCode = 200;
                context.Response.Close();
                return authorization;
            });

            using var client = new HttpClient(new HmacAndBearerAwareHttpClientHandler());
            var response = await client.GetAsync($"http://127.0.0.1:{port}/api/Identity/ping");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await received;
        }

        private class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        }
    }
}
