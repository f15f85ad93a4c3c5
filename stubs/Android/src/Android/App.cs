// Stand-in for Android.App (Mono.Android): Application (the app's context), Activity with its
// lifecycle callbacks (run by the stand-in's activity manager, DeviceHost/Activities.cs), Service,
// the manifest attributes [Activity], [Service] and [IntentFilter], PendingIntent, and the
// notification classes (Notification, NotificationChannel, NotificationManager). A posted
// notification is printed on the device stand-in's screen, as a person would see it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using DeviceStandIn;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        static Application current;

        public Application()
        {
        }

        /// <summary>The application's context, made when the app's process starts.</summary>
        public static Context Context => current ??= new Application();
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public string Icon { get; set; }

        public string Label { get; set; }

        public string Theme { get; set; }

        public bool ResizeableActivity { get; set; }

        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Activity : ContextThemeWrapper
    {
        Window window;
        IWindowManager windowManager;

        public Activity()
        {
        }

        /// <summary>The intent that started this activity.</summary>
        public Intent Intent { get; set; }

        public Window Window => window ??= new Window(this);

        public IWindowManager WindowManager => windowManager ??= new PhoneWindowManager();

        public Application Application => Application.Context as Application;

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed => State == ActivityState.Destroyed;

        internal ActivityState State { get; set; }

        public virtual void Finish()
        {
            IsFinishing = true;
            Activities.Settle();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();

        internal void PerformRestart() => OnRestart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    public abstract class Service : ContextWrapper
    {
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Mutable = 0x02000000,
        Immutable = 0x04000000,
        UpdateCurrent = 0x08000000,
        OneShot = 0x40000000,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Context context;
        readonly Intent intent;
        readonly PendingIntentFlags flags;
        bool used;

        PendingIntent(Context context, Intent intent, PendingIntentFlags flags)
        {
            this.context = context;
            this.intent = intent;
            this.flags = flags;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S
                && (flags & (PendingIntentFlags.Immutable | PendingIntentFlags.Mutable)) == 0)
            {
                throw new ArgumentException("Targeting S+ requires FLAG_IMMUTABLE or FLAG_MUTABLE on a PendingIntent.");
            }

            // This stub makes a new object on every call and ignores requestCode and
            // UpdateCurrent; Android returns the existing PendingIntent for an equal intent and
            // request code, and with UpdateCurrent it replaces that intent's extras.
            return new PendingIntent(context, intent, flags);
        }

        /// <summary>Performs the intent, as a tap on the notification that carries it does.</summary>
        public void Send()
        {
            if (used)
            {
                // This stub throws InvalidOperationException here; on Android, sending a one-shot
                // PendingIntent a second time fails with PendingIntent.CanceledException.
                throw new InvalidOperationException("This one-shot PendingIntent has already been sent.");
            }

            used = (flags & PendingIntentFlags.OneShot) != 0;
            context.StartActivity(intent);
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal Notification()
        {
        }

        public string ChannelId { get; internal set; }

        public string Title { get; internal set; }

        public string Text { get; internal set; }

        public string BigText { get; internal set; }

        public int SmallIcon { get; internal set; }

        public int Color { get; internal set; }

        public bool AutoCancel { get; internal set; }

        public bool ShowWhen { get; internal set; }

        public PendingIntent ContentIntent { get; internal set; }

        /// <summary>What the status bar shows of it: the title and the text.</summary>
        public override string ToString()
        {
            var text = BigText ?? Text;
            return Title + (string.IsNullOrEmpty(text) ? "" : ": " + text);
        }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        readonly Dictionary<int, Notification> posted = new Dictionary<int, Notification>();

        internal NotificationManager()
        {
        }

        public static NotificationManager FromContext(Context context) =>
            (NotificationManager)context.GetSystemService(Context.NotificationService);

        public void CreateNotificationChannel(NotificationChannel channel) => channels[channel.Id] = channel;

        public NotificationChannel GetNotificationChannel(string channelId) =>
            channels.TryGetValue(channelId, out var channel) ? channel : null;

        /// <summary>The notifications in the status bar, by id.</summary>
        internal IReadOnlyDictionary<int, Notification> Posted => posted;

        public void Notify(int id, Notification notification)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O
                && (notification.ChannelId == null || !channels.ContainsKey(notification.ChannelId)))
            {
                // Android 8 drops it; a debuggable app gets this toast instead.
                DeviceConsole.Print($"[toast] Developer warning: failed to post notification on channel \"{notification.ChannelId}\"");
                return;
            }

            // This stub posts and prints a notification even on a channel of importance None,
            // which Android blocks.
            posted[id] = notification;
            DeviceConsole.Print($"[notification {id}] {notification}");
        }

        public void Cancel(int id) => posted.Remove(id);
    }
}
