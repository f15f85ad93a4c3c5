/*
 * Sends the app's HTTP requests to the server and turns the answers into objects or exceptions.
 * Each Get, Post or Delete call builds a short-lived HttpClient over a WebClientHandler that
 * shares one cookie container per WebClient, reads the body, accepts 304 and maps other failures
 * through CustomHttpRequestException. On a 401 or 580 the handler calls RefreshToken, which posts
 * the stored refresh token under a static semaphore, stores the new token pair and lets the
 * handler resend the request once. Every service receives this instance, and the static Current is
 * replaced when the session base URL changes.
 */
using Microsoft.CSharp;
using Newtonsoft.Json;
using NorbeRio;
using NorbeRio.Identity;
using NorbeRio.Layout;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.ViewModel;
using WelsaNia.Web;
using WelsaNia.Web.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Web
{
    public class WebClient
    {
        /// <summary>
        /// Lives as long as this WebClient and is handed to every handler it creates, so cookies
        /// set by one response are sent with later requests even though each call uses a new
        /// HttpClient.
        /// </summary>
        private readonly CookieContainer _sharedCookieContainer;

        public WebClient()
        {
            _sharedCookieContainer = new CookieContainer();

            // The services are created once per WebClient, so replacing Current also yields new
            // service objects bound to the new instance.
            MobileService = new MobileService(this);
            LayoutService = new LayoutService(this);
            IdentityService = new IdentityService(this);
            NewsService = new NewsService(this);
            InsurantService = new PersonService(this);
            NotificationService = new NotificationService(this);
            StorageFileService = new StorageFileService(this);
            MessageExchangeService = new MessageExchangeService(this);
            DocumentTransferService = new DocumentTransferService(this);
            BusinessCaseService = new BusinessCaseService(this);
            FormService = new FormService(this);
            SettingsService = new SettingsService(this);
            ResourceService = new ResourceService(this);
        }

        /// <summary>
        /// Created at type load. InitializeWebClient and ConfigureSessionBaseUrl replace it;
        /// callers still holding the old instance keep its cookies and services.
        /// </summary>
        public static WebClient Current { get; private set; } = new WebClient();

        public void InitializeWebClient()
        {
            Current = new WebClient();
        }

        /// <summary>
        /// Builds a fresh client per request over a new WebClientHandler, and the callers dispose
        /// it right after the send. The base address is read from Constants.Current.BaseUrl at that
        /// moment, so a changed base URL applies to the next request. Bodies may be buffered up to
        /// Int32.MaxValue bytes, so large downloads such as byte[] results fit in memory, and a
        /// request gives up after 180 seconds.
        /// </summary>
        private HttpClient HttpWebClient()
        {
            var handler = new WebClientHandler(this, _sharedCookieContainer);

            var client = new HttpClient(handler)
            {
                BaseAddress = new Uri(Constants.Current.BaseUrl)
            };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.MaxResponseContentBufferSize = Int32.MaxValue;
            client.Timeout = TimeSpan.FromSeconds(180);
            return client;
        }

        /// <summary>
        /// Adds one automatic resend after a successful token refresh on top of the base handler's
        /// sending.
        /// </summary>
        internal class WebClientHandler : HmacAndBearerAwareHttpClientHandler
        {
            private readonly WebClient _webClient;
            /// <summary>
            /// Marker header put on a request that is being resent, so the second pass knows not to
            /// refresh again. It is removed before the request reaches the base handler.
            /// </summary>
            private const string RetryHeaderDummy = "RetryHeaderDummy";

            internal WebClientHandler(WebClient webClient, CookieContainer cookieContainer)
            {
                UseCookies = true;
                CookieContainer = cookieContainer;
                if (webClient == null) throw new ArgumentNullException("WebClient");
                _webClient = webClient;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var isRetry = request.Headers.Contains(RetryHeaderDummy);
                if (isRetry)
                    request.Headers.Remove(RetryHeaderDummy);

                var response = await base.SendAsync(request, cancellationToken);

                // Resends only when the status is 401 or 580, this pass is not already a resend,
                // no refresh request is running in the current async flow, and RefreshToken
                // reports success. Because && stops early, RefreshToken is called only when the
                // first three hold. Example: a 401 on the first pass refreshes and resends with
                // the marker, and a second 401 on the resend is returned to the caller as it is.
                if ((response.StatusCode == (HttpStatusCode)580
                    || response.StatusCode == HttpStatusCode.Unauthorized
                    )
                    && !isRetry
                    && !refreshInProgress.Value
                    && await _webClient.RefreshToken())
                {
                    request.Headers.Add(RetryHeaderDummy, RetryHeaderDummy);
                    // Sends the same request object through this method again, so the marker check
                    // at the top strips the header once more.
                    return await SendAsync(request, cancellationToken);
                }

                return response;
            }
        }

        #region FromServices

        public MobileService MobileService { get; private set; }
        public LayoutService LayoutService { get; private set; }
        public IdentityService IdentityService { get; private set; }
        public NewsService NewsService { get; private set; }
        public PersonService InsurantService { get; private set; }
        public NotificationService NotificationService { get; private set; }
        public StorageFileService StorageFileService { get; private set; }
        public MessageExchangeService MessageExchangeService { get; private set; }
        public DocumentTransferService DocumentTransferService { get; private set; }
        public BusinessCaseService BusinessCaseService { get; private set; }
        public FormService FormService { get; private set; }
        public SettingsService SettingsService { get; private set; }
        public ResourceService ResourceService { get; private set; }

        #endregion

        #region MethodCalls

        //die Get,Post und Delete Methoden sorgen dafür das die entsprechenden Requests an den (WebApi)Server gesendet werden.

        public async Task GetAsync(string requestUri, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Declared outside the try so the catch can pass on whatever was received.
            HttpResponseMessage response = null;
            string responseContent = null;

            try
            {
                using (var httpClient = HttpWebClient())
                {
                    // ResponseContentRead makes the call complete only after the body is buffered,
                    // which is why the content can still be read after the client is disposed.
                    response = await httpClient.GetAsync(requestUri, HttpCompletionOption.ResponseContentRead, cancellationToken);
                }

                if (response?.Content != null)
                {
                    responseContent = await response.Content.ReadAsStringAsync();
                }

                // 304 Not Modified counts as success. Any other non-2xx status throws here and is
                // turned into a custom exception by the catch.
                if (response.StatusCode != HttpStatusCode.NotModified)
                    response.EnsureSuccessStatusCode();

            }
            catch (Exception ex)
            {
                // Every exception, including cancellation and errors while reading the body,
                // leaves this method as the mapped exception.
                throw CustomHttpRequestException(ex, requestUri, response, responseContent);
            }
        }

        /// <summary>
        /// Like GetAsync, but the result depends on T: default(T) on 304, the response itself for
        /// HttpResponseMessage, the raw bytes for byte[], and otherwise the body deserialized with
        /// Json.NET.
        /// </summary>
        public async Task<T> GetAsync<T>(string requestUri, CancellationToken cancellationToken = default(CancellationToken))
        {
            HttpResponseMessage response = null;
            string responseContent = null;

            try
            {
                using (var httpClient = HttpWebClient())
                {
                    response = await httpClient.GetAsync(requestUri, HttpCompletionOption.ResponseContentRead, cancellationToken);
                }

                if (response?.Content != null)
                {
                    responseContent = await response.Content.ReadAsStringAsync();
                }

                if (response.StatusCode == HttpStatusCode.NotModified)
                    return default(T);
                else
                    response.EnsureSuccessStatusCode();

                if (typeof(T) == typeof(HttpResponseMessage))
                    return (T)Convert.ChangeType(response, typeof(T));

                // Reads the body a second time, now as bytes; this works because the content is
                // already buffered.
                if (typeof(T) == typeof(byte[]))
                    return (T)Convert.ChangeType(await response.Content.ReadAsByteArrayAsync(), typeof(T));

                // Removes the +02:00 and +01:00 offsets from any JSON string that ends in them.
                // For example, T10:00:00+02:00" becomes T10:00:00", so Json.NET reads the time as
                // written instead of converting it by the offset. Other offsets and a Z suffix are
                // left as they are.
                responseContent = responseContent.Replace("+02:00\"", "\"").Replace("+01:00\"", "\"");

                return JsonConvert.DeserializeObject<T>(responseContent);
            }
            catch (Exception ex)
            {
                throw CustomHttpRequestException(ex, requestUri, response, responseContent);
            }
        }

        /// <summary>
        /// Sends content as a POST, checks the status the same way as GetAsync and returns nothing.
        /// </summary>
        public async Task PostAsync(string requestUri, HttpContent content, CancellationToken cancellationToken = default(CancellationToken))
        {
            HttpResponseMessage response = null;
            string responseContent = null;

            // Overrides only the media type and keeps the other header parameters. Multipart
            // content is sent as multipart/form-data; everything else, such as a StringContent of
            // serialized JSON, is sent as application/json. Null content is passed on unchanged.
            if (content != null)
            {
                if (content is MultipartFormDataContent)
                {
                    content.Headers.ContentType.MediaType = "multipart/form-data";
                }
                else
                {
                    content.Headers.ContentType.MediaType = "application/json";
                }
            }

            try
            {
                using (var httpClient = HttpWebClient())
                {
                    response = await httpClient.PostAsync(requestUri, content, cancellationToken);
                }

                if (response?.Content != null)
                {
                    responseContent = await response.Content.ReadAsStringAsync();
                }

                if (response.StatusCode != HttpStatusCode.NotModified)
                    response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                throw CustomHttpRequestException(ex, requestUri, response, responseContent);
            }
        }

        /// <summary>
        /// Same as PostAsync, but deserializes the body into T after the same offset stripping.
        /// Unlike GetAsync&lt;T&gt; it has no HttpResponseMessage or byte[] branch, and a 304
        /// returns default(T).
        /// </summary>
        public async Task<T> PostAsync<T>(string requestUri, HttpContent content, CancellationToken cancellationToken = default(CancellationToken))
        {
            HttpResponseMessage response = null;
            string responseContent = null;

            if (content != null)
            {
                if (content is MultipartFormDataContent)
                {
                    content.Headers.ContentType.MediaType = "multipart/form-data";
                }
                else
                {
                    content.Headers.ContentType.MediaType = "application/json";
                }
            }

            try
            {
                using (var httpClient = HttpWebClient())
                {
                    response = await httpClient.PostAsync(requestUri, content, cancellationToken);
                }

                if (response?.Content != null)
                {
                    responseContent = await response.Content.ReadAsStringAsync();
                }

                if (response.StatusCode == HttpStatusCode.NotModified)
                    return default(T);
                else
                    response.EnsureSuccessStatusCode();

                responseContent = responseContent.Replace("+02:00\"", "\"").Replace("+01:00\"", "\"");

                return JsonConvert.DeserializeObject<T>(responseContent);
            }
            catch (Exception ex)
            {
                throw CustomHttpRequestException(ex, requestUri, response, responseContent);
            }
        }

        /// <summary>
        /// DELETE counterpart of the non-generic GetAsync: 304 is accepted and other failures are
        /// mapped.
        /// </summary>
        public async Task DeleteAsync(string requestUri, CancellationToken cancellationToken = default(CancellationToken))
        {
            HttpResponseMessage response = null;
            string responseContent = null;

            try
            {
                using (var httpClient = HttpWebClient())
                {
                    response = await httpClient.DeleteAsync(requestUri, cancellationToken);
                }

                if (response?.Content != null)
                {
                    responseContent = await response.Content.ReadAsStringAsync();
                }

                if (response.StatusCode != HttpStatusCode.NotModified)
                    response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                throw CustomHttpRequestException(ex, requestUri, response, responseContent);
            }
        }

        /// <summary>
        /// DELETE counterpart of GetAsync&lt;T&gt;, with the same choice of result by T.
        /// </summary>
        public async Task<T> DeleteAsync<T>(string requestUri, CancellationToken cancellationToken = default(CancellationToken))
        {
            HttpResponseMessage response = null;
            string responseContent = null;

            try
            {
                using (var httpClient = HttpWebClient())
                {
                    response = await httpClient.DeleteAsync(requestUri, cancellationToken);
                }

                if (response?.Content != null)
                {
                    responseContent = await response.Content.ReadAsStringAsync();
                }

                if (response.StatusCode == HttpStatusCode.NotModified)
                    return default(T);
                else
                    response.EnsureSuccessStatusCode();

                if (typeof(T) == typeof(HttpResponseMessage))
                    return (T)Convert.ChangeType(response, typeof(T));

                if (typeof(T) == typeof(byte[]))
                    return (T)Convert.ChangeType(await response.Content.ReadAsByteArrayAsync(), typeof(T));

                responseContent = responseContent.Replace("+02:00\"", "\"").Replace("+01:00\"", "\"");

                return JsonConvert.DeserializeObject<T>(responseContent);
            }
            catch (Exception ex)
            {
                throw CustomHttpRequestException(ex, requestUri, response, responseContent);
            }
        }

        /// <summary>
        /// A 400 response becomes a BadRequestException built from the response body, whatever
        /// exception was caught. Every other case, including one with no response at all, is
        /// wrapped together with the URL, the response and the body.
        /// </summary>
        private Exception CustomHttpRequestException(Exception ex, string requestUrl, HttpResponseMessage response, string responseContentString = null)
        {
            if (response != null && response.StatusCode == HttpStatusCode.BadRequest)
            {
                return new CustomExceptions.BadRequestException(new CustomExceptions.BadRequestResponse(responseContentString));
            }

            return new CustomExceptions.CustomHttpRequestException(ex, requestUrl, response, responseContentString);
        }

        #endregion

        //Token Verwaltung
        public async Task ConfigureTokens(string accessToken, string refreshToken)
        {
            // A null argument leaves the stored token of that kind unchanged, so the access token
            // can be updated alone.
            if (accessToken != null)
                await SecureStorage.SetAsync("AccessToken", accessToken);

            if (refreshToken != null)
                await SecureStorage.SetAsync("RefreshToken", refreshToken);
        }

        /// <summary>
        /// Switches the app to another server, in this order: set the new base URL first so the new
        /// WebClient and the re-initialized constants use it, store the ClearTokensOnStart marker,
        /// then replace Current, which brings a new cookie container and new services. The language
        /// is reset to "D" before the layout service is asked to load it.
        /// </summary>
        public async Task ConfigureSessionBaseUrl(string baseUrl)
        {
            Constants.Current.BaseUrl = baseUrl;

            await SecureStorage.SetAsync("ClearTokensOnStart", (object)true);
            Current = new WebClient();
            StringLocator.Sprache = "D";

            // Themes are read before the view models are cleaned up and the constants
            // re-initialized, then written back at the end, so any themes that were set survive
            // the re-initialization.
            var webTheme = Constants.Current.LayoutDescriptor?.Themes;

            ViewModelLocator.Cleanup();

            Constants.Current.Initialized = false;
            await Constants.Current.Initialize();

            // Uses the new Current, not this instance, which is no longer the static one.
            await Web.WebClient.Current.LayoutService.ChangeLanguage(Locales.StringLocator.Sprache, default);

            if (webTheme != null)
                Constants.Current.LayoutDescriptor.Themes = webTheme;
        }

        /// <summary>
        /// Resets the device's sign-in state and user info, and removes both tokens and the
        /// ClearTokensOnStart marker from secure storage.
        /// </summary>
        public void ClearTokens(bool refreshToken = true, bool accessToken = true)
        {
            App.Current.IsAuthenticatedOnDevice = false;
            App.Current.UserInfo = new UserInfo();

            SecureStorage.Remove("AccessToken");
            SecureStorage.Remove("RefreshToken");
            SecureStorage.Remove("ClearTokensOnStart");
        }

        //die Zahl der Versuche laufen mit
        private int refreshTokenFailed = 0;

        /// <summary>
        /// Static, so only one refresh runs at a time across all WebClient instances, while
        /// refreshTokenFailed is counted per instance.
        /// </summary>
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Set while the refresh request is sent, so the handler does not start a nested refresh.
        /// </summary>
        private static readonly AsyncLocal<bool> refreshInProgress = new AsyncLocal<bool>();

        /// <summary>
        /// Gets a new token pair from the server and reports whether the caller can resend with a
        /// valid token. Returns false when no refresh token is stored or the answer lacks either
        /// token. After repeated exceptions it also clears the tokens.
        /// </summary>
        public async Task<bool> RefreshToken()
        {
            // Read before waiting on the semaphore, so the comparison after acquiring it shows
            // whether another caller refreshed in the meantime. Example: two requests get 401
            // together; the first refreshes, and the second finds a changed access token and
            // returns true without sending a second refresh request.
            var currentAccessToken = await SecureStorage.GetAsync<string>("AccessToken");

            // Each return path below releases the semaphore itself, because no finally block does
            // it.
            await semaphoreSlim.WaitAsync();

            try
            {
                var newAccessToken = await SecureStorage.GetAsync<string>("AccessToken");

                if (currentAccessToken != newAccessToken)
                {
                    refreshTokenFailed = 0;
                    semaphoreSlim.Release();
                    return true;
                }

                var refreshToken = await SecureStorage.GetAsync<string>("RefreshToken");

                if (!string.IsNullOrEmpty(refreshToken))
                {
                    // The refresh request body is the current device description with the refresh
                    // token added.
                    DeviceInfo deviceInfo = await GetDeviceInfo();

                    deviceInfo.RefreshToken = refreshToken;

                    var stringContent = new StringContent(JsonConvert.SerializeObject(deviceInfo));

                    // This call goes through the same handler. If the refresh endpoint itself
                    // answers 401 or 580, the flag keeps the handler from calling RefreshToken
                    // again, and the response is thrown as an exception instead.
                    refreshInProgress.Value = true;
                    var responeValue = await PostAsync<JwtTokenResult>($"{Constants.Current.BaseUrl}/api/mobile/refreshtoken", stringContent);
                    refreshInProgress.Value = false;

                    if (!string.IsNullOrEmpty(responeValue.AccessToken) && !string.IsNullOrEmpty(responeValue.RefreshToken))
                    {
                        refreshTokenFailed = 0;
                        await ConfigureTokens(responeValue.AccessToken, responeValue.RefreshToken);

                        semaphoreSlim.Release();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the try counts as a failed attempt. The first three failures
                // raise the counter to 1, 2 and 3 and each try again. The fourth finds it at 3,
                // logs the error to App Center, clears the tokens and returns false, so at most
                // four refresh attempts are made in a row.
                if (refreshTokenFailed >= 3)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

                    ClearTokens();
                    refreshTokenFailed = 0;
                    semaphoreSlim.Release();
                    return false;
                }
                else
                {
                    refreshTokenFailed += 1;
                    // Released before the recursive call because the semaphore allows only one
                    // holder, and that call would otherwise wait forever.
                    semaphoreSlim.Release();
                    return await RefreshToken();
                }
            }

            // Reached when no refresh token is stored or the answer lacks a token. No tokens are
            // cleared in this case.
            semaphoreSlim.Release();
            return false;
        }

        /// <summary>
        /// Registers or updates this device with the server through MobileService, and skips it
        /// when no install id is available. Failures are only written to debug output.
        /// </summary>
        public async Task AddOrUpdateDevice()
        {
            if (await GetDeviceInfo() != null)
            {
                try
                {
                    // GetDeviceInfo runs again here; the install id is cached, so it builds a new
                    // object with the same id.
                    await MobileService.AddOrUpdateDevice(await GetDeviceInfo());
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Builds one form-data part whose part name and file name are wrapped in double quotes in
        /// the Content-Disposition header. The stream is read only when the content is sent, so it
        /// must stay open until then.
        /// </summary>
        public static StreamContent CreateFileContent(Stream stream, string name, string fileName, string contentType)
        {
            var fileContent = new StreamContent(stream);
            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "\"" + name + "\"",
                FileName = "\"" + fileName + "\"",
            };
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);

            return fileContent;
        }

      
        /// <summary>
        /// Cached App Center install id. It stays null, and is requested again on the next call,
        /// for as long as App Center returns none.
        /// </summary>
        private Guid? _installId;
        /// <summary>
        /// Describes this device for the server, or returns null when no install id is known.
        /// Language, platform and model are read fresh on each call, and LastUsedDate is in local
        /// time.
        /// </summary>
        private async Task<DeviceInfo> GetDeviceInfo()
        {
            if (!_installId.HasValue)
                _installId = await Microsoft.AppCenter.AppCenter.GetInstallIdAsync();

            if (!_installId.HasValue)
                return null;

            return new DeviceInfo()
            {
                InstallId = _installId.Value,
                Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
                OS = Xamarin.Essentials.DeviceInfo.Platform.ToString(),
                OSVersion = Xamarin.Essentials.DeviceInfo.VersionString,
                Manufacturer = Xamarin.Essentials.DeviceInfo.Manufacturer,
                Model = Xamarin.Essentials.DeviceInfo.Model,
                LastUsedDate = DateTime.Now,
                AppVersion = AppVersion.InstalledVersion,
            };
        }
    }
}
