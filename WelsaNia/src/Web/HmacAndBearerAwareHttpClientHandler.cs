using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using WelsaNia.Tools;

namespace WelsaNia.Web
{
    /// <summary>
    /// Handler under every HTTP request of the app (WebClient, SignalR, images): it sends the
    /// stored access token as "Authorization: Bearer" and, when custom cookies are stored, adds
    /// them to its cookie container for the request address. The app holds no HMAC key, so no
    /// HMAC header is sent. A request that already carries an Authorization header keeps it.
    /// </summary>
    public class HmacAndBearerAwareHttpClientHandler : HttpClientHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Headers.Authorization == null)
            {
                var accessToken = await SecureStorage.GetAsync<string>("AccessToken");
                if (!string.IsNullOrEmpty(accessToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                }
            }

            var customCookies = CookieManager.CustomCookies;
            if (UseCookies && customCookies.Count > 0 && request.RequestUri != null)
            {
                foreach (var cookie in customCookies)
                {
                    try
                    {
                        CookieContainer.Add(request.RequestUri, new Cookie(cookie.Key, cookie.Value));
                    }
                    catch (CookieException)
                    {
                        // A value that is no valid cookie (e.g. one holding a comma) is left out
                        // rather than failing every request.
                    }
                }
            }

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
