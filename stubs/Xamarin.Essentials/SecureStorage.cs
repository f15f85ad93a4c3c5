// Stand-in for Xamarin.Essentials.SecureStorage: key/value strings kept in the file
// "securestorage" in FileSystem.AppDataDirectory (one "key value" line each, both base64), so a
// sign-in survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "securestorage");

        public static Task<string> GetAsync(string key)
        {
            lock (gate)
            {
                Read().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (gate)
            {
                var all = Read();
                // A null value is not rejected here, unlike Xamarin.Essentials, which throws
                // ArgumentNullException; Write drops entries whose value is null, so the key is
                // removed instead.
                all[key] = value;
                Write(all);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (gate)
            {
                var all = Read();
                var removed = all.Remove(key);
                Write(all);
                return removed;
            }
        }

        public static void RemoveAll()
        {
            lock (gate)
                Write(new Dictionary<string, string>());
        }

        static Dictionary<string, string> Read()
        {
            var all = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    var parts = line.Split(' ');
                    if (parts.Length == 2)
                        all[Decode(parts[0])] = Decode(parts[1]);
                }
            }
            return all;
        }

        static void Write(Dictionary<string, string> all)
        {
            var tmp = FilePath + ".tmp";
            File.WriteAllLines(tmp, all.Where(kv => kv.Value != null).Select(kv => Encode(kv.Key) + " " + Encode(kv.Value)));
            if (File.Exists(FilePath))
                File.Delete(FilePath);
            File.Move(tmp, FilePath);
        }

        /// <summary>
        /// Base64 only encodes, so values lie unencrypted in the file, whereas Xamarin.Essentials
        /// encrypts them with the Android keystore.
        /// </summary>
        static string Encode(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        static string Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }
}
