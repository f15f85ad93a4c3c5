/*
 * Client for the server's Mobile controller. It covers app settings from the demo host, the server
 * version, device tags, device registration, the maintenance window and session sign-out. Most
 * calls use Constants.Current.BaseUrl, but GetAppSettings goes to Constants.DemoUrl.
 * GetAppSettings and GetMaintenanceWindow both catch every exception and return a fallback instead
 * of throwing.
 */
using Newtonsoft.Json;
using NorbeRio;
using NorbeRio.Maintenance;
using WelsaNia.Extensions;
using WelsaNia.Resources;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelsaNia.Web.Services
{
    public class MobileService
    {

        private readonly WebClient _webClient;

        private string _mobileControllerPath => "/api/Mobile";

        public MobileService(WebClient webclient)
        {
            _webClient = webclient;
        }

        public async Task<IDictionary<string, object>> GetAppSettings()
        {
            // The token cancels itself after 10 seconds, which bounds the request; no token can be
            // passed in.
            var cancellationToken = new CancellationTokenSource(System.TimeSpan.FromSeconds(10)).Token;

            try 
            {
                // Built from Constants.Current, e.g.
                // ".../api/Mobile/demo/appsettings/{AppIdentifier}?language=en".
                string url = Constants.DemoUrl + _mobileControllerPath + "/demo/appsettings/" + Constants.Current.AppIdentifier + "?language=" + Constants.Current.Language;
                return await _webClient.GetAsync<IDictionary<string, object>>(url, cancellationToken);
            } catch 
            {
                // Any failure, the 10-second timeout included, yields null, so callers must handle
                // a missing settings dictionary.
                return null;
            }
        }

        public async Task<string> GetVersion(CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _mobileControllerPath + "/version";

            return await _webClient.GetAsync<string>(url, cancellationToken);
        }

        public async Task<List<string>> GetDeviceTags(
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _mobileControllerPath + "/getdevicetags";

            return await _webClient.GetAsync<List<string>>(url, cancellationToken);
        }

        public async Task AddOrUpdateDevice(DeviceInfo device, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _mobileControllerPath + "/addorupdatedevice";

            // Device info is sent as a Json.NET string body.
            var postContent = new StringContent(JsonConvert.SerializeObject(device));

            await _webClient.PostAsync(url, postContent, cancellationToken);
        }

        public async Task<MaintenanceWindow> GetMaintenanceWindow(CancellationToken cancellationToken = default)
        {
            try
            {
                string url = Constants.Current.BaseUrl + _mobileControllerPath + "/maintenancewindow";

                return await _webClient.GetAsync<MaintenanceWindow>(url, cancellationToken);
            }
            catch
            {
                // Any failure returns a MaintenanceWindow with default values instead of an
                // exception.
                return new MaintenanceWindow();
            }
        }

        public async Task SignOutSession(CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _mobileControllerPath  + "/signout-session";

            await _webClient.PostAsync(url, null, cancellationToken);
        }
    }
}
