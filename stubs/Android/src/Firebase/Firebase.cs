// Stand-in for Firebase.Messaging (Xamarin.Firebase.Messaging): the service base class that
// receives a new registration token and incoming push messages, and the message with its data.
// No push service reaches this machine; a test or the device stand-in can hand a message to the
// app's service with DeviceStandIn.Push (DeviceHost/Push.cs).
using System.Collections.Generic;
using Android.App;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = new Dictionary<string, string>(data);
        }

        public IDictionary<string, string> Data { get; }
    }
}
