/*
 * Holds one news entry with date, title and message, plus flags that choose where it appears: the
 * dashboard list, the archive, a dashboard banner or a dashboard popup.
 */
using System;

namespace NorbeRio.News
{
    public class SecureAreaNews
    {
        public int Id { get; set; }
        public DateTime NewsDate { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public bool VisibleOnDashboard { get; set; }
        public bool VisibleInArchive { get; set; }
        public bool BannerOnDashboard { get; set; }
        public bool PopupOnDashboard { get; set; }
    }
}
