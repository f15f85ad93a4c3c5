/*
 * Exposes an STID integer through a single read-only property.
 */
namespace NorbeRio.Locales
{
    public interface IStidAccessor
    {
        int STID { get; }
    }
}
