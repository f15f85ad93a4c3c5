using System;
using WelsaNia.Resources;
using Xamarin.Forms.RootCheck;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// Jobs 1, 2 and 6: the start checks offer the portal's news (or stop at a maintenance or on a
    /// rooted phone), the web sign-in reaches the main page with the dashboard's employment
    /// (refreshed by a pull, kept when switched and a case of it is left) on the session address the
    /// sign-in names until the next start, and a wrong password keeps the sign-in form.
    /// </summary>
    public class SignInTests
    {
        [Fact]
        public void StartShowsNewsAndSignInReachesTheDashboard()
        {
            // The portal's sign-in names the address of the session: the same portal under another host.
            using var user = new AppUser((seed, url) => seed["SessionBaseUrl"] = url.Replace("127.0.0.1", "localhost"));
            user.WaitFor("Neuigkeiten");

            var main = user.SignIn();
            Assert.Contains("Übersicht *", main);
            Assert.Contains("Muster AG", user.WaitFor("Muster AG"));

            // The other employment is chosen; a case started on the portal meanwhile shows after a pull.
            user.Tap("Muster AG");
            user.WaitFor("Beispiel GmbH");
            user.Tap("Beispiel GmbH");
            user.WaitFor("Beispiel GmbH\n(icon Expanded)");
            var today = DateTime.Today.ToString("dd.MM.yyyy");
            using var portal = user.SignedInClient();
            portal.GetAsync(user.Url + "/api/BusinessCase/start/102/Adressaenderung").Result.EnsureSuccessStatusCode();
            user.Tap("(pull to refresh)");
            user.WaitFor(today);

            // It stays chosen after one of its cases is left: the dashboard lists both its cases.
            user.Tap("Neue Wohnadresse melden");
            user.WaitFor("=== BusinessCasePage");
            user.Tap("Zurück");
            user.WaitFor("Nein");
            user.Tap("Nein");
            StorageAndMessageJobsTests.Eventually(() => user.Screen.Contains("=== MainPage") && user.Screen.Split(today).Length == 3);
            Assert.DoesNotContain("01.12.2026", user.Screen);

            // The next start, which reads the built-in address again as a new process does, drops the
            // session: it asks to sign in instead of for the finger, on the built-in address.
            var restart = user.Output.Length;
            Constants.Current.BaseUrl = user.Url;
            ProfileJobsTests.Restart(user);
            Assert.DoesNotContain("Matching finger?", user.WaitFor("Hilfe anzeigen"));
            Assert.Null(ProfileJobsTests.StoredAccessToken());
            user.SignIn();
            Assert.Contains($"(web page) Anmeldung <{user.Url}/?client=spm>", user.Output.Substring(restart));

            // The session's calls go to its address: the sign-in page after the logout opens there.
            user.Tap("(icon Logout)");
            user.WaitFor("=== WelcomePage");
            user.Tap("Anmelden");
            user.WaitFor($"(web page) Anmeldung <{user.Url.Replace("127.0.0.1", "localhost")}/?client=spm>");
        }

        [Fact]
        public void WrongPasswordShowsTheFormWithItsError()
        {
            using var user = new AppUser();

            var form = user.SignIn("falsch");
            Assert.Contains("=== LoginPage", form);
            Assert.Contains("Benutzername oder Kennwort ist falsch.", form);
        }

        [Fact]
        public void AMaintenanceStopsTheStartBeforeSignIn()
        {
            using var user = new AppUser((seed, _) => seed["MaintenanceWindow"]["Enabled"] = true);

            var page = user.WaitFor("Das Portal wird zurzeit gewartet.");
            Assert.Contains("=== ExceptionPage", page);
            Assert.Contains("Schliessen", page);
        }

        [Fact]
        public void ARootedPhoneIsNotSupported()
        {
            RootCheck.Current.IsRooted = true;
            try
            {
                using var user = new AppUser();
                Assert.Contains("Die App kann auf einem gerooteten Gerät nicht verwendet werden.", user.WaitFor("Gerät nicht unterstützt"));
            }
            finally
            {
                RootCheck.Current.IsRooted = false;
            }
        }
    }
}
