/*
 * Checks the main menu and the files laid into the data folder on a first start.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace MisaRen.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMenuHidesWhatItsSettingHidesAndSeedsTheDataFolder()
        {
            // Without new master data, start still shows twelve menu buttons and writes the
            // schema, settings and data files.
            var handheld = new Handheld(stammdaten: null);
            string screen = handheld.Start();

            Assert.StartsWith("== MisaRen BDE", screen);
            Assert.Equal(12, screen.Split('\n').Count(l => l.Contains("] Button: ")));
            foreach (string file in new[] { "MisaRen.xsd", "MisaRenEinstellungen.xml", "MisaRenData.xml" })
                Assert.True(File.Exists(Path.Combine(handheld.DataDir, file)), file);

            // BDE MENUE KOMMT set to N hides Kommt while Geht stays.
            var hidden = new Handheld(Handheld.Einstellungen("BDE MENUE KOMMT", "N"), null);
            screen = hidden.Start();
            Assert.DoesNotContain("[ButtonKommt]", screen);
            Assert.Contains("[ButtonGeht]", screen);
        }
    }
}
