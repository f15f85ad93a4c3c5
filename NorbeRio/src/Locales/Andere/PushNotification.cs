/*
 * Builds localization keys for push notification texts and looks each one up with Strings.Locate.
 * Each of five parts has three variants: campaign, title, description, custom data key and custom
 * data value. One variant is keyed under Andere.PushNotification by a reference type name, one by
 * a business case name and one by an offer name. The business case and offer variants also take a
 * reference flag. Every method throws ArgumentNullException for a null or empty argument before it
 * builds a key.
 */
namespace NorbeRio.Locales.Andere
{
    public class PushNotification
    {
        /// <summary>
        /// With referenceTypeName Dokument the key is Andere.PushNotification.Dokument.Kampagne.
        /// </summary>
        public string GetCampaign(string referenceTypeName)
        {
            if (string.IsNullOrEmpty(referenceTypeName))
            {
                throw new System.ArgumentNullException(nameof(referenceTypeName));
            }

            return Strings.Locate($"Andere.PushNotification.{referenceTypeName}.Kampagne");
        }

        /// <summary>
        /// The business case name takes the place of Andere as the first key segment: Fall with
        /// flag Neu looks up Fall.PushNotification.Neu.Kampagne.
        /// </summary>
        public string GetBusinessCaseCampaign(string businessCaseName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(businessCaseName))
            {
                throw new System.ArgumentNullException(nameof(businessCaseName));
            }

            // businessCaseName is checked first, so when both arguments are empty the exception
            // names businessCaseName.
            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{businessCaseName}.PushNotification.{referenceFlag}.Kampagne");
        }

        /// <summary>
        /// Offer keys have the same shape as business case keys, so an offer and a business case
        /// that share a name and flag resolve to the same entry.
        /// </summary>
        public string GetOfferCampaign(string offerName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(offerName))
            {
                throw new System.ArgumentNullException(nameof(offerName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{offerName}.PushNotification.{referenceFlag}.Kampagne");
        }

        /// <summary>
        /// Same key pattern as GetCampaign, but the last segment is Titel.
        /// </summary>
        public string GetTitle(string referenceTypeName)
        {
            if (string.IsNullOrEmpty(referenceTypeName))
            {
                throw new System.ArgumentNullException(nameof(referenceTypeName));
            }

            return Strings.Locate($"Andere.PushNotification.{referenceTypeName}.Titel");
        }

        /// <summary>
        /// Builds name.PushNotification.flag.Titel, for example Fall.PushNotification.Neu.Titel.
        /// </summary>
        public string GetBusinessCaseTitle(string businessCaseName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(businessCaseName))
            {
                throw new System.ArgumentNullException(nameof(businessCaseName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{businessCaseName}.PushNotification.{referenceFlag}.Titel");
        }

        /// <summary>
        /// Builds the same key that GetBusinessCaseTitle builds for an equal name and flag.
        /// </summary>
        public string GetOfferTitle(string offerName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(offerName))
            {
                throw new System.ArgumentNullException(nameof(offerName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{offerName}.PushNotification.{referenceFlag}.Titel");
        }

        /// <summary>
        /// Looks up the Beschreibung entry for the reference type under Andere.PushNotification.
        /// </summary>
        public string GetDescription(string referenceTypeName)
        {
            if (string.IsNullOrEmpty(referenceTypeName))
            {
                throw new System.ArgumentNullException(nameof(referenceTypeName));
            }

            return Strings.Locate($"Andere.PushNotification.{referenceTypeName}.Beschreibung");
        }

        /// <summary>
        /// Ends in Beschreibung; Fall and Neu give Fall.PushNotification.Neu.Beschreibung.
        /// </summary>
        public string GetBusinessCaseDescription(string businessCaseName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(businessCaseName))
            {
                throw new System.ArgumentNullException(nameof(businessCaseName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{businessCaseName}.PushNotification.{referenceFlag}.Beschreibung");
        }

        /// <summary>
        /// Offer counterpart of GetBusinessCaseDescription, built the same way from offerName.
        /// </summary>
        public string GetOfferDescription(string offerName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(offerName))
            {
                throw new System.ArgumentNullException(nameof(offerName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{offerName}.PushNotification.{referenceFlag}.Beschreibung");
        }

        /// <summary>
        /// The custom data key is itself looked up as localized text, from the reference type's
        /// CustomDataKey entry under Andere.PushNotification.
        /// </summary>
        public string GetCustomDataKey(string referenceTypeName)
        {
            if (string.IsNullOrEmpty(referenceTypeName))
            {
                throw new System.ArgumentNullException(nameof(referenceTypeName));
            }

            return Strings.Locate($"Andere.PushNotification.{referenceTypeName}.CustomDataKey");
        }

        /// <summary>
        /// For Fall and Neu this reads Fall.PushNotification.Neu.CustomDataKey.
        /// </summary>
        public string GetBusinessCaseCustomDataKey(string businessCaseName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(businessCaseName))
            {
                throw new System.ArgumentNullException(nameof(businessCaseName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{businessCaseName}.PushNotification.{referenceFlag}.CustomDataKey");
        }

        /// <summary>
        /// Builds the business case key shape from offerName and ends it in CustomDataKey.
        /// </summary>
        public string GetOfferCustomDataKey(string offerName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(offerName))
            {
                throw new System.ArgumentNullException(nameof(offerName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{offerName}.PushNotification.{referenceFlag}.CustomDataKey");
        }

        /// <summary>
        /// Pairs with GetCustomDataKey: the same reference type segment, with CustomDataValue as
        /// the last segment.
        /// </summary>
        public string GetCustomDataValue(string referenceTypeName)
        {
            if (string.IsNullOrEmpty(referenceTypeName))
            {
                throw new System.ArgumentNullException(nameof(referenceTypeName));
            }

            return Strings.Locate($"Andere.PushNotification.{referenceTypeName}.CustomDataValue");
        }

        /// <summary>
        /// Uses the same name and flag segments as GetBusinessCaseCustomDataKey, but ends in
        /// CustomDataValue.
        /// </summary>
        public string GetBusinessCaseCustomDataValue(string businessCaseName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(businessCaseName))
            {
                throw new System.ArgumentNullException(nameof(businessCaseName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{businessCaseName}.PushNotification.{referenceFlag}.CustomDataValue");
        }

        /// <summary>
        /// Ends in CustomDataValue; an empty offerName or referenceFlag throws before any lookup
        /// happens.
        /// </summary>
        public string GetOfferCustomDataValue(string offerName, string referenceFlag)
        {
            if (string.IsNullOrEmpty(offerName))
            {
                throw new System.ArgumentNullException(nameof(offerName));
            }

            if (string.IsNullOrEmpty(referenceFlag))
            {
                throw new System.ArgumentNullException(nameof(referenceFlag));
            }

            return Strings.Locate($"{offerName}.PushNotification.{referenceFlag}.CustomDataValue");
        }
    }
}
