using System;
using System.Text.RegularExpressions;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// Jobs 7 to 10 on the dashboard of the seed user's employment "Muster AG": the activities
    /// (search, status filter, a case opened from the list), the dashboard forms, the reports in the
    /// in-app PDF viewer, and the address-change wizard (step forward and back, booking, deleting).
    /// </summary>
    public class DashboardJobsTests
    {
        static readonly string Today = DateTime.Today.ToString("dd.MM.yyyy");

        [Fact]
        public void ActivitiesAreSearchedFilteredAndOpenTheirCase()
        {
            using var user = new AppUser();
            user.SignIn();
            user.WaitFor("20.11.2026");

            user.Tap("Aktivitäten");
            var list = user.WaitFor("3 Aktivitäten");
            Assert.Contains("15.10.2026", list);

            user.Type("Suchbegriff", "12.2026");
            list = user.WaitFor("1 Aktivitäten");
            Assert.Contains("01.12.2026", list);
            Assert.DoesNotContain("20.11.2026", list);
            user.Type("Suchbegriff", "");
            user.WaitFor("3 Aktivitäten");

            // The filter lists the states; switching one off hides its activities.
            user.Tap("filter.svg");
            user.WaitFor("Übermittelt");
            Tap(user, l => l.Contains("(switch)"), "Verbucht");
            list = user.WaitFor("2 Aktivitäten");
            Assert.DoesNotContain("15.10.2026", list);
            user.Tap("Close.svg");

            user.Tap("01.12.2026");
            var page = user.WaitFor("Seeweg 5");
            Assert.Contains("=== BusinessCasePage (modal)", page);
            Assert.Contains("In Bearbeitung seit 01.12.2026", page);

            // Leaving an open case asks whether to keep it; without saving the page closes.
            user.Tap("Zurück");
            user.WaitFor("Nein");
            user.Tap("Nein");
            user.WaitFor("=== MainPage");

            // A case deleted from the list is gone from it.
            user.Tap("20.11.2026");
            user.WaitFor("Löschen");
            user.Tap("Löschen");
            user.WaitFor("Gelöscht am " + Today);
            user.Tap("Zurück");
            Assert.DoesNotContain("20.11.2026", user.WaitFor("1 Aktivitäten"));

            // Back on the overview, the latest activities are still listed.
            user.Tap("(icon Back)");
            user.WaitFor("Vorsorgeportal");
            user.WaitFor("01.12.2026");
        }

        [Fact]
        public void DashboardFormsShowTheirGroup()
        {
            using var user = new AppUser();
            user.SignIn();
            user.WaitFor("Details");

            user.Tap("Details");
            var form = user.WaitFor("Anzahl Kinder");
            Assert.Contains("Vorsorgeübersicht", form);
            Assert.Contains("verheiratet", form);

            user.Tap("(icon Back)");
            user.WaitFor("Vorsorgeportal");
            Tap(user, l => l.Trim() == "Altersguthaben");
            form = user.WaitFor("Entwicklung des Altersguthabens");
            Assert.Contains("412,600.00", form);
            Assert.Contains("Voraussichtliches Altersguthaben mit 65 (CHF)", form);

            // The account statement shows its header, its rows and their total.
            user.Tap("(icon Back)");
            user.WaitFor("Vorsorgeportal");
            user.Tap("Anzeigen");
            form = user.WaitFor("Sparbeitrag März");
            Assert.Contains("Betrag (CHF)", form);
            Assert.Contains("7,437.50", form);
        }

        [Fact]
        public void ReportsOpenInThePdfViewer()
        {
            using var user = new AppUser();
            user.SignIn();
            user.WaitFor("Vorsorgeausweis");

            user.Tap("Vorsorgeausweis");
            var viewer = user.WaitFor("--- popup ---");
            Assert.Contains("Vorsorgeausweis.pdf", viewer);
            Assert.Contains("Versichertennummer: 756.1234.5678.97", user.WaitFor("Versichertennummer"));
            Tap(user, l => l.Contains(".pdf"));
            Gone(user, "--- popup ---");

            // This report asks for its key date first: the preset is shown, and it is required.
            user.Tap("Kontoauszug per Stichtag");
            user.WaitFor("Bitte Datum wählen: 31.12.2026");
            Tap(user, l => l.Contains("(icon Delete)"), "Stichtag");
            user.WaitFor("Angabe erforderlich");

            Tap(user, l => l.Contains("(button)"), "Stichtag");
            user.WaitFor("Auswählen");
            user.Tap("Auswählen");
            user.WaitFor("Bitte Datum wählen: " + Today);
            user.Tap("Öffnen");
            viewer = user.WaitFor("Stichtag: " + Today);
            Assert.Contains("Kontoauszug per Stichtag", viewer);
            Assert.Contains("Sparbeitrag Januar", viewer);
        }

        [Fact]
        public void AddressChangeIsFilledSteppedBackAndBooked()
        {
            using var user = new AppUser();
            user.SignIn();
            user.WaitFor("Neue Wohnadresse melden");

            user.Tap("Neue Wohnadresse melden");
            user.WaitFor("=== BusinessCasePage");
            user.WaitFor("Weiter");
            user.Tap("Weiter");
            user.WaitFor("Angabe erforderlich");

            Type(user, "Strasse und Nr.", "Limmatquai 3");
            Type(user, "PLZ", "80011");
            user.WaitFor("Höchstens 4 Zeichen");
            Type(user, "PLZ", "8001");
            Type(user, "Ort*", "Zürich");
            user.WaitFor("(entry) Zürich");
            Tap(user, l => l.Contains("(button)"), "Gültig ab");
            user.WaitFor("Auswählen");
            user.Tap("Auswählen");
            user.WaitFor("Bitte Datum wählen: " + Today);
            user.Tap("Weiter");
            var step = user.WaitFor("Übermitteln");
            Assert.Contains("Limmatquai 3", step);
            Assert.Contains("Ich bestätige die Richtigkeit der Angaben", step);

            // Back to the first step: its values are there to change.
            Tap(user, l => l.Trim() == "Zurück", "Bestätigung");
            step = user.WaitFor("(entry) Limmatquai 3");
            Assert.Contains("Bitte Datum wählen: " + Today, step);
            Assert.DoesNotContain("Übermitteln", step);
            user.Tap("Weiter");
            user.WaitFor("Übermitteln");

            user.Tap("Übermitteln");
            user.WaitFor("Angabe erforderlich");
            Tap(user, l => l.Contains("(switch)"), "Ich bestätige");
            user.WaitFor("[x] (switch)");
            user.Tap("Übermitteln");
            Assert.Contains("Verbucht am " + Today, user.WaitFor("Verbucht am"));

            // The page closes and the dashboard lists the booked change.
            user.Tap("Zurück");
            user.WaitFor("=== MainPage");
            user.WaitFor(Today);

            // The portal took the new address: the next certificate shows it.
            user.Tap("Vorsorgeausweis");
            var viewer = user.WaitFor("Strasse: Limmatquai 3");
            Assert.Contains("PLZ: 8001", viewer);
        }

        [Fact]
        public void TransmittedAddressChangeIsDeleted()
        {
            using var user = new AppUser();
            user.SignIn();
            user.WaitFor("20.11.2026");

            user.Tap("20.11.2026");
            var page = user.WaitFor("Bergstrasse 12");
            Assert.Contains("Übermittelt am 20.11.2026", page);

            user.Tap("Löschen");
            user.WaitFor("Gelöscht am " + Today);

            user.Tap("Zurück");
            user.WaitFor("=== MainPage");
            Gone(user, "20.11.2026");
            Assert.Contains("15.10.2026", user.Screen);
        }

        /// <summary>Waits until the screen no longer shows the text.</summary>
        static void Gone(AppUser user, string text)
        {
            var until = DateTime.UtcNow.AddSeconds(60);
            while (user.Screen.Contains(text))
            {
                if (DateTime.UtcNow > until)
                    throw new Xunit.Sdk.XunitException($"The screen still shows \"{text}\":\n{user.Screen}");
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>Types into the first entry below the field's caption.</summary>
        static void Type(AppUser user, string caption, string text) =>
            user.Send($"type {Target(user, l => l.Contains("(entry)"), caption)} {text}");

        static void Tap(AppUser user, Func<string, bool> line, string below = null) =>
            user.Send("tap " + Target(user, line, below));

        /// <summary>
        /// The number for the first line that matches, at or below the first line holding
        /// <paramref name="below"/>: the number on that line, else the nearest one above it.
        /// </summary>
        static int Target(AppUser user, Func<string, bool> line, string below)
        {
            var lines = user.Screen.Split('\n');
            int from = below == null ? 0 : Array.FindIndex(lines, l => l.Contains(below));
            int at = from < 0 ? -1 : Array.FindIndex(lines, from, l => line(l));
            for (int i = at; i >= 0; i--)
            {
                var number = Regex.Match(lines[i], @"\[(\d+)\]");
                if (number.Success)
                    return int.Parse(number.Groups[1].Value);
            }
            throw new Xunit.Sdk.XunitException($"Nothing to tap below \"{below}\":\n{user.Screen}");
        }
    }
}
