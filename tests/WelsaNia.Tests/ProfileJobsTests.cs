using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// Jobs 2, 3, 16, 17 and 21: two-factor sign-in, quick login with the fingerprint, the settings
    /// wizards and pages of the Profil tab, the app's own settings (language, biometrics, remove
    /// account) and logging out.
    /// </summary>
    public class ProfileJobsTests
    {
        [Fact]
        public void SettingsWizardsChangeWhatThePortalHolds()
        {
            using var user = OnProfileTab();

            // The password: one step, masked; the portal's answer to a wrong old password is the field's error.
            Tap(user, "Ändern Sie Ihr Kennwort", "Ändern");
            user.WaitFor("Neues Kennwort wiederholen");
            Type(user, "Bisheriges", "falsch", masked: true);
            Type(user, "Neues Kennwort*", "Neu-2027x", masked: true);
            Type(user, "Neues Kennwort wiederholen", "Neu-2027x", masked: true);
            user.Tap("Weiter");
            user.WaitFor("• Das Kennwort ist falsch.");
            Type(user, "Bisheriges", AppUser.Password, masked: true);
            user.Tap("Weiter");
            user.WaitFor("Konto entfernen");
            Assert.Contains("(toast) Die Einstellung wurde gespeichert.", user.Output);
            Assert.True(PortalSignsIn(user, "Neu-2027x"));
            Assert.False(PortalSignsIn(user, AppUser.Password));

            // The e-mail address: two steps, back and forth, confirmed with the new password.
            int shown = user.Output.Length;
            Tap(user, "An diese Adresse", "Ändern");
            user.WaitFor("E-Mail-Adresse wiederholen");
            Type(user, "E-Mail-Adresse*", "anna@neu.example");
            Type(user, "E-Mail-Adresse wiederholen", "anna@neu.example");
            user.Tap("Weiter");
            user.WaitFor("Bestätigen Sie die Änderung");
            user.Tap("Zurück");
            Assert.Contains("(entry) anna@neu.example", user.WaitFor("zweimal ein"));
            user.Tap("Weiter");
            user.WaitFor("Bestätigen Sie die Änderung");
            Type(user, "Kennwort*", "Neu-2027x", masked: true);
            user.Tap("Weiter");
            Assert.Contains("] anna@neu.example", user.WaitFor("Konto entfernen"));
            Assert.Contains("(toast) Die Einstellung wurde gespeichert.", user.Output.Substring(shown));
        }

        [Fact]
        public void APasswordChangeThePortalRequiresEndsOnTheMainPage()
        {
            using var user = new AppUser((seed, _) => seed["User"]["MustChangePassword"] = true);
            user.SignIn();
            user.WaitFor("Neues Kennwort wiederholen");
            Type(user, "Bisheriges", AppUser.Password, masked: true);
            Type(user, "Neues Kennwort*", "Neu-2027x", masked: true);
            Type(user, "Neues Kennwort wiederholen", "Neu-2027x", masked: true);
            user.Tap("Weiter");
            user.WaitFor("Übersicht *");
            Assert.True(PortalSignsIn(user, "Neu-2027x"));
            user.Tap("Profil");
            Assert.DoesNotContain("Neues Kennwort wiederholen", user.WaitFor("Konto entfernen"));
        }

        [Fact]
        public void TwoFactorSignInSetUpInTheProfileAsksForTheCode()
        {
            using var user = OnProfileTab();

            // The wizard's button hands the new secret to the authenticator app, whose code turns it on.
            Tap(user, "Code einer Authenticator-App", "Einrichten");
            user.WaitFor("Authenticator-App öffnen");
            user.Tap("Authenticator-App öffnen");
            var secret = Regex.Match(user.WaitFor("VIEW otpauth://totp/"), @"secret=(\w+)").Groups[1].Value;
            Type(user, "Code*", PortalServer.Totp.Code(secret, DateTime.UtcNow));
            user.Tap("Weiter");
            user.WaitFor("Konto entfernen");

            // The next sign-in asks for the code after the password; its page links the authenticator app.
            user.Tap("(icon Logout)");
            user.WaitFor("=== WelcomePage");
            user.SignIn(AppUser.Password, "Geben Sie den Code");
            user.Tap("(link) Authenticator-App öffnen");
            user.WaitFor("VIEW otpauth://totp/Portal:anna.muster?secret=" + secret);
            user.Type("Code:", "000000");
            user.Tap("(button) Anmelden");
            user.WaitFor("Der Code ist falsch.");
            user.Type("Code:", PortalServer.Totp.Code(secret, DateTime.UtcNow));
            user.Tap("(button) Anmelden");
            user.WaitFor("=== MainPage");
        }

        [Fact]
        public void ExternalAccessOpensThePortalsPageWhoseLinkOpensItsResource()
        {
            using var user = OnProfileTab();
            Tap(user, "Geben Sie Ihrer Beraterin", "Öffnen");
            user.WaitFor("(link) Hilfe.pdf");
            user.Tap("(link) Hilfe.pdf");
            user.WaitFor("Hilfe zum Vorsorgeportal");
            Tap(user, "--- popup ---", "(icon Back)");
            user.WaitFor("(link) Hilfe.pdf");
            user.Tap("(icon Back)");
            user.WaitFor("Konto entfernen");
        }

        [Fact]
        public void LanguageChangesTheAppAndThePortal()
        {
            using var user = OnProfileTab();

            Tap(user, "Sprache der App", "Ändern");
            user.WaitFor("Français");
            user.Tap("Français");
            var profile = user.WaitFor("Langue de l'app");
            Assert.Contains("Aperçu", profile);
            Assert.Contains("Supprimer le compte", profile);
            Assert.Equal("F", (string)JObject.Parse(Portal(user, "/api/Identity/userinfo").Content.ReadAsStringAsync().Result)["Language"]);

            // The start page comes again in the chosen language.
            Restart(user);
            Assert.Contains("Se connecter", user.WaitFor("Bienvenue sur le portail de prévoyance"));
        }

        [Fact]
        public void BiometricsTurnedOffAndAccountRemoved()
        {
            using var user = OnProfileTab();

            Tap(user, "Mit Fingerabdruck anmelden", "Ändern");
            user.WaitFor("--- popup ---");
            Tap(user, "--- popup ---", "Nein");
            user.WaitFor("] Nein");

            // Started again while still signed in on the portal, the app no longer asks for the finger.
            Restart(user);
            var welcome = user.WaitFor("Hilfe anzeigen");
            Assert.DoesNotContain("Fingerabdruck", welcome);
            Assert.DoesNotContain("Matching finger?", welcome);

            user.SignIn();
            var token = StoredAccessToken();
            user.Tap("Profil");
            user.WaitFor("Konto entfernen");

            // The entry and its dialog still name the device's fingerprint reader, to switch it back on.
            Tap(user, "Mit Fingerabdruck anmelden", "Ändern");
            Assert.Contains("--- popup ---\nFingerabdruck\n", user.WaitFor("--- popup ---"));
            Tap(user, "--- popup ---", "Ja");
            user.WaitFor("] Ja");

            Tap(user, "Entfernt Ihr Konto", "Konto entfernen");
            user.WaitFor("Wollen Sie das Konto von diesem Gerät entfernen?");
            Tap(user, "Wollen Sie das Konto", "Ja");
            Assert.Contains("Anmelden", user.WaitFor("=== WelcomePage"));
            Assert.Equal(HttpStatusCode.Unauthorized, Portal(user, "/api/Person", token).StatusCode);
        }

        [Fact]
        public void LogoutSignsOutOnThePortalAndShowsTheWelcomePage()
        {
            using var user = new AppUser();

            // Back on the main page's root logs out as the logout button does.
            user.SignIn();
            var first = StoredAccessToken();
            user.Send("back");
            user.WaitFor("=== WelcomePage");

            user.SignIn();
            var second = StoredAccessToken();
            user.Tap("(icon Logout)");
            Assert.Contains("Anmelden", user.WaitFor("=== WelcomePage"));
            Assert.Null(StoredAccessToken());
            Assert.Equal(HttpStatusCode.Unauthorized, Portal(user, "/api/Person", first).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Portal(user, "/api/Person", second).StatusCode);

            // The portal closed the app's live connection: its push no longer reaches the start page.
            using var portal = user.SignedInClient();
            portal.PostAsync(user.Url + "/api/Notification/read/601", null).Result.EnsureSuccessStatusCode();
            Thread.Sleep(3000);
            Assert.DoesNotContain("ExceptionPage", user.Output);
        }

        [Fact]
        public void QuickLoginWithTheFingerprint()
        {
            using var user = new AppUser();
            user.SignIn();

            // Started again, the app asks for the finger by itself; a wrong finger keeps the start page.
            Restart(user);
            Assert.Contains("(Fingerprint) Fingerabdruck: Melden Sie sich mit Ihrem Fingerabdruck an.", user.WaitFor("Matching finger?"));
            user.Send("n");
            user.WaitFor("Mit Fingerabdruck anmelden");

            user.Tap("Mit Fingerabdruck anmelden");
            user.WaitFor("Matching finger?");
            user.Send("y");
            user.WaitFor("=== MainPage");
            Assert.Contains("Muster AG", user.WaitFor("Muster AG"));

            // A phone without a reader offers no quick login.
            Plugin.Fingerprint.CrossFingerprint.Current.Available = false;
            try
            {
                Restart(user);
                Assert.DoesNotContain("Fingerabdruck", user.WaitFor("Hilfe anzeigen"));
            }
            finally
            {
                Plugin.Fingerprint.CrossFingerprint.Current.Available = true;
            }
        }

        private static AppUser OnProfileTab()
        {
            var user = new AppUser();
            user.SignIn();
            user.Tap("Profil");
            user.WaitFor("Konto entfernen");
            return user;
        }

        /// <summary>The number on the first line below the line holding above that holds the text, or on a line above it.</summary>
        private static int NumberBelow(AppUser user, string above, string text)
        {
            var lines = user.Screen.Split('\n');
            int line = Array.FindIndex(lines, Array.FindIndex(lines, l => l.Contains(above)) + 1, l => l.Contains(text));
            for (; line >= 0; line--)
            {
                var number = Regex.Match(lines[line], @"^\s*(- )?\[(\d+)\]");
                if (number.Success)
                    return int.Parse(number.Groups[2].Value);
            }
            throw new Xunit.Sdk.XunitException($"Nothing below \"{above}\" at \"{text}\":\n{user.Screen}");
        }

        private static void Tap(AppUser user, string above, string text) => user.Send("tap " + NumberBelow(user, above, text));

        /// <summary>Types into the entry below the label and waits until the screen shows it (masked: as stars).</summary>
        private static void Type(AppUser user, string label, string value, bool masked = false)
        {
            user.Send($"type {NumberBelow(user, label, "(entry)")} {value}");
            user.WaitFor("(entry) " + (masked ? new string('*', value.Length) : value));
        }

        /// <summary>
        /// Closes the app and starts it again from the phone's home screen; what it stored stays,
        /// the view models start empty as in a new process.
        /// </summary>
        internal static void Restart(AppUser user)
        {
            user.Send("quit");
            while (DeviceStandIn.DeviceConsole.Input.Method.Name == "ReadForDialog")
                Thread.Sleep(50);
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(WelsaNia.ViewModel.ViewModelLocator.Cleanup).Wait();
            new Thread(() => DeviceStandIn.Launcher.Program.Main(new string[0])) { IsBackground = true }.Start();
        }

        internal static string StoredAccessToken() => Xamarin.Essentials.SecureStorage.GetAsync("AccessToken").Result;

        private static HttpResponseMessage Portal(AppUser user, string path, string token = null)
        {
            using var http = new HttpClient();
            if (token != null)
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return http.GetAsync(user.Url + path).Result;
        }

        /// <summary>Whether the portal's sign-in page accepts the seed user with the password.</summary>
        private static bool PortalSignsIn(AppUser user, string password)
        {
            using var http = new HttpClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = AppUser.UserName, ["password"] = password });
            return http.PostAsync(user.Url + "/?client=spm", form).Result.Content.ReadAsStringAsync().Result.Contains("jsBridge.invokeAction");
        }
    }
}
