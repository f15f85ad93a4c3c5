/*
 * Looks up the title text stored under reportName followed by .Titel.
 */
namespace NorbeRio.Locales.Andere
{
    public class Report
    {
        public string GetTitle(string reportName)
        {
            return Strings.Locate($"{reportName}.Titel");
        }
    }
}
