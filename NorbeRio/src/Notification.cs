/*
 * Records one notification for a user, with read time, creator, title, description, icon and an
 * optional link to the object it concerns.
 */
using System;

namespace NorbeRio
{
    public class Notification
    {
        public int Id { get; set; }

        public Guid UserId { get; set; }

        public DateTime? ReadDate { get; set; }

        /// <summary>
        /// ReferenceType names the kind of linked object, and the linked value is held in
        /// ReferenceInt, ReferenceGuid or ReferenceFlag.
        /// </summary>
        public NotificationReferenceType ReferenceType { get; set; }
        public int? ReferenceInt { get; set; }
        public Guid? ReferenceGuid { get; set; }
        public string? ReferenceFlag { get; set; }

        public Identity.UserType CreatedUserType { get; set; }
        public string? CreatedUserValue { get; set; }
        public DateTime CreatedDate { get; set; }

        public string Title { get; set; }
        public string? Description { get; set; }
        public string? Icon { get; set; }

        /// <summary>
        /// Several names share one value: Execution equals BusinessCase, AttachmentList equals
        /// StorageFile, QualityCommunication equals MessageExchange and DocTransfer equals
        /// DocumentTransfer. Because of this, ToString on such a value may return either name.
        /// </summary>
        public enum NotificationReferenceType
        {
            BusinessCase = 1, Execution = BusinessCase,
            BusinessCaseBundle = 2,
            StorageFile = 3, AttachmentList = StorageFile,
            MessageExchange = 4, QualityCommunication = MessageExchange,
            Offer = 5,
            DocumentTransfer = 6, DocTransfer = DocumentTransfer
        }
    }
}
