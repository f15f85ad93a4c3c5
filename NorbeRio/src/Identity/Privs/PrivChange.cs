namespace NorbeRio.Identity.Privs
{
    /// <summary>
    /// One right before and after a change, with names for display.
    /// </summary>
    public class PrivChange
    {
        /// <summary>
        /// Stammdatentext
        /// </summary>
        public int STID { get; set; }
        public string STName { get; set; }

        /// <summary>
        /// Arbeitgeber Id
        /// </summary>
        public int AGID { get; set; }
        public string AGName { get; set; }

        /// <summary>
        /// Abteilungs Id
        /// </summary>
        public int AbtID { get; set; }
        public string AbtName { get; set; }

        /// <summary>
        /// Zugriffsrecht (vorher)
        /// </summary>
        public PrivType OldValue { get; set; }

        /// <summary>
        /// Zugriffsrecht (nachher)
        /// </summary>
        public PrivType NewValue { get; set; }
    }
}
