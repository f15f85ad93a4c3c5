/*
 * Wraps the server's news endpoints. Each method builds an absolute URI from
 * Constants.Current.BaseUrl, the news path and a route suffix, then passes it to the shared
 * WebClient for a typed GET.
 */
using NorbeRio;
using WelsaNia.Resources;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace WelsaNia.Web.Services
{
	public class NewsService
	{
		private readonly WebClient _webClient;
		private string _newsControllerPath => "/api/News";

		public NewsService(WebClient webclient)
		{
			_webClient = webclient;
		}

		public async Task<IEnumerable<NorbeRio.News.StartPageNews>> GetStartPageNews(CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_newsControllerPath}/startpage";
			return await _webClient.GetAsync<IEnumerable<NorbeRio.News.StartPageNews>>(requestUri, cancellationToken);
		}

		public async Task<IEnumerable<NorbeRio.News.SecureAreaNews>> GetSecureAreaNews(int? stid, int? agid, int? anstid, CancellationToken cancellationToken = default)
		{
			// A null id becomes 0 in its path segment, so all three segments are always present.
			// For example, stid 5, agid null and anstid 2 give /securearea/5/0/2.
			string requestUri = $"{Constants.Current.BaseUrl}{_newsControllerPath}/securearea/{(stid != null ? stid.Value : 0)}/{(agid != null ? agid.Value : 0)}/{(anstid != null ? anstid.Value : 0)}";
			return await _webClient.GetAsync<IEnumerable<NorbeRio.News.SecureAreaNews>>(requestUri, cancellationToken);
		}
	}
}
