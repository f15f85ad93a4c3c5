/*
 * Sends form field changes and data grid exports to the /api/Form endpoints on the configured
 * server, through the WebClient given at construction. OnChange posts the form content along with
 * the caller's nonce and returns the server's nonce together with the script result. ExcelExport
 * first fetches the export's file metadata, then loads the file bytes from the resource service by
 * that metadata's id.
 */
using Newtonsoft.Json;
using NorbeRio.VBScript;
using WelsaNia.Extensions;
using WelsaNia.Resources;
using System;
using System.Net.Cache;
using System.Threading;
using System.Threading.Tasks;

namespace WelsaNia.Web.Services
{
    public class FormService
    {

        private readonly WebClient _webClient;

        private string _formControllerPath => "/api/Form";

        public FormService(WebClient webclient)
        {
            _webClient = webclient;
        }

        public async Task<(string nonce, VBScriptOnChangedResult OnChangeResult)> OnChange(
            int? anstid,
            string dataFieldName,
            NorbeRio.DataForm dataForm,
            string nonce,
            CancellationToken cancellationToken = default)
        {
            // The stid and agid parameters are always sent empty; only anstId identifies the
            // record, and it is empty as well when null.
            string url = Constants.Current.BaseUrl + _formControllerPath + $"/onchange/{dataFieldName}/{nonce}/?stid=&agid=&anstId={anstid}";

            var response = await _webClient.PostAsync<OnChangeResult>(url, dataForm.GetPostContent(true, true), cancellationToken);

            // An empty response yields a pair of nulls rather than an exception.
            return (response?.nonce, response?.onChangedResult);
        }

        public async Task<NorbeRio.FileContent> ExcelExport(
            Guid dataGridDisplayId,
            CancellationToken cancellationToken = default)
        {
            // The Guid is formatted into the path in its default hyphenated form.
            string url = Constants.Current.BaseUrl + _formControllerPath + $"/export/datagrid/{dataGridDisplayId}";

            var fileContent = await _webClient.GetAsync<NorbeRio.FileContent>(url, cancellationToken);
            // Fetches the file bytes separately, by the id that the export metadata returned.
            fileContent.Contents = await _webClient.ResourceService.GetResourceFile(fileContent.Id);
       
            return fileContent;
        }

        /// <summary>
        /// Private shape of the onchange response, whose lowercase property names follow the
        /// server's JSON fields.
        /// </summary>
        private class OnChangeResult
        {
            public string nonce { get; set; }
            public VBScriptOnChangedResult onChangedResult { get; set; }

        }
    }
}
