// Part of the device stand-in: the phone's home screen. It finds the activity that the Android
// head (003) marks [Activity(MainLauncher = true)], starts the phone's UI thread, starts that
// activity there as a tap on the app's icon does (the activity manager runs OnCreate, OnStart,
// OnResume, and whatever the activity starts in turn), and then hands over to the text screen's
// command loop until the person quits.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using DeviceStandIn;

namespace DeviceStandIn.Launcher
{
    public static class Program
    {
        const string AppAssembly = "WelsaNia.Droid";

        public static int Main(string[] args)
        {
            var launcherActivity = FindLauncherActivity(Assembly.Load(AppAssembly));

            HeadlessForms.Init();
            try
            {
                Activities.Launch(launcherActivity);
            }
            catch (Exception e)
            {
                DeviceConsole.Print($"[crash] {AppAssembly} has stopped: {e}");
                return 1;
            }

            TextScreen.Run();
            return 0;
        }

        static Type FindLauncherActivity(Assembly app)
        {
            var launchers = app.GetTypes()
                .Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                .ToList();
            if (launchers.Count != 1)
            {
                throw new InvalidOperationException(
                    $"{app.GetName().Name} must mark exactly one activity [Activity(MainLauncher = true)]; it marks {launchers.Count}.");
            }

            return launchers[0];
        }
    }
}
