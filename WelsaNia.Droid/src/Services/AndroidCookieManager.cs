/*
 * Android implementation of the shared cookie service, exposed through a lazily created singleton.
 * It writes to, clears and reads the process-wide WebView CookieManager. Setting and clearing
 * finish synchronously. GetCookiesAsync reads on a pool thread.
 */
using Android.Webkit;
using WelsaNia.Resources;
using System;
using System.Threading.Tasks;

namespace WelsaNia.Droid.Services
{
    public class AndroidCookieManager : WelsaNia.Services.ICookieManager
    {
        static AndroidCookieManager current;
        public static AndroidCookieManager Current
        {
            get
            {
                if (current == null)
                {

                    current = new AndroidCookieManager();
                }

                return current;
            }
        }


        public Task SetCookieAsync(string name, string value, string domain)
        {
            if (!string.IsNullOrEmpty(domain))
            {
                var url = "https://" + domain;
                if (Uri.TryCreate(url, UriKind.Absolute, out var nativeCookieURL))
                {
                    CookieManager.Instance.SetCookie(url, name + "=" + value);
                }
            }
            CookieManager.Instance.SetCookie(Constants.Current.BaseUrl, name + "=" + value);

            return Task.CompletedTask;
        }

        public Task ClearAllCookiesAsync()
        {
            CookieManager.Instance.RemoveSessionCookies(null);
            CookieManager.Instance.RemoveAllCookies(null);
            return Task.CompletedTask;
        }


        public Task<string> GetCookiesAsync(string url)
        {
            return Task.Run(() =>
            {
                return CookieManager.Instance.GetCookie(url);
            });
        }
    }
}
