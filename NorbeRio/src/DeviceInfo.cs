/*
 * Describes one app installation: its InstallId, language, operating system and device, app
 * version, last use time and a refresh token string.
 */
using System;

namespace NorbeRio
{
    public class DeviceInfo
    {
        public Guid InstallId { get; set; }
        public string Language { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public DateTime LastUsedDate { get; set; }
        public string AppVersion { get; set; }
        public string RefreshToken { get; set; }
    }
}
