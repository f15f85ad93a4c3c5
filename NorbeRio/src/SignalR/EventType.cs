/*
 * Numbers event kinds, with several names sharing each value, so aliases such as DocumentsChanged
 * equal StorageFile and cannot be told apart.
 */
namespace NorbeRio.SignalR
{
    /// <summary>
    /// Logout uses 99 to keep it apart from content events.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// ToString on a shared value may return any of its names, so compare values rather than
        /// names.
        /// </summary>
        Notification = 1, NotificationDeleted = Notification, NotificationsChanged = Notification,
        StorageFile = 2, NotificationUpdated = StorageFile, DocumentsChanged = StorageFile,
        MessageExchange = 3, NotificationSendAll = MessageExchange, MessageExchangeChanged = MessageExchange,
        DocumentTransfer = 4, NotificationDocumentTransfered = DocumentTransfer, DocumentTransferChanged = DocumentTransfer,
        Logout = 99
    }
}
