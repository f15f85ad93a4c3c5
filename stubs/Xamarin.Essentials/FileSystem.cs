// Stand-in for Xamarin.Essentials.FileSystem: the app's private data folder. Here it is a folder
// on this machine: $APP_DATA_DIRECTORY when set, otherwise <local app data>/WelsaNia.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        static string appDataDirectory;

        public static string AppDataDirectory
        {
            get
            {
                if (appDataDirectory == null)
                {
                    var dir = Environment.GetEnvironmentVariable("APP_DATA_DIRECTORY");
                    if (string.IsNullOrEmpty(dir))
                        dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WelsaNia");
                    Directory.CreateDirectory(dir);
                    appDataDirectory = dir;
                }
                return appDataDirectory;
            }
        }
    }
}
