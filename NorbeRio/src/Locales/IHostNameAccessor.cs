/*
 * Exposes a host name through a single read-only property.
 */
namespace NorbeRio.Locales
{
    public interface IHostNameAccessor
    {
        string HostName { get; }
    }
}
