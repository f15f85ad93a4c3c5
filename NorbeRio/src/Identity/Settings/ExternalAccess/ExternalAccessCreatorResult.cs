/*
 * Enumerates the two results an external access creator can report.
 */
namespace NorbeRio.Identity.Settings.ExternalAccess
{
    public enum ExternalAccessCreatorResult
    {
        CreatedRegLink = 0,
        AddedPrivsToExternalUser = 1
    }
}
