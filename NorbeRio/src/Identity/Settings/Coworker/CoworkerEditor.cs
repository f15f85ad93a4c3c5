using NorbeRio.Identity.Privs;
using System.Collections.Generic;

namespace NorbeRio.Identity.Settings.Coworker
{
    /// <summary>
    /// Einstellungsseite "Mitarbeiter".
    /// </summary>
    public class CoworkerEditor
    {
        /// <summary>
        /// Zugangsdaten des neuen Mitarbeiters.
        /// </summary>
        public DataForm Form { get; set; }

        /// <summary>
        /// Zugreifbare Rechte des neuen Mitarbeiters.
        /// </summary>
        public IList<Priv> Privs { get; set; }

        /// <summary>
        /// Upper bound of the rights that may be granted to the new coworker.
        /// </summary>
        public IList<Priv> MaxPrivs { get; set; }
    }
}
