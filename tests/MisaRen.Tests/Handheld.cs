using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AndroidStub;
using Xunit;

// The device is one handheld with one UI thread: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MisaRen.Tests
{
    /// <summary>
    /// A handheld on a new device folder, with settings and new master data laid into its data and
    /// sync folders before the app starts.
    /// </summary>
    sealed class Handheld
    {
        /// <summary>
        /// Master data as the PC sends it: employees, orders with positions, work types, texts.
        /// </summary>
        public const string Stammdaten = @"<?xml version=""1.0"" encoding=""utf-8""?>
<MisaRen>
  <Mitarbeiter><Kurzzeichen>MA01</Kurzzeichen><Name>Müller</Name></Mitarbeiter>
  <Mitarbeiter><Kurzzeichen>MA02</Kurzzeichen><Name>Schmidt</Name></Mitarbeiter>
  <Auftraege><Auftrags-Kurzz.>A100</Auftrags-Kurzz.><Kunden-Kurzz.>K1</Kunden-Kurzz.><Auftrags-Text>Halle</Auftrags-Text><Ist-Stunden>10</Ist-Stunden><IstzeitenLimitStd>0</IstzeitenLimitStd></Auftraege>
  <Auftraege><Auftrags-Kurzz.>A200</Auftrags-Kurzz.><Kunden-Kurzz.>K2</Kunden-Kurzz.><Auftrags-Text>Dach</Auftrags-Text><Ist-Stunden>120</Ist-Stunden><IstzeitenLimitStd>100</IstzeitenLimitStd></Auftraege>
  <AuftrPos><Auftrag>A100</Auftrag><Position>1</Position><Text>Vorbereitung</Text></AuftrPos>
  <AuftrPos><Auftrag>A100</Auftrag><Position>2</Position><Text>Montage</Text></AuftrPos>
  <AuftrPos><Auftrag>A200</Auftrag><Position>7</Position><Text>Abdichtung</Text></AuftrPos>
  <Arbeitsarten><Kurzzeichen>MON</Kurzzeichen><Name>Montage</Name></Arbeitsarten>
  <Arbeitsarten><Kurzzeichen>UREI</Kurzzeichen><Name>Reinigung</Name></Arbeitsarten>
  <Texte><Text>Nacharbeit</Text></Texte>
</MisaRen>";

        public Handheld(string settings = null, string stammdaten = Stammdaten)
        {
            Folder = Path.Combine(Path.GetTempPath(), "misaren-" + Guid.NewGuid().ToString("N"));
            Device = new Device(Folder, typeof(MainApp).Assembly);
            DataDir = Path.Combine(Folder, "sdcard", "Android", "data", "MisaRen", "files");
            Directory.CreateDirectory(SyncDir);
            if (settings != null)
                File.WriteAllText(Path.Combine(DataDir, "MisaRenEinstellungen.xml"), settings);
            if (stammdaten != null)
                File.WriteAllText(Path.Combine(SyncDir, "MisaRenDataNew.xml"), stammdaten);
        }

        public string Folder { get; }
        public Device Device { get; }
        public string DataDir { get; }
        public string SyncDir => Path.Combine(DataDir, "sync");
        public string Export => Path.Combine(DataDir, "MisaRenExport" + Device.AndroidId + ".xml");
        public string Lru => Path.Combine(DataDir, "MisaRenLRU" + Device.AndroidId + ".xml");

        /// <summary>
        /// A settings file with one Systemdaten row a pair.
        /// </summary>
        public static string Einstellungen(params string[] kurztextWert)
        {
            string rows = "";
            for (int i = 0; i < kurztextWert.Length; i += 2)
                rows += "<Systemdaten><Kurztext>" + kurztextWert[i] + "</Kurztext><Wert>" + kurztextWert[i + 1] + "</Wert></Systemdaten>";
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><MisaRen>" + rows + "</MisaRen>";
        }

        public string Start()
        {
            return Device.Start();
        }

        /// <summary>
        /// Runs the commands one after another and returns the last screen.
        /// </summary>
        public string Do(params string[] commands)
        {
            return commands.Aggregate("", (screen, command) => Device.Execute(command));
        }

        /// <summary>
        /// The BDEProtokoll rows of the export file, none when there is no file.
        /// </summary>
        public XElement[] Protokoll()
        {
            return File.Exists(Export) ? XDocument.Load(Export).Root.Elements("BDEProtokoll").ToArray() : new XElement[0];
        }

        /// <summary>
        /// Writes an export file, as earlier bookings left it.
        /// </summary>
        public void Erfassungsdaten(params string[] rows)
        {
            File.WriteAllText(Export, "<?xml version=\"1.0\" encoding=\"utf-8\"?><MisaRen>" + string.Concat(rows) + "</MisaRen>");
        }

        public static string Zeile(string table, params string[] feldWert)
        {
            string fields = "";
            for (int i = 0; i < feldWert.Length; i += 2)
                fields += "<" + feldWert[i] + ">" + feldWert[i + 1] + "</" + feldWert[i] + ">";
            return "<" + table + ">" + fields + "</" + table + ">";
        }
    }
}
