/*
 * Checks that the static Strings lookup fills each argument it is not given from the accessors
 * passed to Strings.Initialize, and throws while an accessor or its language is missing. One
 * Locator serves as every accessor and answers with key, language, host name and tenant number
 * joined by "|", so each result shows which values reached it. Lookups need Initialize first,
 * since all tests share the static accessors.
 */
using System;
using System.Reflection;
using NorbeRio.Locales;
using Xunit;

namespace WelsaNia.Tests
{
    [Collection(nameof(StringsTests))]
    public class StringsTests
    {
        private class Locator : IStringLocator, IStringLocatorAccessor, ILanguageAccessor, IHostNameAccessor, IStidAccessor
        {
            public string Language { get; set; } = "de";
            public string HostName { get; set; } = "portal";
            public int STID { get; set; } = 7;
            public IStringLocator StringLocator => this;

            public string GetString(string key, string language, string hostName, int stid) => $"{key}|{language}|{hostName}|{stid}";
        }

        private static Locator Initialize()
        {
            var locator = new Locator();
            Strings.Initialize(locator, locator, locator, locator);
            return locator;
        }

        [Fact]
        public void LookupFallsBackToTheAccessorsOnlyForMissingArguments()
        {
            var locator = Initialize();

            Assert.Equal("Andere.App.Name|de|portal|7", Strings.AppName);
            Assert.Equal("Andere.App.Name|fr|portal|7", Strings.GetAppName("fr"));
            // GetString falls back to the current tenant and keeps an empty host name.
            Assert.Equal("key|de||7", Strings.GetString("key", hostName: ""));
            // An explicit zero is kept rather than replaced by the accessor's 7.
            Assert.Equal("key|de|portal|0", Strings.GetString("key", stid: 0));

            // A null host name from the accessor is passed on and prints as empty.
            locator.HostName = null;
            Assert.Equal("Andere.App.Name|de||7", Strings.AppName);
        }

        [Fact]
        public void LookupThrowsWhileAnAccessorIsMissing()
        {
            // Reflection clears the private static accessors, giving the state before any
            // Initialize.
            foreach (var name in new[] { "StringLocatorAccessor", "LanguageAccessor", "HostNameAccessor", "StidAccessor" })
                typeof(Strings).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Assert.Equal("StringLocatorAccessor is not set.", Assert.Throws<NullReferenceException>(() => Strings.AppName).Message);
            Assert.Throws<ArgumentNullException>(() => Strings.Initialize(new Locator(), null, new Locator(), new Locator()));

            var locator = Initialize();
            // An empty language from the accessor is reported the same as a null one.
            locator.Language = "";
            Assert.Equal("LanguageAccessor.Language is null.", Assert.Throws<NullReferenceException>(() => Strings.AppName).Message);
            // A language given by the caller skips the accessor, so the lookup still succeeds.
            Assert.Equal("key|it|portal|7", Strings.GetString("key", "it"));
        }
    }
}
