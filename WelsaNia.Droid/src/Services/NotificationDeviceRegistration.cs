/*
 * Registers the device with Azure Notification Hubs under a set of tags. DeviceRegistration saves
 * the tags to secure storage, then starts registration if an FCM token is already stored.
 * SendRegistrationToServer builds the hub from configured constants and registers the token,
 * undoing the registration if anything fails.
 */
using WelsaNia.Resources;
using WelsaNia.Services;
using WelsaNia.Tools;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;

namespace WelsaNia.Droid.Services
{
    public class NotificationDeviceRegistration : INotificationDeviceRegistration
    {
        public async Task<bool> DeviceRegistration(string[] tags)
        {
            try
            {
                var token = await SecureStorage.GetAsync<string>(SecureStorageName.FirebaseToken, null);
                // Tags are stored before the token check, so they are kept even when no
                // registration happens now.
                await SecureStorage.SetAsync(SecureStorageName.FirebaseRegistrationTags, tags);


                if (!string.IsNullOrEmpty(token))
                {
                    // Not awaited, because the method is async void. true is returned before
                    // registration finishes, and its failures do not affect the result.
                    SendRegistrationToServer(token, tags);
                }


                return await Task.FromResult<bool>(true);
            }
            catch
            {
                return await Task.FromResult<bool>(false);
            }

        }


        public static async void SendRegistrationToServer(string token, string[] tags = null)
        {
            // Declared outside the try so the catch block can reach the hub to undo a partial
            // registration.
            WindowsAzure.Messaging.NotificationHub hub = null;
            try
            {
                var HubName = Constants.Current.Notification_HubName;
                var ConnectionString = Constants.Current.Notification_ConnectionString;
                hub = new WindowsAzure.Messaging.NotificationHub(HubName, ConnectionString, global::Android.App.Application.Context);

                // Register runs on a pool thread so the calling thread is not held while it
                // completes.
                await Task.Run(() =>
                {
                    // register device with Azure Notification Hubs using the token from FCM
                    WindowsAzure.Messaging.Registration registration = hub.Register(token, tags);
                });
            }
            catch (System.Exception ex)
            {
                // On failure, all registrations for the token are removed where possible. Errors
                // from that cleanup are ignored, and the original exception is reported to App
                // Center Crashes.
                if (hub != null)
                {
                    try
                    {
                        await Task.Run(() =>
                        {
                            hub.UnregisterAll(token);
                        });
                    }
                    catch { }
                }

                Crashes.TrackError(ex);
            }
        }
    }
}
