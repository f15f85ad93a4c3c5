/*
 * Handles Firebase Cloud Messaging events for the app. A new registration token is stored and sent
 * to the server together with the stored topic tags. Incoming data messages become status-bar
 * notifications, but only while the app is in the background. OnMessageReceived reads the title
 * and message keys, strips the "actiondata." prefix from matching keys and passes them to
 * NotificationHelper.SaveAction before SendLocalNotification posts a notification that reopens
 * MainActivity. A static counter shared by all instances gives each notification its id.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Messaging;
using WelsaNia;
using WelsaNia.Droid.Services;
using WelsaNia.Resources;
using WelsaNia.Tools;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using Color = Xamarin.Forms.Color;

namespace WelsaNia.Droid.Firebase
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class SPFirebaseMessagingService : FirebaseMessagingService
    {
        // Id for the next posted notification; it is incremented after each Notify call and starts
        // again from zero when the process restarts.
        static int notificationCounter = 0;

        /// <summary>
        /// Fires when Google issues a new Token and Xamarin is instructed that this token is no longer valid
        /// This is the version that listens for the registered Topics
        /// </summary>
        /// <param name="token">New {T:Token}</param>
        public override async void OnNewToken (string token)
        {
            // The token is saved first, then the tags stored under "FirebaseRegistrationTags" are
            // loaded (null when none are stored) so the new token is registered for the same
            // topics.
            await WelsaNia.Tools.SecureStorage.SetAsync("FirebaseToken", token);
            var topics = await WelsaNia.Tools.SecureStorage.GetAsync<string[]>("FirebaseRegistrationTags", null);
            var followsTags = topics;
            
            NotificationDeviceRegistration.SendRegistrationToServer(token, followsTags);
        }


        /// <summary>
        /// Shows a local notification for the message when the app is not in the foreground
        /// </summary>
        /// <param name="message">Message.</param>
        public override void OnMessageReceived (RemoteMessage message)
        {
            try
            {
                // Messages that arrive while the app is in the foreground are ignored here and no
                // notification is shown.
                if (!App.IsInForeground)
                {

#pragma warning disable 618
                    // The title falls back to the app name and the body to an empty string when
                    // the payload lacks those keys.
                    string title = Constants.Current.AppNameText;
                    string messageBody = string.Empty;
                    Dictionary<string, string> additionalData = new Dictionary<string, string>();
                    if (message.Data.ContainsKey("title"))
                    {
                        title = message.Data ["title"];
                    }

                    if (message.Data.ContainsKey("message"))
                    {
                        messageBody = message.Data ["message"];
                    }

                    foreach (var key in message.Data.Keys)
                    {
                        // Example: key "actiondata.page" with value "news" becomes entry "page" =
                        // "news". Replace removes every occurrence of the prefix, and Add throws
                        // if two keys reduce to the same name, which the catch below reports.
                        if (key.StartsWith("actiondata."))
                        {
                            additionalData.Add(key.Replace("actiondata.", ""), message.Data[key]);
                        }
                    }
                    NotificationHelper.SaveAction(additionalData);
                    SendLocalNotification(title, messageBody);

#pragma warning restore 618
                }
            }
            catch (Exception exc)
            {
                // Any failure is reported to App Center instead of crashing the service, and no
                // notification is shown for that message.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exc);
            }

        }


        /// <summary>
        /// Builds and shows a local notification in the Status Bar
        /// so that we can control when it shows and what it displays to users.
        /// </summary>
        void SendLocalNotification (string title, string message)
        {
            var intent = new Intent (Application.Context, typeof(MainActivity));
            intent.AddFlags (ActivityFlags.ClearTop);
            intent.PutExtra ("message", message);
            // A random request code keeps each PendingIntent distinct, so a new notification does
            // not reuse an earlier one's intent and its message extra.
            int requestCode = new Random().Next();
            var flags = PendingIntentFlags.OneShot;
            // From Android 12 (S) onward a PendingIntent must state its mutability explicitly.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
                flags = PendingIntentFlags.Immutable | PendingIntentFlags.OneShot;
            var pendingIntent = PendingIntent.GetActivity (Application.Context, requestCode, intent, flags);


            // The app identifier doubles as the notification channel id, which is set again below
            // on Android O and later.
            var notificationBuilder = new AndroidX.Core.App.NotificationCompat.Builder (Application.Context, Constants.Current.AppIdentifier)
                .SetContentTitle (title)
                .SetStyle(new AndroidX.Core.App.NotificationCompat.BigTextStyle().BigText(message))
                .SetContentText (message)
                .SetAutoCancel (true)
                .SetShowWhen (false)
                .SetContentIntent (pendingIntent);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                notificationBuilder.SetSmallIcon(Resource.Drawable.ic_notification);
                // The accent colour is the app's primary colour hex string converted to an Android
                // ARGB integer.
                notificationBuilder.SetColor(Color.FromHex(Constants.Current.PrimaryColor).ToAndroid().ToArgb());
            }
            else
            {
                notificationBuilder.SetSmallIcon(Resource.Drawable.ic_notification);
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                notificationBuilder.SetChannelId(Constants.Current.AppIdentifier);
            }

            var notificationManager = NotificationManager.FromContext (Application.Context);
            // Because the id changes with every call, each notification is added beside earlier
            // ones instead of replacing them.
            notificationManager.Notify (notificationCounter, notificationBuilder.Build ());




            notificationCounter++;
        }
    }
}
