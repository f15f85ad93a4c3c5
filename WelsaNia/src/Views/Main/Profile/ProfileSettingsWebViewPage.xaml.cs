/*
 * Shows a profile settings URL in a WebView and closes the page after saving its session state.
 * The URL is whitelisted in the constructor and loaded once in OnAppearing, after custom cookies
 * for it are restored. Three paths lead to SaveAndClose: the header back button, a script message
 * carrying both tokens, and a URL change onto a configured auto-redirect path. SaveAndClose does
 * its work at most once per page: it saves cookies, resets the image cache, applies any new
 * tokens, reapplies the language and then pops the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Config;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using WelsaNia.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileSettingsWebViewPage : BaseContentPage
    {
        private const string queryParam = "client=spm";
        public string ProfileSettingUrl { get; private set; }
        /// <summary>
        /// Set after the first OnAppearing, so returning to this page neither reloads the source
        /// nor restores cookies again.
        /// </summary>
        private bool _webviewSourceLoaded = false;
        /// <summary>
        /// Set by the first SaveAndClose and never cleared, so later back presses, script messages
        /// or redirects are ignored while the page closes.
        /// </summary>
        private bool _isClosing = false;

        private List<string> addQueryParamAt = new List<string>()
        {
            "signInToken"
        };

        public ProfileSettingsWebViewPage(string url)
        {
            InitializeComponent();

            ProfileSettingUrl = url;

            ShowNavigation = true;
            NavigationBackButton = true;
            NavigationBackButton_Clicked += BackButton_Clicked;

            WebView.SetCurrentUrl = true;

            // The Contains check keeps this URL from being added to the whitelist twice.
            if (!WebView.Whitelist.Contains(ProfileSettingUrl))
            {
                WebView.Whitelist.Add(ProfileSettingUrl);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!_webviewSourceLoaded)
            {
                // Cookies are restored before Source is set, so the first request already carries
                // them.
                await Web.CookieManager.LoadCustomCookiesAsync(ProfileSettingUrl);

                WebView.Source = new UrlWebViewSource { Url = ProfileSettingUrl };

                _webviewSourceLoaded = true;
            }
        }

        // NOTE: This will override the native back button, and we will instead use our navigate
        //       back button in the header. This will be important if we need to load cookies
        //       based on the previous page. This will also override the iOS back gesture, since
        //       the native on did not override the back button functionality.
        private bool BackButton_Clicked()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await SaveAndClose(ProfileSettingUrl);
            });

            // Returning true marks the back press as handled; the page closes only through
            // SaveAndClose.
            return true;
        }

        private async Task SaveAndClose(string url, string accessToken = null, string refreshToken = null)
        {
            if (_isClosing)
            {
                return;
            }
            _isClosing = true;

            try
            {
                await Web.CookieManager.SaveCustomCookiesAsync(url);

                // The image service gets a new HttpClient built on
                // HmacAndBearerAwareHttpClientHandler, and its whole cache is dropped, so images
                // are fetched again with the current session.
                FFImageLoading.ImageService.Instance.Initialize(new Configuration { HttpClient = new HttpClient(new HmacAndBearerAwareHttpClientHandler()) });
                await FFImageLoading.ImageService.Instance.InvalidateCacheAsync(CacheType.All);

                // Tokens are applied only when both are present; the back button and redirect
                // paths pass none and skip this step.
                if (!string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(refreshToken))
                {
                    await Web.WebClient.Current.ConfigureTokens(accessToken, refreshToken);
                    await Web.WebClient.Current.RefreshToken();
                }

                await Task.Delay(200);

                await Web.WebClient.Current.LayoutService.ChangeLanguage(WelsaNia.Resources.Constants.Current.Language);
            }
            catch (Exception e)
            {
                await App.Current.HandleException(e);
            }
            finally
            {
                // The page is popped in finally, so it closes even when saving cookies, refreshing
                // tokens or changing language throws; the exception is handled before the pop.
                await App.Current.Pop();
            }
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            switch (e.Result)
            {
                case WebNavigationResult.Failure:
                case WebNavigationResult.Timeout:
                case WebNavigationResult.Cancel:
                    // Successful navigations are not reported; failed, timed-out and cancelled
                    // ones are tracked with the result, event kind and URL.
                    Crashes.TrackError(new Exception($"WebView Navigated Exception: {e.Result} | {e.NavigationEvent} | {e.Url}"));
                    break;
            }
        }

        private async void WebView_ReceiveScriptMessage(string message)
        {
            try
            {
                IsBusy = true;

                JObject parsed = JObject.Parse(message);

                // A missing key gives null, and a message lacking either token leaves the page
                // open; invalid JSON throws and goes to HandleException.
                string accessToken = parsed.ContainsKey("accessToken") ? parsed["accessToken"].ToString() : null;
                string refreshToken = parsed.ContainsKey("refreshToken") ? parsed["refreshToken"].ToString() : null;

                if (!string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(refreshToken))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Cookies are saved for the base URL here rather than the settings URL.
                        // IsBusy is cleared in finally as soon as this is queued, not when it
                        // finishes.
                        await SaveAndClose(WelsaNia.Resources.Constants.Current.BaseUrl, accessToken, refreshToken);
                    });
                }
            }
            catch (Exception e)
            {
                await App.Current.HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void WebView_UrlChanged(string url, string oldUrl)
        {
            Uri uri;

            if (!string.IsNullOrEmpty(url) && !Path.HasExtension(url) && Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                // Configured paths are stored without a leading slash: the entry "account/done"
                // matches the AbsolutePath "/account/done", ignoring case.
                if (WelsaNia.Resources.Constants.Current.CustomSettingsAutoRedirectPaths.Count > 0 && WelsaNia.Resources.Constants.Current.CustomSettingsAutoRedirectPaths.Any(x => ("/" + x).Equals(uri.AbsolutePath, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Runs off the UI thread so the 2 s wait does not block it; every UI change is
                    // posted back to the main thread.
                    Task.Run(async () =>
                    {
                        try
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                IsBusy = true;
                                ShowNavigation = false;
                            });

                            // The header stays hidden and the busy state shown during this wait
                            // before closing.
                            await Task.Delay(2000);

                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await SaveAndClose(url);
                            });
                        }
                        catch (Exception e)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await App.Current.HandleException(e);
                            });
                        }
                        finally
                        {
                            // This finally runs once SaveAndClose is queued, not when it
                            // completes: navigation comes back at once, and busy clears 500 ms
                            // later.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ShowNavigation = true;
                            });

                            await Task.Delay(500);

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                IsBusy = false;
                            });
                        }
                    });
                }
            }
        }
    }
}
