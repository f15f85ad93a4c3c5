/*
 * Enumerates storage file reference kinds 0 to 6, with Unknown as 0.
 */
namespace NorbeRio.StorageFile
{
    public enum StorageFileReferenceType
    {
        Unknown = 0,
        SPi = 1,
        SP6 = 2,
        ELO = 3,
        Kendox = 4,
        DocuWare = 5,
        ExternalLink = 6
    }
}
