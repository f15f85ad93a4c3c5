/*
 * Resolves mobile navigation, page and content titles and general mobile strings under
 * "Andere.Mobile". The names are not checked, so a null name is interpolated as empty, for example
 * "Andere.Mobile.Seite..Titel".
 */
namespace NorbeRio.Locales.Andere
{
    public class Mobile
    {
        public string GetNavigationTitle(string name)
        {
            return Strings.Locate($"Andere.Mobile.Navigation.{name}.Titel");
        }

        public string GetPageTitle(string name)
        {
            return Strings.Locate($"Andere.Mobile.Seite.{name}.Titel");
        }

        public string GetContentTitle(string name)
        {
            return Strings.Locate($"Andere.Mobile.Inhalt.{name}.Titel");
        }

        public string GetString(string name)
        {
            return Strings.Locate($"Andere.Mobile.{name}");
        }
    }
}
