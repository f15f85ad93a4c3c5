// Stand-in for Android.OS (Mono.Android): Build.VERSION.SdkInt with the version codes WelsaNia.Droid compares
// against, Bundle (the key/value extras of an intent or saved state), PersistableBundle, IBinder and Binder (a window's token).
// The stand-in phone runs Android 13 (API 33) unless something sets another level.
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        O = 26,
        R = 30,
        S = 31,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle bundle)
        {
            if (bundle != null)
            {
                PutAll(bundle);
            }
        }

        public ICollection<string> KeySet() => values.Keys.ToList();

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value as string : null;

        public void PutString(string key, string value) => values[key] = value;

        public void PutAll(Bundle bundle)
        {
            foreach (var pair in bundle.values)
            {
                values[pair.Key] = pair.Value;
            }
        }

        public override string ToString() =>
            "Bundle[{" + string.Join(", ", values.Select(pair => pair.Key + "=" + pair.Value)) + "}]";
    }

    public class PersistableBundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }
}
