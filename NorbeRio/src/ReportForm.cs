/*
 * Describes a report by name and title, with an optional input form.
 */
namespace NorbeRio
{
    public class ReportForm
    {
        public string Name { get; set; }
        public string? Titel { get; set; }
        public DataForm? Input { get; set; }

        /// <summary>
        /// Returns true whenever Input is not null.
        /// </summary>
        public bool IsInputNeeded => Input != null;
    }
}
