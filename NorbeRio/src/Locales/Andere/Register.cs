/*
 * Builds registration wizard localization keys from a wizard type and looks them up with
 * Strings.Locate. Each key starts with the type formatted by the g specifier, followed by
 * Registrierung; step keys add Schritt_ and the step number. Every method rejects
 * RegisterWizardType.Unknown. The step methods also reject step numbers below one, so steps count
 * from 1.
 */
using NorbeRio.Identity.Register;

namespace NorbeRio.Locales.Andere
{
    public class Register
    {
        public string GetTitle(RegisterWizardType type)
        {
            if (type == RegisterWizardType.Unknown)
            {
                throw new System.ArgumentNullException(nameof(type));
            }

            // For a type named Firma the key is Firma.Registrierung.Titel.
            return Strings.Locate($"{type:g}.Registrierung.Titel");
        }

        public string GetDescription(RegisterWizardType type)
        {
            if (type == RegisterWizardType.Unknown)
            {
                throw new System.ArgumentNullException(nameof(type));
            }

            return Strings.Locate($"{type:g}.Registrierung.Beschreibung");
        }

        public string GetStepTitle(RegisterWizardType type, int stepNumber)
        {
            if (type == RegisterWizardType.Unknown)
            {
                throw new System.ArgumentNullException(nameof(type));
            }

            if (stepNumber <= 0)
            {
                throw new System.ArgumentNullException(nameof(stepNumber));
            }

            // Step 2 of Firma gives Firma.Registrierung.Schritt_2.Titel.
            return Strings.Locate($"{type:g}.Registrierung.Schritt_{stepNumber}.Titel");
        }

        public string GetStepDescription(RegisterWizardType type, int stepNumber)
        {
            if (type == RegisterWizardType.Unknown)
            {
                throw new System.ArgumentNullException(nameof(type));
            }

            if (stepNumber <= 0)
            {
                throw new System.ArgumentNullException(nameof(stepNumber));
            }

            return Strings.Locate($"{type:g}.Registrierung.Schritt_{stepNumber}.Beschreibung");
        }

        public string GetStepDescription(RegisterWizardType type, int stepNumber, string stepVariant)
        {
            if (type == RegisterWizardType.Unknown)
            {
                throw new System.ArgumentNullException(nameof(type));
            }

            if (stepNumber <= 0)
            {
                throw new System.ArgumentNullException(nameof(stepNumber));
            }

            // Whitespace-only variants are rejected as well, because the variant becomes part of
            // the key.
            if (string.IsNullOrWhiteSpace(stepVariant))
            {
                throw new System.ArgumentNullException(nameof(stepVariant));
            }

            // An underscore joins the variant to the step number: step 2 with variant A gives
            // Schritt_2_A.Beschreibung.
            return Strings.Locate($"{type:g}.Registrierung.Schritt_{stepNumber}_{stepVariant}.Beschreibung");
        }

        public string GetStepError(RegisterWizardType type, int stepNumber, string errorName)
        {
            if (type == RegisterWizardType.Unknown)
            {
                throw new System.ArgumentNullException(nameof(type));
            }

            if (stepNumber <= 0)
            {
                throw new System.ArgumentNullException(nameof(stepNumber));
            }

            if (string.IsNullOrWhiteSpace(errorName))
            {
                throw new System.ArgumentNullException(nameof(errorName));
            }

            // The error name follows the step segment: step 3 with error Leer gives
            // Schritt_3.Fehler_Leer.
            return Strings.Locate($"{type:g}.Registrierung.Schritt_{stepNumber}.Fehler_{errorName}");
        }
    }
}
