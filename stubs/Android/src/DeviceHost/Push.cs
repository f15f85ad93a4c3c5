// Part of the device stand-in inside the Android stand-in: what the phone's push service would do
// for the app. It hands a new token or an incoming message to the app's Firebase messaging service
// (the class the manifest registers for com.google.firebase.MESSAGING_EVENT), created once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Firebase.Messaging;

namespace DeviceStandIn
{
    public static class Push
    {
        const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        static FirebaseMessagingService service;

        public static void NewToken(string token) => Service().OnNewToken(token);

        public static void Deliver(IDictionary<string, string> data) => Service().OnMessageReceived(new RemoteMessage(data));

        static FirebaseMessagingService Service()
        {
            if (service != null)
            {
                return service;
            }

            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)
                    && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent)));
            if (type == null)
            {
                throw new InvalidOperationException("The app registers no service for " + MessagingEvent + ".");
            }

            return service = (FirebaseMessagingService)Activator.CreateInstance(type);
        }
    }
}
