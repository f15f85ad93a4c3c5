/*
 * Static entry point for all localized text: Initialize stores four accessors, and Locate resolves
 * a key through the string locator for a language, host name and tenant id, taking any value the
 * caller leaves out from those accessors. Every helper object shown here builds its keys and calls
 * Locate, and the static properties below expose one shared instance of each. Initialize must run
 * before the first lookup; until then Locate throws NullReferenceException. Constructing the
 * helpers does not look anything up, so the properties can be read earlier.
 */
using NorbeRio.Locales.Andere;
using NorbeRio.Locales.Areas;
using System;

namespace NorbeRio.Locales
{
    public static class Strings
    {
        /// <summary>
        /// Null until Initialize runs; Locate checks each one only when it needs that accessor.
        /// </summary>
        private static IStringLocatorAccessor StringLocatorAccessor { get; set; }
        private static ILanguageAccessor LanguageAccessor { get; set; }
        private static IHostNameAccessor HostNameAccessor { get; set; }
        private static IStidAccessor StidAccessor { get; set; }

        public static string AppName
        {
            get { return Strings.Locate("Andere.App.Name"); }
        }

        public static string GetAppName(string language)
        {
            return Locate("Andere.App.Name", language);
        }

        public static string UnsupportedBrowser
        {
            get { return Locate("Andere.Browser.NichtUnterstützt"); }
        }

        /// <summary>
        /// A null argument throws before the remaining accessors are assigned, so a failed call can
        /// leave earlier ones set. A later call replaces all four.
        /// </summary>
        public static void Initialize(IStringLocatorAccessor stringLocatorAccessor, ILanguageAccessor languageAccessor, IHostNameAccessor hostNameAccessor, IStidAccessor stidAccessor)
        {
            StringLocatorAccessor = stringLocatorAccessor ?? throw new ArgumentNullException(nameof(stringLocatorAccessor));
            LanguageAccessor = languageAccessor ?? throw new ArgumentNullException(nameof(languageAccessor));
            HostNameAccessor = hostNameAccessor ?? throw new ArgumentNullException(nameof(hostNameAccessor));
            StidAccessor = stidAccessor ?? throw new ArgumentNullException(nameof(stidAccessor));
        }

        /// <summary>
        /// Public lookup. Like the language and host name, a missing stid falls back to the current
        /// tenant.
        /// </summary>
        public static string GetString(string key, string language = null, string hostName = null, int? stid = default(int?)) 
        {
            return Locate(key, language, hostName, stid);
        }

        /// <summary>
        /// An accessor is only consulted for a value the caller left out. For example, with no
        /// language, no host and no stid, and accessors that return "de", a null host and 5, the
        /// locator is called with (key, "de", "", 5).
        /// </summary>
        internal static string Locate(string key, string language = null, string hostName = null, int? stid = default(int?))
        {
            if (StringLocatorAccessor == null)
                throw new NullReferenceException("StringLocatorAccessor is not set.");
            if (StringLocatorAccessor.StringLocator == null)
                throw new NullReferenceException("StringLocatorAccessor.StringLocator returned null.");

            // Null and empty both count as missing here, whereas for the host name only null does.
            if(string.IsNullOrEmpty(language))
            {
                if (LanguageAccessor == null)
                    throw new NullReferenceException("LanguageAccessor is not set.");
                if (string.IsNullOrEmpty(LanguageAccessor.Language))
                    throw new NullReferenceException("LanguageAccessor.Language is null.");

                language = LanguageAccessor.Language;
            }

            // An explicit empty host name is passed through as it is, without consulting the
            // accessor.
            if (hostName == null)
            {
                if (HostNameAccessor == null)
                    throw new NullReferenceException("HostNameAccessor is not set.");

                // A null host from the accessor becomes an empty string, so the locator never
                // receives a null host.
                hostName = HostNameAccessor.HostName ?? string.Empty;
            }

            if(stid == null)
            {
                if (StidAccessor == null)
                    throw new NullReferenceException("StidAccessor is not set.");

                stid = StidAccessor.STID;
            }

            return StringLocatorAccessor.StringLocator.GetString(key, language, hostName, stid.Value);
        }

        /// <summary>
        /// Initialized once with the class, so every caller shares these instances.
        /// </summary>
        public static Versicherte Versicherte { get; } = new Versicherte();

        public static Form Form { get; } = new Form();

        public static DataSource DataSource { get; } = new DataSource();

        public static Andere.BusinessCase BusinessCase { get; } = new Andere.BusinessCase();

        public static Andere.BusinessCaseBundle BusinessCaseBundle { get; } = new Andere.BusinessCaseBundle();

        public static Report Report { get; } = new Report();

        public static Notification Notification { get; } = new Notification();

        public static PushNotification PushNotification { get; } = new PushNotification();

        public static SmsNotification SmsNotification { get; } = new SmsNotification();

        public static EmailNotification EmailNotification { get; } = new EmailNotification();

        public static Andere.StorageFile StorageFile { get; } = new Andere.StorageFile();

        public static Andere.MessageExchange MessageExchange { get; } = new Andere.MessageExchange();

        public static Timeline Timeline { get; } = new Timeline();

        public static Register Register { get; } = new Register();

        public static Mobile Mobile { get; } = new Mobile();

        public static Settings Settings { get; } = new Settings();

        public static Andere.Identity Identity { get; } = new Andere.Identity();

        public static Andere.Offer Offer { get; } = new Andere.Offer();
    }
}
