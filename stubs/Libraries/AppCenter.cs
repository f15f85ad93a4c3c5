// Stand-in for Microsoft.AppCenter (+ .Crashes, .Analytics): a tracked error is written to
// standard error, and the install id is one Guid kept in FileSystem.AppDataDirectory, so it stays
// the same for the installation.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly object gate = new object();

        public static Task<Guid?> GetInstallIdAsync()
        {
            lock (gate)
            {
                var file = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "installid");
                if (File.Exists(file) && Guid.TryParse(File.ReadAllText(file).Trim(), out var id))
                    return Task.FromResult<Guid?>(id);
                id = Guid.NewGuid();
                File.WriteAllText(file, id.ToString());
                return Task.FromResult<Guid?>(id);
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
            => Console.Error.WriteLine($"(tracked error) {exception}");
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>Only the namespace is imported by the app; nothing of it is called.</summary>
    public static class Analytics
    {
    }
}
