/*
 * Holds a DataForm and a Priv list, matching the other two external access classes.
 */
using NorbeRio.Identity.Privs;
using System.Collections.Generic;

namespace NorbeRio.Identity.Settings.ExternalAccess
{
    public class ExternalAccessRegLinkEditor
    {
        public DataForm Form { get; set; }

        public IList<Priv> Privs { get; set; }
    }
}
