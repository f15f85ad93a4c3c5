/*
 * Lists storage files and loads one file's content through the shared WebClient, using the
 * storage-file endpoints under Constants.Current.BaseUrl.
 */
using NorbeRio;
using WelsaNia.Resources;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using NorbeRio.Resource;
using NorbeRio.StorageFile;

namespace WelsaNia.Web.Services
{
	public class StorageFileService
	{
		private readonly WebClient _webClient;
		private string _storageFileControllerPath => "/api/StorageFile";

		public StorageFileService(WebClient webclient)
		{
			_webClient = webclient;
		}

		public async Task<IEnumerable<StorageFileDisplay>> GetStorageFiles(CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_storageFileControllerPath}";
			return await _webClient.GetAsync<IEnumerable<StorageFileDisplay>>(requestUri, cancellationToken);
		}

		public async Task<FileContent> GetStorageFileContent(int id, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_storageFileControllerPath}/{id}/content";

			// The content route returns a FileContent whose Id is then used to download the bytes
			// through ResourceService.GetResourceFile. Each file therefore takes two requests, and
			// Contents holds the bytes from the second.
			FileContent output = await _webClient.GetAsync<FileContent>(requestUri, cancellationToken);
			output.Contents = await _webClient.ResourceService.GetResourceFile(output.Id);

			return output;
		}
	}
}
