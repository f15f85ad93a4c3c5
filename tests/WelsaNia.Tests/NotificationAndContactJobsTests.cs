/*
 * UI tests that drive the app through AppUser. They sign in, tap by screen text and wait for text
 * on the screen, and they read user.Output for the links the device opens and for toasts. To force
 * the error page, some tests point Constants.Current.BaseUrl at an address that can't be reached
 * and later set it back to user.Url. A signed-in HttpClient checks the portal's state, and can
 * also change it beneath the app. CloseStartNews, ClosePopup and WaitUntilGone poll the screen
 * text, with a time limit.
 */
using System;
using System.Threading;
using WelsaNia.Resources;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// Jobs 4, 5, 18, 19 and 20: the start page's language, help, news and configuration; the error page's retry
    /// and report; notifications with their push; contact details; linked resources.
    /// </summary>
    public class NotificationAndContactJobsTests
    {
        /// <summary>
        /// A loopback address that the tests put on Constants.Current.BaseUrl wherever a server
        /// call has to fail.
        /// </summary>
        private const string Unreachable = "http://127.0.0.1:9";

        [Fact]
        public void NotificationsJumpToTheirTabAndAreAllMarkedRead()
        {
            using var user = new AppUser();
            user.SignIn();
            user.Tap("(icon Notification)");
            user.WaitFor("Neues Dokument");
            user.Tap("Neues Dokument");
            // The notification "Neues Dokument" switches to the documents tab, which lists the new
            // certificate.
            Assert.Contains("Vorsorgeausweis 2026.pdf", user.WaitFor("Dokumente *"));

            // A message's notification opens the thread that holds the message.
            user.Tap("(icon Notification)");
            user.WaitFor("Neue Nachricht");
            user.Tap("Neue Nachricht");
            Assert.Contains("Der Einkauf ist nun verbucht", user.WaitFor("Lohnausweis 2025.pdf"));

            user.Tap("(icon Notification)");
            user.WaitFor("Alle Benachrichtigungen löschen");
            using var portal = user.SignedInClient();
            user.Tap("Alle Benachrichtigungen löschen");
            // Once the bell icon is gone, the screen that is returned must not hold a popup
            // either.
            Assert.DoesNotContain("--- popup ---", WaitUntilGone(user, "(icon Notification)"));
            // The portal's notification list is an empty JSON array, so the deletion reached the
            // server.
            Assert.Equal("[]", portal.GetStringAsync(user.Url + "/api/Notification").Result);
        }

        [Fact]
        public void ContactDetailsOpenMailPhoneAndBrowser()
        {
            using var user = new AppUser();
            user.SignIn();
            user.Tap("Kontakt");
            // The contact page names the employment that the team is responsible for.
            Assert.Contains("Zuständig für\nMuster AG, Anstellung seit 01.04.2015", user.WaitFor("Vorsorgeteam Beispiel GmbH"));
            user.Tap("vorsorge@example.org");
            user.Tap("+41 44 000 00 00");
            user.Tap("Website");
            // Each tap prints a VIEW line with its URI to the output. Only the last line is waited
            // for; the first two are then checked in the output.
            user.WaitFor("VIEW https://www.example.org/vorsorge");
            Assert.Contains("VIEW mailto:vorsorge@example.org", user.Output);
            Assert.Contains("VIEW tel:+41 44 000 00 00", user.Output);
        }

        [Fact]
        public void LinkedResourcesOpenFileLinkMailAndPhone()
        {
            using var user = new AppUser();
            user.SignIn();
            user.WaitFor("(link) Merkblatt");
            user.Tap("(link) Merkblatt");
            // The file link opens the linked PDF, while the other links open a web, mail or phone
            // URI.
            user.WaitFor("Hilfe.pdf");
            user.Tap("(link) Website");
            user.WaitFor("VIEW https://www.example.org/hilfe");
            user.Tap("(link) E-Mail");
            user.WaitFor("VIEW mailto:vorsorge@example.org");
            user.Tap("(link) Telefon");
            user.WaitFor("VIEW tel:+41 44 000 00 00");
        }

        [Fact]
        public void StartPageChangesLanguageAndShowsHelpAndNews()
        {
            using var user = new AppUser();
            CloseStartNews(user);
            user.Tap("Hilfe anzeigen");
            user.WaitFor("Melden Sie sich mit den Zugangsdaten des Vorsorgeportals an.");
            ClosePopup(user);
            user.Tap("Neuigkeiten");
            user.WaitFor("Ihr Vorsorgeausweis 2026 steht ab sofort im Portal bereit.");
            ClosePopup(user);

            // The current language's button (DE) opens the language list.
            user.Tap("DE");
            user.WaitFor("Français");
            user.Tap("Français");
            var start = user.WaitFor("Bienvenue sur le portail de prévoyance");
            Assert.Contains("Se connecter", start);
            Assert.Contains("Afficher l'aide", start);

            CloseStartNews(user);
            user.Tap("FR");
            user.WaitFor("Deutsch");
            user.Tap("Deutsch");
            Assert.Contains("Anmelden", user.WaitFor("Willkommen im Vorsorgeportal"));

            // A saved configuration counts after a restart too, where the built-in address (here
            // one that can't be reached) would otherwise be used again.
            CloseStartNews(user);
            user.Tap("Konfigurationen ändern");
            user.WaitFor("BaseUrl");
            user.Tap("Ändern");
            user.WaitFor("=== WelcomePage");
            // This value is set only in memory, after the configuration was saved. If the entry
            // shows user.Url after the restart, the saved value was read back.
            Constants.Current.BaseUrl = Unreachable;
            ProfileJobsTests.Restart(user);
            user.WaitFor("=== WelcomePage");
            CloseStartNews(user);
            user.Tap("Konfigurationen ändern");
            Assert.Contains("(entry) " + user.Url, user.WaitFor("BaseUrl"));

            // A wrong address ends on the error page, whose way back resets the configuration.
            user.Type("(entry) " + user.Url, Unreachable);
            // Saving the unreachable address makes the app's next call fail.
            user.Tap("Ändern");
            user.WaitFor("Der Server ist nicht erreichbar.");
            user.Tap("Konfigurationen ändern");
            user.WaitFor("Zurücksetzen");
            user.Tap("Zurücksetzen");
            user.WaitFor("=== WelcomePage");
            CloseStartNews(user);
            Assert.Contains("Anmelden", user.Screen);
            // Resetting leaves the error page behind and brings back the normal start page.
            Assert.DoesNotContain("ExceptionPage", user.Screen);
        }

        [Fact]
        public void ErrorPageRetriesOnceThePortalAnswersAndSendsAReport()
        {
            using var user = new AppUser();
            user.SignIn();

            // The portal can't be reached for a while; once it answers, the retry returns.
            Constants.Current.BaseUrl = Unreachable;
            // Any server call from the app now fails, so opening the notifications ends on the
            // error page.
            user.Tap("(icon Notification)");
            user.WaitFor("Der Server ist nicht erreichbar.");
            // The address is set back before the retry, so the retry reaches the portal.
            Constants.Current.BaseUrl = user.Url;
            user.Tap("Erneut versuchen");
            user.WaitFor("=== MainPage");
            // Closes the popup that is still open over the main page.
            ClosePopup(user);

            // The case was deleted on the portal: its error carries a trace id to report.
            using var portal = user.SignedInClient();
            // Deletes case 1001 on the portal directly, so the app's notification for it points to
            // a case that no longer exists.
            portal.PostAsync(user.Url + "/api/BusinessCase/delete/1001", null).Result.EnsureSuccessStatusCode();
            user.Tap("(icon Notification)");
            user.WaitFor("Adressänderung offen");
            user.Tap("Adressänderung offen");
            Assert.Contains("Fehlercode", user.WaitFor("Business case not found"));
            user.Tap("Fehlerbericht senden");
            user.WaitFor("=== MainPage");
            // The output shows a toast confirming that the report was sent.
            Assert.Contains("(toast) Der Fehlerbericht wurde gesendet.", user.Output);
        }

        [Fact]
        public void ErrorPageRetryWithoutASessionReturnsToTheStartPage()
        {
            using var user = new AppUser();
            user.SignIn();
            Constants.Current.BaseUrl = Unreachable;
            // Logging out while the portal can't be reached ends on the error page. After the
            // retry there is no session, so the app returns to the start page.
            user.Tap("(icon Logout)");
            user.WaitFor("Der Server ist nicht erreichbar.");
            Constants.Current.BaseUrl = user.Url;
            user.Tap("Erneut versuchen");
            Assert.Contains("Anmelden", user.WaitFor("=== WelcomePage"));
        }

        /// <summary>Waits for the start checks to end and closes the news popup they show the first time.</summary>
        private static void CloseStartNews(AppUser user)
        {
            // The "(busy" prefix matches any busy marker. The short pause gives the news popup
            // time to appear before the check.
            WaitUntilGone(user, "(busy");
            Thread.Sleep(500);
            if (user.Screen.Contains("--- popup ---"))
                ClosePopup(user);
        }

        private static void ClosePopup(AppUser user)
        {
            // Taps the close icon, then waits until the popup's marker has left the screen.
            user.Tap("Close.svg");
            WaitUntilGone(user, "--- popup ---");
        }

        private static string WaitUntilGone(AppUser user, string text)
        {
            // Polls every 100 ms for up to 120 seconds, then fails and shows the current screen.
            var until = DateTime.UtcNow.AddSeconds(120);
            while (user.Screen.Contains(text))
            {
                if (DateTime.UtcNow > until)
                    throw new Xunit.Sdk.XunitException($"The screen still shows \"{text}\":\n{user.Screen}");
                Thread.Sleep(100);
            }
            // Reads the screen once more and returns it, for callers that check what remains after
            // the text has gone.
            return user.Screen;
        }
    }
}
