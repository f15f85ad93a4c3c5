using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using NorbeRio;
using NorbeRio.Identity;
using WelsaNia.Controls;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Services;
using WelsaNia.ViewModel;
using WelsaNia.Views;
using WelsaNia.Views.Main;
using WelsaNia.Views.Pages.Shared;
using WelsaNia.Views.Shared;
using WelsaNia.Web;
using WelsaNia.Web.SignalR;
using Xamarin.Forms;

namespace WelsaNia
{
    /// <summary>
    /// The start of the program: it shows the welcome page, which runs the start checks, and
    /// owns the page changes, the modal pages, the error page and the sign-out.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// LoggedOut keeps the welcome page from signing in again by itself right after a sign-out.
        /// </summary>
        public enum LoginStates
        {
            Default,
            LoggedOut
        }

        public static new App Current => (App)Application.Current;

        /// <summary>
        /// Created before any page, since static defaults of some pages already ask for texts.
        /// </summary>
        public static StringLocatorAccessor StringLocatorAccessor { get; } = new StringLocatorAccessor();

        /// <summary>
        /// A push is shown as a local notification only while this is false.
        /// </summary>
        public static bool IsInForeground { get; set; }

        public LoginStates LoginState { get; set; } = LoginStates.Default;

        public UserInfo UserInfo { get; set; } = new UserInfo();

        /// <summary>
        /// The device holds a session that the user opened on it (web sign-in or biometrics).
        /// </summary>
        public bool IsAuthenticatedOnDevice { get; set; }

        /// <summary>
        /// The portal reports the stored token as signed in.
        /// </summary>
        public bool IsAuthenticatedOnWeb => UserInfo?.IsAuthenticated ?? false;

        public bool IsAuthenticated => IsAuthenticatedOnDevice && IsAuthenticatedOnWeb;

        /// <summary>
        /// The page on top: the last modal page, else the main page.
        /// </summary>
        public Page CurrentPage => MainPage?.Navigation.ModalStack.LastOrDefault() ?? MainPage;

        public BaseContentPage CurrentContentPage => CurrentPage as BaseContentPage;

        /// <summary>
        /// The tapped push that is opened once the main page shows.
        /// </summary>
        private NotificationItem pushedNotification;

        public App()
        {
            InitializeComponent();

            ViewModelLocator.Initialize();

            _ = Start();
        }

        /// <summary>
        /// Before the start page's first portal call, a session opened on another portal (see
        /// WebClient.ConfigureSessionBaseUrl) ends and the saved configuration counts again.
        /// </summary>
        private async Task Start()
        {
            if (await Tools.SecureStorage.GetAsync<bool>("ClearTokensOnStart"))
            {
                WebClient.Current.ClearTokens();
            }

            await Constants.Current.LoadDeveloperConfiguration();

            MainPage = new WelcomePage();
        }

        protected override void OnStart()
        {
            IsInForeground = true;
        }

        protected override void OnSleep()
        {
            IsInForeground = false;
        }

        protected override void OnResume()
        {
            IsInForeground = true;
        }

        public Task HandleException(Exception exception)
        {
            // A second error while the error page is up replaces the shown one.
            if (CurrentPage is ExceptionPage exceptionPage)
            {
                return Device.InvokeOnMainThreadAsync(() => exceptionPage.Exception = exception);
            }

            return PushExceptionModal(exception);
        }

        public Task PushExceptionModal(Exception exception)
        {
            return PushModal(new ExceptionPage { Exception = exception });
        }

        public Task PushModal(Page page, bool animated = true)
        {
            return Device.InvokeOnMainThreadAsync(() => MainPage.Navigation.PushModalAsync(page, animated));
        }

        public Task Pop()
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                if (MainPage.Navigation.ModalStack.Count > 0)
                {
                    await MainPage.Navigation.PopModalAsync();
                }
            });
        }

        public Task SetMainPage()
        {
            // Without a session (the error page's buttons before sign-in) the start page shows.
            if (!IsAuthenticated)
            {
                return ShowPage(() => new WelcomePage());
            }

            LoginState = LoginStates.Default;

            return ShowPage(() => new Views.Main.MainPage(), () =>
            {
                SignalRClient.Start();
                RegisterDevice();
                OpenPushedNotification();
            });
        }

        /// <summary>
        /// A tapped push (its action data "type" and "id") goes where a tap on the same
        /// notification in the bell's list goes: at once on the main page, else after the sign-in.
        /// </summary>
        public void OpenNotification(IDictionary<string, string> action)
        {
            pushedNotification = action != null && action.TryGetValue("type", out var type) && Enum.TryParse(type, out Notification.NotificationReferenceType referenceType)
                && action.TryGetValue("id", out var id) && int.TryParse(id, out var referenceId)
                ? new NotificationItem(new Notification { ReferenceType = referenceType, ReferenceInt = referenceId })
                : null;
            if (CurrentContentPage is Views.Main.MainPage)
            {
                OpenPushedNotification();
            }
        }

        private async void OpenPushedNotification()
        {
            var notificationItem = pushedNotification;
            pushedNotification = null;
            if (notificationItem != null)
            {
                await NotificationView.Open(notificationItem);
            }
        }

        /// <summary>
        /// Registers the device for pushes under the signed-in user's tags.
        /// </summary>
        private async void RegisterDevice()
        {
            try
            {
                var tags = await WebClient.Current.MobileService.GetDeviceTags();
                await DependencyService.Get<INotificationDeviceRegistration>().DeviceRegistration(tags.ToArray());
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public void SetLoginPage()
        {
            _ = ShowPage(() => new WelcomePage());
        }

        /// <summary>
        /// The new page replaces the main page and every modal page above it.
        /// </summary>
        private Task ShowPage(Func<Page> createPage, Action shown = null)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                MainPage = createPage();

                while (MainPage.Navigation.ModalStack.Count > 0)
                {
                    await MainPage.Navigation.PopModalAsync(false);
                }

                shown?.Invoke();
            });
        }

        public async Task LoadUserInfo()
        {
            UserInfo = await WebClient.Current.IdentityService.GetUserInfo();
        }

        public async Task RefreshNotifications()
        {
            if (CurrentContentPage != null)
            {
                await CurrentContentPage.RefreshNotifications();
            }
            else
            {
                await ViewModelLocator.Current.Notification.RefreshNotifications();
            }
        }

        /// <summary>
        /// Shows the configuration view until it finishes; a saved or reset configuration starts the
        /// welcome page again against it.
        /// </summary>
        public async Task ChangeBaseUrl()
        {
            var finished = new TaskCompletionSource<BaseUrlView.BaseUrlResult>();
            var view = new BaseUrlView();
            view.OnFinished += result => finished.TrySetResult(result);

            await PushModal(new ContentPage { Content = view });
            var baseUrlResult = await finished.Task;
            await Pop();

            if (baseUrlResult != BaseUrlView.BaseUrlResult.Cancel)
            {
                SetLoginPage();
            }
        }

        /// <summary>
        /// Signs out on the portal, clears the tokens and the view models and shows the welcome
        /// page. forget also removes what the device keeps of the user; silent keeps a failed
        /// sign-out on the portal from being shown.
        /// </summary>
        public async void Logout(bool forget, bool silent)
        {
            Exception signOutError = null;
            try
            {
                // The mobile session ends first, while the access token still counts.
                await WebClient.Current.MobileService.SignOutSession();
                await WebClient.Current.IdentityService.SignOut();
            }
            catch (Exception e)
            {
                signOutError = e;
            }

            WebClient.Current.ClearTokens();
            if (forget)
            {
                Tools.SecureStorage.RemoveAll();
            }

            ViewModelLocator.Cleanup();
            LoginState = LoginStates.LoggedOut;
            await ShowPage(() => new WelcomePage());

            if (signOutError != null && !silent)
            {
                await HandleException(signOutError);
            }
        }
    }
}
