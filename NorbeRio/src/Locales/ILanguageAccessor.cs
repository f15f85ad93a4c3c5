/*
 * Exposes a language string through a single read-only property.
 */
namespace NorbeRio.Locales
{
    public interface ILanguageAccessor
    {
        string Language { get; }
    }
}
