/*
 * Resolves offer texts (titles, descriptions, steps, step actions, documents) from keys that start
 * with the offer name, plus import errors under a fixed "Andere.Offer.Import" prefix. Unlike
 * business cases, offer steps are named by strings and not by numbers. Each method checks that
 * every part of its key is non-empty and then resolves the key through Strings.Locate.
 */
namespace NorbeRio.Locales.Andere
{
    public class Offer
    {
        public string GetTitle(string offerName)
        {
            if (string.IsNullOrEmpty(offerName))
                throw new System.ArgumentNullException(nameof(offerName));

            return Strings.Locate($"{offerName}.Titel");
        }

        public string GetDescription(string offerName)
        {
            if (string.IsNullOrEmpty(offerName))
                throw new System.ArgumentNullException(nameof(offerName));

            return Strings.Locate($"{offerName}.Beschreibung");
        }

        public string GetStepTitle(string offerName, string stepName)
        {
            if (string.IsNullOrEmpty(offerName))
                throw new System.ArgumentNullException(nameof(offerName));

            if (string.IsNullOrEmpty(stepName))
                throw new System.ArgumentNullException(nameof(stepName));

            // For offer "O" and step "Prüfung" the key is "O.Prüfung.Titel".
            return Strings.Locate($"{offerName}.{stepName}.Titel");
        }

        public string GetStepActionTitle(string offerName, string stepName, string actionName)
        {
            if (string.IsNullOrEmpty(offerName))
                throw new System.ArgumentNullException(nameof(offerName));

            if (string.IsNullOrEmpty(stepName))
                throw new System.ArgumentNullException(nameof(stepName));

            if (string.IsNullOrEmpty(actionName))
                throw new System.ArgumentNullException(nameof(actionName));

            // Actions are nested below their step: ("O", "Prüfung", "Senden") gives
            // "O.Prüfung.Senden.Titel".
            return Strings.Locate($"{offerName}.{stepName}.{actionName}.Titel");
        }

        public string GetImportError(string key, params object[] args)
        {
            if (string.IsNullOrEmpty(key))
                throw new System.ArgumentNullException(nameof(key));

            // The localized text always goes through string.Format, so its placeholders must match
            // args or string.Format throws FormatException; key "Datei" resolves
            // "Andere.Offer.Import.Fehler_Datei".
            return string.Format(Strings.Locate($"Andere.Offer.Import.Fehler_{key}"), args);
        }

        public string GetDocumentTitle(string offerName, string documentName)
        {
            if (string.IsNullOrEmpty(offerName))
                throw new System.ArgumentNullException(nameof(offerName));

            if (string.IsNullOrEmpty(documentName))
                throw new System.ArgumentNullException(nameof(documentName));

            return Strings.Locate($"{offerName}.Dokument.{documentName}");
        }
    }
}
