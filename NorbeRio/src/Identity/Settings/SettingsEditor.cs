/*
 * Carries one settings page: its type key, a special flag, title, description, current values as a
 * DataForm, button text and a redirect URI.
 */
using System;

namespace NorbeRio.Identity.Settings
{
    public class SettingsEditor
    {
        public string Type { get; set; }

        public bool IsSpecial { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public DataForm CurrentValues { get; set; }

        public string ButtonText { get; set; }

        public string RedirectUri { get; set; }
    }
}
