/*
 * Supplies the localized pieces of notification e-mails: header, footer, subject and body, plus
 * the subject and body of a security-token mail. Generic subjects and bodies sit under
 * "Andere.EmailNotification.{referenceTypeName}", while business-case and offer variants put the
 * case or offer name first and a reference flag in the middle. Each text is resolved by
 * Strings.Locate; the properties use the current language, and the Get…(language) overloads choose
 * the language explicitly.
 */
using System;

namespace NorbeRio.Locales.Andere
{
    public class EmailNotification
    {
        public string Header
        {
            // Resolves in the current language; GetHeader below takes the language as an argument
            // and falls back to the current one when it is null or empty.
            get { return Strings.Locate("Andere.EmailNotification.Header"); }
        }

        public string GetHeader(string language)
        {
            return Strings.Locate("Andere.EmailNotification.Header", language);
        }

        public string Footer
        {
            get { return Strings.Locate("Andere.EmailNotification.Footer"); }
        }

        /// <summary>
        /// Same key as Footer; passing a language lets a mail be rendered in the recipient's
        /// language rather than the current one.
        /// </summary>
        public string GetFooter(string language)
        {
            return Strings.Locate("Andere.EmailNotification.Footer", language);
        }

        public string GetSubject(string referenceTypeName)
        {
            if (string.IsNullOrEmpty(referenceTypeName))
                throw new System.ArgumentNullException(nameof(referenceTypeName));

            return Strings.Locate($"Andere.EmailNotification.{referenceTypeName}.Betreff");
        }

        public string GetBusinessCaseSubject(string businessCaseName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(businessCaseName))
                throw new System.ArgumentNullException(nameof(businessCaseName));

            if (string.IsNullOrEmpty(referenceFlag))
                throw new System.ArgumentNullException(nameof(referenceFlag));

            // For case "X" and flag "Neu" the key is "X.EmailNotification.Neu.Betreff", so the
            // text lives under the business case's own key tree, not under "Andere".
            return Strings.Locate($"{businessCaseName}.EmailNotification.{referenceFlag}.Betreff");
        }

        public string GetOfferSubject(string offerName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(offerName))
                throw new System.ArgumentNullException(nameof(offerName));

            if (string.IsNullOrEmpty(referenceFlag))
                throw new System.ArgumentNullException(nameof(referenceFlag));

            return Strings.Locate($"{offerName}.EmailNotification.{referenceFlag}.Betreff");
        }

        public string GetBody(string referenceTypeName)
        {
            if (string.IsNullOrEmpty(referenceTypeName))
                throw new System.ArgumentNullException(nameof(referenceTypeName));

            // Pairs with GetSubject: the same reference type name selects "Nachricht" instead of
            // "Betreff".
            return Strings.Locate($"Andere.EmailNotification.{referenceTypeName}.Nachricht");
        }

        public string GetBusinessCaseBody(string businessCaseName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(businessCaseName))
                throw new System.ArgumentNullException(nameof(businessCaseName));

            if (string.IsNullOrEmpty(referenceFlag))
                throw new System.ArgumentNullException(nameof(referenceFlag));

            return Strings.Locate($"{businessCaseName}.EmailNotification.{referenceFlag}.Nachricht");
        }

        public string GetOfferBody(string offerName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(offerName))
                throw new System.ArgumentNullException(nameof(offerName));

            if (string.IsNullOrEmpty(referenceFlag))
                throw new System.ArgumentNullException(nameof(referenceFlag));

            return Strings.Locate($"{offerName}.EmailNotification.{referenceFlag}.Nachricht");
        }

        public string SecurityTokenSubject
        {
            get { return Strings.Locate("Andere.EmailNotification.SecurityToken.Betreff"); }
        }

        /// <summary>
        /// The token is the only format argument, so the localized text refers to it as {0}; a null
        /// token is formatted as an empty string.
        /// </summary>
        public string GetSecurityTokenMessageBody(string token)
        {
            return string.Format(Strings.Locate("Andere.EmailNotification.SecurityToken.Nachricht"), token);
        }
    }
}
