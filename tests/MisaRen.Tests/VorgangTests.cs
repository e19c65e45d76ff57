/*
 * Each test starts from the same three bookings made by NachBuchungen and reads them back through
 * the resume screen, the stamp list and the export file. Pick lists put the most recent entries
 * first, so in the employee list index 0 is MA02 and index 1 is MA01.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace MisaRen.Tests
{
    /// <summary>
    /// Resuming a booking (Modus 13) and the stamp list (Modus 14), both read from the recent
    /// bookings that every booking adds to.
    /// </summary>
    public class VorgangTests
    {
        /// <summary>
        /// MA01: Auftrags-Beginn A100/2 MON, then Kommt; MA02: Auftrags-Beginn A100/1 UREI. Each
        /// list shows the recent entries first.
        /// </summary>
        static Handheld NachBuchungen()
        {
            var handheld = new Handheld();
            handheld.Start();
            handheld.Do("tap ButtonAuftragsBeginn", "pick 0", "pick 0", "pick 1", "pick 0", "tap buttonspeichern");
            handheld.Do("tap ButtonKommt", "pick 0", "tap buttonspeichern");
            handheld.Do("tap ButtonAuftragsBeginn", "pick 2", "pick 0", "pick 1", "pick 2", "tap buttonspeichern");
            return handheld;
        }

        /// <summary>
        /// Joins every field of a row as name=value except those named, so two rows can be compared
        /// while ignoring the time.
        /// </summary>
        static string Ohne(XElement row, params string[] felder)
        {
            return string.Join(",", row.Elements().Where(e => !felder.Contains(e.Name.LocalName)).Select(e => e.Name.LocalName + "=" + e.Value));
        }

        [Fact]
        public void ResumeStoresThePickedBookingAgainWithTheCurrentDateAndTime()
        {
            var handheld = NachBuchungen();
            string screen = handheld.Do("tap ButtonWiederaufnahmeVorgang", "pick 1");
            Assert.StartsWith("== Auswahl Vorgang", screen);
            // Saving without a picked booking is refused, and the file keeps its three rows.
            screen = handheld.Do("back", "tap buttonspeichern");
            Assert.Contains("Toast: Kein gültiger Vorgang ausgewählt", screen);
            Assert.Equal(3, handheld.Protokoll().Length);

            screen = handheld.Do("tap buttonvorgang", "pick 0");
            Assert.Contains("[editTextVorgang] EditText: A100,2,MON\n", screen);
            screen = handheld.Do("tap buttonspeichern");
            Assert.StartsWith("== MisaRen BDE", screen);
            XElement[] rows = handheld.Protokoll();
            Assert.Equal(4, rows.Length);
            // The resumed booking repeats MA01's first Auftrags-Beginn in every field but Uhrzeit
            // and is appended as a fourth AB row.
            Assert.Equal(Ohne(rows[0], "Uhrzeit"), Ohne(rows[3], "Uhrzeit"));
            Assert.Equal("AB", (string)rows[3].Element("BDEVorgang"));
        }

        [Fact]
        public void StampListShowsAllFieldsOfTheEmployeesBookingsAndReturnsToTheMenu()
        {
            var handheld = NachBuchungen();
            string screen = handheld.Do("tap ButtonStempelListeAnzeigen", "pick 1");
            string heute = System.DateTime.Today.ToString("dd.MM.yyyy");
            Assert.StartsWith("== Stempel-Liste Vorgänge", screen);
            // MA01's list shows the Kommt before the older Auftrags-Beginn, each as date, time and
            // its stored fields joined by commas, and MA02's booking is not listed.
            Assert.Matches("0: " + heute + @",\d\d\.\d{4},K,MA01\n", screen);
            Assert.Matches("1: " + heute + @",\d\d\.\d{4},AB,MA01,A100,2,MON,K1\n", screen);
            Assert.DoesNotContain("MA02", screen);
            Assert.StartsWith("== MisaRen BDE", handheld.Do("back"));
        }

        [Fact]
        public void ResumeListsOnlyTheEmployeesAuftragsBeginnBookings()
        {
            var handheld = NachBuchungen();
            string screen = handheld.Do("tap ButtonWiederaufnahmeVorgang", "pick 0");
            // Only MA02's single Auftrags-Beginn is listed.
            Assert.EndsWith("[list] ListView: \n    0: A100,1,UREI\n", screen);

            // MA03 is typed because it is in no list, and it gets only a Kommt, so its resume list
            // is empty and the toast says so.
            handheld.Do("back", "back", "tap ButtonKommt", "back", "type MA03", "tap buttonspeichern");
            screen = handheld.Do("tap ButtonWiederaufnahmeVorgang", "back", "type MA03", "tap buttonvorgang");
            Assert.Contains("Toast: Keine Einträge in Auswahl-Liste vorhanden", screen);
            Assert.StartsWith("== BDE", screen);
        }
    }
}
