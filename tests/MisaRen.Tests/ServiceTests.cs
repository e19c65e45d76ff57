/*
 * Each test builds its own Handheld on a new temp folder and starts the app. It drives the app
 * with text commands such as tap, pick, type and back. It then checks the returned screen text,
 * the toasts and the files left in the data and sync folders. A view shows up in the screen text
 * as its id in brackets, its type and its text, and a toast as a line starting with Toast. The
 * captured-data transfer checks rely on Buchen to create an export file first.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace MisaRen.Tests
{
    /// <summary>
    /// The service screen, the transfers at start and close, the record and grid screens, and the
    /// settings lookup they rest on.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Books a Kommt for the first employee in the pick list, which writes a BDEProtokoll row
        /// into the export file in the data folder.
        /// </summary>
        static void Buchen(Handheld handheld)
        {
            handheld.Do("tap ButtonKommt", "pick 0", "tap buttonspeichern");
        }

        [Fact]
        public void ServiceScreenShowsTheFoldersAndTransfersMasterAndCapturedData()
        {
            var handheld = new Handheld();
            handheld.Start();
            // Removing the new master data from the sync folder makes the first master-data
            // transfer below report that none was found.
            File.Delete(Path.Combine(handheld.SyncDir, "MisaRenDataNew.xml"));
            string screen = handheld.Do("tap ButtonServiceUndSetup");
            Assert.Contains("[textDeviceID] TextView: Geräte-ID: " + handheld.Device.AndroidId + "\n", screen);
            Assert.Contains("[textPDADir] TextView: Daten-Verzeichnis: " + handheld.DataDir + "/\n", screen);
            Assert.Contains("[textSYNCDIR] TextView: Sync-Verzeichnis: " + handheld.DataDir + "/sync/\n", screen);
            // With default settings the file management and settings-edit buttons are absent from
            // the service screen.
            Assert.DoesNotContain("[buttonDateiverwaltung]", screen);
            Assert.DoesNotContain("[buttonEinstellungenBearbeiten]", screen);

            Assert.Contains("Toast: Keine neuen Stammdaten in Sync-Dir gefunden", handheld.Do("tap buttonStammdatenUebertragen"));
            // A MisaRenImport.xml in the sync folder also counts as new master data, and a
            // successful transfer leaves a MisaRenImport.bak in the data folder.
            File.WriteAllText(Path.Combine(handheld.SyncDir, "MisaRenImport.xml"), "<MisaRen>" + Handheld.Zeile("Texte", "Text", "Neu") + "</MisaRen>");
            Assert.Contains("Toast: Stammdatenübertragung wurde erfolgreich durchgeführt", handheld.Do("tap buttonStammdatenUebertragen"));
            Assert.True(File.Exists(Path.Combine(handheld.DataDir, "MisaRenImport.bak")));

            Assert.Contains("Toast: Keine Erfassungsdaten in Data-Dir gefunden", handheld.Do("tap buttonErfassungsdatenUebertragen"));
            handheld.Do("back");
            Buchen(handheld);
            // After Buchen the transfer moves the export file: it is gone from the data folder,
            // one MisaRenExport*.xml is in the sync folder, and a MEDIA_MOUNTED broadcast names
            // the data folder.
            screen = handheld.Do("tap ButtonServiceUndSetup", "tap buttonErfassungsdatenUebertragen");
            Assert.Contains("Toast: Erfassungsdatenübertragung wurde erfolgreich durchgeführt\nBroadcast: android.intent.action.MEDIA_MOUNTED file://" + handheld.DataDir + "/\n", screen);
            Assert.False(File.Exists(handheld.Export));
            Assert.Single(Directory.GetFiles(handheld.SyncDir, "MisaRenExport*.xml"));

            // A SYNCMODE the app does not know is reported at start and again on the master-data
            // transfer, and it hides the sync folder line; N hides the captured-data transfer
            // button.
            var ohne = new Handheld(Handheld.Einstellungen("SYNCMODE", "XYZ", "BDE MENUE ERFASSUNGDATEN UEBERTRAGEN", "N"));
            Assert.Contains("Toast: Ungültige Einstellung SYNCMODE=XYZ", ohne.Start());
            screen = ohne.Do("tap ButtonServiceUndSetup");
            Assert.DoesNotContain("[textSYNCDIR]", screen);
            Assert.DoesNotContain("[buttonErfassungsdatenUebertragen]", screen);
            Assert.Contains("Toast: Ungültige Einstellung SYNCMODE=XYZ", ohne.Do("tap buttonStammdatenUebertragen"));
        }

        [Fact]
        public void MasterDataComesInAtTheStartOnlyWithStartAndCapturedDataGoesOutOnClosingWithEnde()
        {
            // SYNC STAMMDATEN set to VORGANG keeps the new master data out at start, so no
            // MisaRenData.bak appears and MisaRenData.xml lacks MA01. SYNC ERFASSUNGSDATEN set to
            // ENDE keeps a booking in the data folder until back closes the app, which then moves
            // it to the sync folder.
            var handheld = new Handheld(Handheld.Einstellungen("SYNC STAMMDATEN", "VORGANG", "SYNC ERFASSUNGSDATEN", "ENDE"));
            handheld.Start();
            Assert.False(File.Exists(Path.Combine(handheld.DataDir, "MisaRenData.bak")));
            Assert.DoesNotContain("MA01", File.ReadAllText(Path.Combine(handheld.DataDir, "MisaRenData.xml")));

            Buchen(handheld);
            Assert.True(File.Exists(handheld.Export));
            Assert.Empty(Directory.GetFiles(handheld.SyncDir, "MisaRenExport*.xml"));
            Assert.Contains("(App beendet)", handheld.Do("back"));
            Assert.False(File.Exists(handheld.Export));
            Assert.Single(Directory.GetFiles(handheld.SyncDir, "MisaRenExport*.xml"));
        }

        [Fact]
        public void RecordScreenShowsALabelAndAFieldForEachColumnOfTheRow()
        {
            var handheld = new Handheld();
            handheld.Start();
            // The extras name the data set, the table and the row. Row 0 of Arbeitsarten is MON,
            // Montage, and each column becomes a label button followed by an edit field, with the
            // asterisk marking the focused one.
            string screen = handheld.Do("start FormDataTableRecordActivity --es DataSet PDAData --es TableName Arbeitsarten --ei RowIndex 0");
            Assert.Contains("== Arbeitsarten-Datensatz bearbeiten\n  [] Button: Kurzzeichen\n* [] EditText: MON\n  [] Button: Name\n  [] EditText: Montage\n  [buttonOK] Button: OK\n", screen);
            Assert.StartsWith("== MisaRen BDE", handheld.Do("tap buttonOK"));
            handheld.Do("start FormDataTableRecordActivity --es DataSet PDAData --es TableName Arbeitsarten --ei RowIndex 1");
            // OK and Cancel both return to the main menu.
            Assert.StartsWith("== MisaRen BDE", handheld.Do("tap buttonCancel"));
        }

        [Fact]
        public void GridScreenShowsTheColumnNamesAndRowsAndAddsAnEmptyRow()
        {
            var handheld = new Handheld();
            handheld.Start();
            string screen = handheld.Do("start FormDataGridActivity --es DataSet PDAData --es TableName Mitarbeiter");
            Assert.Contains("== Datei Mitarbeiter\n", screen);
            Assert.Contains("[gridView] GridView: \n    0: Kurzzeichen | Name\n    1: MA01 | Müller\n    2: MA02 | Schmidt\n", screen);
            Assert.EndsWith("    2: MA02 | Schmidt\n    3:  | \n", handheld.Do("tap textNeuerDatensatz"));
            // An unknown table name gives a screen with only the title Datei Beispiel.
            Assert.Equal("== Datei Beispiel\n", handheld.Do("back", "start FormDataGridActivity --es DataSet PDAData --es TableName Keine"));
        }

        [Fact]
        public async Task PasswordAndYesNoDialogsHandOnTheAnswerOnceGiven()
        {
            var handheld = new Handheld();
            handheld.Start();
            var prompt = new Prompt();
            // The context is the running MainApp, as the cast further down shows. The password
            // task stays open until text is typed and the dialog confirmed, then yields that text.
            prompt.sprompt("Für Bearbeiten der Einstellungen wird ein Passwort benötigt", "Passwort ?", Android.App.Application.Context);
            Task<string> passwort = prompt.GetSResult();
            Assert.False(passwort.IsCompleted);
            handheld.Do("type 0815", "ok");
            Assert.Equal("0815", await passwort);

            // Both yes/no prompts, the instance one and the static MessageBox one, yield true on
            // ok.
            Task<bool> frage = prompt.bprompt("Weiter ?", "Frage", Android.App.Application.Context);
            handheld.Do("ok");
            Assert.True(await frage);
            Task<bool> loeschen = MessageBox.bprompt("Löschen ?", Android.App.Application.Context);
            Assert.False(loeschen.IsCompleted);
            handheld.Do("ok");
            Assert.True(await loeschen);
        }

        [Fact]
        public void NewMasterDataWaitingInTheDataFolderMakesTheTransferFail()
        {
            var handheld = new Handheld();
            handheld.Start();
            // New master data lying in the data folder rather than in sync makes the transfer end
            // in an error toast with no success message.
            File.WriteAllText(Path.Combine(handheld.DataDir, "MisaRenDataNew.xml"), Handheld.Stammdaten);
            string screen = handheld.Do("tap ButtonServiceUndSetup", "tap buttonStammdatenUebertragen");
            Assert.Contains("Toast: Fehler bei Stammdaten-Übertragung: ", screen);
            Assert.DoesNotContain("erfolgreich", screen);
        }

        [Fact]
        public void SettingsLookupPrefersTheDeviceFileTakesOnlyJ1YAndClipsTheKeyAndTranslates()
        {
            // The general settings hide Kommt and Geht, but the file named with the Android id
            // wins. There y and 1 count as yes, while ja and true leave the pause buttons hidden.
            var handheld = new Handheld(Handheld.Einstellungen("BDE MENUE KOMMT", "N", "BDE MENUE GEHT", "N"));
            File.WriteAllText(Path.Combine(handheld.DataDir, "MisaRenEinstellungen" + handheld.Device.AndroidId + ".xml"), Handheld.Einstellungen(
                "BDE MENUE KOMMT", "y", "BDE MENUE GEHT", "1", "BDE MENUE PAUSE BEGINN", "ja", "BDE MENUE PAUSE ENDE", "true", "SYNCMODE", "SYNCDIR"));
            // Translations map a text, a table name and a Table.Field name to custom names.
            File.WriteAllText(Path.Combine(handheld.DataDir, "MisaRenTranslations.xml"), "<MisaRen>"
                + Handheld.Zeile("PCBDEWinText", "Standard", "Kommt", "Custom", "Einstempeln")
                + Handheld.Zeile("PCBDEWinTable", "Standard", "Auftraege", "Custom", "Projekte")
                + Handheld.Zeile("PCBDEWinTableField", "Standard", "Auftraege.Auftrags-Kurzz.", "Custom", "Projekt-Nr") + "</MisaRen>");
            string screen = handheld.Start();
            Assert.Contains("[ButtonKommt]", screen);
            Assert.Contains("[ButtonGeht]", screen);
            Assert.DoesNotContain("[ButtonPauseBeginn]", screen);
            Assert.DoesNotContain("[ButtonPauseEnde]", screen);

            PDABase pdabase = ((MainApp)Android.App.Application.Context).m_PDABase;
            // The key is cut at the comma, so only SYNCMODE is looked up.
            Assert.Equal("SYNCDIR", pdabase.GetEinstellungString("SYNCMODE,Übertragungsart"));
            Assert.Equal("Projekte", pdabase.GetCustomTableName("Auftraege"));
            Assert.Equal("Projekt-Nr", pdabase.GetCustomTableFieldName("Auftraege", "Auftrags-Kurzz."));
            // A field with no translation comes back under its own name.
            Assert.Equal("Kunden-Kurzz.", pdabase.GetCustomTableFieldName("Auftraege", "Kunden-Kurzz."));
            // The translated text Einstempeln appears in the Kommt screen title.
            Assert.StartsWith("== BDE Einstempeln", handheld.Do("tap ButtonKommt", "back"));
        }
    }
}
