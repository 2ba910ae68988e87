/*
 * Checks two behaviours of Logging. Hint groups for the same field that are split by an unrelated
 * entry each get their own heading. Close also succeeds, and records an error in dummylog.txt,
 * when the user log path cannot be created.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using LexwareTool;
using Xunit;

namespace LexwareTool.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void EineSpaetereGruppeDesselbenFeldesErhaeltIhreUeberschrift()
        {
            Umgebung.Init(true, false);
            Logging log = Umgebung.NeuesLog();
            // Two hints for the same field are separated by an unrelated information entry, so
            // they end up in separate groups.
            log.erstelleHinweismeldung(1, "Feld", "Hinweismeldung", "", DateTime.Now, "BT", 11);
            log.erstelleHinweismeldung(0, null, "Information", "dazwischen", DateTime.Now, "T", 1);
            log.erstelleHinweismeldung(2, "Feld", "Hinweismeldung", "", DateTime.Now, "BT", 11);

            Assert.True(log.schreibeLogEintrag());
            log.Close();

            // Line breaks are stripped so a heading wrapped across lines still matches. Two
            // matches mean the later group repeated its heading.
            Assert.Equal(2, Regex.Matches(Umgebung.BenutzerLog().Replace("\r", "").Replace("\n", ""), "wurde ein Standardwert gesetzt").Count);
        }

        [Fact]
        public void OhneBenutzerLogWirdDasTechnischeLogGeschlossen()
        {
            Umgebung.Init(true, false);
            // The user log points into a nonexistent "fehlt" subfolder, so opening it fails.
            var log = new Logging(Globals.strLogDir + "\\logdateiTechnisch.txt", Globals.strDatenDir + "\\fehlt\\logdateiBenutzer.txt");

            // Close still returns true, and the failure appears in dummylog.txt instead.
            Assert.True(log.Close());

            Assert.Contains("Fehler in der Klasse Logging", File.ReadAllText(Globals.strLogDir + "\\dummylog.txt"));
        }
    }
}
