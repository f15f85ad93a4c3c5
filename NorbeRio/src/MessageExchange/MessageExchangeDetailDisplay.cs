/*
 * Holds one message of a message exchange thread for display. It carries the text, author text and
 * creation time, flags for deletion, origin and a pending notification, and any attached files.
 */
using System;
using System.Collections.Generic;
using NorbeRio.StorageFile;

namespace NorbeRio.MessageExchange
{
    public class MessageExchangeDetailDisplay
    {
        public int Id { get; set; }
        public string? MessageText { get; set; }
        public string? CreatedUserText { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool Deleted { get; set; }
        public bool IsFromUser { get; set; }
        public bool IsFromAdmin { get; set; }
        public bool HasNotification { get; set; }
        public IEnumerable<StorageFileDisplay>? Files { get; set; }
    }
}
