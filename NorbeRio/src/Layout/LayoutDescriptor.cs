/*
 * Lists the supported languages, the default language and the available web themes.
 */
namespace NorbeRio.Layout
{
    public class LayoutDescriptor
    {
        public string[] SupportedLanguages { get; set; }

        public string DefaultLanguage { get; set; }

        public WebTheme[] Themes { get; set; }
    }
}
