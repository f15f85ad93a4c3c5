/*
 * Points to a file in a document store through a reference type and a single value, with one
 * static factory per type. Typed getters expose the value only when its runtime type is int, Guid
 * or string. DbFieldName gives the name of the getter that fits the current reference type, so a
 * caller can read the matching property by name.
 */
using System;
using NorbeRio.Internal;

namespace NorbeRio.StorageFile
{
    public class StorageFileReference : IDbReferenceBase
    {
        /// <summary>
        /// The value defaults to null, and with null every typed getter returns null.
        /// </summary>
        public StorageFileReference(StorageFileReferenceType referenceType, object value = null)
        {
            ReferenceType = referenceType;
            Value = value;
        }

        public StorageFileReferenceType ReferenceType { get; }
        public object? Value { get; set; }

        public int? ReferenceInt => Value is int intValue ? intValue : null;
        public Guid? ReferenceGuid => Value is Guid guidValue ? guidValue : null;
        public string? ReferenceString => Value is string strValue ? strValue : null;
        /// <summary>
        /// Unlike StorageFileReceiver, an unlisted type throws NotSupportedException with the type
        /// name as its message instead of returning null.
        /// </summary>
        public string DbFieldName => ReferenceType switch
        {
            StorageFileReferenceType.SPi => nameof(ReferenceGuid),
            StorageFileReferenceType.ELO => nameof(ReferenceInt),
            StorageFileReferenceType.Kendox => nameof(ReferenceGuid),
            StorageFileReferenceType.DocuWare => nameof(ReferenceString),
            StorageFileReferenceType.SP6 => nameof(ReferenceGuid),
            StorageFileReferenceType.ExternalLink => nameof(ReferenceString),
            _ => throw new NotSupportedException($"{ReferenceType}"),
        };

        /// <summary>
        /// Each factory passes exactly the value type its DbFieldName expects. For example, ELO(42)
        /// stores 42, which is read through ReferenceInt.
        /// </summary>
        public static StorageFileReference SPi(Guid storageFileId)
            => new StorageFileReference(StorageFileReferenceType.SPi, storageFileId);
        public static StorageFileReference ELO(int docId)
            => new StorageFileReference(StorageFileReferenceType.ELO, docId);
        public static StorageFileReference Kendox(Guid docId)
            => new StorageFileReference(StorageFileReferenceType.Kendox, docId);
        public static StorageFileReference DocuWare(string docId)
            => new StorageFileReference(StorageFileReferenceType.DocuWare, docId);
        public static StorageFileReference SP6(Guid docId)
            => new StorageFileReference(StorageFileReferenceType.SP6, docId);
        public static StorageFileReference ExternalLink(string url)
            => new StorageFileReference(StorageFileReferenceType.ExternalLink, url);
    }
}
