/*
 * Reads from the server's resource endpoints via the shared WebClient: text content by id and
 * language, and stored files by Guid. Other services call GetResourceFile to fill
 * FileContent.Contents after they fetch file metadata.
 */
using NorbeRio;
using WelsaNia.Resources;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System;
using NorbeRio.Resource;

namespace WelsaNia.Web.Services
{
	public class ResourceService
	{
		private readonly WebClient _webClient;
		private string _resourceControllerPath => "/api/resource";

		public ResourceService(WebClient webclient)
		{
			_webClient = webclient;
		}

		public async Task<ResourceContent> GetResourceContent(int id, string language, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_resourceControllerPath}/{id}/{language}";
			return await _webClient.GetAsync<ResourceContent>(requestUri, cancellationToken);
		}

		public async Task<byte[]> GetResourceFile(Guid fileId, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_resourceControllerPath}/file/{fileId}";
			// Both file methods use the same /file/{fileId} route. They differ only in how the
			// response is read: raw bytes here, and a FileContent object in
			// GetResourceFileContent.
			return await _webClient.GetAsync<byte[]>(requestUri, cancellationToken);
		}

		public async Task<FileContent> GetResourceFileContent(Guid fileId, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_resourceControllerPath}/file/{fileId}";
			return await _webClient.GetAsync<FileContent>(requestUri, cancellationToken);
		}
	}
}
