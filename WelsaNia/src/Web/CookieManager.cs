using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WelsaNia.Resources;
using WelsaNia.Services;
using Xamarin.Forms;
using SecureStorage = WelsaNia.Tools.SecureStorage;

namespace WelsaNia.Web
{
    /// <summary>
    /// Carries the custom cookies (the names listed in Constants.CustomCookies, e.g. those a
    /// custom login sets) between the web view's cookie store and the app: saved from the web
    /// view after a sign-in, stored in SecureStorage under the name "CustomCookies", loaded back
    /// into the web view before it opens a page, and added to HTTP requests by
    /// HmacAndBearerAwareHttpClientHandler.
    /// </summary>
    public static class CookieManager
    {
        private static ICookieManager PlatformCookieManager => DependencyService.Get<ICookieManager>();

        /// <summary>
        /// The stored custom cookies, name to value; empty when none are stored. Read from
        /// SecureStorage on every access, so removing the key drops them at once.
        /// </summary>
        public static Dictionary<string, string> CustomCookies
        {
            get
            {
                var json = SecureStorage.Get<string>(nameof(CustomCookies));
                return string.IsNullOrEmpty(json)
                    ? new Dictionary<string, string>()
                    : JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            }
        }

        /// <summary>
        /// Empties the web view's cookie store.
        /// </summary>
        public static async Task ClearCookiesAsync()
        {
            if (PlatformCookieManager != null)
                await PlatformCookieManager.ClearAllCookiesAsync();
        }

        /// <summary>
        /// Reads the web view's cookies for the url (BaseUrl when null), stores those named in
        /// Constants.CustomCookies, then clears the web view's store: from then on web views get
        /// the stored custom cookies only, through LoadCustomCookiesAsync.
        /// </summary>
        public static async Task SaveCustomCookiesAsync(string url)
        {
            var platformCookieManager = PlatformCookieManager;
            if (platformCookieManager == null)
                return;

            var names = Constants.Current.CustomCookies;
            if (names != null)
            {
                var cookieString = await platformCookieManager.GetCookiesAsync(url ?? Constants.Current.BaseUrl);
                var cookies = (cookieString ?? "")
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Trim().Split(new[] { '=' }, 2))
                    .Where(x => x.Length == 2 && names.Contains(x[0]))
                    .GroupBy(x => x[0])
                    .ToDictionary(x => x.Key, x => x.First()[1]);

                if (cookies.Count > 0)
                    await SecureStorage.SetAsync(nameof(CustomCookies), JsonConvert.SerializeObject(cookies));
                else
                    SecureStorage.Remove(nameof(CustomCookies));
            }

            await platformCookieManager.ClearAllCookiesAsync();
        }

        /// <summary>
        /// Puts the stored custom cookies into the web view's store for the url's host (and
        /// BaseUrl), so the next page the web view opens sends them.
        /// </summary>
        public static async Task LoadCustomCookiesAsync(string url = null)
        {
            var platformCookieManager = PlatformCookieManager;
            if (platformCookieManager == null)
                return;

            var host = Uri.TryCreate(url ?? Constants.Current.BaseUrl, UriKind.Absolute, out var uri) ? uri.Host : null;
            foreach (var cookie in CustomCookies)
            {
                await platformCookieManager.SetCookieAsync(cookie.Key, cookie.Value, host);
            }
        }
    }
}
