/*
 * Keeps one static SignalR connection to the server's "/hubs/event" hub and raises OnNotify for
 * each "notify" message. Start builds the connection only when none exists, then runs Connect on a
 * background task without awaiting it. Connect starts the connection, or calls Start again when it
 * has been cleared. After a close or a failed start the connection is set to null, and Connect
 * runs again 30 seconds later, which rebuilds it.
 */
using System;
using System.Net.WebSockets;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections;
using CommunityToolkit.Mvvm.Input;

using NorbeRio.SignalR;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.Extensions.DependencyInjection;
using WelsaNia.Resources;
using CommunityToolkit.Mvvm.DependencyInjection;
using WelsaNia.Tools;

namespace WelsaNia.Web.SignalR
{
    public static class SignalRClient
    {
        public delegate void Notify_EventHandler(EventType eventType);

        /// <summary>
        /// Start of the current 30-second window of token requests; together with
        /// tryToConnectCounter it limits unauthenticated connection attempts.
        /// </summary>
        private static DateTime? tryToConnect;
        private static int tryToConnectCounter;

        public static event Notify_EventHandler OnNotify;

        private static HubConnection connection;

        public static void Start()
        {
            if (connection != null) return;
        
            connection = new HubConnectionBuilder()
            .WithUrl(Constants.Current.BaseUrl + "/hubs/event", opt =>
            {
                opt.AccessTokenProvider = async () =>
                {
                    // A request more than 30 seconds after the window began opens a new window
                    // with the counter at 0; otherwise the counter grows. The window does not
                    // slide: requests at 0, 5, 10, 15 and 20 seconds give counts 0 to 4.
                    if (!tryToConnect.HasValue || (DateTime.Now - tryToConnect.Value).TotalSeconds > 30)
                    {
                        tryToConnect = DateTime.Now;
                        tryToConnectCounter = 0;
                    }
                    else
                    {
                        tryToConnectCounter++;
                    }

                    // If the app is not authenticated, the fifth token request in one window
                    // (counter 4) disposes the connection and supplies no token.
                    if (!App.Current.IsAuthenticated && tryToConnectCounter > 3)
                    {
                        await connection.DisposeAsync();
                        return null;
                    }
 
                    // The token is read from secure storage under "AccessToken" on every request.
                    return await SecureStorage.GetAsync<string>("AccessToken");
                };

                opt.Transports = HttpTransportType.WebSockets | HttpTransportType.LongPolling;

                // One handler instance is returned for every factory call, and WebSocket cookies
                // come from its CookieContainer, so both transports share the same cookies.
                var handler = new HmacAndBearerAwareHttpClientHandler();

                opt.HttpMessageHandlerFactory = (message) =>
                {
                    return handler;
                };

                opt.WebSocketConfiguration = (conf) =>
                {
                    conf.Cookies = handler.CookieContainer;
                };
            })
            .Build();

            connection.Closed += async (exception) =>
            {
                // The connection is cleared first, so the later Connect finds null and builds a
                // new one through Start.
                connection = null;

                await Task.Delay((int)TimeSpan.FromSeconds(30).TotalMilliseconds)
                .ContinueWith(async (Task) => { await Connect(); });
            };

            connection.On<EventType>("notify", (eventType) =>
            {
                OnNotify?.Invoke(eventType);
            });

            Task.Factory.StartNew(async () => { await Connect(); });
        }
        
        private static async Task Connect()
        {
            try
            {
                if (connection != null)
                {
                    await connection.StartAsync();
                }
                else
                {
                    SignalRClient.Start();
                }
            }
            catch (Exception ex)
            {
                // The error is reported to App Center, and the connection is dropped before the
                // 30-second retry.
                Crashes.TrackError(ex);
                connection = null;

                await Task.Delay((int)TimeSpan.FromSeconds(30).TotalMilliseconds)
                .ContinueWith(async (Task) => { await Connect(); });
            }
        }
    }
}
