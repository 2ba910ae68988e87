/*
 * Covers start-up and input checks. It tests which payroll programs Globals.Init detects from the
 * registry, that the dialog refuses to open without one and stays usable after a failed run, the
 * plausibility rules for advisor number, client number, billing date and start release, and
 * reading the AppEnv section through AlvoLia. Every test begins with Umgebung.Init, because
 * Globals is static.
 */
using System;
using System.Reflection;
using LexwareTool;
using Xunit;

namespace LexwareTool.Tests
{
    public class StartTests
    {
        /// <summary>
        /// LohnProg joins the detected programs, with LUG before LODAS, and is empty when neither
        /// is registered.
        /// </summary>
        [Theory]
        [InlineData(true, false, "LODAS")]
        [InlineData(false, true, "LUG")]
        [InlineData(true, true, "LUGLODAS")]
        [InlineData(false, false, "")]
        public void InitErmitteltDieInstalliertenLohnprogramme(bool lodas, bool lug, string lohnProg)
        {
            Umgebung.Init(lodas, lug);

            Assert.Equal(lohnProg, Globals.LohnProg);
            // Comes from the configPath Init writes for the P0000046 component.
            Assert.EndsWith("Konfig", Globals.strKonfigDir);
        }

        [Fact]
        public void OhneLohnprogrammOeffnetSichDerDialogNicht()
        {
            Umgebung.Init(false, false);

            // The constructor throws a plain Exception instead of showing the form.
            var fehler = Assert.Throws<Exception>(() => new LexwareDialog(null));
            Assert.StartsWith("Sie haben leider kein DATEV Lohnprogramm auf Ihrem Rechner installiert.", fehler.Message);
        }

        [Fact]
        public void NachEinemFehlgeschlagenenLaufBleibtDerDialogBedienbar()
        {
            Umgebung.Init(true, false);
            using (var dialog = new LexwareDialog(null))
            {
                Type typ = typeof(LexwareDialog);
                BindingFlags privat = BindingFlags.Instance | BindingFlags.NonPublic;
                // The private file fields are set by reflection. The export path points to a file
                // that does not exist, so reading fails.
                typ.GetField("m_strLexwaredatei", privat).SetValue(dialog, Globals.strDatenDir + "\\fehlt.txt");
                typ.GetField("m_strImportdatei", privat).SetValue(dialog, Globals.strDatenDir + "\\import.txt");
                object[] klick = { dialog, EventArgs.Empty };

                // MitMeldung closes the error box btn_Start_Click opens and returns its title.
                Assert.Equal("Fehler beim Einlesen der Daten", Umgebung.MitMeldung(() => typ.GetMethod("btn_Start_Click", privat).Invoke(dialog, klick)));
                // A later radio-button change must run without throwing after the failed start.
                typ.GetMethod("rb_LODAS_CheckedChanged", privat).Invoke(dialog, klick);
            }
        }

        [Fact]
        public void EingabenWerdenGeprueft()
        {
            Umgebung.Init(true, true);
            var plausi = new Plausibilitaetspruefung(Umgebung.NeuesLog());

            // Four and seven digits are accepted. Three digits, a letter or eleven digits are
            // rejected.
            Assert.True(plausi.BeraternummerOK("1000"));
            Assert.True(plausi.BeraternummerOK("9999999"));
            Assert.False(plausi.BeraternummerOK("999"));
            Assert.False(plausi.BeraternummerOK("12a45"));
            Assert.False(plausi.BeraternummerOK("12345678901"));
            // "0" is accepted, while "100000", an empty string and eleven digits are rejected.
            Assert.True(plausi.MandantennummerOK("0"));
            Assert.False(plausi.MandantennummerOK("100000"));
            Assert.False(plausi.MandantennummerOK(""));
            Assert.False(plausi.MandantennummerOK("12345678901"));

            // The check returns a message text, and "Format korrekt" marks a valid MM/JJJJ value.
            Assert.Equal("Format korrekt", plausi.DatumErsteAbrechnungOK("07/2016"));
            Assert.Equal("Der Datumswert muss zwischen 1 (Januar) und 12 (Dezember) liegen", plausi.DatumErsteAbrechnungOK("13/2016"));
            Assert.Equal("Das Jahr für die erste Abrechnung ist nicht sinnvoll", plausi.DatumErsteAbrechnungOK("07/1899"));
            Assert.Equal("Vervollständigen Sie die Datumsangabe", plausi.DatumErsteAbrechnungOK("07/20"));
            Assert.Equal("Das Format des Datums ist nicht korrekt (MM/JJJJ)", plausi.DatumErsteAbrechnungOK("0x/2016"));

            DateTime keinDatum = new DateTime(9999, 12, 1);
            // LODAS needs no first billing date, but LuG does. A name without .txt, a .csv export
            // or a negative advisor number blocks the start.
            Assert.True(plausi.StartFreigabe("LODAS", keinDatum, "a.txt", "b.txt", 1, 12345));
            Assert.False(plausi.StartFreigabe("LuG", keinDatum, "a.txt", "b.txt", 1, 12345));
            Assert.True(plausi.StartFreigabe("LuG", new DateTime(2016, 7, 1), "a.txt", "b.txt", 1, 12345));
            Assert.False(plausi.StartFreigabe("LODAS", keinDatum, "falsch", "b.txt", 1, 12345));
            Assert.False(plausi.StartFreigabe("LODAS", keinDatum, "a.txt", "b.txt", 1, -1000));
            Assert.False(plausi.StartFreigabe("LODAS", keinDatum, "a.csv", "b.txt", 1, 12345));
        }

        [Fact]
        public void AlvoLiaLiestDenAppEnvAbschnitt()
        {
            Umgebung.Init(true, false);

            // The component id, version and data category match the P0000046 entry Init writes
            // into the registry.
            var konfiguration = new AlvoLia.ConfigDbService(Umgebung.WorkItem).BuildConfigData("P0000046", "1.0", "Data");

            Assert.Equal("C:\\Lexware", konfiguration.AdditionalInfo.GetKey("Export").AllStringValues["Ordner"]);
            Assert.Equal("9.9", konfiguration.CompVersion);
        }
    }
}
