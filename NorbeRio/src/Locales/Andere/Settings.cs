/*
 * Builds settings page localization keys by appending segments to a settings type key, then looks
 * them up with Strings.Locate. GetTitle, GetDescription and GetButtonText throw ArgumentException
 * for a null or empty type, and the other methods throw ArgumentNullException. The step methods
 * require a step number of at least 1.
 */
namespace NorbeRio.Locales.Andere
{
    public class Settings
    {
        public string GetTitle(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new System.ArgumentException("type");
            }

            // With SettingTypes.Email the key is Andere.Einstellungen.Email.Titel.
            return Strings.Locate($"{type}.Titel");
        }

        public string GetDescription(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new System.ArgumentException("type");
            }

            return Strings.Locate($"{type}.Beschreibung");
        }

        /// <summary>
        /// This is the only getter here with a fallback text.
        /// </summary>
        public string GetButtonText(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new System.ArgumentException("type");
            }

            var result = Strings.Locate($"{type}.ButtonText");

            // When the type-specific lookup yields null or empty text, the shared
            // Andere.Button.Ändern text is used instead.
            if (string.IsNullOrEmpty(result))
            {
                result = Strings.Locate($"Andere.Button.Ändern");
            }

            return result;
        }

        public string GetStepTitle(string type, int stepNumber)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new System.ArgumentNullException(nameof(type));
            }

            if (stepNumber <= 0)
            {
                throw new System.ArgumentNullException(nameof(stepNumber));
            }

            // Step keys put Schritt_ and the number after the type, for example
            // Andere.Einstellungen.Kennwort.Schritt_1.Titel.
            return Strings.Locate($"{type}.Schritt_{stepNumber}.Titel");
        }

        public string GetStepDescription(string type, int stepNumber)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new System.ArgumentNullException(nameof(type));
            }

            if (stepNumber <= 0)
            {
                throw new System.ArgumentNullException(nameof(stepNumber));
            }

            return Strings.Locate($"{type}.Schritt_{stepNumber}.Beschreibung");
        }

        public string GetStepDescription(string type, int stepNumber, string stepVariant)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new System.ArgumentNullException(nameof(type));
            }

            if (stepNumber <= 0)
            {
                throw new System.ArgumentNullException(nameof(stepNumber));
            }

            // Whitespace-only variants are rejected, while type is checked only for null or empty.
            if (string.IsNullOrWhiteSpace(stepVariant))
            {
                throw new System.ArgumentNullException(nameof(stepVariant));
            }

            // Variant keys look like type.Schritt_2_Sms.Beschreibung for step 2 with variant Sms.
            return Strings.Locate($"{type}.Schritt_{stepNumber}_{stepVariant}.Beschreibung");
        }

        public string GetStepError(string type, int stepNumber, string errorName)
        {
            if (string.IsNullOrEmpty(type))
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

            // For step 1 with error Ungueltig the key is type.Schritt_1.Fehler_Ungueltig.
            return Strings.Locate($"{type}.Schritt_{stepNumber}.Fehler_{errorName}");
        }

        /// <summary>
        /// Looks up type.key for any key; key Hinweis under SettingTypes.Email gives
        /// Andere.Einstellungen.Email.Hinweis.
        /// </summary>
        public string GetString(string type, string key)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new System.ArgumentNullException(nameof(type));
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new System.ArgumentNullException(nameof(key));
            }

            return Strings.Locate($"{type}.{key}");
        }
    }
}
