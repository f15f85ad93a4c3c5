/*
 * Resolves the title and description of in-app notifications. Generic texts sit under
 * "Andere.Notification.{referenceTypeName}", while business-case and offer texts start with the
 * case or offer name followed by "Notification" and a reference flag. Every part of a key must be
 * non-empty, and each method passes the finished key to Strings.Locate.
 */
using System;

namespace NorbeRio.Locales.Andere
{
    public class Notification
    {
        public string GetTitle(string referenceTypeName)
        {
            if (string.IsNullOrEmpty(referenceTypeName))
                throw new ArgumentNullException(nameof(referenceTypeName));

            // For reference type "Nachricht" the key is "Andere.Notification.Nachricht.Titel".
            return Strings.Locate($"Andere.Notification.{referenceTypeName}.Titel");
        }

        public string GetBusinessCaseTitle(string businessCaseName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(businessCaseName))
                throw new ArgumentNullException(nameof(businessCaseName));

            if (string.IsNullOrEmpty(referenceFlag))
                throw new ArgumentNullException(nameof(referenceFlag));

            // For case "X" and flag "Erledigt" the key is "X.Notification.Erledigt.Titel", kept
            // inside the business case's own key tree.
            return Strings.Locate($"{businessCaseName}.Notification.{referenceFlag}.Titel");
        }

        public string GetOfferTitle(string offerName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(offerName))
                throw new ArgumentNullException(nameof(offerName));

            if (string.IsNullOrEmpty(referenceFlag))
                throw new ArgumentNullException(nameof(referenceFlag));

            // Same layout as the business-case variant, with the offer name first.
            return Strings.Locate($"{offerName}.Notification.{referenceFlag}.Titel");
        }

        public string GetDescription(string referenceTypeName)
        {
            if (string.IsNullOrEmpty(referenceTypeName))
                throw new ArgumentNullException(nameof(referenceTypeName));

            // Pairs with GetTitle: the same reference type selects "Beschreibung".
            return Strings.Locate($"Andere.Notification.{referenceTypeName}.Beschreibung");
        }

        public string GetBusinessCaseDescription(string businessCaseName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(businessCaseName))
                throw new ArgumentNullException(nameof(businessCaseName));

            if (string.IsNullOrEmpty(referenceFlag))
                throw new ArgumentNullException(nameof(referenceFlag));

            return Strings.Locate($"{businessCaseName}.Notification.{referenceFlag}.Beschreibung");
        }

        public string GetOfferDescription(string offerName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(offerName))
                throw new ArgumentNullException(nameof(offerName));

            if (string.IsNullOrEmpty(referenceFlag))
                throw new ArgumentNullException(nameof(referenceFlag));

            return Strings.Locate($"{offerName}.Notification.{referenceFlag}.Beschreibung");
        }
    }
}
