/*
 * Enumerates resource kinds 0 to 3; Datei, Link and Telefon are aliases.
 */
namespace NorbeRio.Resource
{
    public enum ResourceType
    {
        File = 0, Datei = File,
        Url = 1, Link = Url,
        Mail = 2,
        Tel = 3, Telefon = Tel
    }
}
