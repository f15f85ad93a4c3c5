using NorbeRio;
using WelsaNia.Tools;
using Xamarin.Forms;

namespace WelsaNia.Views.Main
{
    /// <summary>
    /// One row of the notification list. ReferenceId is the notification's ReferenceInt (0 when
    /// unset): the business case, message or transfer id that a tap opens.
    /// </summary>
    public class NotificationItem
    {
        public NotificationItem(Notification notification)
        {
            ReferenceType = notification.ReferenceType;
            ReferenceId = notification.ReferenceInt ?? 0;
            Date = notification.CreatedDate.ToString("dd.MM.yyyy");
            Title = notification.Title;
            Description = notification.Description;
            IconSource = string.IsNullOrEmpty(notification.Icon) ? null : ImageSourceManager.Current.FromIconName(notification.Icon);
        }

        public Notification.NotificationReferenceType ReferenceType { get; private set; }
        public int ReferenceId { get; private set; }
        public string Date { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public ImageSource IconSource { get; private set; }
        public bool HasIcon => IconSource != null;
    }
}
