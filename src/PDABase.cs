/*
 * Keeps the device's data in DataSets backed by XML files, all built from one schema file in a
 * data directory: master data, captured entries, settings, translations and recently-used lists.
 * The constructor picks that directory, seeding missing files from the app assets outside BDE
 * mode, and then loads settings and translations, so the GetEinstellung readers work straight
 * away. The other datasets are created on the first call to their Lesen method, which must come
 * before the matching Schreiben or Pflege call. The transfer methods copy files between the data
 * directory and a sync directory chosen by the SYNCMODE setting. Reloading master data promotes
 * DataNew.xml and merges Import.xml. Lookups go through SearchRow overloads that compare column
 * values as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Xml;
using System.Globalization;
using Android.Content;
using Android.OS;
using Android.Text;

namespace MisaRen
{
    public class PDABase
    {
        // Properties------------------------------------------------------------
        public DataSet m_dsPDAData;
        private DateTime m_PDADataTimeStamp;
        /// <summary>
        /// Captured entries, loaded from and saved to the per-device Export file by
        /// ErfassungsdatenLesen and ErfassungsdatenSchreiben; null until the first read.
        /// </summary>
        public DataSet m_dsPDAExport;
        /// <summary>
        /// Settings, read from the Systemdaten table by the GetEinstellung methods and filled by
        /// the constructor through EinstellungenLesen.
        /// </summary>
        public DataSet m_dsEinstellungen;
        public DataSet m_dsTranslations;
        /// <summary>
        /// Recently-used entries, null until LRUDatenLesen runs; the LRUDatenPflege methods expect
        /// it to exist.
        /// </summary>
        public DataSet m_dsLRU;
        /// <summary>
        /// Path of the settings file actually read, kept so EinstellungenSchreiben writes back to
        /// the same file; null when neither settings file exists.
        /// </summary>
        public string EinstellungenPfad;

        /// <summary>
        /// Every file path is built by plain concatenation of PDADir, PDAFileNamePrefix and a
        /// suffix, so PDADir must end with a separator. These defaults stay in effect only in BDE
        /// mode, because SetPDADir replaces both otherwise.
        /// </summary>
        public string PDADir = "\\ValmetraPDA\\";
        public string PDAFileNamePrefix = "ValmetraPDA";

        /// <summary>
        /// Appended to the per-device file names for export, LRU and settings, so DeviceID 7 turns
        /// the export file into &lt;prefix&gt;Export7.xml.
        /// </summary>
        public string DeviceID = "";

        public PDABase(bool BDEMode, string DeviceId)
        {
            DeviceID = DeviceId;
            // The directory and the seeded schema and data files must be in place before
            // EinstellungenLesen, which loads the .xsd from PDADir.
            SetPDADir(BDEMode);
            EinstellungenLesen();
        }

        private void SetPDADir(bool BDEMode)
        {
            if (!BDEMode)
            {
                // The data directory is kept in the default shared preferences under DataDir, so
                // later starts reuse it.
                var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
                PDADir = prefs.GetString("DataDir", "");
                // A stored path whose directory no longer exists is treated like no path at all
                // and replaced.
                if (PDADir.Length == 0 || !System.IO.Directory.Exists(PDADir))
                {
                    var extf = Android.App.Application.Context.GetExternalFilesDir(null);
                    // GetExternalFilesDir can return null when external storage is unavailable. In
                    // that case the code falls back to a MisaRen folder under the external
                    // storage root.
                    if (extf != null)
                    { PDADir = extf.ToString(); }
                    else
                    { PDADir = Android.OS.Environment.ExternalStorageDirectory.ToString() + "/MisaRen"; };
                    // The trailing slash is stored with the path, and the concatenated file names
                    // below depend on it.
                    PDADir += "/";
                    var editor = prefs.Edit();
                    editor.PutString("DataDir", PDADir);
                    editor.Apply();
                }
                PDAFileNamePrefix = "MisaRen";
                Android.Content.Res.AssetManager assets = Android.App.Application.Context.Assets;

                // Assets seed the data directory: each file is copied only if it is missing, so
                // existing data files are not overwritten.
                if (!File.Exists(PDADir + PDAFileNamePrefix + ".xsd"))
                {
                    using (System.IO.Stream s = assets.Open(PDAFileNamePrefix + ".xsd"))
                    using (System.IO.Stream w = File.Create(PDADir + PDAFileNamePrefix + ".xsd"))
                    { s.CopyTo(w); s.Close(); w.Close(); }
                }

                // The general settings file is seeded only when neither the device-specific nor
                // the general file exists, since EinstellungenLesen would pick up either one.
                if (!File.Exists(PDADir + PDAFileNamePrefix + "Einstellungen" + DeviceID + ".xml") && !File.Exists(PDADir + PDAFileNamePrefix + "Einstellungen.xml"))
                {
                    using (System.IO.Stream s = assets.Open(PDAFileNamePrefix + "Einstellungen.xml"))
                    using (System.IO.Stream w = File.Create(PDADir + PDAFileNamePrefix + "Einstellungen.xml"))
                    { s.CopyTo(w); s.Close(); w.Close(); }
                }

                if (!File.Exists(PDADir + PDAFileNamePrefix + "Data.xml"))
                {
                    using (System.IO.Stream s = assets.Open(PDAFileNamePrefix + "Data.xml"))

                    using (System.IO.Stream w = File.Create(PDADir + PDAFileNamePrefix + "Data.xml"))
                    { s.CopyTo(w); s.Close(); w.Close(); }
                }
            }
        }

        /// <summary>
        /// Reloads master data from Data.xml into m_dsPDAData and appends the rows from Import.xml.
        /// It returns true on every path that does not throw, including when Data.xml is missing.
        /// </summary>
        public bool StammdatenLesen()
        {
            //Stammdaten laden------------------------------------------------------
            if (m_dsPDAData == null)
            {
                m_dsPDAData = new System.Data.DataSet();
                // The schema is loaded on the first call only; later calls reuse the tables and
                // just clear their rows.
                m_dsPDAData.ReadXmlSchema(PDADir + PDAFileNamePrefix + ".xsd");
            };

            // Clearing first keeps a reload from duplicating rows that are already in memory.
            m_dsPDAData.Clear();

            // A delivered DataNew.xml replaces Data.xml, and the previous Data.xml is kept as
            // Data.bak. Any older backup is deleted first because File.Move fails when the target
            // exists.
            if (File.Exists(PDADir + PDAFileNamePrefix + "DataNew.xml"))
            {
                if (File.Exists(PDADir + PDAFileNamePrefix + "Data.xml"))
                {
                    if (File.Exists(PDADir + PDAFileNamePrefix + "Data.bak"))
                    { File.Delete(PDADir + PDAFileNamePrefix + "Data.bak"); };
                    File.Move(PDADir + PDAFileNamePrefix + "Data.xml",
                         PDADir + PDAFileNamePrefix + "Data.bak");
                };
                File.Move(PDADir + PDAFileNamePrefix + "DataNew.xml", PDADir + PDAFileNamePrefix + "Data.xml");
            };

            if (File.Exists(PDADir + PDAFileNamePrefix + "Data.xml"))
            {
                using (XmlTextReader xmlreader = new XmlTextReader(PDADir + PDAFileNamePrefix + "Data.xml"))
                {
                    // With no resolver, DTDs or external entities referenced by the file are not
                    // fetched.
                    xmlreader.XmlResolver = null;
                    m_dsPDAData.ReadXml(xmlreader);
                }
                // This records the last write time of Data.xml.
                m_PDADataTimeStamp = File.GetLastWriteTime(PDADir + PDAFileNamePrefix + "Data.xml");
            }
            else
            { MessageBox.Show("Keine Stamm-Datei \"" + PDADir + PDAFileNamePrefix + "Data.xml\" auf PDA vorhanden"); };

            // Import.xml adds rows on top of Data.xml instead of replacing it; each of its tables
            // must exist in the master dataset built from the schema.
            if (File.Exists(PDADir + PDAFileNamePrefix + "Import.xml"))
            {
                //Import-Datei einlesen und Datensätze hinzufügen (wegen ggf vorhandener Met-Tabelle)
                DataSet importset = new System.Data.DataSet();
                importset.ReadXmlSchema(PDADir + PDAFileNamePrefix + ".xsd");

                using (XmlTextReader xmlreader = new XmlTextReader(PDADir + PDAFileNamePrefix + "Import.xml"))
                {
                    xmlreader.XmlResolver = null;
                    importset.ReadXml(xmlreader);
                }

                foreach (DataTable t in importset.Tables)
                {
                    DataTable tc = m_dsPDAData.Tables[t.TableName];
                    if (tc != null)
                    {
                        foreach (DataRow drow in t.Rows)
                        { tc.Rows.Add(drow.ItemArray); };
                    }
                    else throw new Exception("Tabelle existiert nicht");
                };
                // Renaming Import.xml to Import.bak stops the same rows from being appended again
                // on the next reload. If the table check above throws, the file stays where it is
                // and is read again next time.
                if (File.Exists(PDADir + PDAFileNamePrefix + "Import.bak"))
                { File.Delete(PDADir + PDAFileNamePrefix + "Import.bak"); };
                File.Move(PDADir + PDAFileNamePrefix + "Import.xml", PDADir + PDAFileNamePrefix + "Import.bak");
            };

            return true;
        }

        /// <summary>
        /// Reloads master data only when DataNew.xml or Import.xml is waiting; otherwise the data
        /// in memory is left as it is and true is returned.
        /// </summary>
        public bool StammdatenAktualisieren()
        {
            if (!File.Exists(PDADir + PDAFileNamePrefix + "DataNew.xml") && !File.Exists(PDADir + PDAFileNamePrefix + "Import.xml"))
                return true;

            return StammdatenLesen();
        }

        public bool ErfassungsdatenLesen()
        {
            if (m_dsPDAExport == null)
            {
                m_dsPDAExport = new System.Data.DataSet();
                m_dsPDAExport.ReadXmlSchema(PDADir + PDAFileNamePrefix + ".xsd");
            };

            m_dsPDAExport.Clear();
            if (File.Exists(PDADir + PDAFileNamePrefix + "Export" + DeviceID + ".xml"))
            {
                using (XmlTextReader xmlreader = new XmlTextReader(PDADir + PDAFileNamePrefix + "Export" + DeviceID + ".xml"))
                {
                    xmlreader.XmlResolver = null;
                    m_dsPDAExport.ReadXml(xmlreader);
                }
            };
            return true;
        }

        /// <summary>
        /// Brings new master data from the sync directory into the data directory and reloads it.
        /// Returns false when nothing new is found, a copy fails or SYNCMODE has an unknown value.
        /// </summary>
        public bool StammdatenUebertragen(bool infomsg = true)
        {
            // SYNCMODE defaults to SYNCDIR when the setting is absent.
            var syncmode = GetEinstellungString("SYNCMODE", "SYNCDIR");
            if (syncmode == "SYNCDIR")
            {
                // SyncDir is concatenated with file names, so a configured value must end with a
                // separator.
                string SyncDir = GetEinstellungString("SYNCDIR", PDADir + "sync/");
                Java.IO.File file = null;
                // A missing sync directory is created with Java's Mkdirs, which also creates
                // missing parent folders.
                if (!Directory.Exists(SyncDir))
                {
                    file = new Java.IO.File(SyncDir);
                    if (!file.Exists())
                        file.Mkdirs();
                }
                if (!File.Exists(SyncDir + PDAFileNamePrefix + "DataNew.xml") &&
                    !File.Exists(SyncDir + PDAFileNamePrefix + "Import.xml"))
                {
                    if (infomsg)
                        MisaRen.MessageBox.Show("Keine neuen Stammdaten in Sync-Dir gefunden");
                    return false;
                }
                try
                {
                    // File.Copy without overwrite throws when an unprocessed DataNew.xml or
                    // Import.xml is still in the data directory; that ends in the catch and
                    // returns false. The files in the sync directory are left in place.
                    if (File.Exists(SyncDir + PDAFileNamePrefix + "DataNew.xml"))
                    { File.Copy(SyncDir + PDAFileNamePrefix + "DataNew.xml", PDADir + PDAFileNamePrefix + "DataNew.xml"); };
                    if (File.Exists(SyncDir + PDAFileNamePrefix + "Import.xml"))
                    { File.Copy(SyncDir + PDAFileNamePrefix + "Import.xml", PDADir + PDAFileNamePrefix + "Import.xml"); };
                }
                catch (System.Exception e)
                {
                    MisaRen.MessageBox.Show("Fehler bei Stammdaten-Übertragung: " + e.Message);
                    return false;
                }
            }
            else if (syncmode == "DROPBOX")
            {
                //Dropbox: hier gibt es nichts zu tun
            }
            else
            {
                MisaRen.MessageBox.Show("Ungültige Einstellung SYNCMODE=" + syncmode);
                return false;
            }
            // In DROPBOX mode the method comes straight here, so the reload only picks up files
            // already placed in the data directory.
            if (infomsg)
                MisaRen.MessageBox.Show("Stammdatenübertragung wurde erfolgreich durchgeführt");
            // The result of the reload is not passed on, but an exception from StammdatenLesen
            // reaches the caller.
            StammdatenAktualisieren();
            return true;
        }

        /// <summary>
        /// Hands the per-device export file to the sync directory under a time-stamped name and
        /// then removes the local file. A missing export file counts as success, since there is
        /// nothing to send.
        /// </summary>
        public bool ErfassungsdatenUebertragen(bool infomsg = true)
        {
            //Erfassungsdaten an PC übertragen
            if (!File.Exists(PDADir + PDAFileNamePrefix + "Export" + DeviceID + ".xml"))
            {
                if (infomsg)
                    MisaRen.MessageBox.Show("Keine Erfassungsdaten in Data-Dir gefunden");
                return true;
            }
            var syncmode = GetEinstellungString("SYNCMODE", "SYNCDIR");
            if (syncmode == "SYNCDIR")
            {
                string SyncDir = GetEinstellungString("SYNCDIR", PDADir + "sync/");
                Java.IO.File file = null;
                if (!Directory.Exists(SyncDir))
                {
                    file = new Java.IO.File(SyncDir);
                    if (!file.Exists())
                        file.Mkdirs();
                }
                // DateTime.ToString follows the current culture, so the separators vary. Dots,
                // colons, spaces and slashes become underscores so the time stamp can form part of
                // a file name and each transfer time gets its own copy.
                string getDateTime = DateTime.Now.ToString();
                getDateTime = getDateTime.Replace('.', '_');
                getDateTime = getDateTime.Replace(':', '_');
                getDateTime = getDateTime.Replace(' ', '_');
                getDateTime = getDateTime.Replace('/', '_');
                try
                {
                    File.Copy(PDADir + PDAFileNamePrefix + "Export" + DeviceID + ".xml", SyncDir + PDAFileNamePrefix + "Export" + DeviceID + getDateTime + ".xml");
                }
                catch (System.Exception e)
                {
                    MisaRen.MessageBox.Show("Fehler: " + e.Message);
                    return false;
                }
                // The local export is deleted only after the copy has succeeded, because the catch
                // above returns before this line is reached.
                File.Delete(PDADir + PDAFileNamePrefix + "Export" + DeviceID + ".xml");
            }
            else if (syncmode == "DROPBOX")
            {
                //Dropbox: hier gibt es nichts zu tun
            }
            else {
                MisaRen.MessageBox.Show("Ungültige Einstellung SYNCMODE=" + syncmode);
                return false;
            }
            if (infomsg)
                MisaRen.MessageBox.Show("Erfassungsdatenübertragung wurde erfolgreich durchgeführt");

            return true;
        }

        /// <summary>
        /// Saves m_dsPDAExport to the per-device export file, moving the previous file to .bak
        /// first. Returns false when nothing has been read yet, so ErfassungsdatenLesen must run
        /// before this.
        /// </summary>
        public bool ErfassungsdatenSchreiben()
        {
            //Excport-Datei schreiben-----------------------------------
            if (m_dsPDAExport == null)
                return false;
            if (File.Exists(PDADir + PDAFileNamePrefix + "Export" + DeviceID +".xml"))
            {
                if (File.Exists(PDADir + PDAFileNamePrefix + "Export" + DeviceID +".bak"))
                { File.Delete(PDADir + PDAFileNamePrefix + "Export" + DeviceID +".bak"); };
                File.Move(PDADir + PDAFileNamePrefix + "Export" + DeviceID + ".xml", PDADir + PDAFileNamePrefix + "Export" + DeviceID +".bak");
            };
            XmlTextWriter xmlwriter;
            // The export is written in Windows-1252 with an XML declaration and without the
            // schema; readers load the shared .xsd instead.
            xmlwriter = new XmlTextWriter(PDADir + PDAFileNamePrefix + "Export" + DeviceID + ".xml", System.Text.Encoding.GetEncoding("Windows-1252"));
            xmlwriter.Formatting = Formatting.Indented;
            xmlwriter.WriteStartDocument();
            m_dsPDAExport.WriteXml(xmlwriter, XmlWriteMode.IgnoreSchema);
            xmlwriter.WriteEndDocument();
            xmlwriter.Close();

            return true;
        }

        /// <summary>
        /// Loads the recently-used lists from the per-device LRU file. A missing or zero-length
        /// file leaves the tables empty, since ReadXml cannot parse an empty document.
        /// </summary>
        public bool LRUDatenLesen()
        {
            if (m_dsLRU == null)
            {
                m_dsLRU = new System.Data.DataSet();
                m_dsLRU.ReadXmlSchema(PDADir + PDAFileNamePrefix + ".xsd");
            };

            m_dsLRU.Clear();
            string LRUPfad;
            LRUPfad = PDADir + PDAFileNamePrefix + "LRU" + DeviceID + ".xml";
            if (File.Exists(LRUPfad))
            {
                var fileinfo = new FileInfo(LRUPfad);
                if (fileinfo.Length > 0)
                {
                    using (XmlTextReader xmlreader = new XmlTextReader(LRUPfad))
                    {
                        xmlreader.XmlResolver = null;
                        m_dsLRU.ReadXml(xmlreader);
                    }
                }
            };
            return true;
        }

        /// <summary>
        /// Saves the LRU lists. Null data counts as done, and when every table is empty the file is
        /// deleted instead of written, which LRUDatenLesen then reads as empty lists.
        /// </summary>
        public bool LRUDatenSchreiben()
        {
            //LRUDatei schreiben-----------------------------------
            if (m_dsLRU == null)
            {
                return true;
            };

            bool bSchreiben = false;
            foreach (DataTable t in m_dsLRU.Tables)
            {
                if (t.Rows.Count > 0)
                { bSchreiben = true; break; };
            };

            string LRUPfad;
            LRUPfad = PDADir + PDAFileNamePrefix + "LRU" + DeviceID + ".xml";
            if (!bSchreiben)
            {
                if (File.Exists(LRUPfad))
                { File.Delete(LRUPfad); };
                return true;
            };

            XmlTextWriter xmlwriter;
            // Encoding.Default is used here, unlike the Windows-1252 encoding of the export file.
            xmlwriter = new XmlTextWriter(LRUPfad, Encoding.Default);
            xmlwriter.Formatting = Formatting.Indented;
            xmlwriter.WriteStartDocument();
            m_dsLRU.WriteXml(xmlwriter, XmlWriteMode.IgnoreSchema);
            xmlwriter.WriteEndDocument();
            xmlwriter.Close();

            return true;
        }

        /// <summary>
        /// Moves a copy of row to the top of the named LRU table, drops earlier rows with the same
        /// key value and trims the list to LRUEntriesMax. With a maximum of 3 and rows [A,B,C],
        /// adding B gives [B,A,C]; adding D then gives [D,B,A,C], trimmed to [D,B,A]. Needs m_dsLRU
        /// from LRUDatenLesen.
        /// </summary>
        public bool LRUDatenPflege(DataRow row, string TableName, string KeyFeldName, int LRUEntriesMax)
        {
            if (LRUEntriesMax <= 0)
            { return false; };
            DataTable table = m_dsLRU.Tables[TableName];
            if (table == null)
            { return false; };
            // An empty key name skips the removal of duplicates, so the same row can appear more
            // than once.
            if (KeyFeldName.Length > 0)
            {
                // The key column index found in the LRU table is also used on the source row, so
                // both must have their columns in the same order.
                int nFeld = table.Columns.IndexOf(KeyFeldName);
                string KeyValue = row[nFeld].ToString();
                // The search is done without clipping, so the whole key value is compared, commas
                // included; the loop removes every match, not just the first.
                DataRow drow = SearchRow(TableName, KeyFeldName, KeyValue, m_dsLRU, false);
                while (drow != null)
                {
                    table.Rows.Remove(drow);
                    drow = SearchRow(TableName, KeyFeldName, KeyValue, m_dsLRU, false);
                };
            };
            DataRow lruRow = table.NewRow();
            // Fields are copied by position, so the source row must not have more columns than the
            // LRU table.
            for (int i = 0; i < row.ItemArray.Length; i++)
            { lruRow[i] = row[i]; };
            // Index 0 holds the most recent entry, and trimming removes from the end, where the
            // oldest entries are.
            table.Rows.InsertAt(lruRow, 0);
            while (table.Rows.Count > LRUEntriesMax)
            { table.Rows.RemoveAt(table.Rows.Count - 1); };

            return true;
        }

        /// <summary>
        /// Works like LRUDatenPflege but builds the new top row from a key value alone: the key
        /// column receives it and every other column gets an empty string. Returns false for a
        /// maximum below 1, an empty key name or an unknown table.
        /// </summary>
        public bool LRUDatenPflegeNewRow(string NewRowKeyFeldNameValue, string TableName, string KeyFeldName, int LRUEntriesMax)
        {
            if (LRUEntriesMax <= 0)
            { return false; };
            if (KeyFeldName.Length == 0)
            { return false; };
            DataTable table = m_dsLRU.Tables[TableName];
            if (table == null)
            { return false; };
            int nFeld = table.Columns.IndexOf(KeyFeldName);
            string KeyValue = NewRowKeyFeldNameValue;
            DataRow drow = SearchRow(TableName, KeyFeldName, KeyValue, m_dsLRU, false);
            while (drow != null)
            {
                table.Rows.Remove(drow);
                drow = SearchRow(TableName, KeyFeldName, KeyValue, m_dsLRU, false);
            };
            DataRow lruRow = table.NewRow();
            for (int i = 0; i < lruRow.ItemArray.Length; i++)
            {
                if (i == nFeld)
                { lruRow[i] = NewRowKeyFeldNameValue; }
                else
                { lruRow[i] = ""; };
            };
            table.Rows.InsertAt(lruRow, 0);
            while (table.Rows.Count > LRUEntriesMax)
            { table.Rows.RemoveAt(table.Rows.Count - 1); };

            return true;
        }

        /// <summary>
        /// Variant with two keys: a row counts as a duplicate only when both key columns match. Its
        /// lookup clips both values at the first comma, unlike the single-key overload, which
        /// compares whole values.
        /// </summary>
        public bool LRUDatenPflege(DataRow row, string TableName, string KeyFeld1Name, string KeyFeld2Name, int LRUEntriesMax)
        {
            if (LRUEntriesMax <= 0)
            { return false; };
            DataTable table = m_dsLRU.Tables[TableName];
            if (table == null)
            { return false; };
            int nFeld1 = table.Columns.IndexOf(KeyFeld1Name);
            int nFeld2 = table.Columns.IndexOf(KeyFeld2Name);
            string KeyValue1 = row[nFeld1].ToString();
            string KeyValue2 = row[nFeld2].ToString();
            DataRow drow = SearchRow(TableName, KeyFeld1Name, KeyValue1, KeyFeld2Name, KeyValue2, m_dsLRU);
            while (drow != null)
            {
                table.Rows.Remove(drow);
                drow = SearchRow(TableName, KeyFeld1Name, KeyValue1, KeyFeld2Name, KeyValue2, m_dsLRU);
            };
            DataRow lruRow = table.NewRow();
            for (int i = 0; i < row.ItemArray.Length; i++)
            { lruRow[i] = row[i]; };
            table.Rows.InsertAt(lruRow, 0);
            while (table.Rows.Count > LRUEntriesMax)
            { table.Rows.RemoveAt(table.Rows.Count - 1); };

            return true;
        }

        /// <summary>
        /// Loads settings from the device-specific file if present, else from the general one, else
        /// leaves them empty so each GetEinstellung call returns its default. Translations are
        /// reloaded at the same time.
        /// </summary>
        public bool EinstellungenLesen()
        {
            //Einstellungen laden
            if (m_dsEinstellungen == null)
            {
                m_dsEinstellungen = new System.Data.DataSet();
                m_dsEinstellungen.ReadXmlSchema(PDADir + PDAFileNamePrefix + ".xsd");
            };

            m_dsEinstellungen.Clear();

            // The chosen path is kept for EinstellungenSchreiben, so settings read from the
            // general file are also written back there.
            EinstellungenPfad = PDADir + PDAFileNamePrefix + "Einstellungen" + DeviceID + ".xml";
            if (!File.Exists(EinstellungenPfad)) { EinstellungenPfad = PDADir + PDAFileNamePrefix + "Einstellungen.xml"; };
            if (!File.Exists(EinstellungenPfad)){ EinstellungenPfad = null; };
            if (EinstellungenPfad != null)
            {
                //Datensatz abhängig von DeviceID
                using (XmlTextReader xmlreader = new XmlTextReader(EinstellungenPfad))
                {
                    xmlreader.XmlResolver = null;
                    m_dsEinstellungen.ReadXml(xmlreader);
                }
            };

            if (m_dsTranslations == null)
            {
                m_dsTranslations = new DataSet();
                m_dsTranslations.ReadXmlSchema(PDADir + PDAFileNamePrefix + ".xsd");
            };

            m_dsTranslations.Clear();
            // Without Translations.xml the tables stay empty and every GetTranslation call returns
            // its default.
            if (File.Exists(PDADir + PDAFileNamePrefix + "Translations.xml"))
            {
                using (XmlTextReader xmlreader = new XmlTextReader(PDADir + PDAFileNamePrefix + "Translations.xml"))
                {
                    xmlreader.XmlResolver = null;
                    m_dsTranslations.ReadXml(xmlreader);
                }
            };

            return true;
        }

        /// <summary>
        /// Writes the settings back to the file they came from, moving the old file to .bak first.
        /// Returns false when no settings file was read.
        /// </summary>
        public bool EinstellungenSchreiben()
        {
            //EinstellungsDatei schreiben-----------------------------------
            if (m_dsEinstellungen == null || EinstellungenPfad == null)
            { return false; };
            if (File.Exists(EinstellungenPfad))
            {
                int extpos = EinstellungenPfad.LastIndexOf('.');
                if (extpos >= 0)
                {
                    // The extension is replaced, for example "MisaRenEinstellungen7.xml" becomes
                    // "MisaRenEinstellungen7.bak".
                    string backupfile = EinstellungenPfad.Substring(0, extpos) + ".bak";
                    if (File.Exists(backupfile))
                    { File.Delete(backupfile); };
                    File.Move(EinstellungenPfad, backupfile);
                }
            };
            // WriteXml with a path writes the data without the inline schema.
            m_dsEinstellungen.WriteXml(EinstellungenPfad);

            return true;
        }

        /// <summary>
        /// Settings are Systemdaten rows keyed by Kurztext, with the value in Wert; the key is
        /// clipped at its first comma before comparing.
        /// </summary>
        public bool ExistEinstellung(string Kurzzeichen)
        {
            return (SearchRow("Systemdaten", "Kurztext", Kurzzeichen, m_dsEinstellungen) != null);
        }

        /// <summary>
        /// Returns the Wert of the first matching Systemdaten row. A row that exists wins over
        /// Default, even when its value is empty.
        /// </summary>
        public string GetEinstellungString(string Kurzzeichen, string Default)
        {
            DataRow drow = SearchRow("Systemdaten", "Kurztext", Kurzzeichen, m_dsEinstellungen);
            if (drow != null)
            {
                return drow["Wert"].ToString();
            };

            return Default;
        }

        public string GetEinstellungString(string Kurzzeichen)
        {
            return GetEinstellungString(Kurzzeichen, "");
        }

        public bool GetEinstellungBool(string Kurzzeichen, bool Default)
        {
            DataRow drow = SearchRow("Systemdaten", "Kurztext", Kurzzeichen, m_dsEinstellungen);
            if (drow != null)
            {
                // J, 1 and Y in any case mean true; any other stored value, such as N, yields
                // false rather than Default.
                string Wert = drow["Wert"].ToString().ToUpper();
                return (Wert == "J" || Wert == "1" || Wert == "Y");
            };

            return Default;
        }


        public int GetEinstellungInt(string Kurzzeichen, int Default)
        {
            DataRow drow = SearchRow("Systemdaten", "Kurztext", Kurzzeichen, m_dsEinstellungen);
            if (drow != null)
            {
                // A stored value that is not an integer throws FormatException; Default applies
                // only when the row is missing.
                return Convert.ToInt32(drow["Wert"].ToString());
            };

            return Default;
        }

        public double GetEinstellungDouble(string Kurzzeichen, double Default)
        {
            DataRow drow = SearchRow("Systemdaten", "Kurztext", Kurzzeichen, m_dsEinstellungen);
            if (drow != null)
            {
                return Convert.ToDouble(drow["Wert"].ToString());
            };

            return Default;
        }

        /// <summary>
        /// Looks up the Standard column in the given translation table without clipping and returns
        /// the Custom text, or Default when there is no entry.
        /// </summary>
        public string GetTranslation(string TableName, string Kurzzeichen, string Default)
        {
            DataRow drow = SearchRow(TableName, "Standard", Kurzzeichen, m_dsTranslations, false);
            if (drow != null)
            {
                return drow["Custom"].ToString();
            };

            return Default;
        }

        public string GetCustomText(string Standard)
        {
            return GetTranslation("PCBDEWinText", Standard, Standard);
        }

        public string GetCustomTableName(string TableName)
        {
            return GetTranslation("PCBDEWinTable", TableName, TableName);
        }

        public string GetCustomTableFieldName(string TableName, string FieldName)
        {
            // Field keys combine table and field, so table Orders and field Qty look up
            // Orders.Qty; the plain field name is the fallback.
            return GetTranslation("PCBDEWinTableField", TableName + "." + FieldName, FieldName);
        }


        public System.Drawing.Color GetEinstellungColor(string Kurzzeichen, System.Drawing.Color Default)
        {
            DataRow drow = SearchRow("Systemdaten", "Kurztext", Kurzzeichen, m_dsEinstellungen);
            if (drow != null)
            {
                // Wert is parsed as a hex ARGB value: FF00FF00 is opaque green, while a six-digit
                // value such as 00FF00 leaves alpha at 0.
                return System.Drawing.Color.FromArgb(int.Parse(drow["Wert"].ToString(), NumberStyles.HexNumber));
            };

            return Default;
        }

        /// <summary>
        /// Keeps the part before the first comma, so abc,x gives abc; a value without a comma comes
        /// back unchanged.
        /// </summary>
        private string ClipEntry(string str)
        {
            //Einträge in Auswahllisten bestehen aus Langtext,Kurztext
            int komma = str.IndexOf(',');
            if (komma >= 0)
            { return str.Substring(0, komma); };

            return str;
        }

        /// <summary>
        /// Upper-cases only the part before the first comma, so abc,x becomes ABC,x.
        /// </summary>
        public string EntryToUpper(string str)
        {
            //Einträge in Auswahllisten bestehen aus Langtext,Kurztext
            int komma = str.IndexOf(',');
            if (komma >= 0)
            { return str.Substring(0, komma).ToUpper() + str.Substring(komma, str.Length - komma); };

            return str.ToUpper();
        }


        public DataRow SearchRow(string TableName, string FeldName, string FeldWert, DataSet dataset)
        {
            return SearchRow(TableName, FeldName, FeldWert, dataset, true);
        }

        /// <summary>
        /// Returns the first row whose field, as text, equals FeldWert, or null for an unknown
        /// table or column. With DoClipEntry only the search value is cut at its first comma;
        /// stored values are compared whole.
        /// </summary>
        public DataRow SearchRow(string TableName, string FeldName, string FeldWert, DataSet dataset, bool DoClipEntry)
        {
            //sucht in dataset in TableName die Zeile, FeldName == FeldWert ist und liefert Record zurück
            if (DoClipEntry)
            { FeldWert = ClipEntry(FeldWert); };

            DataTable table = dataset.Tables[TableName];
            if (table == null)
            { return null; };
            int nFeldPos = table.Columns.IndexOf(FeldName);
            if (nFeldPos < 0)
            { return null; };
            foreach (DataRow drow in table.Rows)
            {
                string trow = drow[nFeldPos].ToString();
                if (trow == FeldWert)
                { return drow; };
            };
            return null;
        }

        /// <summary>
        /// Matches like SearchRow with clipping, but scans the whole table and returns the match
        /// nearest the end of the table.
        /// </summary>
        public DataRow SearchLastRow(string TableName, string FeldName, string FeldWert, DataSet dataset)
        {
            //sucht in dataset in TableName die Zeile, FeldName == FeldWert ist und liefert Record zurück
            FeldWert = ClipEntry(FeldWert);

            DataTable table = dataset.Tables[TableName];
            if (table == null)
            { return null; };
            int nFeldPos = table.Columns.IndexOf(FeldName);
            if (nFeldPos < 0)
            { return null; };
            DataRow dRowFound = null;
            foreach (DataRow drow in table.Rows)
            {
                string trow = drow[nFeldPos].ToString();
                if (trow == FeldWert)
                { dRowFound = drow; };
            };
            return dRowFound;
        }

        /// <summary>
        /// Searches the master data in m_dsPDAData, which StammdatenLesen must have loaded.
        /// </summary>
        public DataRow SearchRow(string TableName, string FeldName, string FeldWert)
        {
            //sucht in Data.xml in TableName die Zeile, FeldName == FeldWert ist und liefert Record zurück
            return SearchRow(TableName, FeldName, FeldWert, m_dsPDAData);
        }

        /// <summary>
        /// Both search values are clipped at their first comma and both fields must match; an
        /// unknown column in either name gives null.
        /// </summary>
        public DataRow SearchRow(string TableName, string FeldName, string FeldWert, string FeldName2, string FeldWert2, DataSet dataset)
        {
            //sucht in dataset in TableName die Zeile, FeldName == FeldWert und FeldName2 == FeldWert2 ist und liefert diese Zeile
            FeldWert = ClipEntry(FeldWert);
            FeldWert2 = ClipEntry(FeldWert2);

            DataTable table = dataset.Tables[TableName];
            if (table == null)
            { return null; };
            int nFeldPos = table.Columns.IndexOf(FeldName);
            if (nFeldPos < 0)
            { return null; };
            int nFeldPos2 = table.Columns.IndexOf(FeldName2);
            if (nFeldPos2 < 0)
            { return null; };
            foreach (DataRow drow in table.Rows)
            {
                string trow = drow[nFeldPos].ToString();
                string trow2 = drow[nFeldPos2].ToString();
                if (trow == FeldWert && trow2 == FeldWert2)
                { return drow; };
            };
            return null;
        }


        public DataRow SearchRow(string TableName, string FeldName, string FeldWert, string FeldName2, string FeldWert2)
        {
            //sucht in dataset in TableName die Zeile, FeldName == FeldWert und FeldName2 == FeldWert2 ist und liefert diese Zeile
            return SearchRow(TableName, FeldName, FeldWert, FeldName2, FeldWert2, m_dsPDAData);
        }

        /// <summary>
        /// Form with three fields, following the same clipping and first-match rules.
        /// </summary>
        public DataRow SearchRow(string TableName, string FeldName, string FeldWert, string FeldName2, string FeldWert2, string FeldName3, string FeldWert3, DataSet dataset)
        {
            //sucht in dataset in TableName die Zeile, FeldName == FeldWert und FeldName2 == FeldWert2 ist und liefert diese Zeile
            FeldWert = ClipEntry(FeldWert);
            FeldWert2 = ClipEntry(FeldWert2);
            FeldWert3 = ClipEntry(FeldWert3);

            DataTable table = dataset.Tables[TableName];
            if (table == null)
            { return null; };
            int nFeldPos = table.Columns.IndexOf(FeldName);
            if (nFeldPos < 0)
            { return null; };
            int nFeldPos2 = table.Columns.IndexOf(FeldName2);
            if (nFeldPos2 < 0)
            { return null; };
            int nFeldPos3 = table.Columns.IndexOf(FeldName3);
            if (nFeldPos3 < 0)
            { return null; };
            foreach (DataRow drow in table.Rows)
            {
                string trow = drow[nFeldPos].ToString();
                string trow2 = drow[nFeldPos2].ToString();
                string trow3 = drow[nFeldPos3].ToString();
                if (trow == FeldWert && trow2 == FeldWert2 && trow3 == FeldWert3)
                { return drow; };
            };
            return null;
        }

        /// <summary>
        /// Form with two fields that returns the last match instead of the first.
        /// </summary>
        public DataRow SearchLastRow(string TableName, string FeldName, string FeldWert, string FeldName2, string FeldWert2, DataSet dataset)
        {
            //sucht in dataset in TableName die Zeile, FeldName == FeldWert und FeldName2 == FeldWert2 ist und liefert diese Zeile
            FeldWert = ClipEntry(FeldWert);
            FeldWert2 = ClipEntry(FeldWert2);

            DataTable table = dataset.Tables[TableName];
            if (table == null)
            { return null; };
            int nFeldPos = table.Columns.IndexOf(FeldName);
            if (nFeldPos < 0)
            { return null; };
            int nFeldPos2 = table.Columns.IndexOf(FeldName2);
            if (nFeldPos2 < 0)
            { return null; };
            DataRow dRowFound = null;
            foreach (DataRow drow in table.Rows)
            {
                string trow = drow[nFeldPos].ToString();
                string trow2 = drow[nFeldPos2].ToString();
                if (trow == FeldWert && trow2 == FeldWert2)
                { dRowFound = drow; };
            };
            return dRowFound;
        }

        /// <summary>
        /// Reports false for an unknown table as well as for an unknown column.
        /// </summary>
        public bool ExistColumn(string TableName, string FeldName, DataSet dataset)
        {
            DataTable table = dataset.Tables[TableName];
            if (table == null)
            { return false; };
            return (table.Columns.IndexOf(FeldName) >= 0);
        }


    }
}
