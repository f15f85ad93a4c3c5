/*
 * Client for the server's DocumentTransfer controller: it loads a dashboard, validates and sends a
 * SendDocumentTransfer, fetches a transfer's original or signed document by id, and deletes a
 * transfer. URLs start at Constants.Current.BaseUrl plus the fixed controller path, and all
 * traffic goes through the injected WebClient. Validation and sending post the same JSON body to
 * separate routes.
 */
using Newtonsoft.Json;
using NorbeRio;
using NorbeRio.DocumentTransfer;
using WelsaNia.Resources;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelsaNia.Web.Services
{
    public class DocumentTransferService
    {
        private readonly WebClient _webClient;

        private string _documentTransferControllerPath => "/api/DocumentTransfer";

        public DocumentTransferService(WebClient webclient)
        {
            _webClient = webclient;
        }

        public async Task<DocumentTransferDashboard> GetDashboard(
            CancellationToken cancellationToken = default
        )
        {
            string url = Constants.Current.BaseUrl + _documentTransferControllerPath + "/dashboard";

            return await _webClient.GetAsync<DocumentTransferDashboard>(url, cancellationToken);
        }
        /// <summary>
        /// Serializes the transfer with Json.NET into a StringContent and posts it; no result is
        /// read or returned here.
        /// </summary>
        public async Task ValidateSend(SendDocumentTransfer sendDocumentTransfer, CancellationToken cancellationToken = default)
        {
            string uri = Constants.Current.BaseUrl + _documentTransferControllerPath + "/validate-send";

            var postContent = new StringContent(JsonConvert.SerializeObject(sendDocumentTransfer));

            await _webClient.PostAsync(uri, postContent, cancellationToken);
        }
        /// <summary>
        /// Same body as ValidateSend, posted to the send route.
        /// </summary>
        public async Task Send(SendDocumentTransfer sendDocumentTransfer, CancellationToken cancellationToken = default)
        {
            string uri = Constants.Current.BaseUrl + _documentTransferControllerPath + "/send";

            var postContent = new StringContent(JsonConvert.SerializeObject(sendDocumentTransfer));

            await _webClient.PostAsync(uri, postContent, cancellationToken);
        }
        /// <summary>
        /// The FileContent is returned as received, with no second request for its contents.
        /// </summary>
        public async Task<FileContent> GetOriginalDocument(int id, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _documentTransferControllerPath + $"/{id}/original-document";

            return await _webClient.GetAsync<FileContent>(url, cancellationToken);
        }
        public async Task<FileContent> GetSignedDocument(int id, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _documentTransferControllerPath + $"/{id}/signed-document";

            return await _webClient.GetAsync<FileContent>(url, cancellationToken);
        }
        /// <summary>
        /// Issues an HTTP DELETE on the transfer's own route, e.g. id 5 gives
        /// ".../api/DocumentTransfer/5".
        /// </summary>
        public async Task DeleteDocumentTransfer(int id, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _documentTransferControllerPath + $"/{id}";

            await _webClient.DeleteAsync(url, cancellationToken);
        }
    }
}
