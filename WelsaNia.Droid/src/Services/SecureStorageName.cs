namespace WelsaNia.Droid.Services
{
    /// <summary>
    /// Keys under which the Android head keeps its values in SecureStorage.
    /// </summary>
    public static class SecureStorageName
    {
        /// <summary>
        /// The Firebase token of this device (string).
        /// </summary>
        public const string FirebaseToken = "FirebaseToken";

        /// <summary>
        /// The tags of the last push registration (string[]).
        /// </summary>
        public const string FirebaseRegistrationTags = "FirebaseRegistrationTags";

        /// <summary>
        /// The action data of the last push received in the background (Dictionary&lt;string, string&gt;).
        /// </summary>
        public const string NotificationAction = "NotificationAction";
    }
}
