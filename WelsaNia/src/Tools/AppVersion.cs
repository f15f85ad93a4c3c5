/*
 * Tells callers whether the server-side version is newer than a given enum constant, and whether
 * the installed app is the store's latest release. The async check asks the web service for the
 * version string, keeps the reply in a static field and compares digit-packed integers. The
 * blocking wrapper waits up to five seconds and, after a timeout, answers false for the next 30
 * seconds without starting a new check. A developer flag loaded from secure storage makes the
 * version check answer true outright.
 */
namespace WelsaNia.Tools
{
    using Plugin.LatestVersion;
    using WelsaNia.Web;

    public static class AppVersion
    {
        /// <summary>
        /// Any failure of the service call yields false and leaves the cache unset, so the next
        /// call asks again.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> IsNewerSP6VersionAsync(SP6Versions checkVersion)
        {
            if (SimulateIsNewerSP6Version)
            {
                return true;
            }

            // A non-null reply, even an empty one, is kept and reused by every later call instead
            // of a new request.
            if (sp6version == null)
            {
                try
                {
                    sp6version = await WebClient.Current.MobileService.GetVersion();
                }
                catch
                {
                    return false;
                }
            }

            if (string.IsNullOrEmpty(sp6version))
            {
                return false;
            }

            // Turns the enum member name into digits, e.g. SP6_6_2_14057 becomes "6_2_14057", then
            // "6214057", then 6214057.
            var constant = int.Parse($"{checkVersion}".Replace("SP6_", "").Replace("_", ""));
            // Drops the dots and keeps the first seven digits, e.g. "6.2.14192.0" gives
            // "62141920", then 6214192; a reply with fewer than seven digits or with non-digits
            // makes this throw.
            var version = int.Parse(sp6version.Replace(".", "").Substring(0, 7));

            // The comparison is strict: 6214057 against 6214192 is true, but a server version
            // equal to the constant counts as not newer.
            return constant < version;
        }

        static string sp6version = null;

        /// <summary>
        /// Moment the last five-second wait expired; while it is set and younger than 30 seconds,
        /// no new check is started.
        /// </summary>
        static System.DateTime? getVersionTimeout = null;

        /// <summary>
        /// Read once when the class is first used; as a public field it can still be switched at
        /// runtime.
        /// </summary>
        public static bool SimulateIsNewerSP6Version = SecureStorage.Get<bool>("Developer.SimulateIsNewerSP6Version", false);

        public static bool IsNewerSP6Version(SP6Versions checkVersion)
        {
            try
            {
                // Expires the backoff after 30 seconds so the next call tries again.
                if (getVersionTimeout != null)
                {
                    if ((System.DateTime.Now - getVersionTimeout.Value).TotalSeconds > 30)
                    {
                        getVersionTimeout = null;
                    }
                }

                if (getVersionTimeout == null)
                {
                    var task = IsNewerSP6VersionAsync(checkVersion);
                    // Blocks the calling thread for up to 5000 ms; a faulted task makes Wait
                    // throw, which the catch below turns into false.
                    task.Wait(5000);
                    if (task.IsCompleted)
                    {
                        return task.Result;
                    }
                    else
                    {
                        // The timed-out task keeps running and may still fill the cache for later
                        // calls.
                        getVersionTimeout = System.DateTime.Now;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The comparison parses only the digits in each member's name after the prefix; the
        /// numeric values play no part in it.
        /// </summary>
        public enum SP6Versions
        {
            SP6_6_2_14057 = 1,
            SP6_6_2_14192 = 2,
            SP6_6_2_14364 = 3,
            SP6_6_2_14395 = 4,
            SP6_6_2_14406 = 5,
            SP6_6_2_14409 = 6,
            SP6_6_2_14439 = 7,
            SP6_6_2_14446 = 8,
            SP6_6_2_14580 = 9,
            SP6_6_2_14705 = 10,
        }

        public static string InstalledVersion = CrossLatestVersion.Current.InstalledVersionNumber;

        /// <summary>
        /// Returns false only when the plugin is supported and reports that a newer store version
        /// exists; unsupported platforms and any exception count as up to date.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> IsLatestVersion()
        {
            try
            {
                var isSupported = CrossLatestVersion.IsSupported;
                if (isSupported)
                {
                    isSupported = !await CrossLatestVersion.Current.IsUsingLatestVersion();
                }
                if (isSupported)
                {
                    return false;
                }
            }
            catch
            {
            }
            return true;
        }
    }
}
