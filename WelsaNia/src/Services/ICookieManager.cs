/*
 * Declares setting, clearing and reading cookies asynchronously, with reads keyed by URL.
 */
using System.Threading.Tasks;

namespace WelsaNia.Services
{
    public interface ICookieManager
    {
        Task SetCookieAsync(string name, string value, string domain);

        Task ClearAllCookiesAsync();

        Task<string> GetCookiesAsync(string url);
    }
}
