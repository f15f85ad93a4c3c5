/*
 * Holds a QR scan entry with its id, read and write keys, a value of any type and the last time it
 * was used.
 */
using System;

namespace NorbeRio
{
    public class QRScanItem
    {
        public string? Id { get; set; }
        public string? ReadKey { get; set; }
        public string? WriteKey { get; set; }
        public object? Value { get; set; }

        public DateTime LastUsedDate { get; set; }
    }
}
