using System.Collections.Generic;
using Newtonsoft.Json;
using WelsaNia.Tools;

namespace WelsaNia.Droid.Services
{
    /// <summary>
    /// Keeps the action data of a push received while the app was in the background, until the
    /// notification is tapped and MainActivity takes it. SecureStorage keeps strings, so the data
    /// is kept as JSON.
    /// </summary>
    public static class NotificationHelper
    {
        public static void SaveAction(Dictionary<string, string> action)
        {
            SecureStorage.Set(SecureStorageName.NotificationAction, JsonConvert.SerializeObject(action));
        }

        /// <summary>
        /// Returns the saved action data and forgets it; null when none was saved.
        /// </summary>
        public static Dictionary<string, string> TakeAction()
        {
            try
            {
                var json = SecureStorage.Get<string>(SecureStorageName.NotificationAction, null);
                if (string.IsNullOrEmpty(json))
                {
                    return null;
                }

                SecureStorage.Remove(SecureStorageName.NotificationAction);
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            }
            catch
            {
                return null;
            }
        }
    }
}
