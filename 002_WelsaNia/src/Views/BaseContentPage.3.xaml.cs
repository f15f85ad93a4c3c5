using Syncfusion.XForms.PopupLayout;
using WelsaNia.Resources;
using WelsaNia.Web.SignalR;
using WelsaNia.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views
{
    public partial class BaseContentPage : ContentPage
    {
        #region Properties
        public delegate Boolean NavigationBackButton_EventHandler();

        public enum PushTransitions
        {
            FromLeft = 1,
            FromRight = 2,
            FromTop = 3,
            FromBottom = 4,
            Fade = 5
        }

        public enum PopTransitions
        {
            ToLeft = 1,
            ToRight = 2,
            ToTop = 3,
            ToBottom = 4,
            Fade = 5
        }
        #endregion

        /// <summary>
        /// Handler for the notification-button bindable property; only a change to true triggers a
        /// refresh, and false does nothing. Runs as async void, so failures must be caught here or
        /// they are lost.
        /// </summary>
        private static async void NotificationButtonPropertyChanged(BindableObject bindable, Object oldValue, Object newValue)
        {
            BaseContentPage page = (BaseContentPage)bindable;

            if ((Boolean)newValue)
            {
                try
                {
                    await page.NotificationViewModel.RefreshNotifications();

                    // Only four count properties are raised here, unlike RefreshNotifications,
                    // which also raises the transfer and all-services counts.
                    page.OnPropertyChanged("NotificationButtonIsVisible");
                    page.OnPropertyChanged("NotificationCountImage");
                    page.OnPropertyChanged("MessagesNotificationCountImage");
                    page.OnPropertyChanged("DocumentsNotificationCountImage");
                }
                catch (Exception ex)
                {
                    await App.Current.HandleException(ex);
                }
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SafeAreaExtensions.SetSafeArea(this, true);

            // The handler is added on every appearance, and this class never removes it here, so
            // repeated visits may add it more than once.
            SignalRClient.OnNotify += SignalR_OnNotify;

            OnPropertyChanged("IconIsVisible");

            // Counts are fetched only when both the navigation bar and the notification button are
            // shown.
            if (ShowNavigation && NotificationButton)
            {
                await RefreshNotifications();
            }
        }

        public async Task RefreshNotifications()
        {
            try
            {
                await NotificationViewModel.RefreshNotifications();
            }
            catch (Exception ex)
            {
                await App.Current.HandleException(ex);
            }

            // Raised even when the refresh failed, so the bindings reread whatever counts the view
            // model holds.
            OnPropertyChanged("NotificationButtonIsVisible");
            OnPropertyChanged("NotificationCountImage");
            OnPropertyChanged("MessagesNotificationCountImage");
            OnPropertyChanged("DocumentsNotificationCountImage");
            OnPropertyChanged("DocumentTransferNotificationCountImage");
            OnPropertyChanged("AllServicesNotificationCountImage");
        }
    }
}
