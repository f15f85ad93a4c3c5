/*
 * Holds a business case subject's icon, title and subtitle text.
 */
namespace NorbeRio.BusinessCase
{
    public class BusinessCaseSubject
    {
        public string Icon { get; set; }

        public string Titel { get; set; }

        public string Subtitel { get; set; }
    }
}
