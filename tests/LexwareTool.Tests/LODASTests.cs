/*
 * Runs the shared sample export through the full LODAS conversion and checks the import file line
 * by line, plus the default-value notes in the user log. Umgebung.Init registers both payroll
 * programs first, and Umgebung.Konvertiere performs the read, process and write steps.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using LexwareTool;
using Xunit;

namespace LexwareTool.Tests
{
    public class LODASTests
    {
        [Fact]
        public void ExportWirdZurLODASImportdatei()
        {
            Umgebung.Init(true, true);

            // This is the same value StartTests calls keinDatum, which StartFreigabe accepts for
            // LODAS, so no real first billing month is given here.
            string[] zeilen = Umgebung.Konvertiere("LODAS", Umgebung.Export, new DateTime(9999, 12, 1));

            // The first nine lines form the [Allgemein] header with advisor 12345 and client 1,
            // the values Konvertiere passes to Datenverarbeitung.
            Assert.Equal(new[] { "[Allgemein]", "Ziel=LODAS", "Version_SST=1.0", "BeraterNr=12345", "MandantenNr=1",
                "Datumsformat=TT/MM/JJJJ", "Feldtrennzeichen=;", "Zahlenkomma=,", "[Satzbeschreibung]" }, zeilen.Take(9));
            Assert.Equal("1;u_lod_psd_mitarbeiter;pnr#psd;duevo_familienname#psd;duevo_vorname#psd;adresse_strassenname#psd;adresse_hausnummer#psd;adresse_plz#psd;adresse_ort#psd;geburtsdatum_ttmmjj#psd;geschlecht#psd;staatsangehoerigkeit#psd;", zeilen[9]);
            Assert.Equal("6;u_lod_psd_ma_bank;pnr#psd;ma_iban#psd;ma_bic#psd;", zeilen[14]);
            Assert.Equal("[Stammdaten]", zeilen[15]);
            // This traces employee P-1001. The prefix is dropped to give 1001, "Max" and "Josef"
            // are joined, and "Musterstraße 12" splits into street and number. The empty
            // Ersteintritt takes the entry date 01/04/2010. Hours are 8 × 5 = 40, and the
            // remaining leave is 30 − 12 = 18. The IBAN loses its spaces, and 1002's postcode 1067
            // is padded to 01067.
            Assert.Equal(new[] {
                "1;1001;Mustermann;Max Josef;Musterstraße;12;80331;München;01/02/1980;m;000;",
                "2;1001;01/04/2010;01/04/2010;",
                "3;1001;1;rk;1,0;",
                "4;1001;AOK Bayern;1;1;1;1;",
                "5;1001;40;30;18;",
                "6;1001;DE12345678901234567890;GENODEF1M01;",
                "1;1002;Müller;Jürgen;Hauptstr.;5a;01067;Dresden;15/07/1975;m;000;" }, zeilen.Skip(16).Take(7));
            Assert.Equal(new[] {
                "1;1003;Schmidt;Anna;;;;;03/11/1990;w;000;",
                "2;1003;01/07/2016;01/07/2016;",
                "3;1003;1;--;0;",
                "4;1003;;1;1;1;1;",
                "5;1003;0;;0;",
                "6;1003;;;" }, zeilen.Skip(28));
            string benutzerLog = Umgebung.BenutzerLog();
            // Line breaks are normalised so the check passes whatever Environment.NewLine is. The
            // affected personnel number follows on its own line.
            Assert.Contains("Im Feld 'Konfession' wurde ein Standardwert gesetzt. Überprüfen Sie den Wert für folgende Personalnummer(n): \r\n1003", benutzerLog.Replace(Environment.NewLine, "\r\n"));
            Assert.Contains("Im Feld 'Staatsangehörigkeit' wurde ein Standardwert gesetzt.", benutzerLog);
        }
    }
}
