// Part of the device stand-in inside the Android stand-in: the phone's activity manager. It
// starts the activity an intent names (a new instance, or an existing one for ClearTop and
// single-top launches), keeps the back stack and runs each activity's lifecycle callbacks in
// Android's order. An intent that names no activity of the app goes to another app: it is printed.
// Starts asked for inside a lifecycle callback run after that callback returns, as on a phone.
// Everything runs on the phone's UI thread (the device stand-in's): a start asked for on another
// thread is posted there. The home button puts the app in the background until one of its
// activities is started again (a tapped notification, a new start).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;

namespace DeviceStandIn
{
    internal enum ActivityState
    {
        New,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    public static class Activities
    {
        static readonly List<Activity> stack = new List<Activity>();
        static readonly Queue<Intent> pending = new Queue<Intent>();
        static int busy;
        static bool background;

        internal static event Action<Activity> Resumed;

        /// <summary>The activities of the back stack, bottom first.</summary>
        public static IReadOnlyList<Activity> BackStack => stack.ToList();

        /// <summary>The activity on top of the stack, or null when the app shows none.</summary>
        public static Activity Current => stack.LastOrDefault(a => !a.IsFinishing);

        /// <summary>Starts the app as the home screen does: the MAIN intent to the launcher activity.</summary>
        public static Activity Launch(Type launcherActivity)
        {
            var intent = new Intent(Application.Context, launcherActivity) { Action = "android.intent.action.MAIN" };
            if (OffUiThread())
            {
                Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => Start(Application.Context, intent)).GetAwaiter().GetResult();
            }
            else
            {
                Start(Application.Context, intent);
            }

            return Current;
        }

        static bool OffUiThread()
        {
            try
            {
                return Xamarin.Forms.Device.IsInvokeRequired;
            }
            catch (InvalidOperationException)
            {
                // Forms is not set up: there is no UI thread yet, the caller's thread is it.
                return false;
            }
        }

        /// <summary>The home button: the top activity is paused and stopped, and stays so.</summary>
        public static void Home()
        {
            var top = Current;
            if (top == null)
            {
                return;
            }

            background = true;
            if (top.State == ActivityState.Resumed)
            {
                Pause(top);
            }

            if (top.State == ActivityState.Paused)
            {
                Stop(top);
            }

            DeviceConsole.Print("[home screen] the app is in the background");
        }

        internal static void Start(Context from, Intent intent)
        {
            if (OffUiThread())
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Start(from, intent));
                return;
            }

            if (intent.ComponentType == null)
            {
                DeviceConsole.Print($"[intent] {intent.Action} {intent.Data}");
                return;
            }

            if (!typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                throw new ArgumentException(intent.ComponentType + " is not an activity.");
            }

            background = false;
            pending.Enqueue(intent);
            Settle();
        }

        /// <summary>Runs the starts and finishes that are due, unless a lifecycle callback is running.</summary>
        internal static void Settle()
        {
            if (OffUiThread())
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(Settle);
                return;
            }

            if (busy > 0)
            {
                return;
            }

            busy++;
            try
            {
                while (true)
                {
                    if (pending.Count > 0)
                    {
                        Deliver(pending.Dequeue());
                        continue;
                    }

                    var finishing = stack.LastOrDefault(a => a.IsFinishing);
                    if (finishing != null)
                    {
                        TearDown(finishing);
                        continue;
                    }

                    var top = Current;
                    if (top != null && top.State != ActivityState.Resumed && !background)
                    {
                        BringUp(top);
                        continue;
                    }

                    if (top == null && stack.Count == 0 && everShown)
                    {
                        everShown = false;
                        DeviceConsole.Print("[home screen] the app has closed its last activity");
                    }

                    break;
                }
            }
            finally
            {
                busy--;
            }
        }

        static bool everShown;

        static void Deliver(Intent intent)
        {
            var type = intent.ComponentType;
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            bool singleTop = attribute?.LaunchMode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0;
            bool clearTop = (intent.Flags & ActivityFlags.ClearTop) != 0;
            var top = Current;
            var existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);

            if (existing != null && (clearTop || (singleTop && existing == top)))
            {
                foreach (var above in stack.Skip(stack.IndexOf(existing) + 1).Reverse().ToList())
                {
                    MarkFinishing(above);
                    TearDown(above);
                }

                if (singleTop)
                {
                    if (existing.State == ActivityState.Resumed)
                    {
                        Pause(existing);
                    }

                    existing.PerformNewIntent(intent);
                    BringUp(existing);
                    return;
                }

                MarkFinishing(existing);
                TearDown(existing);
                top = Current;
            }

            if (top != null && top.State == ActivityState.Resumed)
            {
                Pause(top);
            }

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            stack.Add(activity);
            everShown = true;
            activity.PerformCreate(null);
            activity.State = ActivityState.Created;
            activity.PerformStart();
            activity.State = ActivityState.Started;
            Resume(activity);

            if (top != null && !top.IsFinishing)
            {
                Stop(top);
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    MarkFinishing(top);
                }
            }
        }

        static void MarkFinishing(Activity activity) => activity.IsFinishing = true;

        static void BringUp(Activity activity)
        {
            if (activity.State == ActivityState.Stopped)
            {
                activity.PerformRestart();
                activity.PerformStart();
                activity.State = ActivityState.Started;
            }

            Resume(activity);
        }

        static void Resume(Activity activity)
        {
            activity.PerformResume();
            activity.State = ActivityState.Resumed;
            Resumed?.Invoke(activity);
        }

        static void Pause(Activity activity)
        {
            activity.PerformPause();
            activity.State = ActivityState.Paused;
        }

        static void Stop(Activity activity)
        {
            activity.PerformStop();
            activity.State = ActivityState.Stopped;
        }

        static void TearDown(Activity activity)
        {
            if (activity.State == ActivityState.Resumed)
            {
                Pause(activity);
            }

            if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started || activity.State == ActivityState.Created)
            {
                Stop(activity);
            }

            if (activity.State != ActivityState.Destroyed)
            {
                activity.PerformDestroy();
                activity.State = ActivityState.Destroyed;
            }

            stack.Remove(activity);
        }
    }

    /// <summary>The status bar's notifications, for a person (or a test) to read and tap.</summary>
    public static class StatusBar
    {
        public static IReadOnlyDictionary<int, Notification> Notifications => Phone.Notifications.Posted;

        /// <summary>Taps a notification: sends its content intent, and removes it when it auto-cancels.</summary>
        public static void Tap(int id)
        {
            if (!Phone.Notifications.Posted.TryGetValue(id, out var notification))
            {
                throw new ArgumentException("No notification " + id + " in the status bar.");
            }

            if (notification.AutoCancel)
            {
                Phone.Notifications.Cancel(id);
            }

            notification.ContentIntent?.Send();
        }
    }
}
