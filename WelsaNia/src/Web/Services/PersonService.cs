/*
 * Fetches employment data (one Anstellung or the list) from the server's person endpoints through
 * the shared WebClient. Each report method makes two calls. It first gets a FileContent whose Id
 * names a stored file, then loads that file's bytes through ResourceService.GetResourceFile and
 * sets them as Contents before returning. Both report overloads share one route: one uses GET, and
 * the other POSTs form input.
 */
using NorbeRio;
using WelsaNia.Extensions;
using WelsaNia.Resources;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace WelsaNia.Web.Services
{
	public class PersonService
	{
		private readonly WebClient _webClient;
		private string _personControllerPath =>  "/api/Person";

		public PersonService(WebClient webclient)
		{
			_webClient = webclient;
		}

		public async Task<IEnumerable<Anstellung>> GetAnstellungen(CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_personControllerPath}";
			return await _webClient.GetAsync<IEnumerable<Anstellung>>(requestUri, cancellationToken);
		}

		public async Task<Anstellung> GetAnstellung(int anstid, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_personControllerPath}/{anstid}";
			return await _webClient.GetAsync<Anstellung>(requestUri, cancellationToken);
		}

		public async Task<FileContent> GetReport(int anstid, string reportName, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_personControllerPath}/{anstid}/report/{reportName}";

			// This first response supplies the file's metadata and Id; Contents is filled only by
			// the second request. A failure in either request ends the call without a result.
			FileContent output = await _webClient.GetAsync<FileContent>(requestUri, cancellationToken);
			output.Contents = await _webClient.ResourceService.GetResourceFile(output.Id);

			return output;
		}

		public async Task<FileContent> GetReport(int anstid, string reportName, DataForm input, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_personControllerPath}/{anstid}/report/{reportName}";

			// The form is serialized by GetPostContent with both flags true, the same call
			// SettingsService uses for wizard steps.
			FileContent output = await _webClient.PostAsync<FileContent>(requestUri, input.GetPostContent(true, true), default);
			output.Contents = await _webClient.ResourceService.GetResourceFile(output.Id);

			return output;
		}

		public async Task<DataGrid> GetKonto(int anstid, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_personControllerPath}/{anstid}/Konto";
			return await _webClient.GetAsync<DataGrid>(requestUri, cancellationToken);
		}

		public async Task<IEnumerable<TimelineItem>> GetTimelineItems(int anstid, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_personControllerPath}/{anstid}/timelineitems";
			return await _webClient.GetAsync<IEnumerable<TimelineItem>>(requestUri, cancellationToken);
		}
	}
}
