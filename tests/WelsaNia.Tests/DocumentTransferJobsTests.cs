using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// Jobs 14 and 15: under Services › Dokumente senden the person lists the document transfers,
    /// opens one (its notification is then read), its original and its signed document, and deletes
    /// it; and sends a new one with a picked file and a signature, seeing the portal's field errors
    /// on the way.
    /// </summary>
    public class DocumentTransferJobsTests
    {
        [Fact]
        public void ListOpenOriginalAndSignedDocumentAndDelete()
        {
            using var user = OpenDocumentTransfer();
            var list = user.WaitFor("1 Dokumente");
            Assert.Contains("Arztzeugnis November - Arztzeugnis.pdf", list);
            Assert.Contains("Status: Angenommen | Signatur: Ja", list);

            user.Tap("Arztzeugnis November");
            Assert.Contains("Erhalten, besten Dank.", user.WaitFor("Originaldokument"));
            using var portal = user.SignedInClient();
            Assert.DoesNotContain("Dokument angenommen", portal.GetStringAsync(user.Url + "/api/Notification").Result);

            user.Tap("Originaldokument");
            Assert.Contains("Arztzeugnis.pdf", Popup(user));
            ClosePopup(user);
            user.Tap("Signiertes Dokument");
            Assert.Contains("Arztzeugnis signiert.pdf", Popup(user));
            ClosePopup(user);

            user.Tap("Löschen");
            Assert.DoesNotContain("Arztzeugnis", user.WaitFor("0 Dokumente"));
            Assert.Empty(Dashboard(user, portal)["DocumentTransfers"]);
            Assert.Equal(HttpStatusCode.NotFound, portal.GetAsync(user.Url + "/api/DocumentTransfer/501/original-document").Result.StatusCode);
        }

        [Fact]
        public void SendPickedFileForSignatureShowsFieldErrorsThenCreatesTheTransfer()
        {
            var file = Path.Combine(Path.GetTempPath(), "WelsaNia.Tests." + Guid.NewGuid().ToString("N"), "Lohnausweis.pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "%PDF-1.4\n1 0 obj <<>> endobj\ntrailer <<>>\n%%EOF\n");
            var word = Path.ChangeExtension(file, ".docx");
            File.WriteAllText(word, "PK Lohnausweis");
            using var user = OpenDocumentTransfer();
            user.WaitFor("Arztzeugnis November");
            user.Tap("Dokument senden");
            user.WaitFor("Verhältnis");
            // The partner's address is typed before the first send: the earlier tests' forms in this
            // process, bound to the same view model, take it up then and not at the second send.
            user.Tap("(switch)");
            user.WaitFor("Wer signiert");
            Choose(user, "Wer signiert", "Ich und mein Partner");
            user.Send($"type {After(user, "E-Mail des Partners", "(entry)")} peter");
            user.WaitFor("(entry) peter");
            user.Tap("Senden");
            Assert.Equal(4, Regex.Matches(user.WaitFor("Angabe erforderlich"), "Angabe erforderlich").Count);

            Choose(user, "Verhältnis", "Muster AG, Anstellung");
            user.Send($"type {After(user, "Dokumentenübermittlung", "(entry)")} Lohnausweis Dezember");
            user.WaitFor("Lohnausweis Dezember");
            int asked = user.Output.Length;
            user.Tap("(icon Attachment)");
            Answer(user, ref asked, "(permission)", "y");
            user.WaitFor("Datei hinzufügen");
            // A Word document is attached as it is; only an image is turned into a PDF.
            user.Send($"tap {After(user, "Datei hinzufügen", "Datei")}");
            Answer(user, ref asked, "(pick a file)", word);
            user.WaitFor("Lohnausweis.docx");
            user.Send($"tap {After(user, "Lohnausweis.docx", "(icon Delete)")}");
            user.WaitFor("(icon Attachment)");
            user.Tap("(icon Attachment)");
            user.WaitFor("Datei hinzufügen");
            user.Send($"tap {After(user, "Datei hinzufügen", "Datei")}");
            Answer(user, ref asked, "(pick a file)", file);
            user.WaitFor("Lohnausweis.pdf");
            Choose(user, "Beweiskraft", "Fortgeschrittene");
            user.WaitFor("Fortgeschrittene elektronische Signatur");
            user.Tap("Senden");
            var errors = WaitFor(user, s => s.Contains("Ungültiger Wert") && !s.Contains("Angabe erforderlich"));
            Assert.True(errors.IndexOf("Ungültiger Wert") > errors.IndexOf("E-Mail des Partners") && errors.IndexOf("Ungültiger Wert") < errors.IndexOf("Beweiskraft"));

            user.Send($"type {After(user, "E-Mail des Partners", "(entry)")} peter@example.org");
            user.WaitFor("peter@example.org");
            user.Tap("Senden");
            var list = user.WaitFor("2 Dokumente");
            Assert.Contains("Lohnausweis Dezember - Lohnausweis.pdf", list);
            Assert.Contains("Status: Übermittelt | Signatur: Ja", list);

            using var portal = user.SignedInClient();
            var sent = Dashboard(user, portal)["DocumentTransfers"].Single(t => (string)t["SubjectText"] == "Lohnausweis Dezember");
            Assert.Equal(101, (int)sent["Subject"]["AnstID"]);
            Assert.Equal("Anna Muster, peter@example.org", (string)sent["Signees"]);
            Assert.Equal("Fortgeschrittene elektronische Signatur", (string)sent["SignQuality"]);
            var original = JObject.Parse(portal.GetStringAsync($"{user.Url}/api/DocumentTransfer/{sent["DocumentTransferId"]}/original-document").Result);
            Assert.Equal(File.ReadAllBytes(file), portal.GetByteArrayAsync($"{user.Url}/api/resource/file/{original["Id"]}").Result);
        }

        private static AppUser OpenDocumentTransfer()
        {
            var user = new AppUser();
            user.SignIn();
            user.WaitFor("Muster AG");
            // The apps of all tests share this one process and its view models; a phone would start
            // with no transfer list cached from an earlier session.
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => ViewModel.ViewModelLocator.Current.DocumentTransferContent.CleanUp()).Wait();
            user.Tap("Services");
            user.WaitFor("Dokumente senden");
            user.Tap("Dokumente senden");
            return user;
        }

        /// <summary>The number of the first line after the anchor that holds the text, or of a line above it.</summary>
        private static int After(AppUser user, string anchor, string text)
        {
            var screen = user.Screen;
            var rest = screen.Substring(screen.LastIndexOf(anchor, StringComparison.Ordinal) + anchor.Length);
            var before = rest.Substring(0, rest.IndexOf(text, StringComparison.Ordinal));
            return int.Parse(Regex.Match(before, @"\[(\d+)\]", RegexOptions.RightToLeft).Groups[1].Value);
        }

        private static string Popup(AppUser user)
        {
            var screen = user.WaitFor("--- popup ---");
            return screen.Substring(screen.IndexOf("--- popup ---", StringComparison.Ordinal));
        }

        private static void ClosePopup(AppUser user)
        {
            user.Send($"tap {After(user, "--- popup ---", "(icon Back)")}");
            WaitNoPopup(user);
        }

        /// <summary>Opens the combo box under the caption and taps the item in its popup.</summary>
        private static void Choose(AppUser user, string caption, string item)
        {
            user.Send($"tap {After(user, caption, "(button)")}");
            Popup(user);
            user.Send($"tap {After(user, "--- popup ---", item)}");
            WaitNoPopup(user);
        }

        private static void WaitNoPopup(AppUser user) => WaitFor(user, s => !s.Contains("--- popup ---"));

        private static string WaitFor(AppUser user, Func<string, bool> shows)
        {
            var until = DateTime.UtcNow.AddSeconds(60);
            string screen;
            while (!shows(screen = user.Screen))
            {
                Assert.True(DateTime.UtcNow < until, "The screen does not show what is waited for:\n" + user.Output);
                Thread.Sleep(100);
            }
            return screen;
        }

        /// <summary>Waits for the device's question (printed after the screen) and types the answer.</summary>
        private static void Answer(AppUser user, ref int from, string question, string answer)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            int at;
            while ((at = user.Output.IndexOf(question, from, StringComparison.Ordinal)) < 0 && DateTime.UtcNow < until)
                Thread.Sleep(100);
            Assert.True(at >= 0, $"The device does not ask \"{question}\":\n{user.Output.Substring(from)}");
            from = at + question.Length;
            user.Send(answer);
        }

        private static JObject Dashboard(AppUser user, HttpClient portal) =>
            JObject.Parse(portal.GetStringAsync(user.Url + "/api/DocumentTransfer/dashboard").Result);
    }
}
