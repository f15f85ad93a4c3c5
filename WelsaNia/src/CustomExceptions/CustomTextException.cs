/*
 * An exception carrying a title, text, button label and icon font code, all read-only after
 * construction. No message is passed to the base Exception.
 */
using WelsaNia.Fonts;
using System;

namespace WelsaNia.CustomExceptions
{
    public class CustomTextException : Exception
    {
        public CustomTextException(string titel, string text, string button, IconFontCode icon)
        {
            this.Titel = titel;
            this.Text = text;
            this.Button = button;
            this.Icon = icon;
        }

        public string Titel { get; private set; }
        public string Text { get; private set; }
        public string Button { get; private set; }
        public IconFontCode Icon { get; private set; }

    }
}
