/*
 * Builds localized texts for business-case bundles from dotted resource keys and resolves them
 * through Strings.Locate. Most keys start with the bundle name, while import errors use a fixed
 * "Andere.BusinessCaseBundle.Import" prefix and are filled in with string.Format. Conflict texts
 * depend on the private MapConflictTypeName, which turns a conflict enum value into the German key
 * segment used in the resources.
 */
using NorbeRio.BusinessCaseBundle;
using System;

namespace NorbeRio.Locales.Andere
{
    public class BusinessCaseBundle
    {
        public string GetTitle(string businessCaseBundleName)
        {
            if (string.IsNullOrEmpty(businessCaseBundleName))
                throw new ArgumentNullException(nameof(businessCaseBundleName));

            return Strings.Locate($"{businessCaseBundleName}.Titel");
        }

        public string GetDescription(string businessCaseBundleName)
        {
            if (string.IsNullOrEmpty(businessCaseBundleName))
                throw new ArgumentNullException(nameof(businessCaseBundleName));

            return Strings.Locate($"{businessCaseBundleName}.Beschreibung");
        }

        public string GetStepTitle(string businessCaseBundleName, int stepNumber)
        {
            if (string.IsNullOrEmpty(businessCaseBundleName))
                throw new ArgumentNullException(nameof(businessCaseBundleName));

            if (stepNumber <= 0)
                throw new ArgumentException("stepNumber must be greater than zero.");

            return Strings.Locate($"{businessCaseBundleName}.{stepNumber}.Titel");
        }

        /// <summary>
        /// The confirmation step has no number; it uses the fixed segment "Confirmation", so for
        /// bundle "B" the key is "B.Confirmation.Titel".
        /// </summary>
        public string GetConfirmationStepTitle(string businessCaseBundleName)
        {
            if (string.IsNullOrEmpty(businessCaseBundleName))
                throw new ArgumentNullException(nameof(businessCaseBundleName));

            return Strings.Locate($"{businessCaseBundleName}.Confirmation.Titel");
        }

        public string GetDocumentTitle(string businessCaseBundleName, string documentName)
        {
            if (string.IsNullOrEmpty(businessCaseBundleName))
                throw new System.ArgumentNullException(nameof(businessCaseBundleName));

            if (string.IsNullOrEmpty(documentName))
                throw new System.ArgumentNullException(nameof(documentName));

            return Strings.Locate($"{businessCaseBundleName}.Dokument.{documentName}");
        }

        /// <summary>
        /// The key is only the suffix after "Fehler_", so key "Datei" resolves
        /// "Andere.BusinessCaseBundle.Import.Fehler_Datei". The localized text is always passed
        /// through string.Format, so its placeholders must match the number of args, or
        /// string.Format throws FormatException.
        /// </summary>
        public string GetImportError(string key, params object[] args)
        {
            if (string.IsNullOrEmpty(key))
                throw new System.ArgumentNullException(nameof(key));

            return string.Format(Strings.Locate($"Andere.BusinessCaseBundle.Import.Fehler_{key}"), args);
        }

        /// <summary>
        /// NoConflict is rejected here before any lookup; any other value that MapConflictTypeName
        /// does not know throws NotSupportedException there. For ("B", 3, MissingEntry) the key is
        /// "B.3.KonflikteLösen.EintragFehlt".
        /// </summary>
        public string GetConflictText(string businessCaseBundleName, int stepNumber, BusinessCaseBundleConflictType conflictType)
        {
            if (string.IsNullOrEmpty(businessCaseBundleName))
                throw new System.ArgumentNullException(nameof(businessCaseBundleName));

            if (stepNumber <= 0)
                throw new ArgumentException(nameof(stepNumber));

            if (conflictType == BusinessCaseBundleConflictType.NoConflict)
                throw new System.ArgumentNullException(nameof(conflictType));

            return Strings.Locate($"{businessCaseBundleName}.{stepNumber}.KonflikteLösen.{MapConflictTypeName(conflictType)}");
        }

        /// <summary>
        /// Only MissingEntry, NewEntry and EntryDiff have key segments; the "g" format puts the
        /// enum member's name into the exception message.
        /// </summary>
        private static string MapConflictTypeName(BusinessCaseBundleConflictType conflictType)
        {
            switch (conflictType)
            {
                case BusinessCaseBundleConflictType.MissingEntry:
                    return "EintragFehlt";
                case BusinessCaseBundleConflictType.NewEntry:
                    return "NeuerEintrag";
                case BusinessCaseBundleConflictType.EntryDiff:
                    return "EintragDifferenz";
                default:
                    throw new NotSupportedException($"{conflictType:g}");
            }
        }
    }
}
