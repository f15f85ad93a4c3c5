/*
 * Wraps the server's BusinessCase controller as a step-by-step wizard client. Start opens a
 * wizard, and the later calls name it by wizardId. Every call builds its URL from
 * Constants.Current.BaseUrl plus the controller path and sends it through the injected WebClient,
 * so BaseUrl must be set before any call. The methods that return a BusinessCaseEditor all apply
 * the same version check to the result. The calls that carry a form post the DataForm through
 * GetPostContent(true, true).
 */
using Newtonsoft.Json;
using NorbeRio.BusinessCase;
using NorbeRio.VBScript;
using WelsaNia.Extensions;
using WelsaNia.Resources;
using WelsaNia.Tools;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelsaNia.Web.Services
{
    public class BusinessCaseService
    {

        /// <summary>
        /// HTTP client supplied by the constructor; every request and resource download in this
        /// class goes through it.
        /// </summary>
        private readonly WebClient _webClient;

        /// <summary>
        /// Each route below is appended to this path, e.g. Start(12, "X") requests BaseUrl +
        /// "/api/BusinessCase/start/12/X".
        /// </summary>
        private string _businessCaseControllerPath => "/api/BusinessCase";

        public BusinessCaseService(WebClient webclient)
        {
            _webClient = webclient;
        }

        public async Task<NorbeRio.BusinessCase.BusinessCaseEditor> Start(int anstid, string businessCaseName, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _businessCaseControllerPath + $"/start/{anstid}/{businessCaseName}";

            var businessCaseEditor = await _webClient.GetAsync<BusinessCaseEditor>(url, cancellationToken);

            // When AppVersion does not report the server as newer than SP6_6_2_14057, CanNext is
            // overwritten with true whatever the response held; otherwise the server's value is
            // kept.
            if (!await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14057)) {
                businessCaseEditor.CanNext = true;
            }

            return businessCaseEditor;
        }

        public async Task<NorbeRio.BusinessCase.BusinessCaseEditor> Get(int wizardId, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _businessCaseControllerPath + $"/{wizardId}";

            var businessCaseEditor = await _webClient.GetAsync<BusinessCaseEditor>(url, cancellationToken);

            if (!await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14057))
            {
                businessCaseEditor.CanNext = true;
            }

            return businessCaseEditor;
        }

        /// <summary>
        /// Sends the whole form when the field named by dataFieldName changes, along with the given
        /// nonce, and returns the server's nonce and script result as a tuple. A null response
        /// yields (null, null) because of the null-conditional reads.
        /// </summary>
        public async Task<(string nonce, VBScriptOnChangedResult OnChangeResult)> OnChange(
            string dataFieldName, 
            string nonce, 
            int wizardId, 
            NorbeRio.DataForm dataForm, 
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _businessCaseControllerPath + $"/onchange/{dataFieldName}/{nonce}/{wizardId}";
                    
            // The response is read into the private OnChangeResult shape, not an editor, so no
            // CanNext adjustment applies here.
            var response = await _webClient.PostAsync<OnChangeResult>(url, dataForm.GetPostContent(true, true), cancellationToken);

            return (response?.nonce, response?.onChangedResult);
        }
        public async Task<NorbeRio.BusinessCase.BusinessCaseEditor> Edit(
            int wizardId,
            NorbeRio.DataForm dataForm, 
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _businessCaseControllerPath + $"/edit/{wizardId}";

            var businessCaseEditor = await _webClient.PostAsync<BusinessCaseEditor>(url, dataForm.GetPostContent(true, true), cancellationToken);

            if (!await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14057))
            {
                businessCaseEditor.CanNext = true;
            }

            return businessCaseEditor;
        }
        /// <summary>
        /// backToStep is always sent in the query, so the default goes out as "?backToStep=-1";
        /// e.g. Back(7, 2) requests ".../back/7?backToStep=2".
        /// </summary>
        public async Task<BusinessCaseEditor> Back(
            int wizardId,
            int backToStep = -1,
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _businessCaseControllerPath + $"/back/{wizardId}?backToStep={backToStep}";

            var businessCaseEditor = await _webClient.GetAsync<BusinessCaseEditor>(url, cancellationToken);

            if (!await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14057))
            {
                businessCaseEditor.CanNext = true;
            }

            return businessCaseEditor;
        }
        public async Task<BusinessCaseEditor> Book(
            int wizardId,
            NorbeRio.DataForm dataForm, 
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _businessCaseControllerPath + $"/book/{wizardId}";

            var businessCaseEditor = await _webClient.PostAsync<BusinessCaseEditor>(url, dataForm.GetPostContent(true, true), cancellationToken);

            if (!await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14057))
            {
                businessCaseEditor.CanNext = true;
            }

            return businessCaseEditor;
        }
        public async Task<BusinessCaseEditor> Save(
            int wizardId,
            NorbeRio.DataForm dataForm, 
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _businessCaseControllerPath + $"/save/{wizardId}";

            var businessCaseEditor = await _webClient.PostAsync<BusinessCaseEditor>(url, dataForm.GetPostContent(true, true), cancellationToken);

            if (!await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14057))
            {
                businessCaseEditor.CanNext = true;
            }

            return businessCaseEditor;
        }

        /// <summary>
        /// Posts with no body (null content) yet still returns an editor with the same CanNext
        /// adjustment.
        /// </summary>
        public async Task<BusinessCaseEditor> Delete(
            int wizardId,  
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _businessCaseControllerPath + $"/delete/{wizardId}";

            var businessCaseEditor = await _webClient.PostAsync<BusinessCaseEditor>(url, null, cancellationToken);

            if (!await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14057))
            {
                businessCaseEditor.CanNext = true;
            }

            return businessCaseEditor;
        }
        /// <summary>
        /// Takes two requests: a GET returns the file's metadata, then Contents is replaced by what
        /// ResourceService loads for fileContent.Id. With no try/catch, a failure in either step
        /// reaches the caller.
        /// </summary>
        public async Task<NorbeRio.FileContent> Download(
            int wizardId,
            Guid fileId,
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _businessCaseControllerPath + $"/download/{wizardId}/{fileId}";

            var fileContent = await _webClient.GetAsync<NorbeRio.FileContent>(url, cancellationToken);
            fileContent.Contents = await _webClient.ResourceService.GetResourceFile(fileContent.Id);

            return fileContent;
        }
        /// <summary>
        /// Same two-step fetch as Download, but the file is addressed by an integer storageFileId
        /// on the formfile route.
        /// </summary>
        public async Task<NorbeRio.FileContent> GetFormFile(
            int wizardId,
            int storageFileId,
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _businessCaseControllerPath + $"/formfile/{wizardId}/{storageFileId}";
            
            var fileContent = await _webClient.GetAsync<NorbeRio.FileContent>(url, cancellationToken);
            fileContent.Contents = await _webClient.ResourceService.GetResourceFile(fileContent.Id);
            
            return fileContent;
        }

        /// <summary>
        /// Private shape the onchange response is deserialized into; only OnChange uses it.
        /// </summary>
        private class OnChangeResult
        {
            public string nonce { get; set; }
            public VBScriptOnChangedResult onChangedResult { get; set; }

        }
    }
}
