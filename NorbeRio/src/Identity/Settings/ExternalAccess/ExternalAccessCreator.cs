/*
 * Pairs a DataForm with a list of Priv entries and declares no logic of its own.
 */
using NorbeRio.Identity.Privs;
using System.Collections.Generic;

namespace NorbeRio.Identity.Settings.ExternalAccess
{
    public class ExternalAccessCreator
    {
        public DataForm Form { get; set; }

        public IList<Priv> Privs { get; set; }
    }
}
