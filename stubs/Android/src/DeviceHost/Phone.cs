// Part of the device stand-in inside the Android stand-in: the stand-in phone's fixed facts
// (screen size and density, status bar and keyboard heights, no menu key) and its system services
// (input method, notifications), which every Context hands out.
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views.InputMethods;

namespace DeviceStandIn
{
    internal static class Phone
    {
        public const int ScreenWidth = 1080;
        public const int ScreenHeight = 2340;
        public const int StatusBarHeight = 63;
        public const int KeyboardHeight = 840;
        public const bool HasPermanentMenuKey = false;

        public static readonly Resources Resources = new Resources(new DisplayMetrics
        {
            DensityDpi = DisplayMetricsDensity.Xxhigh,
            WidthPixels = ScreenWidth,
            HeightPixels = ScreenHeight,
        });

        public static readonly Resources.Theme Theme = CreateTheme();

        public static readonly InputMethodManager InputMethods = new InputMethodManager();

        public static readonly NotificationManager Notifications = new NotificationManager();

        public static Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case Context.InputMethodService:
                    return InputMethods;
                case Context.NotificationService:
                    return Notifications;
                default:
                    return null;
            }
        }

        static Resources.Theme CreateTheme()
        {
            var theme = new Resources.Theme();
            theme.SetAttribute(Android.Resource.Attribute.SelectableItemBackground, Android.Resource.Drawable.ItemBackground);
            return theme;
        }
    }
}
