/*
 * Looks up a storage folder's name and description; the description key adds .Beschreibung to the
 * name key. Belege gives Andere.StorageFile.Ordner.Belege and
 * Andere.StorageFile.Ordner.Belege.Beschreibung. Both methods reject null or empty names.
 */
namespace NorbeRio.Locales.Andere
{
    public class StorageFile
    {
        public string GetName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new System.ArgumentNullException(nameof(name));
            }

            return Strings.Locate($"Andere.StorageFile.Ordner.{name}");
        }

        public string GetDescription(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new System.ArgumentNullException(nameof(name));
            }

            return Strings.Locate($"Andere.StorageFile.Ordner.{name}.Beschreibung");
        }
    }
}
