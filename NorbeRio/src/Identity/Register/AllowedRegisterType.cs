namespace NorbeRio.Identity.Register
{
    /// <summary>
    /// One registration wizard offered to the user.
    /// </summary>
    public class AllowedRegisterType
    {
        /// <summary>
        /// Titel des Registrierungs Assistenten.
        /// </summary>
        public string Titel { get; set; }

        /// <summary>
        /// Beschreibung des Registrierungs Assistenten.
        /// </summary>
        public string Beschreibung { get; set; }

        /// <summary>
        /// Icon des Registrierungs Assistenten.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Typ des Registrierungs Assistenten.
        /// </summary>
        public IdentityWizardType Type { get; set; }

        /// <summary>
        /// Typ des Registrierungs Assistenten als String.
        /// </summary>
        public string TypeName => $"{this.Type:g}";

        /// <summary>
        /// Soll der Typ auf der Login Seite angezeigt werden.
        /// </summary>
        public bool ShowOnLoginPage { get; set; }
    }
}
