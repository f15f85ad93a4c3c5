/*
 * Base page that other views derive from, providing a navigation bar, back handling, a logout
 * button, notification badges and transitions through bindable properties. A single
 * NotificationViewModel is shared from ViewModelLocator, so every page reads the same counts.
 * OnAppearing subscribes to SignalR notifications and OnDisappearing removes the subscription, so
 * only pages that are on screen react to server pushes. Each push or explicit refresh reloads the
 * counts and then raises change notifications for the computed badge properties, which are plain
 * getters that bindings cannot observe on their own.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using NorbeRio.SignalR;
using WelsaNia.Extensions;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.ViewModel;
using WelsaNia.Views.Main;
using WelsaNia.Web.SignalR;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseContentPage : ContentPage
    {
        public bool PopupEventsSubscribed;
        public event NavigationBackButton_EventHandler NavigationBackButton_Clicked;
        /// <summary>
        /// Resolved on every access from the locator, so all derived pages share one instance and
        /// one set of counts.
        /// </summary>
        public NotificationViewModel NotificationViewModel => ViewModelLocator.Current.Notification;

        public BaseContentPage()
        {
            // Set before InitializeComponent so that bindings to IconIsVisible created while the
            // XAML loads already see the configured value.
            iconIsVisible = Constants.Current.AppIconIsVisible;
            InitializeComponent();
            // Dynamic resources follow later changes to the "SafeFooterAreaColor" and
            // "PrimaryColor" keys instead of copying their values once at construction.
            SetDynamicResource(SafeFooterAreaColorProperty, "SafeFooterAreaColor");
            SetDynamicResource(PageActivityIndicatorColorProperty, "PrimaryColor");
            this.SetSafeArea(true);
        }

        public static readonly BindableProperty SPContentProperty = BindableProperty.Create(nameof(SPContent), typeof(View), typeof(BaseContentPage), null, BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) => { SPContentPropertyChanged(bindable, oldValue, newValue); });
        private static void SPContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }
        public View SPContent
        {
            get => GetValue(SPContentProperty) as View;
            set => SetValue(SPContentProperty, value);
        }

        public static readonly BindableProperty SPContentInvisibleProperty = BindableProperty.Create(nameof(SPContentInvisible), typeof(View), typeof(BaseContentPage), null, BindingMode.TwoWay, null);
        public View SPContentInvisible
        {
            get => GetValue(SPContentInvisibleProperty) as View;
            set => SetValue(SPContentInvisibleProperty, value);
        }

        public static readonly BindableProperty ShowNavigationProperty = BindableProperty.Create(nameof(ShowNavigation), typeof(bool), typeof(BaseContentPage), true);
        public bool ShowNavigation
        {
            get => (bool)GetValue(ShowNavigationProperty);
            set => SetValue(ShowNavigationProperty, value);
        }

        public static readonly BindableProperty SafeFooterAreaColorProperty = BindableProperty.Create(nameof(SafeFooterAreaColor), typeof(Color), typeof(BaseContentPage));
        public Color SafeFooterAreaColor
        {
            get => (Color)GetValue(SafeFooterAreaColorProperty);
            set => SetValue(SafeFooterAreaColorProperty, value);
        }


        private bool iconIsVisible;
        /// <summary>
        /// Visible only when the app-wide switch and the per-page flag are both true and the
        /// signed-in user is not required to change the password; with no user signed in the
        /// password check is skipped. Example: both flags true and MustChangePassword true gives
        /// false.
        /// </summary>
        public bool IconIsVisible
        {
            get
            {
                if (App.Current.UserInfo == null)
                {
                    return Constants.Current.AppIconIsVisible && iconIsVisible;
                }
                return !App.Current.UserInfo.MustChangePassword && Constants.Current.AppIconIsVisible && iconIsVisible;
            }
            set
            {
                iconIsVisible = value;
                // The setter raises the change itself because the value is kept in a field rather
                // than a bindable property.
                OnPropertyChanged("IconIsVisible");
            }
        }

        public static readonly BindableProperty NavigationBackButtonProperty = BindableProperty.Create(nameof(NavigationBackButton), typeof(bool), typeof(BaseContentPage), false, BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) => { NavigationBackButtonPropertyChanged(bindable, oldValue, newValue); });
        private static void NavigationBackButtonPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var baseContentPage = (BaseContentPage)bindable;
        }
        public bool NavigationBackButton
        {
            // The stored value is masked while the user must change the password; with UserInfo
            // null the comparison null != true is true, so the stored value alone decides.
            get => (bool)GetValue(NavigationBackButtonProperty) && App.Current.UserInfo?.MustChangePassword != true;
            set => SetValue(NavigationBackButtonProperty, value);
        }

        public static readonly BindableProperty LogoutButtonIsVisibleProperty = BindableProperty.Create(nameof(LogoutButtonIsVisible), typeof(bool), typeof(BaseContentPage), false);
        public bool LogoutButtonIsVisible
        {
            get => (bool)GetValue(LogoutButtonIsVisibleProperty);
            set => SetValue(LogoutButtonIsVisibleProperty, value);
        }

        public static readonly BindableProperty NotificationButtonProperty = BindableProperty.Create(nameof(NotificationButton), typeof(bool), typeof(BaseContentPage), false, BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) => { NotificationButtonPropertyChanged(bindable, oldValue, newValue); });

        /// <summary>
        /// Runs only when the button is switched on; switching it off does nothing. This is async
        /// void inside a property-changed callback, so the exception is caught here and passed to
        /// App.Current.HandleException.
        /// </summary>
        private static async void NotificationButtonPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var contentPage = (BaseContentPage)bindable;
            if ((bool)newValue)
            {
                try
                {
                    await contentPage.NotificationViewModel.RefreshNotifications();
                    // Raised only after the counts have loaded, so bindings re-read the computed
                    // properties against fresh values.
                    contentPage.OnPropertyChanged("NotificationButtonIsVisible");
                    contentPage.OnPropertyChanged("NotificationCountImage");
                    contentPage.OnPropertyChanged("MessagesNotificationCountImage");
                    contentPage.OnPropertyChanged("DocumentsNotificationCountImage");
                }
                catch (Exception e)
                {
                    await App.Current.HandleException(e);
                }
            }
        }

        public bool NotificationButton
        {
            get => (bool)GetValue(NotificationButtonProperty);
            set => SetValue(NotificationButtonProperty, value);
        }

        /// <summary>
        /// Computed and not bindable, so callers must raise its change by name after the counts
        /// change, as RefreshNotifications does.
        /// </summary>
        public bool NotificationButtonIsVisible => NotificationButton && NotificationViewModel.NotificationCount > 0 && App.Current.UserInfo?.MustChangePassword != true;


        public static readonly BindableProperty SPTitleProperty = BindableProperty.Create(nameof(SPTitle), typeof(string), typeof(BaseContentPage), null, BindingMode.TwoWay, null);
        public string SPTitle
        {
            get => GetValue(SPTitleProperty) as string;
            set => SetValue(SPTitleProperty, value);
        }

        public static readonly BindableProperty PageTransitionProperty = BindableProperty.Create(nameof(PageTransition), typeof(bool), typeof(BaseContentPage), false);
        public bool PageTransition
        {
            get => (bool)GetValue(PageTransitionProperty);
            set => SetValue(PageTransitionProperty, value);
        }

        public static readonly BindableProperty PushTransitionProperty = BindableProperty.Create(nameof(PushTransition), typeof(PushTransitions), typeof(BaseContentPage), PushTransitions.FromLeft);
        public PushTransitions PushTransition
        {
            get => (PushTransitions)GetValue(PushTransitionProperty);
            set => SetValue(PushTransitionProperty, value);
        }

        public static readonly BindableProperty PopTransitionProperty = BindableProperty.Create(nameof(PopTransition), typeof(PopTransitions), typeof(BaseContentPage), PopTransitions.ToRight);
        public PopTransitions PopTransition
        {
            get => (PopTransitions)GetValue(PopTransitionProperty);
            set => SetValue(PopTransitionProperty, value);
        }

        public static readonly BindableProperty PageActivityIndicatorColorProperty = BindableProperty.Create(nameof(PageActivityIndicatorColor), typeof(Color), typeof(BaseContentPage));
        public Color PageActivityIndicatorColor
        {
            get => (Color)GetValue(PageActivityIndicatorColorProperty);
            set => SetValue(PageActivityIndicatorColorProperty, value);
        }

        public static readonly BindableProperty PageActivityIndicatorIsRunningProperty = BindableProperty.Create(nameof(PageActivityIndicatorIsRunning), typeof(bool), typeof(BaseContentPage), false);
        public bool PageActivityIndicatorIsRunning
        {
            get => (bool)GetValue(PageActivityIndicatorIsRunningProperty);
            set => SetValue(PageActivityIndicatorIsRunningProperty, value);
        }

        public static readonly BindableProperty DefaultPageActivityIndicatorIsRunningProperty = BindableProperty.Create(nameof(DefaultPageActivityIndicatorIsRunning), typeof(bool), typeof(BaseContentPage), false);
        public bool DefaultPageActivityIndicatorIsRunning
        {
            get => (bool)GetValue(DefaultPageActivityIndicatorIsRunningProperty);
            set => SetValue(DefaultPageActivityIndicatorIsRunningProperty, value);
        }
        /// <summary>
        /// PaddingBottom is a plain property that raises its own change notification instead of
        /// using a BindableProperty.
        /// </summary>
        private double paddingBottom { get; set; }
        public double PaddingBottom
        {
            get => paddingBottom;
            set
            {
                paddingBottom = value;
                OnPropertyChanged("PaddingBottom");
            }
        }

        /// <summary>
        /// Picks a resource by the count, capped at nine. Example: 3 gives "Zahl3.svg", and 14
        /// gives "Zahl9.svg"; zero or less returns null so no image is shown.
        /// </summary>
        public SvgImageSource NotificationCountImage
        {
            get
            {
                if (NotificationViewModel.NotificationCount > 0)
                {
                    return ImageSourceManager.Current.FromResource($"Zahl{Math.Min(NotificationViewModel.NotificationCount, 9)}.svg");
                }
                return null;
            }
        }

        public SvgImageSource DocumentsNotificationCountImage
        {
            get
            {
                if (NotificationViewModel.DocumentsNotificationCount > 0)
                {
                    return ImageSourceManager.Current.FromResource($"Zahl{Math.Min(NotificationViewModel.DocumentsNotificationCount, 9)}.svg");
                }
                return null;
            }
        }

        public SvgImageSource MessagesNotificationCountImage
        {
            get
            {
                if (NotificationViewModel.MessagesNotificationCount > 0)
                {
                    return ImageSourceManager.Current.FromResource($"Zahl{Math.Min(NotificationViewModel.MessagesNotificationCount, 9)}.svg");
                }
                return null;
            }
        }

        public SvgImageSource DocumentTransferNotificationCountImage
        {
            get
            {
                if (NotificationViewModel.DocumentTransferNotificationCount > 0)
                {
                    return ImageSourceManager.Current.FromResource($"Zahl{Math.Min(NotificationViewModel.DocumentTransferNotificationCount, 9)}.svg");
                }
                return null;
            }
        }

        public SvgImageSource AllServicesNotificationCountImage
        {
            get
            {
                // Uses the combined count of messages and document transfers. Example: 4 messages
                // and 7 transfers sum to 11, which is capped to "Zahl9.svg"; null is returned only
                // when neither count is positive.
                if (NotificationViewModel.MessagesNotificationCount > 0 || NotificationViewModel.DocumentTransferNotificationCount > 0)
                {
                    var count = NotificationViewModel.MessagesNotificationCount + NotificationViewModel.DocumentTransferNotificationCount;
                    return ImageSourceManager.Current.FromResource($"Zahl{Math.Min(count, 9)}.svg");
                }
                return null;
            }
        }
        /// <summary>
        /// async void override, so RefreshNotifications catches its own errors. The subscription
        /// added here must be matched by the removal in OnDisappearing; otherwise hidden pages
        /// would keep refreshing and the shared event would hold a reference to the page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            this.SetSafeArea(true);
            SignalRClient.OnNotify += SignalR_OnNotify;
            // Re-evaluated on each appearance because the user's password state can change while
            // the page is off screen.
            OnPropertyChanged("IconIsVisible");
            // Counts are fetched only when the page shows both the navigation bar and the
            // notification button.
            if (ShowNavigation && NotificationButton)
            {
                await RefreshNotifications();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            SignalRClient.OnNotify -= SignalR_OnNotify;
        }
        /// <summary>
        /// The returned value tells the platform whether the back press was handled; true stops the
        /// default behavior.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return BackButtonPressed();
        }

        /// <summary>
        /// Calls the base implementation directly, bypassing the override, so that a
        /// NavigationBackButton_Clicked handler can fall back to the default behavior without
        /// re-entering BackButtonPressed.
        /// </summary>
        public void BaseBackButtonPressed()
        {
            base.OnBackButtonPressed();
        }

        /// <summary>
        /// A subscribed handler takes full control, and with several subscribers the last one's
        /// return value is used. Otherwise a modal or navigated page is popped and the press is
        /// reported as handled; if neither applies, false leaves the press to the platform.
        /// </summary>
        private bool BackButtonPressed()
        {
            if (NavigationBackButton_Clicked != null)
            {
                return NavigationBackButton_Clicked();
            }
            else if (this.IsModalOrNavigated())
            {
                // The pop is queued on the main thread and not awaited, so true is returned at
                // once, before the navigation finishes.
                Device.BeginInvokeOnMainThread(async () => { await App.Current.Pop(); });
                return true;
            }


            return false;
        }

        /// <summary>
        /// Errors from the view model go to the app's handler, and the change notifications below
        /// are raised even after a failure, so badges re-read whatever counts the view model then
        /// holds.
        /// </summary>
        public async Task RefreshNotifications()
        {
            try
            {
                await NotificationViewModel.RefreshNotifications();
            }
            catch (Exception e)
            {
                await App.Current.HandleException(e);
            }
            OnPropertyChanged("NotificationButtonIsVisible");
            OnPropertyChanged("NotificationCountImage");
            OnPropertyChanged("MessagesNotificationCountImage");
            OnPropertyChanged("DocumentsNotificationCountImage");
            OnPropertyChanged("DocumentTransferNotificationCountImage");
            OnPropertyChanged("AllServicesNotificationCountImage");
        }

        /// <summary>
        /// async void event handler fed by SignalR. Each of the four notification events listed
        /// first reloads the counts; NotificationDeleted stops there, while the other three also
        /// reload the matching content view model.
        /// </summary>
        private async void SignalR_OnNotify(EventType eventType)
        {
            switch (eventType)
            {
                case EventType.NotificationDeleted:
                case EventType.NotificationUpdated:
                case EventType.NotificationDocumentTransfered:
                case EventType.NotificationSendAll:
                    await RefreshNotifications();
                    break;
            }
            // Runs after the count refresh has completed, and each reload has its own catch, so a
            // failing content reload does not affect the badges that were already updated.
            if (eventType == EventType.NotificationSendAll)
            {
                try
                {
                    await ViewModelLocator.Current.MessagesContent.RefreshData();
                }
                catch (Exception e)
                {
                    await App.Current.HandleException(e);
                }
            }
            else if (eventType == EventType.NotificationUpdated)
            {
                try
                {
                    await ViewModelLocator.Current.DocumentsContent.RefreshData();
                }
                catch (Exception e)
                {
                    await App.Current.HandleException(e);
                }
            }
            else if (eventType == EventType.NotificationDocumentTransfered)
            {
                try
                {
                    await ViewModelLocator.Current.DocumentTransferContent.RefreshData();
                }
                catch (Exception e)
                {
                    await App.Current.HandleException(e);
                }
            }
        }

        private void Logout_Clicked(object sender, EventArgs eventArgs)
        {
            App.Current.Logout(true, false);
        }

        /// <summary>
        /// The popup is sized from the display. Example: an 800 by 400 screen gives a height of 480
        /// and a width of 380. Init is called before the view is handed to the popup.
        /// </summary>
        private void Notifications_Clicked(object sender, EventArgs e)
        {
            var notifButton = new NotificationView
            {
                HeightRequest = DeviceDisplayInfo.Current.Height * .6,
                WidthRequest = DeviceDisplayInfo.Current.Width - 20,
            };
            notifButton.Init();
            Tools.Popup.ShowPopup(notifButton, Tools.Popup.PopupMode.Center, null, false);
        }

        private void Back_Clicked(object sender, EventArgs eventArgs)
        {
            // The return value is ignored because a tap on the on-screen button has no platform
            // default to suppress.
            BackButtonPressed();
        }
    }
}
