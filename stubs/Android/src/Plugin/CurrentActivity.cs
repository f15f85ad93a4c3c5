// Stand-in for Plugin.CurrentActivity: CrossCurrentActivity.Current.Activity, the activity on top,
// followed from the phone stand-in's activity manager once Init has run.
using Android.App;
using Android.OS;
using DeviceStandIn;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        sealed class CurrentActivityImplementation : ICurrentActivity
        {
            bool following;

            public Activity Activity { get; set; }

            public void Init(Activity activity, Bundle bundle)
            {
                Activity = activity;
                if (!following)
                {
                    following = true;
                    Activities.Resumed += resumed => Activity = resumed;
                }
            }
        }
    }
}
