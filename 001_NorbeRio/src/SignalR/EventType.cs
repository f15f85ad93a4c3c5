namespace NorbeRio.SignalR
{
    /// <summary>
    /// Logout uses 99 to keep it apart from content events.
    /// </summary>
    public enum EventType
    {
        Notification = 1,
        StorageFile = 2,
        MessageExchange = 3,
        DocumentTransfer = 4,
        Logout = 99
    }
}
