/*
 * Shows the user's notifications as a grouped list inside a popup and opens whatever a chosen
 * notification refers to. The view is its own binding context. Notifications are fetched from the
 * notification service by Init, by pull-to-refresh or by a SignalR change event, and each fetch
 * goes to SetDataSource. SetDataSource sorts them into titled groups by reference type and assigns
 * NotificationGroups, whose setter notifies the bindings. Selecting an item calls the static Open,
 * which dismisses the popup, switches to a page or tab and selects the related record there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeRio;
using WelsaNia.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelsaNia.Tools;
using WelsaNia.Web;
using NorbeRio.MessageExchange;
using WelsaNia.ViewModel;
using WelsaNia.Resources;
using WelsaNia.Web.SignalR;
using NorbeRio.SignalR;
using WelsaNia.Locales;

namespace WelsaNia.Views.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationView : ContentView
    {
        /// <summary>
        /// Backs IsBusy. It is set to true around the service fetches in Init and in the refresh
        /// command so that bound controls can show a loading state.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// Holds the most recent fetched notifications. Every fetch path overwrites it before
        /// passing it to SetDataSource.
        /// </summary>
        private IEnumerable<Notification> notifications;
        private List<NotificationGroupList> notificationGroups;

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public List<NotificationGroupList> NotificationGroups
        {
            get
            {
                return notificationGroups;
            }
            set
            {
                notificationGroups = value;
                OnPropertyChanged(nameof(NotificationGroups));
                // HasNoNotifications is computed from NotificationGroups, so it has to be
                // announced again whenever the groups change. Otherwise bindings to it would keep
                // a stale value.
                OnPropertyChanged(nameof(HasNoNotifications));
            }
        }

        public bool HasNoNotifications
        {
            get
            {
                // A null list means nothing has been loaded yet and gives false. The empty state
                // therefore appears only after a load produced zero groups, not before the first
                // fetch.
                return NotificationGroups != null && NotificationGroups.Count == 0;
            }
        }

        public NotificationView()
        {
            InitializeComponent();

            // The XAML bindings resolve against this view's own properties, such as IsBusy,
            // NotificationGroups and HasNoNotifications.
            BindingContext = this;

            // Each of the four listed change types re-fetches the full list and regroups it, and
            // other event types are ignored. A failed fetch goes to the app's exception handler
            // and leaves the current groups on screen.
            SignalRClient.OnNotify += async (EventType eventType) =>
            {
                switch (eventType)
                {
                    case EventType.NotificationsChanged:
                    case EventType.DocumentsChanged:
                    case EventType.MessageExchangeChanged:
                    case EventType.DocumentTransferChanged:
                        try
                        {
                            notifications = await WebClient.Current.NotificationService.GetNotifications(default(System.Threading.CancellationToken));
                            SetDataSource(notifications);
                        }
                        catch (Exception e)
                        {
                            await App.Current.HandleException(e);
                        }
                        break;
                    default:
                        break;
                }
            };

            NotificationListView.RefreshCommand = new Command(async () =>
            {
                // Stops the list's own pull-to-refresh spinner at once, so progress is shown only
                // through IsBusy.
                NotificationListView.IsRefreshing = false;
                IsBusy = true;

                try
                {
                    notifications = await WebClient.Current.NotificationService.GetNotifications(default(System.Threading.CancellationToken));
                }
                catch (Exception e)
                {
                    await App.Current.HandleException(e);
                    // The finally block still runs before this return, so IsBusy is reset.
                    // SetDataSource is skipped, which keeps the previous groups.
                    return;
                }
                finally
                {
                    IsBusy = false;
                }
                SetDataSource(notifications);
            });

            NotificationListView.ItemTapped += (o, e) =>
            {
                if (e.Item != null)
                {
                    string notification = e.Item as string;
                }
            };

            NotificationListView.ItemSelected += async (o, e) =>
            {

                if (e.SelectedItem != null)
                {
                    NotificationItem notificationItem = (NotificationItem)e.SelectedItem;
                    // Clearing the selection lets the same item be selected again later. A null
                    // selection is ignored by the check above.
                    NotificationListView.SelectedItem = null;

                    if (notificationItem != null)
                    {
                        await Open(notificationItem);
                    }
                }
            };
        }

        /// <summary>
        /// Goes where the notification is about, as a tap on it in the list does; a tapped push
        /// comes here too (App.OpenNotification).
        /// </summary>
        public static async System.Threading.Tasks.Task Open(NotificationItem notificationItem)
        {
            // Closes the notification popup before any navigation, whichever case follows.
            Tools.Popup.Dismiss();
            Notification.NotificationReferenceType notificationReferenceType = notificationItem.ReferenceType;
            switch (notificationReferenceType)
            {
                case Notification.NotificationReferenceType.Execution:
                    int gfId = notificationItem.ReferenceId;
                    BusinessCasePage businessCasePage = new BusinessCasePage();
                    // The page is pushed modally first and only then loads the business case for
                    // the reference id, so it appears before its data is filled in.
                    await App.Current.PushModal(businessCasePage, true);
                    await businessCasePage.Initialize(gfId);
                    break;
                case Notification.NotificationReferenceType.StorageFile:
                    // The storage file, message and transfer cases act only while MainPage is the
                    // current content page. Otherwise Open does nothing beyond dismissing the
                    // popup.
                    if (App.Current.CurrentContentPage is MainPage)
                    {
                        (App.Current.CurrentContentPage as MainPage).SelectedTab = MainPage.TabPages.Dokumente;
                        await ViewModelLocator.Current.DocumentsContent.Navigate(-1);
                        await ViewModelLocator.Current.DocumentsContent.RefreshData();
                    }
                    break;
                case Notification.NotificationReferenceType.MessageExchange:
                    if (App.Current.CurrentContentPage is MainPage)
                    {
                        MainPage overviewPage = App.Current.CurrentContentPage as MainPage;
                        try
                        {
                            // Messages are refreshed first so that the newly notified message is
                            // present when it is searched by id below.
                            await ViewModelLocator.Current.MessagesContent.RefreshData();
                            int messageId = notificationItem.ReferenceId;
                            // Picks the first subject that has a message whose Id equals
                            // ReferenceId. If no subject matches, the current selection is left as
                            // it was.
                            MessageExchangeDisplay selectedDisplay = ViewModelLocator.Current.MessagesContent.PostBox.MessageSubjects.FirstOrDefault(x => x.Messages.Any(y => y.Id == messageId));
                            if (selectedDisplay != null)
                            {
                                ViewModelLocator.Current.MessagesContent.SelectedSubject = selectedDisplay;
                            }

                            // When both features are enabled they share the Services tab. In that
                            // case the sub-tab index is set and the other feature's selection is
                            // cleared. When they are not both enabled, messages have a tab of
                            // their own.
                            if (Constants.Current.IsMessageExchangeEnabled && Constants.Current.IsDocumentTransferEnabled)
                            {
                                overviewPage.SelectedTab = MainPage.TabPages.Services;
                                ViewModelLocator.Current.ServicesContent.SelectedTabIndex = ViewModelLocator.Current.ServicesContent.MessageExchangeIndex;
                                ViewModelLocator.Current.DocumentTransferContent.SelectedDocumentTransfer = null;
                            }
                            else
                            {
                                overviewPage.SelectedTab = MainPage.TabPages.Nachrichten;
                            }
                        }
                        catch (Exception notificationMessageException)
                        {
                            await App.Current.HandleException(notificationMessageException);
                        }
                    }
                    break;
                case Notification.NotificationReferenceType.DocumentTransfer:
                    if (App.Current.CurrentContentPage is MainPage)
                    {
                        MainPage overviewPage = App.Current.CurrentContentPage as MainPage;
                        await ViewModelLocator.Current.DocumentTransferContent.RefreshData();
                        // Unlike the message case, the search result is assigned directly, so an
                        // unmatched id clears the selection to null.
                        ViewModelLocator.Current.DocumentTransferContent.SelectedDocumentTransfer = ViewModelLocator.Current.DocumentTransferContent.Dashboard.DocumentTransfers.FirstOrDefault(x => x.DocumentTransferId == notificationItem.ReferenceId);
                        if (Constants.Current.IsMessageExchangeEnabled && Constants.Current.IsDocumentTransferEnabled)
                        {
                            overviewPage.SelectedTab = MainPage.TabPages.Services;
                            ViewModelLocator.Current.ServicesContent.SelectedTabIndex = ViewModelLocator.Current.ServicesContent.DocumentTransferIndex;
                            ViewModelLocator.Current.MessagesContent.SelectedSubject = null;
                        }
                        else
                        {
                            overviewPage.SelectedTab = MainPage.TabPages.DokumentenTransfer;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The caller cannot await this method. It loads only when the groups are null or empty, so
        /// calls made after a non-empty load do nothing; later updates come from pull-to-refresh or
        /// SignalR. A failed fetch goes to the exception handler and leaves the groups unchanged.
        /// </summary>
        public async void Init()
        {
            if (NotificationGroups == null || NotificationGroups.Count() == 0)
            {
                IsBusy = true;
                try
                {
                    notifications = await WebClient.Current.NotificationService.GetNotifications(default(System.Threading.CancellationToken));
                }
                catch (Exception e)
                {
                    await App.Current.HandleException(e);
                    return;
                }
                finally
                {
                    IsBusy = false;
                }
                SetDataSource(notifications);
            }
        }

        /// <summary>
        /// Builds at most four groups in a fixed order: executions, storage files, messages,
        /// document transfers. Categories with no entries are omitted, and other reference types
        /// are dropped. For example, two executions and one message give two groups, titled by the
        /// localized Mutationen and Nachrichten keys. The notifications argument must not be null,
        /// because Where throws on a null source.
        /// </summary>
        void SetDataSource(IEnumerable<Notification> notifications)
        {
            List<NotificationGroupList> notificationGroupLists = new List<NotificationGroupList>();
            // Where is lazy. Count() enumerates the filtered sequence here, and the unmaterialized
            // sequence itself is what is handed to NotificationGroupList.
            IEnumerable<Notification> mutations = notifications.Where(x => x.ReferenceType == Notification.NotificationReferenceType.Execution);
            if (mutations.Count() > 0)
            {
                notificationGroupLists.Add(new NotificationGroupList(
                        StringLocator.Current.T("Andere.Dashboard.Mutationen"),
                        mutations));
            }
            IEnumerable<Notification> fileUploadNotifications = notifications.Where(x => x.ReferenceType == Notification.NotificationReferenceType.StorageFile);
            if (fileUploadNotifications.Count() > 0)
            {
                notificationGroupLists.Add(new NotificationGroupList(
                        StringLocator.Current.T("Andere.StorageFile.Titel"),
                        fileUploadNotifications));
            }
            IEnumerable<Notification> messageNotifications = notifications.Where(x => x.ReferenceType == Notification.NotificationReferenceType.MessageExchange);
            if (messageNotifications.Count() > 0)
            {
                notificationGroupLists.Add(new NotificationGroupList(
                        StringLocator.Current.T("Andere.MessageExchange.Nachrichten"),
                        messageNotifications));
            }
            IEnumerable<Notification> documentTransferNotifications = notifications.Where(x => x.ReferenceType == Notification.NotificationReferenceType.DocumentTransfer);
            if (documentTransferNotifications.Count() > 0)
            {
                notificationGroupLists.Add(new NotificationGroupList(
                        StringLocator.Current.T("Andere.DocumentTransfer.Titel"),
                        documentTransferNotifications));
            }
            // Assigning the property once, after all groups are built, raises a single round of
            // change notifications.
            NotificationGroups = notificationGroupLists;
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            Tools.Popup.Dismiss();
        }

        private async void DeleteAllNotification_Clicked(object sender, EventArgs e)
        {
            try
            {
                await WebClient.Current.NotificationService.MarkNotificationAsRead(default(System.Threading.CancellationToken));
                // Clears the list locally without fetching again, which makes HasNoNotifications
                // true. The app then refreshes its own notification state.
                SetDataSource(new List<Notification>());
                await App.Current.RefreshNotifications();
            }
            catch (Exception deleteAllException)
            {
                await App.Current.HandleException(deleteAllException);
                // On failure the popup stays open and the list is left as it was. Only a
                // successful run reaches the Dismiss call below.
                return;
            }
            Tools.Popup.Dismiss();
        }
    }
}
