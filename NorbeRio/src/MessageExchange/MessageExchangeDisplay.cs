/*
 * Represents one message exchange thread for display, keyed by a subject id, with archive,
 * deletion and notification flags and its messages.
 */
using System;
using System.Collections.Generic;

namespace NorbeRio.MessageExchange
{
    public class MessageExchangeDisplay
    {
        public int SubjectId { get; set; }
        public string? SubjectText { get; set; }
        public bool Archived { get; set; }
        public DateTime ModifiedDate { get; set; }
        public bool HasNotification { get; set; }
        public bool Deleted { get; set; }

        /// <summary>
        /// This is a public field, not a property, and holds free-form subject details that may be
        /// null.
        /// </summary>
        public Dictionary<string, object>? SubjectInfo;

        public List<MessageExchangeDetailDisplay> Messages { get; set; } = new List<MessageExchangeDetailDisplay>();
    }
}
