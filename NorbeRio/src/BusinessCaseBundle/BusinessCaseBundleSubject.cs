/*
 * Holds a bundle subject's icon, title and subtitle text.
 */
namespace NorbeRio.BusinessCaseBundle
{
    public class BusinessCaseBundleSubject
    {
        public string Icon { get; set; }

        public string Titel { get; set; }

        public string Subtitel { get; set; }
    }
}
