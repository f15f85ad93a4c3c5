/*
 * Resolves form texts: field labels, help texts, group labels, titles, button titles and
 * validation messages. Field and group keys use "!" between the form name and the item, for
 * example "Form!Feld", while titles and form validation messages use a dot. Field keys come from
 * the property name, or from the caption when there is none, with the text trimmed and its inner
 * spaces turned into underscores.
 */
using System;

namespace NorbeRio.Locales.Andere
{
    public class Form
    {
        public string GetLabel(string gruppeName, string formName, string propertyName, string caption)
        {
            // The property name wins over the caption; both empty throws. For caption " Vor name "
            // and form "F" the key is "F!Vor_name".
            var key = propertyName;
            if (string.IsNullOrEmpty(key))
                key = caption;

            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("propertyName or caption is null");

            key = key.Trim().Replace(" ", "_");
            return Strings.Locate($"{formName}!{key}");
        }

        public string GetHelpText(string gruppeName, string formName, string propertyName, string caption)
        {
            var key = propertyName;
            if (string.IsNullOrEmpty(key))
                key = caption;

            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("propertyName or caption is null");

            key = key.Trim().Replace(" ", "_");
            // Uses the same field key as GetLabel plus ".Hilfe", so a label and its help text stay
            // paired.
            return Strings.Locate($"{formName}!{key}.Hilfe");
        }

        public string GetGroupLabel(string gruppe, string formName, string groupName)
        {
            if (string.IsNullOrEmpty(formName))
                throw new ArgumentNullException("formName");

            if (string.IsNullOrEmpty(groupName))
                throw new ArgumentNullException("groupName");

            groupName = groupName.Trim().Replace(" ", "_");
            // For group "Daten Person" on form "F" the key is "F!Gruppe_Daten_Person".
            return Strings.Locate($"{formName}!Gruppe_{groupName}");
        }

        public string GetTitle(string formName)
        {
            if (string.IsNullOrEmpty(formName))
                throw new ArgumentNullException("formName");

            return Strings.Locate($"{formName}.Titel");
        }

        public string GetButtonTitle(string formName)
        {
            if (string.IsNullOrEmpty(formName))
                throw new ArgumentNullException(nameof(formName));

            return Strings.Locate($"{formName}.ButtonTitel");
        }

        public string GetGlobalValidationMessage(string validationError, params object[] args)
        {
            if (string.IsNullOrEmpty(validationError))
                throw new ArgumentNullException(nameof(validationError));

            var formattedValidationerror = Strings.Locate($"Andere.Validierung.{validationError}");
            // Formatting only happens when arguments are given, so a message without args is
            // returned as stored, even if it holds literal braces that string.Format would reject.
            if (args != null && args.Length > 0)
            {
                formattedValidationerror = string.Format(formattedValidationerror, args);
            }

            return formattedValidationerror;
        }

        public string GetValidationMessage(string formName, string validationError)
        {
            if (string.IsNullOrEmpty(formName))
                throw new ArgumentNullException("formName");

            if (string.IsNullOrEmpty(validationError))
                throw new ArgumentNullException("validationError");

            // Form-specific messages are never formatted; for ("F", "Pflicht") the key is
            // "F.Pflicht".
            return Strings.Locate($"{formName}.{validationError}");
        }
    }
}
