/*
 * Represents one message in an offer's thread, with text, author text, creation time, deletion and
 * origin flags, and attached files that start as an empty list.
 */
using System;
using System.Collections.Generic;

namespace NorbeRio.Offer
{
    public class OfferMessage
    {
        public int Id { get; set; }
        public string MessageText { get; set; }
        public string? CreatedUserText { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool Deleted { get; set; }
        public bool IsFromUser { get; set; }
        public bool IsFromAdmin { get; set; }

        public IList<FileContent> Files { get; set; } = new List<FileContent>();
    }
}
