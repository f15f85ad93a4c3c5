// Stand-in for WindowsAzure.Messaging (Xamarin.Azure.NotificationHubs.Android): the client of the
// Azure notification hub that registers the device's push token with tags. No hub is reachable
// from here; the stand-in keeps each hub's registrations in memory, by hub path and token, and
// prints each registration (hub, token, tags) on the device stand-in's screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace WindowsAzure.Messaging
{
    public class Registration : Java.Lang.Object
    {
        internal Registration(string registrationId, string pnsHandle, IEnumerable<string> tags)
        {
            RegistrationId = registrationId;
            PNSHandle = pnsHandle;
            Tags = tags?.ToArray() ?? new string[0];
        }

        public string RegistrationId { get; }

        public string PNSHandle { get; }

        public string[] Tags { get; }
    }

    public class NotificationHub : Java.Lang.Object
    {
        static readonly Dictionary<string, Dictionary<string, Registration>> hubs = new Dictionary<string, Dictionary<string, Registration>>();

        readonly string notificationHubPath;

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            if (string.IsNullOrEmpty(notificationHubPath))
            {
                throw new ArgumentException("The notification hub path is empty.", nameof(notificationHubPath));
            }

            if (string.IsNullOrEmpty(connectionString) || !connectionString.Contains("Endpoint="))
            {
                throw new ArgumentException("The connection string has no Endpoint.", nameof(connectionString));
            }

            this.notificationHubPath = notificationHubPath;
        }

        public Registration Register(string pnsHandle, params string[] tags)
        {
            if (string.IsNullOrEmpty(pnsHandle))
            {
                throw new ArgumentException("The push handle is empty.", nameof(pnsHandle));
            }

            lock (hubs)
            {
                if (!hubs.TryGetValue(notificationHubPath, out var registrations))
                {
                    hubs[notificationHubPath] = registrations = new Dictionary<string, Registration>();
                }

                var registration = new Registration(Guid.NewGuid().ToString(), pnsHandle, tags);
                registrations[pnsHandle] = registration;
                DeviceStandIn.DeviceConsole.Print($"[notification hub {notificationHubPath}] registered {pnsHandle}, tags: {string.Join(", ", registration.Tags)}");
                return registration;
            }
        }

        /// <summary>
        /// This only drops the in-memory entry for this handle and prints nothing, whereas the
        /// library deletes the device's registrations on the hub over the network.
        /// </summary>
        public void UnregisterAll(string pnsHandle)
        {
            lock (hubs)
            {
                if (hubs.TryGetValue(notificationHubPath, out var registrations))
                {
                    registrations.Remove(pnsHandle);
                }
            }
        }
    }
}
