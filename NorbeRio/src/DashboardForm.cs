/*
 * Describes a dashboard tile that may carry header, body and footer forms, a grid display, a
 * title, button text, an icon and two styles. Further tiles nest in Children, which starts as an
 * empty list, so a tree can be built by adding to it.
 */
using System.Collections.Generic;

namespace NorbeRio
{
    public class DashboardForm
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string ButtonTitle { get; set; }
        public DashboardStyle BackgroundStyle { get; set; }
        public DashboardStyle HeaderStyle { get; set; }
        public string Icon { get; set; }
        public DataForm HeaderForm { get; set; }
        public DataForm Form { get; set; }
        public DataForm FooterForm { get; set; }
        public DataGridDisplay Grid { get; set; }
        public List<DashboardForm> Children { get; set; } = new List<DashboardForm>();

        public enum DashboardFormType
        {
            Form,
            Grid
        }

        /// <summary>
        /// Keine is value 0, so a new form's BackgroundStyle and HeaderStyle start as Keine. Each
        /// English name is an alias with the same value as the German member before it.
        /// </summary>
        public enum DashboardStyle
        {
            Keine,
            Primär, Primary = Primär,
            Sekundär, Secondary = Sekundär,
            Tertiär, Tertiary = Tertiär,
            Information, Info = Information,
            Warnung, Warning = Warnung,
            Erfolg, Success = Erfolg,
            Fehler, Error = Fehler,
            Schwarz, Dark = Schwarz,
            Weiss, Light = Weiss,
            Hell, LightColor = Hell,
            Dunkel, DarkColor = Dunkel
        }
    }
}
