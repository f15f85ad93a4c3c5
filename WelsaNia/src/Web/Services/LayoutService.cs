/*
 * Client for the server's Layout controller. It supplies the settings dictionary, the web layout
 * descriptor and localized string bundles, and it can switch the language or send an error report.
 * Each URL starts at Constants.Current.BaseUrl plus "/api/Layout" and goes through the injected
 * WebClient.
 */
using Newtonsoft.Json;
using NorbeRio;
using NorbeRio.Layout;
using NorbeRio.Locales;
using WelsaNia.Resources;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelsaNia.Web.Services
{
    public class LayoutService
    {

        private readonly WebClient _webClient;

        private string _layoutControllerPath => "/api/Layout";

        public LayoutService(WebClient webclient)
        {
            _webClient = webclient;
        }

        public async Task<IDictionary<string, object>> GetSettings(
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _layoutControllerPath + "/settings";

            return await _webClient.GetAsync<IDictionary<string, object>>(url, cancellationToken);
        }

        public async Task<LayoutDescriptor> GetDescriptor(CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _layoutControllerPath + "/web/descriptor";

            return await _webClient.GetAsync<LayoutDescriptor>(url, cancellationToken);
        }

        public async Task<StringBundle[]> GetLocales(string language, long? version, CancellationToken cancellationToken = default)
        {
            // The query is added only when a version is given: GetLocales("de", 12) requests
            // ".../bundles/de?version=12", while a null version requests ".../bundles/de".
            string param = version.HasValue ? $"?version={version}" : "";
            string url = Constants.Current.BaseUrl + _layoutControllerPath + "/bundles/" + language + param;

            return await _webClient.GetAsync<StringBundle[]>(url, cancellationToken);
        }

        public async Task ChangeLanguage(string language, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _layoutControllerPath + "/changelanguage/" + language;

            // Posts with no body; the language travels only in the path.
            await _webClient.PostAsync(url, null);
        }

        public async Task SendErrorReport(string traceId, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _layoutControllerPath + "/error/sendreport";

            // The body is a hand-built JSON object with the single field traceId, e.g. traceId
            // "abc" gives { "traceId" : "abc" }.
            var content = new StringContent("{ \"traceId\" : \"" + traceId + "\" }");

            await _webClient.PostAsync(url, content);
        }
    }
}
