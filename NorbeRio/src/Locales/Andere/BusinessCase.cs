/*
 * Turns a business-case name into localized text by building a dotted resource key from it and
 * resolving that key through Strings.Locate, which fills in the current language, host and tenant.
 */
namespace NorbeRio.Locales.Andere
{
    public class BusinessCase
    {
        public string GetTitle(string businessCaseName)
        {
            if (string.IsNullOrEmpty(businessCaseName))
                throw new System.ArgumentNullException(nameof(businessCaseName));

            // An empty name is rejected like a null one, so no key ever starts with a bare dot;
            // for "X" the key is "X.Titel".
            return Strings.Locate($"{businessCaseName}.Titel");
        }

        public string GetDescription(string businessCaseName)
        {
            if (string.IsNullOrEmpty(businessCaseName))
                throw new System.ArgumentNullException(nameof(businessCaseName));

            return Strings.Locate($"{businessCaseName}.Beschreibung");
        }

        public string GetStepTitle(string businessCaseName, int stepNumber)
        {
            if (string.IsNullOrEmpty(businessCaseName))
                throw new System.ArgumentNullException(nameof(businessCaseName));

            // Steps count from one; for name "X" and step 2 the key is "X.2.Titel".
            if (stepNumber <= 0)
                throw new System.ArgumentException("stepNumber must be greater than zero.");

            return Strings.Locate($"{businessCaseName}.{stepNumber}.Titel");
        }

        public string GetDocumentTitle(string businessCaseName, string documentName)
        {
            if (string.IsNullOrEmpty(businessCaseName))
                throw new System.ArgumentNullException(nameof(businessCaseName));

            if (string.IsNullOrEmpty(documentName))
                throw new System.ArgumentNullException(nameof(documentName));

            // For "X" and document "Antrag" the key is "X.Dokument.Antrag".
            return Strings.Locate($"{businessCaseName}.Dokument.{documentName}");
        }
    }
}
