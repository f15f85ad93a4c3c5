/*
 * Runs the sign-in flow inside a web view and turns a JSON script message carrying tokens into a
 * signed-in app session. The constructor wires busy state and back-button visibility, and
 * OnAppearing loads the login address once after clearing cookies. WebView_Navigating then appends
 * the client query parameter to matching navigations or hands two-factor links to an external
 * helper. When the page posts both tokens, WebView_ReceiveScriptMessage configures the web client,
 * initializes shared constants on the first login and replaces the main page.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json.Linq;
using WelsaNia.Controls;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelsaNia.Views.Shared
{
    public partial class LoginPage : BaseContentPage
    {
        /// <summary>
        /// A configured LoginUrl is returned unchanged; otherwise the base URL gets the client
        /// parameter, plus lang only when the current language differs from the default, e.g.
        /// Language "fr" with DefaultLanguage "de" gives BaseUrl + "?client=spm&amp;lang=fr".
        /// </summary>
        private string LoginUrlWithParams
        {
            get
            {
                if (!string.IsNullOrEmpty(Constants.Current.LoginUrl))
                    return Constants.Current.LoginUrl;

                // show login page in the default language 
                // ...if Constants.DefaultLanguage isn't set to the device language (ex. Another language as Constants.DefaultLanguage)
                return Constants.Current.BaseUrl + "?" + queryParam + (Constants.Current.DefaultLanguage == Constants.Current.Language ? "" : "&lang=" + Constants.Current.Language);
            }
        }

        /// <summary>
        /// Shows a localized back label while the back button is visible, falling back to the
        /// default title if the lookup has none; the constructor raises a change for this property
        /// whenever NavigationBackButton changes.
        /// </summary>
        public string PageTitle // Back button shows up in WebView... Time to change header title
        {
            get
            {
                if (NavigationBackButton)
                    return StringLocator.Current.T("Andere.Button.Zurück", SPTitleProperty.DefaultValue as string);
                else
                    return SPTitleProperty.DefaultValue as string;
            }
        }

        private const string queryParam = "client=spm";
        /// <summary>
        /// Path fragments, matched case-insensitively against path and query, that make
        /// WebView_Navigating add the client parameter even outside the base URL.
        /// </summary>
        List<string> addQueryParamAt = new List<string>() { "signInToken" };
        /// <summary>
        /// Set after the first source assignment so a page shown again does not restart the login.
        /// </summary>
        private bool _webviewSourceLoaded = false;

        public LoginPage(bool canGoBack = false)
        {
            InitializeComponent();

            BindingContext = this;

            // Hides navigation while busy and refreshes the bound PageTitle when the back-button
            // state flips.
            this.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "IsBusy")
                    ShowNavigation = !IsBusy;

                if (e.PropertyName == "NavigationBackButton")
                    OnPropertyChanged("PageTitle");
            };

            // The back button shows when the web view has history or the caller allows popping
            // this page.
            NavigationBackButton = (WebView.CanGoBack || canGoBack);
            NavigationBackButton_Clicked += MainPage_NavigateBack;

            // Only with custom login does the back button follow later CanGoBack changes;
            // otherwise it keeps its initial value.
            if (Constants.Current.CustomLogin)
            {
                // Show Back button
                WebView.PropertyChanged += (o, e) =>
                {
                    if (e.PropertyName == "CanGoBack")
                        NavigationBackButton = (WebView.CanGoBack || canGoBack);
                };
            }

            // Navigation stays hidden until OnAppearing finishes.
            IsBusy = true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!_webviewSourceLoaded) // Load only once to avoid multiple logins
            {
                await CookieManager.ClearCookiesAsync(); // Needed for custom login. Otherwise webpage is cached -> In the login session
                await Task.Delay(50); // Give Webview time to end request

                WebView.Source = new UrlWebViewSource { Url = LoginUrlWithParams };
                _webviewSourceLoaded = true;
            }

            // Reset on every appearance, even when the source was loaded earlier.
            IsBusy = false;
        }

        /// <summary>
        /// Steps back through web history first and pops the page only when none is left; it
        /// returns true in both branches.
        /// </summary>
        private bool MainPage_NavigateBack()
        {
            if (WebView.CanGoBack)
                WebView.GoBack();
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.Current.Pop();
                });
            }

            return true;
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Cancel)
                return;

            var webview = sender as SPWebView;

            // Navigations from other senders or with non-absolute URLs pass through untouched.
            if (webview != null && Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                var uri = new Uri(e.Url);
                var pathLower = uri.PathAndQuery.ToLower();
                var queryLower = uri.Query.ToLower();

                var containsPath = addQueryParamAt.Any(x => pathLower.ToLower().Contains(x.ToLower()));
                // Requires a slash after the base URL, so the bare base URL itself does not match
                // here.
                var isBaseUrl = e.Url.ToLower().StartsWith(Constants.Current.BaseUrl.ToLower() + "/");

                // Add "?client=spm" if it is missing
                if (containsPath || isBaseUrl)
                {
                    // Example: ".../signInToken?x=1" has query "?x=1" without the parameter, so
                    // "&client=spm" is appended and the original navigation cancelled; the
                    // reissued navigation then already contains it and passes, which avoids a
                    // loop.
                    if (!queryLower.Contains("?" + queryParam) && !queryLower.Contains("&" + queryParam))
                    {
                        if (string.IsNullOrEmpty(queryLower))
                            webview.Source = e.Url + "?" + queryParam;
                        else
                            webview.Source = e.Url + "&" + queryParam;

                        e.Cancel = true;
                    }
                }

                // 2Factor authentifcation
                else if (e.Url.Contains("totp"))
                {
                    // Reached only when neither rule above matched; the web view stays on its page
                    // while the link opens externally, and failures go to HandleException.
                    e.Cancel = true;

                    try
                    {
                        // Open 2FA link in external app
                        Tools.TwoFAHelper.Open2FA(e.Url);
                    }
                    catch (Exception ex)
                    {
                        await App.Current.HandleException(ex);
                    }
                }
            }
        }

        private async void WebView_ReceiveScriptMessage(string message)
        {
            try
            {
                // Malformed JSON throws into the catch below; a message lacking either token is
                // ignored with no state change.
                var data = JObject.Parse(message);

                string accessToken = data.ContainsKey("accessToken") ? data["accessToken"].ToString() : null;
                string refreshToken = data.ContainsKey("refreshToken") ? data["refreshToken"].ToString() : null;
                string baseUrl = data.ContainsKey("baseUrl") ? data["baseUrl"].ToString() : null;

                // Load home page
                if (!string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(refreshToken))
                {
                    //Clear WebView cookies: WebView should use CustomCookies now (and not the outdated WebView Cookies)
                    IsBusy = true;
                    await CookieManager.SaveCustomCookiesAsync(null);

                    //Change BaseUrl: When login via Custom Login, to match subdomain of BaseUrl
                    if (!string.IsNullOrEmpty(baseUrl) && Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri newBaseUrl))
                        if (new Uri(Constants.Current.BaseUrl).Host != newBaseUrl.Host)
                            await WebClient.Current.ConfigureSessionBaseUrl(baseUrl);

                    // Runs after any base URL change so the tokens and the following refresh apply
                    // to the session's host.
                    await WebClient.Current.ConfigureTokens(accessToken, refreshToken);

                    //Check if user logged in
                    await WebClient.Current.RefreshToken();

                    //Load user-specific language
                    await WebClient.Current.LayoutService.ChangeLanguage(Constants.Current.Language);

                    // Resource service (Only load once to prevent multiple popup windows through multiple logins)
                    if (!Constants.Current.Initialized)
                    {
                        // Clears the record of shown news pop-ups before initialization and news
                        // loading, which happen only on the first login.
                        Constants.Current.PopupNewsShowed.Clear();
                        await Constants.Current.Initialize();
                        await Constants.Current.LoadNews();
                    }

                    // Marked signed in before user info loads and the main page is swapped in.
                    App.Current.IsAuthenticatedOnDevice = true;

                    await App.Current.LoadUserInfo();
                    await App.Current.SetMainPage();
                }
            }
            catch (Exception ex)
            {
                await App.Current.HandleException(ex);
                // Busy is reset only on failure, because on success the main page is replaced.
                IsBusy = false;
            }
        }
    }
}
