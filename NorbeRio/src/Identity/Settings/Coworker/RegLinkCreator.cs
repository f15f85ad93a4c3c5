using NorbeRio.Identity.Privs;
using System.Collections.Generic;

namespace NorbeRio.Identity.Settings.Coworker
{
    /// <summary>
    /// Einstellungsseite "Mitarbeiter".
    /// </summary>
    public class RegLinkCreator
    {
        /// <summary>
        /// Zugangsdaten des neuen Mitarbeiters.
        /// </summary>
        public DataForm Form { get; set; }

        /// <summary>
        /// Zugreifbare Rechte des neuen Mitarbeiters.
        /// </summary>
        public IList<Priv> Privs { get; set; }
    }
}
