/*
 * Exposes a string locator through a single read-only property.
 */
namespace NorbeRio.Locales
{
    public interface IStringLocatorAccessor
    {
        IStringLocator StringLocator { get; }
    }
}
