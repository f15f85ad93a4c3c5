using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Plugin.CurrentActivity;
using WelsaNia.Droid.Services;
using WelsaNia.Resources;
using Xamarin.Forms.Platform.Android;

namespace WelsaNia.Droid
{
    /// <summary>
    /// Hosts the Forms app. SplashActivity starts it with the launch intent's extras; a tapped
    /// notification starts it (or, SingleTop, hands it the new intent) with the extra "message".
    /// </summary>
    [Activity(Label = "WelsaNia", Icon = "@mipmap/icon", Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity
    {
        public static MainActivity Instance { get; private set; }

        /// <summary>
        /// The extras of the intent that started or last reached this activity; null when it had none.
        /// </summary>
        public Bundle LaunchExtras { get; private set; }

        /// <summary>
        /// The text of the notification the user tapped; null when the app was not opened from one.
        /// </summary>
        public string NotificationMessage { get; private set; }

        /// <summary>
        /// The action data that SPFirebaseMessagingService saved for the tapped notification.
        /// </summary>
        public Dictionary<string, string> NotificationAction { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Instance = this;

            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            CreateNotificationChannel();

            LoadApplication(new App());

            TakeExtras(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            Intent = intent;
            TakeExtras(intent);
        }

        protected override void OnResume()
        {
            base.OnResume();

            App.IsInForeground = true;
        }

        protected override void OnPause()
        {
            App.IsInForeground = false;

            base.OnPause();
        }

        protected override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            base.OnDestroy();
        }

        void TakeExtras(Intent intent)
        {
            var extras = intent?.Extras;
            if (extras == null)
            {
                return;
            }

            LaunchExtras = extras;

            var message = intent.GetStringExtra("message");
            if (message != null)
            {
                NotificationMessage = message;
                NotificationAction = NotificationHelper.TakeAction();
                App.Current.OpenNotification(NotificationAction);
            }
        }

        /// <summary>
        /// From Android 8 (O), notifications need a channel; SPFirebaseMessagingService posts on the
        /// channel named (and identified) by the app identifier.
        /// </summary>
        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(Constants.Current.AppIdentifier, Constants.Current.AppIdentifier, NotificationImportance.Default);
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
