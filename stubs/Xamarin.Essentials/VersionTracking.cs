// Stand-in for Xamarin.Essentials.VersionTracking: IsFirstLaunchEver is true when no launch has
// been recorded yet in FileSystem.AppDataDirectory; the first read records this launch.
using System.IO;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static bool? isFirstLaunchEver;

        public static bool IsFirstLaunchEver
        {
            get
            {
                if (isFirstLaunchEver == null)
                {
                    var marker = Path.Combine(FileSystem.AppDataDirectory, "launched");
                    isFirstLaunchEver = !File.Exists(marker);
                    File.WriteAllText(marker, "");
                }
                return isFirstLaunchEver.Value;
            }
        }
    }
}
