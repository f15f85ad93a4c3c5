/*
 * Looks up a string by key, language, host name and STID.
 */
namespace NorbeRio.Locales
{
    public interface IStringLocator
    {
        string GetString(string key, string language, string hostName, int stid);
    }
}
