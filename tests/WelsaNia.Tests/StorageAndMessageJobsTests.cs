/*
 * Drives the app through its Dokumente and Services tabs by the text the AppUser screen shows,
 * then checks what the portal holds over HTTP with a client signed in separately from the app.
 * Each test signs in, taps by visible labels and waits for screen text before the next step.
 * Changes the portal makes after a screen has already updated, such as notifications being
 * cleared, are polled with Eventually. Get feeds Unread and PostBox, which parse the portal's JSON
 * notifications and postbox.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// Jobs 11, 12 and 13: browsing the storage files, reading a message thread, and sending a new
    /// message or a reply; what the portal then holds is asked over HTTP with a token of its own.
    /// </summary>
    public class StorageAndMessageJobsTests
    {
        [Fact]
        public void StorageFilesShowFoldersAndSearchAndAnOpenedNewFileIsRead()
        {
            using var user = new AppUser();
            user.SignIn();
            user.Tap("Dokumente");
            user.WaitFor("Neue Dokumente");

            user.Tap("Korrespondenz");
            Assert.Contains("| Bestätigung des Eintritts", user.WaitFor("Bestätigung Eintritt.pdf"));
            user.Tap("(icon ArrowRight)");
            user.WaitFor("Vorsorgeausweise");

            user.Type("Suchen:", "2025");
            var found = user.WaitFor("1 Treffer");
            Assert.Contains("Vorsorgeausweis 2025.pdf", found);
            Assert.Contains("Gefunden in Vorsorgeausweise", found);
            user.Tap("(icon Delete)");
            user.WaitFor("Neue Dokumente");

            user.Tap("Vorsorgeausweis 2026.pdf");
            Assert.Contains("Vorsorgeausweis 2026.pdf", After(user.WaitFor("--- popup ---"), "--- popup ---"));
            // Opening the new file should clear its portal notification of reference type 3 with
            // reference 2. The check is polled because it can lag behind the popup.
            Eventually(() => !Unread(user, 3, 2));
            // The "Neue Dokumente" section disappears once the file is no longer unread.
            Eventually(() => !user.Screen.Contains("Neue Dokumente"));
        }

        [Fact]
        public void AThreadShowsItsMessagesOpensItsAttachmentAndIsRead()
        {
            using var user = new AppUser();
            user.SignIn();
            user.Tap("Services");
            user.WaitFor("(icon TabMessages)");
            user.Tap("(icon TabMessages)");
            user.WaitFor("Frage zum Vorsorgeausweis");
            // Before the thread is opened, the portal still lists its notification, reference type
            // 4 with reference 402, as unread.
            Assert.True(Unread(user, 4, 402));

            user.Tap("Frage zum Vorsorgeausweis");
            var thread = user.WaitFor("Lohnausweis 2025.pdf");
            Assert.Contains("Muster AG - Anstellung seit 01.04.2015", thread);
            Assert.Contains("Der Einkauf ist nun verbucht", thread);
            Assert.Contains("Den Lohnausweis lege ich bei.", thread);
            Eventually(() => !Unread(user, 4, 402));

            user.Tap("Lohnausweis 2025.pdf");
            Assert.Contains("Lohnausweis 2025.pdf", After(user.WaitFor("--- popup ---"), "--- popup ---"));
        }

        [Fact]
        public void ANewMessageWithAFileReachesThePortalAndAnEmptyOneShowsFieldErrors()
        {
            // A fresh temp folder per run keeps the file name exactly Beleg.pdf, which the portal
            // check below compares.
            var file = Path.Combine(Path.GetTempPath(), "WelsaNia.Tests." + Guid.NewGuid().ToString("N"), "Beleg.pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "%PDF Beleg Einkauf");

            using var user = new AppUser();
            user.SignIn();
            user.Tap("Services");
            user.WaitFor("(icon TabMessages)");
            user.Tap("(icon TabMessages)");
            user.WaitFor("Neue Nachricht");
            user.Tap("Neue Nachricht");
            user.WaitFor("Senden");
            user.Tap("Senden");
            // Sending the empty form must give exactly three required-field errors. WaitFor only
            // guarantees one is visible, so the whole screen is counted.
            Assert.Equal(3, Regex.Matches(user.WaitFor("• Angabe erforderlich"), "Angabe erforderlich").Count);

            user.Tap("Bitte auswählen");
            user.WaitFor("Beispiel GmbH");
            user.Tap("Muster AG, Anstellung");
            // Waits until the picker popup has closed and the chosen employment shows in the form.
            Eventually(() => !user.Screen.Contains("--- popup ---") && user.Screen.Contains("Muster AG, Anstellung"));
            user.Type("Betreff:", "Einkauf 2027");
            user.WaitFor("Einkauf 2027");
            user.Type("Nachricht:", "Ich möchte 2027 einkaufen.");
            user.WaitFor("2027 einkaufen.");
            // One file pick: wait for the source menu, tap the line that reads exactly "Datei" by
            // its number, answer the file dialog with the path, and wait for the name the form
            // shows.
            void Pick(string shown)
            {
                user.WaitFor("Foto aufnehmen");
                user.Send("tap " + NumberOfLine(user, "Datei"));
                user.WaitFor("(pick a file)");
                user.Send(file);
                user.WaitFor(shown);
            }
            user.Tap("Datei hinzufügen");
            // Only the first add is answered for the permission prompt; the second add goes
            // straight to the pick.
            user.WaitFor("(permission)");
            user.Send("y");
            Pick("Beleg.pdf");
            // The same file picked again is added under a free name.
            user.Tap("Datei hinzufügen");
            Pick("Beleg (1).pdf");
            user.Tap("Senden");
            user.WaitFor("Neue Nachricht");
            Assert.Contains("Ich möchte 2027 einkaufen.", user.WaitFor("Einkauf 2027"));

            // Single requires the new subject to hold exactly one message on the portal.
            var subject = PostBox(user).First(s => (string)s["SubjectText"] == "Einkauf 2027");
            var message = subject["Messages"].Single();
            Assert.Equal("Ich möchte 2027 einkaufen.", (string)message["MessageText"]);
            Assert.Equal(new[] { "Beleg.pdf", "Beleg (1).pdf" }, message["Files"].Select(f => (string)f["FileName"]));
            var sent = message["Files"].First();
            // The file's bytes take two lookups: the storage file's content record gives an Id,
            // and the resource under that Id returns the text written above.
            var content = JObject.Parse(Get(user, $"/api/StorageFile/{sent["Id"]}/content"));
            Assert.Equal("%PDF Beleg Einkauf", Get(user, $"/api/resource/file/{content["Id"]}"));
        }

        [Fact]
        public void AReplyIsAddedToTheThreadOnThePortal()
        {
            using var user = new AppUser();
            user.SignIn();
            user.Tap("Services");
            user.WaitFor("(icon TabMessages)");
            user.Tap("(icon TabMessages)");
            user.WaitFor("Frage zum Vorsorgeausweis");
            user.Tap("Frage zum Vorsorgeausweis");
            user.WaitFor("(icon Pen)");
            user.Tap("(icon Pen)");
            user.WaitFor("Senden");
            user.Type("Nachricht:", "Danke für die Auskunft.");
            user.WaitFor("Auskunft.");
            user.Tap("Senden");

            // After sending, the thread shows a header with today's short date, and the earlier
            // attachment is still listed.
            Assert.Contains("Lohnausweis 2025.pdf", user.WaitFor("# " + DateTime.Now.ToShortDateString()));
            Assert.Contains("Danke für die Auskunft.", user.Screen);
            // Subject 301 is the thread opened above; the reply must be in it, marked as from the
            // user.
            var thread = PostBox(user).First(s => (int)s["SubjectId"] == 301);
            Assert.Contains(thread["Messages"], m => (string)m["MessageText"] == "Danke für die Auskunft." && (bool)m["IsFromUser"]);
        }

        /// <summary>
        /// Keeps the screen from the first marker on, so checks see only the popup. A missing
        /// marker gives IndexOf -1, and Substring then throws.
        /// </summary>
        private static string After(string screen, string marker) => screen.Substring(screen.IndexOf(marker, StringComparison.Ordinal));

        /// <summary>The number on the screen's last line that is exactly the text, or on a line above it.</summary>
        private static int NumberOfLine(AppUser user, string text)
        {
            var lines = user.Screen.Split('\n');
            // Starts at the last line whose trimmed text equals the target and walks upward. On
            // each line the last [n] counts, so "[3] x [7]" gives 7. With no matching line the
            // index is -1, the loop is skipped, and the exception follows.
            for (int i = Array.FindLastIndex(lines, l => l.Trim() == text); i >= 0; i--)
            {
                var number = Regex.Matches(lines[i], @"\[(\d+)\]").Cast<Match>().LastOrDefault();
                if (number != null)
                    return int.Parse(number.Groups[1].Value);
            }
            throw new Xunit.Sdk.XunitException($"No line \"{text}\" to tap:\n{user.Screen}");
        }

        internal static void Eventually(Func<bool> condition)
        {
            // Polls every 200 ms for up to 30 seconds. A condition that is true on the first call
            // returns at once, and the deadline is only checked after a failed try.
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.UtcNow > until)
                    throw new Xunit.Sdk.XunitException("The condition did not come true.");
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Unread is true if any portal notification matches both the reference type and the
        /// reference number.
        /// </summary>
        private static bool Unread(AppUser user, int type, int id) =>
            JArray.Parse(Get(user, "/api/Notification")).Any(n => (int)n["ReferenceType"] == type && (int)n["ReferenceInt"] == id);

        private static JArray PostBox(AppUser user) => (JArray)JObject.Parse(Get(user, "/api/MessageExchange/postbox"))["MessageSubjects"];

        /// <summary>Signs in on the portal's page for a token of its own and GETs the path with it.</summary>
        private static string Get(AppUser user, string path)
        {
            // Each call builds and disposes its own signed-in client. A non-success status throws
            // and fails the calling test.
            using var http = user.SignedInClient();
            var response = http.GetAsync(user.Url + path).Result;
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }
    }
}
