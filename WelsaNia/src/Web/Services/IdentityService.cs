/*
 * Client for the server's Identity controller: a ping, the current user's info and sign-out, each
 * routed from Constants.Current.BaseUrl through the injected WebClient.
 */
using Newtonsoft.Json;
using NorbeRio;
using NorbeRio.Identity;
using WelsaNia.Extensions;
using WelsaNia.Resources;
using WelsaNia.Tools;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelsaNia.Web.Services
{
    public class IdentityService
    {
        private readonly WebClient _webClient;

        private string _identityControllerPath => "/api/Identity";

        public IdentityService(WebClient webclient)
        {
            _webClient = webclient;
        }

        /// <summary>
        /// Sends a GET and ignores the response body; only completion or failure of the request
        /// matters.
        /// </summary>
        public async Task Ping(CancellationToken cancellationToken = default)
        {
            var url = Constants.Current.BaseUrl + _identityControllerPath + "/ping";

            await _webClient.GetAsync(url, cancellationToken);
        }

        public async Task<UserInfo> GetUserInfo(CancellationToken cancellationToken = default)
        {
            var url = Constants.Current.BaseUrl + _identityControllerPath + "/userinfo";

            var userInfo = await _webClient.GetAsync<UserInfo>(url, cancellationToken);

            // When the server is not reported newer than SP6_6_2_14057, HasEmail and HasMobile are
            // both forced to true, overriding the response.
            if (!await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14057))
            {
                userInfo.HasEmail = true;
                userInfo.HasMobile = true;
            }

            return userInfo;
        }

        public async Task SignOut(CancellationToken cancellationToken = default)
        {
            var url = Constants.Current.BaseUrl + _identityControllerPath + "/signout";

            // Posts with no body.
            await _webClient.PostAsync(url, null, cancellationToken);
        }
    }
}
