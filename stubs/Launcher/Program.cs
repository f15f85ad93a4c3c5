// Part of the device stand-in: the phone's home screen. It finds the activity that the Android
// head (WelsaNia.Droid) marks [Activity(MainLauncher = true)], starts the phone's UI thread, starts that
// activity there as a tap on the app's icon does (the activity manager runs OnCreate, OnStart,
// OnResume, and whatever the activity starts in turn), and then hands over to the text screen's
// command loop until the person quits. It adds the phone's own commands to the text screen:
// `home`, `push key=value …` (a push arrives), `notifications`, `open N` (tap the Nth of them)
// and `token TEXT` (the push service hands a new token).
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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

            TextScreen.Commands["home"] = _ => Activities.Home();
            TextScreen.Commands["push key=value …"] = data => Push.Deliver(Regex.Matches(data, @"(\S+)=(.*?)(?=\s+\S+=|$)").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value));
            TextScreen.Commands["notifications"] = _ => DeviceConsole.Print(StatusBar.Notifications.Count == 0
                ? "(no notifications)"
                : string.Join("\n", Posted().Select((id, i) => $"{i + 1}. {StatusBar.Notifications[id]}")));
            TextScreen.Commands["open N"] = n =>
            {
                if (int.TryParse(n, out int i) && i >= 1 && i <= StatusBar.Notifications.Count)
                {
                    StatusBar.Tap(Posted().ElementAt(i - 1));
                }
                else
                {
                    DeviceConsole.Print($"(no notification {n}: notifications lists them)");
                }
            };
            TextScreen.Commands["token TEXT"] = Push.NewToken;
            TextScreen.Run();
            return 0;
        }

        /// <summary>The ids of the posted notifications, in the order they were posted.</summary>
        static IOrderedEnumerable<int> Posted() => StatusBar.Notifications.Keys.OrderBy(id => id);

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
