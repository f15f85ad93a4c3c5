/*
 * Runs the app's start screen, which is its own binding context, prepares the app each time it
 * appears and offers password, biometric, language and help actions. OnAppearing loads stored
 * cookies and app settings, pings the identity service and then calls Initialize. Initialize
 * checks root status and app version, initializes the shared Constants or switches the server
 * language, registers the device and decides which biometric link to show. The initialized flag
 * links the two: Initialize returns at once while it is set, and OnAppearing clears it after any
 * exception so the next appearance runs the whole sequence again. The click handlers raise IsBusy
 * around navigation and popups.
 */
using Plugin.LatestVersion;
using NorbeRio.News;
using WelsaNia.CustomExceptions;
using WelsaNia.Fonts;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.Web;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static WelsaNia.Tools.BiometricAuthenticator;

namespace WelsaNia.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : BaseContentPage
    {
        /// <summary>
        /// Set to true only on Initialize's success branches and cleared in OnAppearing's catch. It
        /// also marks the first pass, which is the only one that may start a biometric login
        /// automatically.
        /// </summary>
        bool initialized = false;

        /// <summary>
        /// A configured LoginUrl is returned unchanged. Otherwise the query is built from BaseUrl,
        /// and the language is added only when it differs from the default. For example, BaseUrl B,
        /// Language "fr" and default "de" give "B?client=spm&amp;lang=fr", while a default of "fr"
        /// gives "B?client=spm".
        /// </summary>
        private string LoginUrlWithParams
        {
            get
            {
                if (!string.IsNullOrEmpty(Constants.Current.LoginUrl))
                    return Constants.Current.LoginUrl;

                const string queryParam = "client=spm";
                return
                    Constants.Current.BaseUrl + "?"
                    + queryParam
                    + (Constants.Current.DefaultLanguage == Constants.Current.Language ? "" : "&lang=" + Constants.Current.Language);
            }
        }

        /// <summary>
        /// Each getter looks its text up again when read. Initialize raises PropertyChanged for all
        /// six after Constants or the language has changed, so bound labels show the current
        /// language.
        /// </summary>
        public string WelcomeText => Locales.StringLocator.Current.T("Andere.Mobile.Welcome.Text");
        public string LoginButtonText => Locales.StringLocator.Current.T("Andere.Mobile.Welcome.Login.Button");
        public string FingerprintLink => Locales.StringLocator.Current.T("Andere.Mobile.Welcome.Fingerprint.Link");
        public string FaceIdLink => Locales.StringLocator.Current.T("Andere.Mobile.Welcome.FaceId.Link");
        public string HelpInfo => Locales.StringLocator.Current.T("Andere.Mobile.Welcome.Help.Info");
        public string HelpLink => Locales.StringLocator.Current.T("Andere.Mobile.Welcome.Help.Link");

        private bool fingerprintAvailable = false;

        private bool faceIdAvailable = false;

        /// <summary>
        /// True if either backing flag is set, including when both are.
        /// </summary>
        public bool BiometricAuthenticationAvailable => fingerprintAvailable || faceIdAvailable;

        /// <summary>
        /// True only when fingerprint is set and Face ID is not, so AvailableKeys.All shows neither
        /// specific link while BiometricAuthenticationAvailable stays true. The setter also
        /// notifies the combined property because it depends on this flag.
        /// </summary>
        public bool FingerprintAvailable
        {
            get => fingerprintAvailable && !faceIdAvailable;
            set
            {
                fingerprintAvailable = value;
                OnPropertyChanged(nameof(FingerprintAvailable));
                OnPropertyChanged(nameof(BiometricAuthenticationAvailable));
            }
        }

        public bool FaceIdAvailable
        {
            get => faceIdAvailable && !fingerprintAvailable;
            set
            {
                faceIdAvailable = value;
                OnPropertyChanged(nameof(FaceIdAvailable));
                OnPropertyChanged(nameof(BiometricAuthenticationAvailable));
            }
        }

        private const string queryParam = "client=spm";
        private System.Collections.Generic.List<string> addQueryParamAt = new System.Collections.Generic.List<string>()
        {
            "signInToken"
        };

        /// <summary>
        /// Binding to this page lets the XAML use the properties above. IsBusy starts true until
        /// OnAppearing's finally clears it.
        /// </summary>
        public WelcomePage()
		{
            InitializeComponent();

            BindingContext = this;
            IsBusy = true;
        }

        /// <summary>
        /// As an async void override, it catches every exception inside. The LoginPage check comes
        /// before the try, so that return leaves IsBusy unchanged.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (App.Current.CurrentContentPage is LoginPage)
            {
                return;
            }

            if (!IsBusy)
            {
                IsBusy = true;
            }

            try
            {
                // ConfigureAwait(true) resumes on the captured UI context, where the IsBusy and
                // navigation calls that follow run.
                await CookieManager.LoadCustomCookiesAsync().ConfigureAwait(true);

                // Read before Initialize can set the flag, so it is true only on a pass that
                // begins uninitialized.
                var isFirstCall = !initialized;

                await Constants.Current.LoadAppSettings();

                // Ping reports its own failure and returns false without throwing, so that path
                // skips Initialize and the catch.
                if (await Ping())
                {
                    if (await Initialize())
                    {
                        IsBusy = false;

                        // Pending popup news takes precedence, so the automatic biometric login
                        // never runs on the same pass as the news popup.
                        if (Constants.Current.PopupNews != null && Constants.Current.PopupNews.Count > 0)
                        {
                            Tools.Popup.ShowStartPageNewsPopup(Constants.Current.PopupNews);
                        }
                        else if (App.Current.IsAuthenticatedOnWeb && BiometricAuthenticationAvailable && App.Current.LoginState == App.LoginStates.Default && isFirstCall)
                        {
                            await Fingerprint_Login();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Compares the address the response actually came from with the one that was
                // requested. If a request to a path under BaseUrl ended at another address, for
                // example B/api/x answered from B/login, the stored custom cookies are dropped,
                // the client is rebuilt and the login page is shown. Any other exception goes to
                // the app's handler.
                if (Constants.Current.CustomLogin && ex is CustomHttpRequestException cex)
                {
                    var responseUri = cex.Response?.RequestMessage?.RequestUri?.AbsoluteUri ?? "";
                    var originalUri = cex.OriginalRequestUrl ?? "";

                    if (
                        !string.IsNullOrEmpty(responseUri) && 
                        !string.IsNullOrEmpty(originalUri) && 
                        originalUri.StartsWith(Constants.Current.BaseUrl + "/") &&
                        !responseUri.StartsWith(originalUri))
                    {
                        Tools.SecureStorage.Remove(nameof(CookieManager.CustomCookies));
                        WebClient.Current.InitializeWebClient();
                        await App.Current.PushModal(new LoginPage(false)).ConfigureAwait(true);
                    }
                    else
                    {
                        await App.Current.HandleException(ex).ConfigureAwait(true);
                    }
		        }
                else
                {
                    await App.Current.HandleException(ex).ConfigureAwait(true);
                }

                // Forces the next appearance to repeat Initialize.
                initialized = false;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Passes the default cancellation token. On failure it shows the exception modal and
        /// returns false, so the caller sees no exception.
        /// </summary>
        private async Task<bool> Ping()
        {
            try
            {
                await WebClient.Current.IdentityService.Ping(default).ConfigureAwait(true);
                return true;
            }
            catch (Exception ex)
            {
                await App.Current.PushExceptionModal(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the value of initialized. It is false when the device is rooted or the app is
        /// outdated, and false when a custom login page was pushed. Both biometric flags are
        /// cleared first, so every path that returns false leaves the biometric links hidden.
        /// </summary>
        public async Task<bool> Initialize()
        {
            if (initialized)
            {
                return true;
            }

            IsBusy = true;

            FingerprintAvailable = false;
            FaceIdAvailable = false;

            var isRooted = Xamarin.Forms.RootCheck.RootCheck.Current.IsDeviceRooted();
            // Both checks run before either result is tested, and a rooted device takes precedence
            // over an outdated version.
            var isLatestVersion = await AppVersion.IsLatestVersion().ConfigureAwait(true);

            if (isRooted)
            {
                await App.Current.HandleException(new RootedException()).ConfigureAwait(true);
            }
            else if (!isLatestVersion)
            {
                await App.Current.HandleException(new VersionUpdateException());
            }
            else
            {
                // A full initialization also clears the record of popup news already shown.
                // Language_Click resets Initialized, which leads to this branch. When Constants is
                // already initialized, only the server-side language is switched.
                if (!Constants.Current.Initialized)
                {
                    Constants.Current.PopupNewsShowed.Clear();
                    await Constants.Current.Initialize().ConfigureAwait(true);
                    await Constants.Current.LoadNews().ConfigureAwait(true);
                }
                else
                {
                    await WebClient.Current.LayoutService.ChangeLanguage(Constants.Current.Language).ConfigureAwait(true);
                }

                OnPropertyChanged(nameof(WelcomeText));
                OnPropertyChanged(nameof(LoginButtonText));
                OnPropertyChanged(nameof(FingerprintLink));
                OnPropertyChanged(nameof(FaceIdLink));
                OnPropertyChanged(nameof(HelpInfo));
                OnPropertyChanged(nameof(HelpLink));

                await WebClient.Current.AddOrUpdateDevice().ConfigureAwait(true);

                if (await BiometricAuthenticator.IsConfigured())
                {
                    await App.Current.LoadUserInfo();

                    if (App.Current.UserInfo.IsAuthenticated && App.Current.UserInfo.Roles.Contains("Person"))
                    {
                        // Any key value other than the three listed leaves both flags false from
                        // the reset above.
                        switch (await GetAvailableKey(true))
                        {
                            case AvailableKeys.All:
                                FingerprintAvailable = true;
                                FaceIdAvailable = true;
                                break;

                            case AvailableKeys.Fingerprint:
                                FingerprintAvailable = true;
                                FaceIdAvailable = false;
                                break;

                            case AvailableKeys.FaceId:
                                FingerprintAvailable = false;
                                FaceIdAvailable = true;
                                break;
                        }
                    }
                    else
                        if (App.Current.UserInfo.IsAuthenticated)
                    {
                        Tools.SecureStorage.Remove(nameof(CookieManager.CustomCookies));
                        WebClient.Current.InitializeWebClient();
                        WebClient.Current.ClearTokens(true, true);
                        return await Initialize().ConfigureAwait(true);
                    }
                    else if (!App.Current.UserInfo.IsAuthenticated && await WebClient.Current.RefreshToken().ConfigureAwait(true))
                    {
                        return await Initialize().ConfigureAwait(true);
                    }

                    initialized = true;
                }
                else if (Constants.Current.CustomLogin)
                {
                    await App.Current.PushModal(new LoginPage(false)).ConfigureAwait(true);
                }
                else
                {
                    initialized = true;
                }
            }

            return initialized;
        }

        /// <summary>
        /// Does nothing unless there are at least two languages. The current language is listed
        /// with a null action, and the others switch language when chosen. Choosing one sets the
        /// locator language, marks Constants uninitialized, cleans up view models, tells the server
        /// and then resets to the login page.
        /// </summary>
        private void Language_Click(object sender, EventArgs e)
        {
            if (Constants.Current.SupportedLanguages is null || Constants.Current.SupportedLanguages.Length <= 1)
                return;

            var popupItems = new System.Collections.ObjectModel.ObservableCollection<ActionPopupItem>();

            foreach (var lang in Constants.Current.SupportedLanguages)
            {
                if (lang == Constants.Current.Language)
                {
                    popupItems.Add(new ActionPopupItem(Constants.Current.LanguageTexts[lang], null, true));
                }
                else
                {
                    popupItems.Add(
                        new ActionPopupItem(
                            Constants.Current.LanguageTexts[lang],
                            async () =>
                            {
                                Locales.StringLocator.Sprache = lang;
                                Constants.Current.Initialized = false;
                                IsBusy = true;
                                ViewModel.ViewModelLocator.Cleanup();
                                await WebClient.Current.LayoutService.ChangeLanguage(lang);
                                App.Current.SetLoginPage();
                            },
                            true));
                }
            }

            Tools.Popup.ShowAction(Locales.StringLocator.Current.T("Andere.Mobile.Settings.Sprache.Titel"), null, true, popupItems);
        }

        /// <summary>
        /// IsBusy is raised and 50 ms elapse before the modal login page is pushed. It is cleared
        /// after the push completes.
        /// </summary>
        private async void Login_Click(object sender, EventArgs e)
        {
            IsBusy = true;
            await Task.Delay(50);
            await App.Current.PushModal(new LoginPage(true)).ConfigureAwait(true);
            IsBusy = false;
        }

        private async void Fingerprint_Click(object sender, EventArgs e)
        {
            await Fingerprint_Login();
        }

        /// <summary>
        /// The device authentication result is stored on App. Only on success is the token
        /// refreshed. If the refresh fails, the method returns quietly and finally clears IsBusy.
        /// On success the server language is synced, user info is loaded and the main page is set.
        /// </summary>
        private async Task Fingerprint_Login()
        {
            try
            {
                App.Current.IsAuthenticatedOnDevice = await BiometricAuthenticator.Authenticate().ConfigureAwait(true);

                if (App.Current.IsAuthenticatedOnDevice)
                {
                    IsBusy = true;

                    if (!await WebClient.Current.RefreshToken().ConfigureAwait(true))
                    {
                        return;
                    }
                    await WebClient.Current.LayoutService.ChangeLanguage(Constants.Current.Language);
                    await App.Current.LoadUserInfo();
                    await App.Current.SetMainPage().ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                await App.Current.HandleException(ex).ConfigureAwait(true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shows the localized help title and text with a single action item that has no text and
        /// no handler.
        /// </summary>
        private void Hilfe_Click(object sender, EventArgs e)
        {
            Tools.Popup.ShowAlert(Locales.StringLocator.Current.T("Andere.Mobile.Welcome.Help.Titel"), Locales.StringLocator.Current.T("Andere.Mobile.Welcome.Help.Text"), null, null, new ActionPopupItem(null, null, true), false, false, null);
        }

        /// <summary>
        /// IsBusy stays raised across the base URL change, with a 30 ms delay before and after it.
        /// </summary>
        private async void ChangeBaseUrl_Click(object sender, EventArgs e)
        {
            IsBusy = true;
            await Task.Delay(30);
            await App.Current.ChangeBaseUrl();
            await Task.Delay(30);
            IsBusy = false;
        }

        /// <summary>
        /// Shows the banner news popup only when the list exists and has at least one item.
        /// </summary>
        private void BannerNews_Click(object sender, EventArgs e)
        {
            var news = Constants.Current.BannerNews;

            if (news is object && news.Count > 0)
            {
                Tools.Popup.ShowBannerStartPageNewsPopup(news);
            }
        }
    }
}
