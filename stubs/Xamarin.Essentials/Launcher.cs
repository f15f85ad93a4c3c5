// Stand-in for Xamarin.Essentials.Launcher: what the phone would open in another app is printed
// on the device stand-in's text screen.
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only prints the request, whereas Xamarin.Essentials hands it to another app.
    /// </summary>
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            DeviceConsole.Print("(opens URI) " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            DeviceConsole.Print($"(opens file) {request.Title}: {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }

    public class OpenFileRequest
    {
        public OpenFileRequest(string title, ReadOnlyFile file)
        {
            Title = title;
            File = file;
        }

        public string Title { get; }
        public ReadOnlyFile File { get; }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }
}
