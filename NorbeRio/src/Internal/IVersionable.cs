/*
 * Declares a readable and writable integer Version for versioned objects.
 */
namespace NorbeRio.Internal
{
    public interface IVersionable
    {
        int Version { get; set; }
    }
}
