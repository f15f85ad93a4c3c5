/*
 * Declares an area that exposes only a read-only name.
 */
namespace NorbeRio.Locales.Areas
{
    public interface IArea
    {
        string Name { get; }
    }
}
