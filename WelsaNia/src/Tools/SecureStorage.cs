/*
 * Wraps Xamarin.Essentials SecureStorage as a string key-value store with typed reads, using
 * App.Current.Properties instead on the iOS simulator in each method that touches storage. On
 * device, values are stored as strings and read back through Convert.ChangeType, or as JSON for
 * string arrays written by SetAsync and read by To. The synchronous Set and Get block on the async
 * calls. FirstLaunch counts launches through them, and RemoveAll wipes the store while keeping the
 * saved FirebaseToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelsaNia.Tools
{
    public static class SecureStorage
    {
        /// <summary>
        /// Increments LaunchCounter on every call and returns true only when the read value was 0
        /// and VersionTracking also reports the first launch ever; a second call in the same run
        /// returns false.
        /// </summary>
        public static bool FirstLaunch() {
            
            int counter = Get<int>("LaunchCounter", 0);
            Set("LaunchCounter", counter + 1);

            if (counter == 0 && VersionTracking.IsFirstLaunchEver)
                return true;
            else
                return false;
        }

        // Set
        public static async Task SetAsync(string key, object value) {

            // iOS Simulator -> SecureStorage does not work
            if (Device.RuntimePlatform == Device.iOS && DeviceInfo.DeviceType == DeviceType.Virtual)
                App.Current.Properties[key] = value;
            // On Device; a string array (the push tags) is kept as JSON, so To reads it back
            else
                await Xamarin.Essentials.SecureStorage.SetAsync(key, value is string[] ? JsonConvert.SerializeObject(value) : $"{value}");
        }

        /// <summary>
        /// Blocking variant that waits on the async write and stores value.ToString() for every
        /// type; on device value must not be null, and RemoveAll only passes non-null values.
        /// </summary>
        public static void Set(string key, object value) {

            // iOS Simulator -> SecureStorage does not work
            if (Device.RuntimePlatform == Device.iOS && DeviceInfo.DeviceType == DeviceType.Virtual) {
                App.Current.Properties[key] = value;
            }
            // On Device
            else {
                Task.Run(async () => await Xamarin.Essentials.SecureStorage.SetAsync(key, value.ToString())).Wait();
            }
                
        }

        // Get
        public static async Task<T> GetAsync<T>(string key, object defaultValue = null) {

            // iOS Simulator -> SecureStorage does not work
            if (Device.RuntimePlatform == Device.iOS && DeviceInfo.DeviceType == DeviceType.Virtual) {
                if (App.Current.Properties.ContainsKey(key) == true) {
                    return To<T>(App.Current.Properties[key]);
                }
            }
            // On Device
            else {
                // An empty stored string counts as missing, so the default applies. Example:
                // GetAsync<int?>("k") with nothing stored returns null; with "5" stored it returns
                // 5 via To.
                string value = await Xamarin.Essentials.SecureStorage.GetAsync(key);
                if (!string.IsNullOrEmpty(value)) {
                    return To<T>(value);
                }
            }

            // If Default value is not null then return it
            if (defaultValue != null)
                return To<T>(defaultValue);

            // Return default value for type T (0 for int, null for string)
            return default(T);
        }

        /// <summary>
        /// Converts with Convert.ChangeType directly instead of To. With no value and no default,
        /// ChangeType(null, ...) gives null for reference types and throws for value types such as
        /// int, so FirstLaunch passes 0.
        /// </summary>
        public static T Get<T>(string key, object defaultValue = null) {

            // iOS Simulator -> SecureStorage does not work
            if (Device.RuntimePlatform == Device.iOS && DeviceInfo.DeviceType == DeviceType.Virtual) {
                if (App.Current.Properties.ContainsKey(key) == true) {
                    return (T)Convert.ChangeType(App.Current.Properties[key], typeof(T));
                }
            }
            // On Device
            else {
                // Running the call on the thread pool keeps its continuation off the caller's
                // context, so the Wait below blocks only the caller.
                Task<string> task = Task.Run<string>(async () => await Xamarin.Essentials.SecureStorage.GetAsync(key));
                task.Wait();
                string value = task.Result;
                if (!string.IsNullOrEmpty(value)) {
                    return (T)Convert.ChangeType(value, typeof(T));
                }
            }

            // Otherwise return the default value
            return (T)Convert.ChangeType(defaultValue, typeof(T));
        }

        /// <summary>
        /// String arrays are parsed from JSON, nullable types convert to their underlying type with
        /// null giving null, and anything else goes through Convert.ChangeType. Example:
        /// To&lt;bool?&gt;("True") returns true.
        /// </summary>
        public static T To<T>(object obj) {
            Type type = typeof(T);
            if (type == typeof(string[]) && obj is string json) return JsonConvert.DeserializeObject<T>(json);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                if (obj == null) return default(T);

                return (T)Convert.ChangeType(obj, Nullable.GetUnderlyingType(type));
            }
            return (T)Convert.ChangeType(obj, type);
        }

        public static async Task<bool> ContainsKey(string key) {

            // iOS Simulator -> SecureStorage does not work
            if (Device.RuntimePlatform == Device.iOS && DeviceInfo.DeviceType == DeviceType.Virtual) {
                if (App.Current.Properties.ContainsKey(key) == true) {
                    return true;
                }
            }
            // On Device
            else {
                // An empty stored string counts as absent, matching GetAsync.
                string value = await Xamarin.Essentials.SecureStorage.GetAsync(key);
                if (!string.IsNullOrEmpty(value)) {
                    return true;
                }
            }

            return false;
        }

        public static void Remove(string key) {

            // iOS Simulator -> SecureStorage does not work
            if (Device.RuntimePlatform == Device.iOS && DeviceInfo.DeviceType == DeviceType.Virtual) {
                App.Current.Properties.Remove(key);
            }
            // On Device
            else {
                Xamarin.Essentials.SecureStorage.Remove(key);
            }
        }

        /// <summary>
        /// Saves each key listed in the dictionary, here only FirebaseToken, before wiping the
        /// store, and writes back those that had a value, so the token survives a reset.
        /// </summary>
        public static void RemoveAll(bool removeNecessaryItems = false) {

            // Special case - Firebase-Token
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("FirebaseToken", null);
            foreach(var key in dictionary.Keys.ToList()) {
                // Get<object> returns the stored string as is, or null when it is missing.
                dictionary[key] = SecureStorage.Get<object>(key);
            }

            // iOS Simulator -> SecureStorage does not work
            if (Device.RuntimePlatform == Device.iOS && DeviceInfo.DeviceType == DeviceType.Virtual) {
                App.Current.Properties.Clear();
            }
            // On Device
            else {
                Xamarin.Essentials.SecureStorage.RemoveAll();
            }

            foreach(var keyValue in dictionary) {
                if (keyValue.Value != null)
                    SecureStorage.Set(keyValue.Key, keyValue.Value);
            }
        }
    }
}
