// Stand-ins for Plugin.LatestVersion, Plugin.Media, Plugin.Fingerprint and
// Plugin.FilePicker.Abstractions. The camera, the photo picker and the fingerprint reader ask on
// the device stand-in's text screen (a photo pick takes a path; empty answer = cancelled; the reader
// is missing when $FINGERPRINT_AVAILABLE is false);
// IsUsingLatestVersion compares InstalledVersionNumber with the LatestVersionNumber it is given.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using DeviceStandIn;

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static bool IsSupported => true;
        public static LatestVersionImplementation Current { get; } = new LatestVersionImplementation();
    }

    public class LatestVersionImplementation
    {
        /// <summary>The version of the installed app; the Android head may set it.</summary>
        public string InstalledVersionNumber { get; set; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString();

        /// <summary>The version in the store, given by whoever runs the app; null when none is known.</summary>
        public string LatestVersionNumber { get; set; } = Environment.GetEnvironmentVariable("STORE_VERSION");

        public Task<bool> IsUsingLatestVersion()
        {
            if (string.IsNullOrEmpty(LatestVersionNumber))
                throw new InvalidOperationException("No store version was given (LatestVersionNumber / STORE_VERSION).");
            // Unlike the real plugin, which looks up the store version itself, this compares with
            // the version it is given. Both strings must parse as System.Version, or the
            // constructor throws, as it does on a null InstalledVersionNumber. Parts compare as
            // numbers: installed "1.2" against store "1.10" gives 2 < 10, so the answer is false.
            return Task.FromResult(new Version(InstalledVersionNumber) >= new Version(LatestVersionNumber));
        }

        public Task OpenAppInStore()
        {
            DeviceConsole.Print("(opens the app's store page)");
            return Task.CompletedTask;
        }
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            => Task.FromResult(Ask("(pick a photo) Path of the picture (empty = cancel):"));

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            => Task.FromResult(Ask($"(camera, {options?.DefaultCamera}) Path of the picture taken (empty = cancel):"));

        static MediaFile Ask(string question)
        {
            var path = DeviceConsole.Ask(question);
            return string.IsNullOrWhiteSpace(path) ? null : new MediaFile(path.Trim());
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public class PickMediaOptions
    {
        public bool SaveMetaData { get; set; }
        public bool RotateImage { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }
        public bool SaveMetaData { get; set; }
        public bool SaveToAlbum { get; set; }
        public bool AllowCropping { get; set; }
        public bool RotateImage { get; set; }
    }

    public enum CameraDevice { Rear, Front }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }

        /// <summary>
        /// The real MediaFile rotates the picture by its orientation data before handing out the
        /// stream. This stub opens the file unchanged, and the RotateImage options are ignored.
        /// </summary>
        public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(Path);
    }
}

namespace Plugin.Fingerprint
{
    using Plugin.Fingerprint.Abstractions;

    public static class CrossFingerprint
    {
        public static FingerprintImplementation Current { get; } = new FingerprintImplementation();
    }

    public class FingerprintImplementation
    {
        /// <summary>Whether the phone has an enrolled reader: yes unless $FINGERPRINT_AVAILABLE is false; the device stand-in may change it.</summary>
        public bool Available { get; set; } = !string.Equals(Environment.GetEnvironmentVariable("FINGERPRINT_AVAILABLE"), "false", StringComparison.OrdinalIgnoreCase);

        /// <summary>The kind of reader the phone has.</summary>
        public AuthenticationType Type { get; set; } = AuthenticationType.Fingerprint;

        public Task<bool> IsAvailableAsync() => Task.FromResult(Available);

        public Task<AuthenticationType> GetAuthenticationTypeAsync() => Task.FromResult(Type);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config)
        {
            if (!Available)
                return Task.FromResult(new FingerprintAuthenticationResult(FingerprintAuthenticationResultStatus.NotAvailable));
            var answer = DeviceConsole.Ask($"({Type}) {config.Title}: {config.Reason}\nMatching finger? (y/n; empty = {config.CancelTitle})")?.Trim();
            var status = string.IsNullOrEmpty(answer) ? FingerprintAuthenticationResultStatus.Canceled
                : answer.StartsWith("y", StringComparison.OrdinalIgnoreCase) ? FingerprintAuthenticationResultStatus.Succeeded
                : FingerprintAuthenticationResultStatus.Failed;
            return Task.FromResult(new FingerprintAuthenticationResult(status));
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
        public bool AllowAlternativeAuthentication { get; set; }
        public string CancelTitle { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResult(FingerprintAuthenticationResultStatus status) => Status = status;

        public FingerprintAuthenticationResultStatus Status { get; }
    }

    public enum FingerprintAuthenticationResultStatus { Succeeded, Failed, Canceled, Denied, NotAvailable }

    public enum AuthenticationType { None, Fingerprint, Face }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string path, string name)
        {
            FilePath = path;
            FileName = name;
        }

        public string FilePath { get; }
        public string FileName { get; }

        public byte[] DataArray => File.ReadAllBytes(FilePath);

        public Stream DataStream => File.OpenRead(FilePath);

        public string ContentType
        {
            get
            {
                switch (Path.GetExtension(FileName)?.ToLowerInvariant())
                {
                    case ".pdf": return "application/pdf";
                    case ".jpg":
                    case ".jpeg": return "image/jpeg";
                    case ".png": return "image/png";
                    default: return "application/octet-stream";
                }
            }
        }
    }
}
