/*
 * Keeps the current user's notifications, fetched from the web client's notification service. From
 * them it derives a total count plus one count each for quality communication, attachment list and
 * document transfer references. Every count is computed from the list on each read and is 0 while
 * the list is null, which CleanUp restores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorbeRio;
using WelsaNia.Web;

namespace WelsaNia.ViewModel
{
    public class NotificationViewModel : CustomViewModelBase, IViewModel
    {
        // Properties
        private IEnumerable<Notification> notifications;
        public IEnumerable<Notification> Notifications
        {
            get => notifications;
            set
            {
                // The counts have no backing fields, so each must be announced here for bound
                // badges to update.
                notifications = value;
                OnPropertyChanged(nameof(Notifications));
                OnPropertyChanged(nameof(NotificationCount));
                OnPropertyChanged(nameof(MessagesNotificationCount));
                OnPropertyChanged(nameof(DocumentsNotificationCount));
                OnPropertyChanged(nameof(DocumentTransferNotificationCount));
            }
        }

        public int NotificationCount
        {
            get
            {
                if (Notifications != null)
                {
                    return Notifications.Count();
                }
                return 0;
            }
        }

        public int MessagesNotificationCount
        {
            get
            {
                if (Notifications != null)
                {
                    // Counts re-enumerate Notifications on each read; for example, two
                    // quality-communication items and one doc-transfer item give 2 here and 3 in
                    // NotificationCount.
                    return Notifications.Where(x => x.ReferenceType == Notification.NotificationReferenceType.QualityCommunication).Count();
                }
                return 0;
            }
        }

        public int DocumentsNotificationCount
        {
            get
            {
                if (Notifications != null)
                {
                    return Notifications.Where(x => x.ReferenceType == Notification.NotificationReferenceType.AttachmentList).Count();
                }
                return 0;
            }
        }

        public int DocumentTransferNotificationCount
        {
            get
            {
                if (Notifications != null)
                {
                    return Notifications.Where(x => x.ReferenceType == Notification.NotificationReferenceType.DocTransfer).Count();
                }
                return 0;
            }
        }

        public async Task RefreshNotifications()
        {
            // Assigning through the property raises notifications for the list and all four counts
            // together.
            var notifications = await WebClient.Current.NotificationService.GetNotifications();
            Notifications = notifications;
        }

        public void CleanUp()
        {
            Notifications = null;
        }
    }
    
}
