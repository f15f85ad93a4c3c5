// Stand-in for Xamarin.Essentials.DeviceInfo and DevicePlatform/DeviceType: what the phone says
// about itself. The device stand-in may set these; the defaults describe this stand-in phone.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Settable, with fixed defaults, here; in Xamarin.Essentials these are read-only and describe
    /// the running device.
    /// </summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Android;
        public static string VersionString { get; set; } = Environment.OSVersion.Version.ToString();
        public static string Manufacturer { get; set; } = "device stand-in";
        public static string Model { get; set; } = Environment.MachineName;
        public static DeviceType DeviceType { get; set; } = DeviceType.Virtual;
    }

    public enum DeviceType { Unknown, Physical, Virtual }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "Unknown";
    }
}
