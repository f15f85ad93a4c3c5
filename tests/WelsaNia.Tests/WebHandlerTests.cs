using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using DeviceStandIn;
using WelsaNia.Web;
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
            // SecureStorage asks Device.RuntimePlatform, which needs the headless platform; the
            // store itself lives in a file of the app data folder, kept apart for the tests.
            if (Environment.GetEnvironmentVariable("APP_DATA_DIRECTORY") == null)
                Environment.SetEnvironmentVariable("APP_DATA_DIRECTORY", Path.Combine(Path.GetTempPath(), "WelsaNia.Tests." + Guid.NewGuid().ToString("N")));
            HeadlessForms.Init();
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
    }
}
