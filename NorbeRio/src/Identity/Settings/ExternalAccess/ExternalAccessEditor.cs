/*
 * Same shape as ExternalAccessCreator: one DataForm plus a list of Priv entries.
 */
using NorbeRio.Identity.Privs;
using System.Collections.Generic;

namespace NorbeRio.Identity.Settings.ExternalAccess
{
    public class ExternalAccessEditor
    {
        public DataForm Form { get; set; }

        public IList<Priv> Privs { get; set; }
    }
}
