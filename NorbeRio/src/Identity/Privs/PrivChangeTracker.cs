/*
 * Pairs a tracking type and value with a map from Guid keys to lists of Priv entries.
 */
using System;
using System.Collections.Generic;

namespace NorbeRio.Identity.Privs
{
    public class PrivChangeTracker
    {
        public TrackingType TrackingType { get; set; }
                
        public string TrackingValue { get; set; }

        public IDictionary<Guid, IList<Priv>> OldUserPrivs { get; set; }
    }
}
