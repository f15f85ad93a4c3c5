using System.Collections.Generic;
using System.Linq;
using NorbeRio;

namespace WelsaNia.Views.Main
{
    /// <summary>
    /// One group of the grouped notification list: the heading and its rows, in the given order.
    /// </summary>
    public class NotificationGroupList : List<NotificationItem>
    {
        public NotificationGroupList(string group, IEnumerable<Notification> notifications)
            : base(notifications.Select(x => new NotificationItem(x)))
        {
            Group = group;
        }

        public string Group { get; private set; }
    }
}
