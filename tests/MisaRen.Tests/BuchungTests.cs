/*
 * Tests for the booking screen that drive the app through a Handheld helper, as a user would. Each
 * test makes a fresh Handheld, optionally with settings given to Handheld.Einstellungen as
 * alternating key and value, and calls Start before any Do. Do sends device commands (tap, pick,
 * type, back, scan) and returns the screen text. The tests then check that text, the device's
 * toasts, and the files the app leaves behind: the export rows read by Protokoll, its .bak copy,
 * the recent-entries file at Lru and the sync folder.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace MisaRen.Tests
{
    /// <summary>
    /// The booking screen (FormMapaActivity) with its pick lists and the scanner, from the menu.
    /// </summary>
    public class BuchungTests
    {
        /// <summary>
        /// Pick lists off, so that fields are typed as on a handheld without lists.
        /// </summary>
        static readonly string[] OhneAutoF8 = { "MA AUTO F8", "N", "AU AUTO F8", "N", "AP AUTO F8", "N", "AA AUTO F8", "N" };

        /// <summary>
        /// The explicit string cast of an XElement gives null when the child element is missing, so
        /// a field the app did not write reads as null instead of throwing.
        /// </summary>
        static string Feld(XElement row, string name) => (string)row.Element(name);

        [Fact]
        public void AuftragsBeginnAndUnterbrechungBeginnWriteTheirRowsKeepABackupAndTheRecentEntries()
        {
            var handheld = new Handheld();
            handheld.Start();
            // Each pick chooses a row of the list that the previous step opened. The row checked
            // below gets MA01, A100, 2 and MON from the first four picks, and Nacharbeit from the
            // list behind buttonText.
            string screen = handheld.Do("tap ButtonAuftragsBeginn", "pick 0", "pick 0", "pick 1", "pick 0", "tap buttonText", "pick 0", "tap buttonspeichern");
            Assert.StartsWith("== MisaRen BDE", screen);
            XElement row = Assert.Single(handheld.Protokoll());
            Assert.Equal(new[] { "AB", "MA01", "A100", "2", "MON", "Nacharbeit", "K1" },
                new[] { "BDEVorgang", "Mitarbeiter", "Auftrag", "Position", "Arbeitsart", "Text", "Kunde" }.Select(f => Feld(row, f)));
            Assert.Equal(System.DateTime.Today.ToString("dd.MM.yyyy"), Feld(row, "Datum"));
            // Only the shape of the time is checked, since its value depends on when the test
            // runs.
            Assert.Matches(@"^\d\d\.\d{4}$", Feld(row, "Uhrzeit"));

            // The recent entry stands first in each list: MA01 | MA01, MA02, and so on.
            handheld.Do("tap ButtonUnterbrechungBeginn", "pick 2", "pick 0", "pick 1", "pick 2", "tap buttonspeichern");
            Assert.Equal(new[] { "AB", "UB" }, handheld.Protokoll().Select(r => Feld(r, "BDEVorgang")));
            // Picks 2, 0, 1 and 2 give MA02, A100, position 1 and UREI, because the recent entries
            // now stand ahead of each full list.
            Assert.Equal(new[] { "MA02", "A100", "1", "UREI" }, new[] { "Mitarbeiter", "Auftrag", "Position", "Arbeitsart" }.Select(f => Feld(handheld.Protokoll()[1], f)));
            // By the second save a .bak file exists beside the export file.
            Assert.True(File.Exists(Path.ChangeExtension(handheld.Export, ".bak")));
            var lru = XDocument.Load(handheld.Lru).Root;
            // The recent entries are kept newest first: the second booking's employee and code
            // come before the first's.
            Assert.Equal(new[] { "MA02", "MA01" }, lru.Elements("Mitarbeiter").Select(m => Feld(m, "Kurzzeichen")));
            Assert.Equal(new[] { "UB", "AB" }, lru.Elements("BDEProtokoll").Select(m => Feld(m, "BDEVorgang")));
        }

        [Fact]
        public void EmployeeOnlyBookingsWriteTheirCodeAndGehtMovesTheExportToTheSyncFolder()
        {
            var handheld = new Handheld();
            handheld.Start();
            var codes = new[] { ("ButtonAuftragsEnde", "AE"), ("ButtonKommt", "K"), ("ButtonUnterbrechungEnde", "UE"), ("ButtonPauseBeginn", "PB"), ("ButtonPauseEnde", "PE") };
            foreach (var (button, code) in codes)
            {
                // After back closes the employee list, MA02 is typed directly into the field. The
                // screen has no editTextAU, since these five bookings take only an employee.
                string screen = handheld.Do("tap " + button, "back", "type MA02");
                Assert.DoesNotContain("[editTextAU]", screen);
                handheld.Do("tap buttonspeichern");
                XElement row = handheld.Protokoll().Last();
                Assert.Equal(code, Feld(row, "BDEVorgang"));
                Assert.Equal("MA02", Feld(row, "Mitarbeiter"));
                // An employee-only booking writes no Auftrag element at all.
                Assert.Null(row.Element("Auftrag"));
            }

            // After the Geht booking, the export file leaves the data folder and exactly one file
            // appears in SyncDir. Its name is MisaRenExport, the device's AndroidId and a
            // timestamp.
            handheld.Do("tap ButtonGeht", "pick 1", "tap buttonspeichern");
            Assert.False(File.Exists(handheld.Export));
            string sent = Assert.Single(Directory.GetFiles(handheld.SyncDir, "MisaRenExport" + handheld.Device.AndroidId + "*.xml"));
            Assert.Matches(@"\d\d_\d\d_\d{4}_\d\d_\d\d_\d\d\.xml$", sent);
            // The sent file holds all six rows of this test in booking order, Geht last.
            Assert.Equal("AE K UE PB PE G", string.Join(" ", XDocument.Load(sent).Root.Elements().Select(r => Feld(r, "BDEVorgang"))));
        }

        [Fact]
        public void PickListsFillTheFieldAndMoveOnAndBackLeavesTheFieldAsItWas()
        {
            // The extra position 99,Rapport given here appears as row 2 of the position list
            // checked below.
            var handheld = new Handheld(Handheld.Einstellungen("RAPPORTPOS EINTRAG", "99,Rapport", "F8 RÜCKGABE KOMPLETT", "N"));
            handheld.Start();
            handheld.Do("tap ButtonKommt", "pick 1", "tap buttonspeichern");

            string screen = handheld.Do("tap ButtonAuftragsBeginn");
            // After MA02's Kommt booking, MA02 heads the employee list as the recent entry,
            // followed by the full list MA01, MA02.
            Assert.Contains("0: MA02,Schmidt\n    1: MA01,Müller\n    2: MA02,Schmidt\n", screen);
            screen = handheld.Do("pick 1");
            Assert.StartsWith("== Auswahl Auftrag", screen);
            // Back from the order list keeps the employee just picked and leaves editTextAU empty,
            // marked with the star.
            screen = handheld.Do("back");
            Assert.Contains("  [editTextMA] EditText: MA01\n", screen);
            Assert.Contains("* [editTextAU] EditText: \n", screen);

            screen = handheld.Do("tap buttonAU", "pick 0");
            Assert.StartsWith("== Auswahl Auftrags-Position", screen);
            Assert.Contains("0: 1,Vorbereitung\n    1: 2,Montage\n    2: 99,Rapport\n", screen);
            // The position list holds only the three rows checked above.
            Assert.DoesNotContain("Abdichtung", screen);
            screen = handheld.Do("pick 2");
            Assert.StartsWith("== Auswahl Arbeitsart", screen);
            screen = handheld.Do("pick 0");
            // Picking through order, position and work type fills each field in turn. Here that
            // leaves editTextAU at A100 and editTextAP at 99, and puts the star on the empty text
            // field.
            Assert.Contains("[editTextAU] EditText: A100\n", screen);
            Assert.Contains("[editTextAP] EditText: 99\n", screen);
            Assert.Contains("* [editTextText] EditText: \n", screen);
        }

        [Fact]
        public void BarcodeScansIntoTheLastFieldChecksAndStripsThePrefixAndSplitsTheOrder()
        {
            var handheld = new Handheld();
            handheld.Start();
            // Back closes the employee list that opens with the screen, so that buttonBarcode
            // opens the scanner for the first field, the employee.
            string screen = handheld.Do("tap ButtonAuftragsBeginn", "back", "tap buttonBarcode");
            Assert.Contains("-- Scanner\n  [textMessage] TextView: Halten Sie einen Mitarbeiter-Barcode", screen);
            // A code without the employee prefix is refused with a toast, and the scanner stays
            // open for another try.
            screen = handheld.Do("scan MA01");
            Assert.Contains("Toast: Kein Mitarbeiter-Barcode (MA01)", screen);
            Assert.Contains("-- Scanner", screen);

            // The $ prefix is stripped to give MA01. The order code %A100.2 is split at the dot
            // into order A100 and position 2, after which the work-type list opens.
            screen = handheld.Do("scan $MA01", "back", "tap buttonBarcode", "scan %A100.2");
            Assert.StartsWith("== Auswahl Arbeitsart", screen);
            screen = handheld.Do("back");
            Assert.Contains("[editTextMA] EditText: MA01\n", screen);
            Assert.Contains("[editTextAU] EditText: A100\n", screen);
            Assert.Contains("[editTextAP] EditText: 2\n", screen);
            Assert.Contains("* [editTextAA] EditText: \n", screen);
            // The / prefix fills the work type with MON and moves the star on to the text field.
            screen = handheld.Do("tap buttonBarcode", "scan /MON");
            Assert.Contains("* [editTextText] EditText: \n", screen);
            Assert.Contains("[editTextAA] EditText: MON\n", screen);

            var nurBarcode = new Handheld(Handheld.Einstellungen("MA NUR BARCODE", "J"));
            nurBarcode.Start();
            // With MA NUR BARCODE set to J, Kommt opens the scanner prompt for an employee barcode
            // at once.
            Assert.Contains("Mitarbeiter-Barcode", nurBarcode.Do("tap ButtonKommt"));
        }

        [Fact]
        public void ErfassungsDatenPruefenRefusesWithTheFirstFaultAndSavesNothing()
        {
            // The settings turn off the four automatic pick lists, so fields are typed, and set
            // the list and work-type checks that the steps below run into.
            var handheld = new Handheld(Handheld.Einstellungen(OhneAutoF8.Concat(new[] {
                "MA NICHT IN LISTE ERLAUBT", "N", "AA NICHT IN LISTE ERLAUBT", "N", "KS UNPROD ANWESEND", "U" }).ToArray()));
            handheld.Start();
            handheld.Do("tap ButtonAuftragsBeginn");
            // Each step corrects the fault of the one before and brings in the next, so each save
            // stops at a new first fault. For example, step three types a position but no order
            // and gets the missing-order toast.
            var steps = new (string[] eingaben, string toast)[]
            {
                (new string[0], "Mitarbeiter-Angabe fehlt"),
                (new[] { "tap editTextMA", "type XX" }, "Mitarbeiter \"XX\" nicht in Liste"),
                (new[] { "tap editTextMA", "type MA01", "tap editTextAP", "type 1" }, "Auftrags-Angabe fehlt"),
                (new[] { "tap editTextAU", "type A200" }, "Die Erfassung für diesen Auftrag ist wegen Überschreitung des Istzeiten-Limits gesperrt"),
                (new[] { "tap editTextAU", "type A100", "tap editTextAA", "type XYZ" }, "Arbeitsart \"XYZ\" nicht in Liste"),
                (new[] { "tap editTextAA", "type UREI" }, "Mit Auftrags-Angabe ist nur produktive Arbeitsarten-Angabe erlaubt"),
                (new[] { "tap editTextAU", "type ", "tap editTextAP", "type ", "tap editTextAA", "type MON" }, "Ohne Auftrags-Angabe ist nur unproduktive Arbeitsarten-Angabe erlaubt"),
            };
            foreach (var (eingaben, toast) in steps)
            {
                handheld.Do(eingaben.Append("tap buttonspeichern").ToArray());
                // Only the newest toast is checked after each save.
                Assert.Equal(toast, handheld.Device.Toasts.Last());
            }
            // None of the seven refused saves wrote a row.
            Assert.Empty(handheld.Protokoll());

            handheld.Do("tap editTextAA", "type UREI", "tap buttonspeichern");
            // Without an order, the unproductive work type UREI passes every check and gives the
            // only row.
            Assert.Equal("UREI", Feld(Assert.Single(handheld.Protokoll()), "Arbeitsart"));
        }

        [Fact]
        public void RecentEntriesMoveARepeatedEntryToTheTopAndAreCutAtTheirMaximum()
        {
            // With the BDEProtokoll maximum at 2, the third booking must push the oldest recent
            // booking out.
            var handheld = new Handheld(Handheld.Einstellungen("LRU EINTRAEGE MAX BDEPROTOKOLL", "2"));
            handheld.Start();
            // MA01; then MA02 from MA01 | MA01, MA02; then MA01 from MA02, MA01 | MA01, MA02.
            foreach (int zeile in new[] { 0, 2, 1 })
                handheld.Do("tap ButtonKommt", "pick " + zeile, "tap buttonspeichern");

            var lru = XDocument.Load(handheld.Lru).Root;
            // The repeated MA01 moves back to the top rather than being listed twice.
            Assert.Equal(new[] { "MA01", "MA02" }, lru.Elements("Mitarbeiter").Select(m => Feld(m, "Kurzzeichen")));
            Assert.Equal(new[] { "MA01", "MA02" }, lru.Elements("BDEProtokoll").Select(m => Feld(m, "Mitarbeiter")));
            // The cut applies to the recent entries only: all three bookings are still in the
            // export.
            Assert.Equal(3, handheld.Protokoll().Length);
        }

        [Fact]
        public void NewMasterDataReplacesDataXmlWithABackupAndImportRowsAreAddedOnce()
        {
            var handheld = new Handheld();
            // The import file is written before Start so the app finds it on its first run.
            File.WriteAllText(Path.Combine(handheld.DataDir, "MisaRenImport.xml"),
                "<MisaRen>" + Handheld.Zeile("Mitarbeiter", "Kurzzeichen", "MA03", "Name", "Neu") + "</MisaRen>");
            handheld.Start();

            // After Start, MisaRenData.xml holds exactly the Handheld.Stammdaten text. Data and
            // import files each have a .bak copy, and the import file itself is gone.
            Assert.Equal(Handheld.Stammdaten, File.ReadAllText(Path.Combine(handheld.DataDir, "MisaRenData.xml")));
            Assert.True(File.Exists(Path.Combine(handheld.DataDir, "MisaRenData.bak")));
            Assert.True(File.Exists(Path.Combine(handheld.DataDir, "MisaRenImport.bak")));
            Assert.False(File.Exists(Path.Combine(handheld.DataDir, "MisaRenImport.xml")));
            string screen = handheld.Do("tap ButtonKommt");
            // The imported MA03 follows MA01 and MA02 in the employee list.
            Assert.Contains("0: MA01,Müller\n    1: MA02,Schmidt\n    2: MA03,Neu\n", screen);
            // No fourth row appears, so the imported employee is listed just once.
            Assert.DoesNotContain("3: ", screen);
        }
    }
}
