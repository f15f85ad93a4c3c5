/*
 * Holds one timeline entry with icon, title, date and an optional data form.
 */
using System;

namespace NorbeRio
{
    public class TimelineItem
    {
        public string Icon { get; set; }
        public string Titel { get; set; }
        public DateTime Date { get; set; }
        public DataForm? DataFormItem { get; set; }
    }
}
