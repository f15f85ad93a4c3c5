/*
 * Enumerates twelve storage file receiver kinds, from All (0) to DocumentTransferId (11), most of
 * them named after an id.
 */
namespace NorbeRio.StorageFile
{
    public enum StorageFileReceiverType
    {
        All = 0,
        STID = 1,
        STID_AGID = 2,
        PersID = 3,
        AnstID = 4,
        UserId = 5,
        BusinessCaseId = 6,
        BusinessCaseBundleId = 7,
        MessageExchangeId = 8,
        MessageExchangeSubjectId = 9,
        OfferId = 10,
        DocumentTransferId = 11
    }
}
