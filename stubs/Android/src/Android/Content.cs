// Stand-in for Android.Content (Mono.Android): Context and ContextWrapper (what every activity,
// service and the application are), Intent with its extras and flags, and Android.Content.Res
// (Resources with the screen's DisplayMetrics, and the theme that resolves attributes).
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Util;
using DeviceStandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string WindowService = "window";

        public virtual Res.Resources Resources => Phone.Resources;

        public virtual Res.Resources.Theme Theme => Phone.Theme;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Java.Lang.Object GetSystemService(string name) => Phone.GetSystemService(name);

        /// <summary>Starts the activity the intent names, or hands an implicit intent to another app.</summary>
        public virtual void StartActivity(Intent intent) => Activities.Start(this, intent);
    }

    public class ContextWrapper : Context
    {
        protected ContextWrapper()
        {
        }

        public ContextWrapper(Context baseContext)
        {
            BaseContext = baseContext;
        }

        public Context BaseContext { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        Bundle extras;

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>The activity class an explicit intent names (ComponentName in the real API).</summary>
        internal Type ComponentType { get; }

        /// <summary>A copy of the extras, or null when there are none.</summary>
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        public Intent PutExtras(Bundle bundle)
        {
            (extras ??= new Bundle()).PutAll(bundle);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (extras ??= new Bundle()).PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name) => extras?.GetString(name);

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (ComponentType != null) parts.Add("cmp=" + ComponentType.FullName);
            if (Flags != 0) parts.Add("flg=" + Flags);
            if (extras != null) parts.Add("extras=" + extras);
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal Resources(DisplayMetrics displayMetrics)
        {
            DisplayMetrics = displayMetrics;
        }

        public DisplayMetrics DisplayMetrics { get; }

        public class Theme : Java.Lang.Object
        {
            readonly Dictionary<int, int> attributes = new Dictionary<int, int>();

            internal Theme()
            {
            }

            /// <summary>Sets what a theme attribute refers to (the theme's style does this on a phone).</summary>
            internal void SetAttribute(int attribute, int resourceId) => attributes[attribute] = resourceId;

            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                if (!attributes.TryGetValue(resid, out var resourceId))
                {
                    return false;
                }

                outValue.ResourceId = resourceId;
                outValue.Data = resourceId;
                return true;
            }
        }
    }
}
