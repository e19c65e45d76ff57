/*
 * The tests lay earlier hours bookings into the export file with S, start the app and drive the
 * pre-selection, the entry form and the daily overview. They check the screen text, the last toast
 * and the stored BDEProtokoll rows. Dates are stored as dd.MM.yyyy and times with a dot, while the
 * date pickers show and take d.M.yyyy, which D converts to. Hours show with a decimal comma, so 2
 * hours 30 minutes reads 2,50.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace MisaRen.Tests
{
    /// <summary>
    /// Hours entry: the pre-selection (Modus 18), the entry (Modus 8) and the daily overview.
    /// </summary>
    public class StundenTests
    {
        /// <summary>
        /// Computed once when the class loads, in the format the booking rows store.
        /// </summary>
        static readonly string Heute = DateTime.Today.ToString("dd.MM.yyyy");
        static readonly string Gestern = DateTime.Today.AddDays(-1).ToString("dd.MM.yyyy");

        static string S(string mitarbeiter, string datum, string beginn, string ende, string stunden, string minuten)
        {
            // Every row built here is an hours booking for order A100, customer K1 and work type
            // MON, and only employee, date, times and duration vary.
            return Handheld.Zeile("BDEProtokoll", "BDEVorgang", "S", "Mitarbeiter", mitarbeiter, "Auftrag", "A100", "Kunde", "K1", "Arbeitsart", "MON",
                "ArbeitsDatum", datum, "UhrzeitBeginn", beginn, "UhrzeitEnde", ende, "Stunden", stunden, "Minuten", minuten);
        }

        static string Feld(XElement row, string name) => (string)row.Element(name);

        static string D(string datum) => DateTime.ParseExact(datum, "dd.MM.yyyy", null).ToString("d.M.yyyy");

        [Fact]
        public void PreSelectionShowsTheDayTotalOfTheEmployeeAndDate()
        {
            var handheld = new Handheld();
            // MA01 has 2:30 today and 4:00 yesterday, MA02 has 1:00 today, and the AB row has no
            // date. Only MA01's S rows for the picked date add up, giving 2,50.
            handheld.Erfassungsdaten(S("MA01", Heute, "07.00", "09.30", "2", "30"), S("MA01", Gestern, "08.00", "12.00", "4", "0"),
                S("MA02", Heute, "07.00", "08.00", "1", "0"), Handheld.Zeile("BDEProtokoll", "BDEVorgang", "AB", "Mitarbeiter", "MA01"));
            handheld.Start();
            // Back leaves the employee list so the number can be typed.
            string screen = handheld.Do("tap ButtonStundenErfassung", "back", "type MA01");
            Assert.Contains("[editTextVorauswahlDlgSummeStunden] EditText: Tagessumme Stunden: 2,50\n", screen);
            // Switching the date to yesterday recomputes the total to 4,00, and the pre-selection
            // has no save button.
            screen = handheld.Do("date datepickerVorauswahlDlgArbeitsDatum " + D(Gestern));
            Assert.Contains("Tagessumme Stunden: 4,00\n", screen);
            Assert.DoesNotContain("[buttonspeichern]", screen);
        }

        [Fact]
        public void EntryFromThePreSelectionBooksTheTimesLessTheBreakAndCanStayOpen()
        {
            var handheld = new Handheld(Handheld.Einstellungen("STUNDEN-ERFASSUNG BEI OK OFFEN LASSEN", "J"));
            handheld.Erfassungsdaten(S("MA01", Heute, "07.00", "09.30", "2", "30"));
            handheld.Start();
            string screen = handheld.Do("tap ButtonStundenErfassung", "pick 0", "tap buttonVorauswahlDlgStundenErfassung");
            Assert.StartsWith("== Auswahl Auftrag", screen);
            // The picks are the employee, order A100, its position 2 and MON. The begin picker
            // then starts at 9:30, the end of MA01's booking today. The title carries the date and
            // there is no employee field, both coming from the pre-selection.
            screen = handheld.Do("pick 0", "pick 1", "pick 0", "tap buttonUhrzeitBeginn");
            Assert.StartsWith("== Stundenerfassung für " + Heute, screen);
            Assert.DoesNotContain("[editTextMA]", screen);
            Assert.Contains("-- TimePickerDialog: Beginn Uhrzeit\n   9:30\n", screen);
            screen = handheld.Do("ok");
            Assert.Contains("-- TimePickerDialog: Ende Uhrzeit", screen);
            // Worked example: 9:30 to 16:45 is 7:15, and less a pause of 0.5 hours that gives 6
            // hours 45 minutes; the pause is kept in the Text field.
            handheld.Do("time 16:45", "type 0.5", "tap buttonspeichern");

            XElement row = handheld.Protokoll().Last();
            Assert.Equal(new[] { "S", "MA01", "A100", "2", "MON", Heute, "09.30", "16.45", "6", "45", "{PauseStunden:0.5}" },
                new[] { "BDEVorgang", "Mitarbeiter", "Auftrag", "Position", "Arbeitsart", "ArbeitsDatum", "UhrzeitBeginn", "UhrzeitEnde", "Stunden", "Minuten", "Text" }.Select(f => Feld(row, f)));
            // Because the form stays open, begin is now the last end, 16:45, and end is empty.
            screen = handheld.Do("back");
            Assert.Contains("[editTextUhrzeitBeginn] EditText: 16:45\n", screen);
            Assert.Contains("[editTextUhrzeitEnde] EditText: \n", screen);
            screen = handheld.Do("back");
            // Back in the pre-selection the total is 2,50 plus 6,75, that is 9,25.
            Assert.Contains("Tagessumme Stunden: 9,25\n", screen);
        }

        [Fact]
        public void EntryStraightFromTheMenuAsksTheDateAndTakesHoursAndMinutes()
        {
            // Without pre-selection the employee, order, position and work type come from pick
            // lists, and hours and minutes are typed instead of times.
            var handheld = new Handheld(Handheld.Einstellungen("STUNDEN-ERFASSUNG MIT VORAUSWAHL MA/DATUM", "N", "STUNDEN-ERFASSUNG STUNDEN MINUTEN", "J"));
            handheld.Start();
            string screen = handheld.Do("tap ButtonStundenErfassung", "pick 1", "pick 0", "pick 0", "pick 0", "tap editTextDatum");
            Assert.StartsWith("== BDE Stunden-Erfassung", screen);
            Assert.Contains("-- DatePickerDialog: Datum\n   " + D(Heute), screen);
            // Typing 7 and 30 stores Stunden 7 and Minuten 30 for MA02 yesterday with no begin
            // time; without the stay-open setting, saving returns to the menu.
            screen = handheld.Do("date " + D(Gestern), "type 7", "tap editTextMinuten", "type 30", "tap buttonspeichern");
            Assert.StartsWith("== MisaRen BDE", screen);
            XElement row = Assert.Single(handheld.Protokoll());
            Assert.Equal(new[] { "MA02", Gestern, "7", "30" }, new[] { "Mitarbeiter", "ArbeitsDatum", "Stunden", "Minuten" }.Select(f => Feld(row, f)));
            Assert.Null(row.Element("UhrzeitBeginn"));
        }

        [Fact]
        public void BeginTimeIsTheLatestEndBookedThatDayAlsoStraightFromTheMenu()
        {
            var handheld = new Handheld(Handheld.Einstellungen("STUNDEN-ERFASSUNG MIT VORAUSWAHL MA/DATUM", "N", "UHRZEIT PICKER AKTIV", "N"));
            // MA01 ends at 12.30 and 15.15 today and MA02 at 17.00, so the begin field gets 15.15,
            // the latest end of the picked employee only.
            handheld.Erfassungsdaten(S("MA01", Heute, "07.00", "12.30", "5", "30"), S("MA01", Heute, "13.00", "15.15", "2", "15"), S("MA02", Heute, "07.00", "17.00", "10", "0"));
            handheld.Start();
            string screen = handheld.Do("tap ButtonStundenErfassung", "pick 0", "back", "tap editTextUhrzeitBeginn");
            Assert.Contains("* [editTextUhrzeitBeginn] EditText: 15.15\n", screen);
        }

        [Fact]
        public void HoursEntryRefusesMissingWrongOrImpossibleTimesAndNormalisesThem()
        {
            // With the automatic lists and pickers off, every field is typed and the begin time is
            // not filled in automatically.
            var handheld = new Handheld(Handheld.Einstellungen("STUNDEN-ERFASSUNG MIT VORAUSWAHL MA/DATUM", "N", "MA AUTO F8", "N", "AU AUTO F8", "N", "AP AUTO F8", "N",
                "AA AUTO F8", "N", "DATUM PICKER AKTIV", "N", "UHRZEIT PICKER AKTIV", "N", "STUNDEN-ERFASSUNG UHRZEIT BEGINN AUTOMATISCH", "N"));
            handheld.Start();
            handheld.Do("tap ButtonStundenErfassung", "type MA01", "tap editTextAU", "type A100", "tap editTextAA", "type MON");
            // Steps build on each other: typing goes into the field last tapped and replaces its
            // text, and each step ends with a save whose toast must be the last one. The order of
            // checks is date missing, not a real date, in the future, begin missing, end missing,
            // end before begin, pause not a number, pause negative, and a 2-hour pause longer than
            // the 8 to 9 span.
            var steps = new (string[] eingaben, string toast)[]
            {
                (new[] { "tap editTextDatum", "type " }, "Kein Arbeits-Datum angegeben"),
                (new[] { "type 31.02.2026" }, "Ungültiges Arbeits-Datum"),
                (new[] { "type " + DateTime.Today.AddDays(1).ToString("dd.MM.yyyy") }, "Erfassung für in Zukunft liegendes Datum nicht erlaubt"),
                (new[] { "type " + Heute }, "Keine Beginn-Uhrzeit angegeben"),
                (new[] { "tap editTextUhrzeitBeginn", "type 8" }, "Keine Ende-Uhrzeit angegeben"),
                (new[] { "tap editTextUhrzeitEnde", "type 7" }, "Ende-Uhrzeit muss vor Beginn-Uhrzeit liegen"),
                (new[] { "tap editTextUhrzeitEnde", "type 9", "tap editTextPauseStunden", "type x" }, "Ungültige Angabe in Feld Pause"),
                (new[] { "type -1" }, "Pause darf nicht negativ sein"),
                (new[] { "type 2" }, "Beginn/Ende-Uhrzeit ./. Pause darf nicht negativ sein"),
            };
            foreach (var (eingaben, toast) in steps)
            {
                handheld.Do(eingaben.Append("tap buttonspeichern").ToArray());
                Assert.Equal(toast, handheld.Device.Toasts.Last());
            }
            Assert.Empty(handheld.Protokoll());
            // Leaving a time field normalises it to hh:mm, so 7.3 becomes 07:30 and 9 becomes
            // 09:00.
            string screen = handheld.Do("tap editTextUhrzeitBeginn", "type 7.3", "tap editTextUhrzeitEnde");
            Assert.Contains("[editTextUhrzeitBeginn] EditText: 07:30\n", screen);
            Assert.Contains("[editTextUhrzeitEnde] EditText: 09:00\n", screen);

            // With pickers on, tapping a field opens its picker, which back closes. After an
            // invalid date the date button's picker starts at today, and a begin of 7: opens the
            // time picker at 7:00.
            var picker = new Handheld(Handheld.Einstellungen("STUNDEN-ERFASSUNG MIT VORAUSWAHL MA/DATUM", "N", "MA AUTO F8", "N", "AU AUTO F8", "N", "AP AUTO F8", "N", "AA AUTO F8", "N"));
            picker.Start();
            screen = picker.Do("tap ButtonStundenErfassung", "type MA01", "tap editTextAU", "type A100", "tap editTextAA", "type MON",
                "tap editTextDatum", "back", "type 31.02.2026", "tap buttonspeichern", "tap buttonDatum");
            Assert.Equal("Ungültiges Arbeits-Datum", picker.Device.Toasts.Last());
            Assert.Contains("-- DatePickerDialog: Datum\n   " + D(Heute) + "\n", screen);
            screen = picker.Do("back", "tap editTextUhrzeitBeginn", "back", "type 7:", "tap buttonUhrzeitBeginn");
            Assert.Contains("-- TimePickerDialog: Beginn Uhrzeit\n   7:00\n", screen);

            var minuten = new Handheld(Handheld.Einstellungen("STUNDEN-ERFASSUNG MIT VORAUSWAHL MA/DATUM", "N", "STUNDEN-ERFASSUNG STUNDEN MINUTEN", "J", "MA AUTO F8", "N",
                "AU AUTO F8", "N", "AA AUTO F8", "N", "DATUM PICKER AKTIV", "N"));
            minuten.Start();
            minuten.Do("tap ButtonStundenErfassung", "type MA01", "tap editTextAU", "type A100", "tap editTextAA", "type MON");
            // 24 hours 30 minutes is above the limit and empty fields make zero, so both get the
            // same toast and nothing is stored.
            foreach (var (stunden, min) in new[] { ("24", "30"), ("", "") })
            {
                minuten.Do("tap editTextStunden", "type " + stunden, "tap editTextMinuten", "type " + min, "tap buttonspeichern");
                Assert.Equal("Gesamtzeit aus Stunden und Minuten muss > 0  und <= 24 Std. sein", minuten.Device.Toasts.Last());
            }
            Assert.Empty(minuten.Protokoll());
        }

        [Fact]
        public void DailyOverviewListsTheDaysEntriesAndDeletesAfterConfirming()
        {
            var handheld = new Handheld();
            // Two bookings of 1:00 and 2:30 sum to 3,50, and the default format shows order text,
            // customer, work type name, times and hours.
            handheld.Erfassungsdaten(S("MA01", Heute, "07.00", "08.00", "1", "0"), S("MA01", Heute, "08.00", "10.30", "2", "30"));
            handheld.Start();
            string screen = handheld.Do("tap ButtonStundenErfassung", "pick 0", "tap buttonVorauswahlDlgTagesuebersicht");
            Assert.StartsWith("== Tagesübersicht MA MA01, " + Heute, screen);
            Assert.Contains("0: Auftrag: A100, Halle / Kunde: K1 / Arbeitsart: MON, Montage / Uhrzeit: 07.00 - 08.00 / Stunden: 1,00\n", screen);
            Assert.Contains("[editTextTagesuebersichtStundenSumme] EditText: Summe Stunden: 3,50\n", screen);
            // Picking a row asks before deleting, and cancel keeps both rows in the file.
            screen = handheld.Do("pick 0");
            Assert.Contains("-- AlertDialog: Eintrag löschen ?", screen);
            screen = handheld.Do("cancel");
            Assert.Contains("Toast: Eintrag wurde nicht gelöscht", screen);
            Assert.Equal(2, handheld.Protokoll().Length);

            // Confirming deletes the 07.00 to 08.00 row, leaving 2,50 and a single stored row of 2
            // hours.
            screen = handheld.Do("pick 0", "ok");
            Assert.Contains("Toast: Eintrag wurde gelöscht", screen);
            Assert.Contains("Summe Stunden: 2,50\n", screen);
            Assert.Equal("2", Feld(Assert.Single(handheld.Protokoll()), "Stunden"));

            // A day without entries gives a toast and leaves a BDE screen showing.
            screen = handheld.Do("back", "date datepickerVorauswahlDlgArbeitsDatum " + D(Gestern), "tap buttonVorauswahlDlgTagesuebersicht");
            Assert.StartsWith("== BDE", screen);
            Assert.Contains("Toast: Keine Einträge vorhanden", screen);
        }

        [Fact]
        public void DailyOverviewShowsItsOtherFormatsAndDeletesTheRightRowsAmongOthers()
        {
            var handheld = new Handheld(Handheld.Einstellungen("STUNDEN-ERFASSUNG TAGESUEBERSICHT ANZEIGEFORMATNR", "1"));
            // Among an AB row and a MA02 row, MA01 has 1, 3 and 4 hours, listed as 0, 1 and 2 in
            // the short format 1.
            handheld.Erfassungsdaten(S("MA01", Heute, "07.00", "08.00", "1", "0"), Handheld.Zeile("BDEProtokoll", "BDEVorgang", "AB", "Mitarbeiter", "MA01"),
                S("MA02", Heute, "07.00", "09.00", "2", "0"), S("MA01", Heute, "08.00", "11.00", "3", "0"), S("MA01", Heute, "11.00", "15.00", "4", "0"));
            handheld.Start();
            string screen = handheld.Do("tap ButtonStundenErfassung", "pick 0", "tap buttonVorauswahlDlgTagesuebersicht");
            Assert.Contains("0: Auftrag: A100 / Arbeitsart: MON / Uhrzeit: 07.00 - 08.00 Std: 1,00\n", screen);
            // Deleting row 0 renumbers the rest, so the second delete at 1 removes the 4-hour row.
            // Only the 3-hour row stays, and the file keeps the AB and MA02 rows in their order.
            screen = handheld.Do("pick 0", "ok", "pick 1", "ok");
            Assert.Contains("0: Auftrag: A100 / Arbeitsart: MON / Uhrzeit: 08.00 - 11.00 Std: 3,00\n", screen);
            Assert.DoesNotContain("1: ", screen);
            Assert.Equal(new[] { "AB:", "S:MA02", "S:MA01" }, handheld.Protokoll().Select(r => Feld(r, "BDEVorgang") + ":" + (Feld(r, "BDEVorgang") == "S" ? Feld(r, "Mitarbeiter") : "")));

            // Format 3 gives the same line as the default format.
            var format3 = new Handheld(Handheld.Einstellungen("STUNDEN-ERFASSUNG TAGESUEBERSICHT ANZEIGEFORMATNR", "3"));
            format3.Erfassungsdaten(S("MA01", Heute, "07.00", "08.00", "1", "0"));
            format3.Start();
            screen = format3.Do("tap ButtonStundenErfassung", "pick 0", "tap buttonVorauswahlDlgTagesuebersicht");
            Assert.Contains("0: Auftrag: A100, Halle / Kunde: K1 / Arbeitsart: MON, Montage / Uhrzeit: 07.00 - 08.00 / Stunden: 1,00\n", screen);

            // With the Kunde field of BDEProtokoll renamed by a translation, the overview finds no
            // entries.
            var umbenannt = new Handheld();
            File.WriteAllText(Path.Combine(umbenannt.DataDir, "MisaRenTranslations.xml"),
                "<MisaRen>" + Handheld.Zeile("PCBDEWinTableField", "Standard", "BDEProtokoll.Kunde", "Custom", "Kundennummer") + "</MisaRen>");
            umbenannt.Erfassungsdaten(S("MA01", Heute, "07.00", "08.00", "1", "0"));
            umbenannt.Start();
            screen = umbenannt.Do("tap ButtonStundenErfassung", "pick 0", "tap buttonVorauswahlDlgTagesuebersicht");
            Assert.StartsWith("== BDE", screen);
            Assert.Contains("Toast: Keine Einträge vorhanden", screen);
        }
    }
}
