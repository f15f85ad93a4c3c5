// Stand-in for the Android part of Xamarin.Essentials (Xamarin.Essentials.Platform in the
// MonoAndroid build; the netstandard build, and the Xamarin.Essentials stand-in, have no Platform):
// Init(activity, bundle) and AppContext, the context Essentials starts other apps from.
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        static Context appContext;

        public static Context AppContext => appContext ?? Application.Context;

        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            appContext = activity.ApplicationContext;
            CurrentActivity = activity;
        }
    }
}
