// Part of the portal stand-in: the one-time codes of two-factor sign-in as authenticator apps make
// them (RFC 6238: HMAC-SHA1 over 30-second steps, 6 digits) from a Base32 secret, and the otpauth
// link that hands such a secret to an authenticator app.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace PortalServer
{
    public static class Totp
    {
        const string Base32 = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string NewSecret() => new string(RandomNumberGenerator.GetItems<char>(Base32, 32));

        public static string Url(string account, string secret) =>
            $"otpauth://totp/Portal:{Uri.EscapeDataString(account)}?secret={secret}&issuer=Portal";

        /// <summary>The code of the 30-second step that holds the time.</summary>
        public static string Code(string secret, DateTime utc)
        {
            var key = new List<byte>();
            int buffer = 0, bits = 0;
            foreach (var c in secret.ToUpperInvariant().TrimEnd('='))
            {
                buffer = (buffer << 5 | Base32.IndexOf(c)) & 0xFFF;
                bits += 5;
                if (bits >= 8)
                    key.Add((byte)(buffer >> (bits -= 8)));
            }
            var counter = BitConverter.GetBytes(new DateTimeOffset(utc, TimeSpan.Zero).ToUnixTimeSeconds() / 30);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(counter);
            var hash = HMACSHA1.HashData(key.ToArray(), counter);
            int at = hash[^1] & 15;
            int value = (hash[at] & 0x7F) << 24 | hash[at + 1] << 16 | hash[at + 2] << 8 | hash[at + 3];
            return (value % 1000000).ToString("D6");
        }

        /// <summary>Whether the code is the one of now, or of the step before or after (clocks drift).</summary>
        public static bool Check(string secret, string code) =>
            new[] { -30, 0, 30 }.Any(s => Code(secret, DateTime.UtcNow.AddSeconds(s)) == code?.Trim());
    }
}
