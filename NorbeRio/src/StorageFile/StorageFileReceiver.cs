/*
 * Identifies who a stored file is addressed to, using a receiver type, an optional flag and up to
 * two values. Static factories build each supported combination. The typed getters ReceiverInt,
 * ReceiverInt2 and ReceiverGuid expose a value only when it has the matching runtime type.
 * DbFieldName and DbFieldName2 give the name of the getter that carries the value for the current
 * type, so a caller can read that property by name.
 */
using System;
using NorbeRio.Internal;

namespace NorbeRio.StorageFile
{
    public class StorageFileReceiver : IDbReferenceBase
    {
        /// <summary>
        /// The defaults leave the flag and both values null, which is the form Alle uses.
        /// </summary>
        public StorageFileReceiver(StorageFileReceiverType receiverType, string? receiverFlag = null, object? value = null, object? value2 = null)
        {
            ReceiverType = receiverType;
            ReceiverFlag = receiverFlag;
            Value = value;
            Value2 = value2;
        }

        public StorageFileReceiverType ReceiverType { get; }
        public string? ReceiverFlag { get; }
        /// <summary>
        /// Value can be changed after construction. Storing a value of a different type changes
        /// which typed getter returns it, but not DbFieldName, which depends only on ReceiverType.
        /// </summary>
        public object? Value { get; set; }
        public object? Value2 { get; set; }

        /// <summary>
        /// Pattern matching yields null for a boxed long or a numeric string, so only real int
        /// values come through. Example: ST(5) gives ReceiverInt 5 and ReceiverGuid null.
        /// </summary>
        public int? ReceiverInt => Value is int intValue ? intValue : null;
        public int? ReceiverInt2 => Value2 is int intValue ? intValue : null;
        /// <summary>
        /// This reads the same Value slot as ReceiverInt, so at most one of the two is non-null.
        /// </summary>
        public Guid? ReceiverGuid => Value is Guid guidValue ? guidValue : null;
        /// <summary>
        /// Every receiver type listed here except UserId keeps its value in ReceiverInt, and UserId
        /// uses ReceiverGuid. All and any other unlisted type map to null.
        /// </summary>
        public string? DbFieldName => ReceiverType switch
        {
            StorageFileReceiverType.STID => nameof(ReceiverInt),
            StorageFileReceiverType.STID_AGID => nameof(ReceiverInt),
            StorageFileReceiverType.PersID => nameof(ReceiverInt),
            StorageFileReceiverType.AnstID => nameof(ReceiverInt),
            StorageFileReceiverType.BusinessCaseId => nameof(ReceiverInt),
            StorageFileReceiverType.BusinessCaseBundleId => nameof(ReceiverInt),
            StorageFileReceiverType.MessageExchangeId => nameof(ReceiverInt),
            StorageFileReceiverType.MessageExchangeSubjectId => nameof(ReceiverInt),
            StorageFileReceiverType.UserId => nameof(ReceiverGuid),
            StorageFileReceiverType.OfferId => nameof(ReceiverInt),
            StorageFileReceiverType.DocumentTransferId => nameof(ReceiverInt),
            _ => null,
        };

        /// <summary>
        /// Only STID_AGID uses a second field. For ST_AG(3, 7), DbFieldName is ReceiverInt with 3
        /// and DbFieldName2 is ReceiverInt2 with 7.
        /// </summary>
        public string? DbFieldName2 => ReceiverType switch
        {
            StorageFileReceiverType.STID_AGID => nameof(ReceiverInt2),
            _ => null,
        };

        /// <summary>
        /// Creates a receiver of type All with no values, so both field names are null.
        /// </summary>
        public static StorageFileReceiver Alle()
            => new StorageFileReceiver(StorageFileReceiverType.All);
        public static StorageFileReceiver ST(int stid)
            => new StorageFileReceiver(StorageFileReceiverType.STID, value: stid);
        public static StorageFileReceiver ST_AG(int stid, int agid)
            => new StorageFileReceiver(StorageFileReceiverType.STID_AGID, value: stid, value2: agid);
        public static StorageFileReceiver Pers(int persId)
            => new StorageFileReceiver(StorageFileReceiverType.PersID, value: persId);
        public static StorageFileReceiver Anst(int anstId)
            => new StorageFileReceiver(StorageFileReceiverType.AnstID, value: anstId);
        /// <summary>
        /// BusinessCase, BusinessCaseBundle, Offer and DocumentTransfer are the factories that set
        /// a receiver flag, and the others leave it null.
        /// </summary>
        public static StorageFileReceiver BusinessCase(int businessCaseId, string receiverFlag)
            => new StorageFileReceiver(StorageFileReceiverType.BusinessCaseId, receiverFlag: receiverFlag, value: businessCaseId);
        public static StorageFileReceiver BusinessCaseBundle(int businessCaseBundleId, string receiverFlag)
            => new StorageFileReceiver(StorageFileReceiverType.BusinessCaseBundleId, receiverFlag: receiverFlag, value: businessCaseBundleId);
        public static StorageFileReceiver MessageExchangeSubject(int subjectId)
            => new StorageFileReceiver(StorageFileReceiverType.MessageExchangeSubjectId, value: subjectId);
        public static StorageFileReceiver MessageExchange(int messageExchangeId)
            => new StorageFileReceiver(StorageFileReceiverType.MessageExchangeId, value: messageExchangeId);
        /// <summary>
        /// This is the only factory that passes a Guid, which matches the ReceiverGuid mapping for
        /// UserId.
        /// </summary>
        public static StorageFileReceiver User(Guid userId)
            => new StorageFileReceiver(StorageFileReceiverType.UserId, value: userId);
        public static StorageFileReceiver Offer(int offerId, string receiverFlag)
            => new StorageFileReceiver(StorageFileReceiverType.OfferId, receiverFlag: receiverFlag, value: offerId);
        public static StorageFileReceiver DocumentTransfer(int documentTransferId, string receiverFlag)
            => new StorageFileReceiver(StorageFileReceiverType.DocumentTransferId, receiverFlag: receiverFlag, value: documentTransferId);
    }
}
