/*
 * Describes one activity-list entry as a plain property bag: type, id, titles, icon, last change
 * time, open and web-only flags, three nullable status values that stay null unless assigned, and
 * a status text.
 */
using System;
using NorbeRio.BusinessCase;
using NorbeRio.BusinessCaseBundle;
using NorbeRio.Offer;

namespace NorbeRio
{
    public class Activity
    {
        public ActivityType Type { get; set; }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Icon { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public bool IsOpen { get; set; }
        public bool WebOnly { get; set; }
        public BusinessCaseStatus? BusinessCaseStatus { get; set; }
        public BusinessCaseBundleStatus? BusinessCaseBundleStatus { get; set; }
        public OfferStatus? OfferStatus { get; set; }
        public string StatusText { get; set; }
    }
}
