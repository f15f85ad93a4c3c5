/*
 * Looks up SMS texts through Strings.Locate: a shared header and footer, messages per reference
 * type, business case or offer, and a security token message. The three message getters throw
 * ArgumentNullException for null or empty arguments.
 */
namespace NorbeRio.Locales.Andere
{
    public class SmsNotification
    {
        /// <summary>
        /// These properties are expression-bodied, so each read performs a fresh lookup and nothing
        /// is cached.
        /// </summary>
        public string Header => Strings.Locate($"Andere.SmsNotification.Header");

        public string Footer => Strings.Locate($"Andere.SmsNotification.Footer");

        public string GetMessage(string referenceTypeName)
        {
            if (string.IsNullOrEmpty(referenceTypeName))
            {
                throw new System.ArgumentNullException(nameof(referenceTypeName));
            }

            return Strings.Locate($"Andere.SmsNotification.{referenceTypeName}.Mitteilung");
        }

        public string GetBusinessCaseMessage(string businessCaseName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(businessCaseName))
            {
                throw new System.ArgumentNullException(nameof(businessCaseName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            // For Fall and Neu the key is Fall.SmsNotification.Neu.Mitteilung; offer messages use
            // the same shape.
            return Strings.Locate($"{businessCaseName}.SmsNotification.{referenceFlag}.Mitteilung");
        }

        public string GetOfferMessage(string offerName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(offerName))
            {
                throw new System.ArgumentNullException(nameof(offerName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{offerName}.SmsNotification.{referenceFlag}.Mitteilung");
        }

        public string GetSecurityTokenMessageBody(string token)
        {
            // The token fills the {0} placeholder of the located template, and a null token is
            // formatted as empty text.
            return string.Format(Strings.Locate($"Andere.SmsNotification.SecurityToken.Nachricht"), token);
        }
    }
}
