/*
 * Holds one start page news entry with date, title, message and flags for banner and popup
 * display.
 */
using System;

namespace NorbeRio.News
{
    public class StartPageNews
    {
        public int Id { get; set; }
        public DateTime NewsDate { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public bool Banner { get; set; }
        public bool Popup { get; set; }
    }
}
