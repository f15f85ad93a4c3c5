/*
 * Builds and classifies settings type keys of the form area.Einstellungen.name, and names the
 * fixed Andere settings keys as constants. ConfSettingType(Area.Personen, "X") gives
 * Personen.Einstellungen.X. IsConfSetting accepts that key because it parses the text before the
 * first dot as an Area and allows only Personen and Arbeitgeber.
 */
using System;

namespace NorbeRio.Identity.Settings
{
    public class SettingTypes
    {
        public static bool IsConfSetting(string type)
        {
            if (!string.IsNullOrEmpty(type))
            {
                var dot = type.IndexOf(".");

                if (dot > -1)
                {
                    var area = type.Substring(0, dot);

                    Area parsedArea;
                    // The parse is case-sensitive, so personen.Einstellungen.X returns false.
                    if (Enum.TryParse(area, out parsedArea))
                    {
                        return parsedArea == Area.Personen || parsedArea == Area.Arbeitgeber;
                    }
                }
            }

            // Also reached for null, empty or dot-free input and for text before the dot that does
            // not parse as an Area.
            return false;
        }

        public static string ConfSettingType(Area area, string name) => $"{area}.Einstellungen.{name}";

        public const string Notification = "Andere.Einstellungen.Benachrichtigung";

        public const string Email = "Andere.Einstellungen.Email";

        public const string Password = "Andere.Einstellungen.Kennwort";

        public const string Mobile = "Andere.Einstellungen.MobilNr";

        public const string TwoFactor = "Andere.Einstellungen.ZweiFaktor";

        public const string Coworker = "Andere.Einstellungen.Mitarbeiter";

        public const string BrokerPriv = "Andere.Einstellungen.MaklerBerechtigung";

        public const string ExternalAccess = "Andere.Einstellungen.ExternerZugriff";

        public const string DeleteAccount = "Andere.Einstellungen.ZugangAuflösen";

        public const string RoleSwap = "Andere.Einstellungen.Rollentausch";
    }
}
