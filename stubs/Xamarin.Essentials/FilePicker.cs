// Stand-in for Xamarin.Essentials.FilePicker: the person is asked on the device stand-in's text
// screen for the path of the file to pick; an empty answer cancels (null result).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public static class FilePicker
    {
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var types = options?.FileTypes?.Value.TryGetValue(DeviceInfo.Platform, out var list) == true ? string.Join(", ", list) : "any";
            var path = DeviceConsole.Ask($"(pick a file) types: {types}. Path (empty = cancel):");
            return Task.FromResult(string.IsNullOrWhiteSpace(path) ? null : new FileResult(path.Trim()));
        }
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FilePickerFileType
    {
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) => Value = fileTypes;

        public IDictionary<DevicePlatform, IEnumerable<string>> Value { get; }
    }

    public class FileResult
    {
        public FileResult(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }
}
