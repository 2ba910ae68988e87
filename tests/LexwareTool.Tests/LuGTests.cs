/*
 * Covers the LuG path. The full export is turned into an LuG import file, the intermediate XML
 * data file is built directly through XMLVerarbeitung, and a theory checks how the interface
 * version is derived from the registered STIM-Schnittstelle value. Each test calls Umgebung.Init
 * with a fresh registry, and the XML test repeats the same version preparation as Konvertiere
 * before building the template.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using LexwareTool;
using Xunit;

namespace LexwareTool.Tests
{
    public class LuGTests
    {
        [Fact]
        public void ExportWirdZurLuGImportdatei()
        {
            Umgebung.Init(true, true);

            // 1 July 2016 shows up as ErsterAbzurechnenderMonat=07/2016 in both the header and the
            // Beschaeftigung records.
            string[] zeilen = Umgebung.Konvertiere("LuG", Umgebung.Export, new DateTime(2016, 7, 1));

            // Version_SST 24.0 is Init's default interface version. Unlike LODAS, every record
            // carries the client number, the street stays whole, gender is upper case and the
            // confession is "RK".
            Assert.Equal(new[] { "[Allgemein]", "Ziel=LuG", "Version_SST=24.0", "BeraterNr=12345", "MandantenNr=1", "Datumsformat=TT/MM/JJJJ",
                "Feldtrennzeichen=;", "Zahlenkomma=,", "ErsterAbzurechnenderMonat=07/2016", "[Satzbeschreibung]",
                "1;Persoenliche_Daten;Personalnummer;Mandantennummer;Familienname;Vorname;Strasse;PLZ;Ort;Geburtsdatum;Geschlecht;Staatsangehoerigkeit;",
                "2;Beschaeftigung;Personalnummer;Mandantennummer;Eintrittsdatum;Ersteintritt;ErsterAbzurechnenderMonat;Wochenarbeitszeit;Urlaubsanspruch;Resturlaub;",
                "3;Steuer;Personalnummer;Mandantennummer;Steuerklasse.Gueltig_ab;Steuerklasse.Steuerklasse;Konfession;Kinderfreibetrag;",
                "4;Sozialversicherung;Personalnummer;Mandantennummer;Krankenkasse;BGR_KV;BGR_RV;BGR_AV;BGR_PV;",
                "5;Bank;Personalnummer;Mandantennummer;IBAN;BIC;",
                "[Stammdaten]",
                "1;1001;1;Mustermann;Max Josef;Musterstraße 12;80331;München;01/02/1980;M;000;",
                "2;1001;1;01/04/2010;01/04/2010;07/2016;40;30;18;",
                "3;1001;1;07/2016;1;RK;1,0;",
                "4;1001;1;AOK Bayern;1;1;1;1;",
                "5;1001;1;DE12345678901234567890;GENODEF1M01;" }, zeilen.Take(21));
            Assert.Equal(new[] {
                "1;1003;1;Schmidt;Anna;;;;03/11/1990;W;000;",
                "2;1003;1;01/07/2016;01/07/2016;07/2016;0;;0;",
                "3;1003;1;;;;;",
                "4;1003;1;;;;;;",
                "5;1003;1;;;" }, zeilen.Skip(26));
            Assert.Contains("Im Feld 'Persoenliche_Daten|Staatsangehoerigkeit' wurde ein Standardwert gesetzt.", Umgebung.BenutzerLog());
        }

        [Fact]
        public void XmlDatenFuellenFeldgruppenUndGueltigAbNurBeiWerten()
        {
            // Only LuG is registered here.
            Umgebung.Init(false, true);
            Logging log = Umgebung.NeuesLog();
            // This is the same preparation order Konvertiere uses, so the versions and the LuG
            // check are in place before XMLVerarbeitung runs.
            Globals.strInstallierteSoftware = Globals.LohnProg;
            Globals.ProgrammVersionen = new LexwareTool.Version(log);
            new Plausibilitaetspruefung(log).pruefeLuGVersion("LuG");
            var xml = new XMLVerarbeitung(log);
            // TrimEnd drops the final CRLF so no empty row is added. The header row stays in the
            // list as the first entry.
            ArrayList daten = new ArrayList(Umgebung.Export.TrimEnd().Split(new[] { "\r\n" }, StringSplitOptions.None).Select(z => z.Split(';')).ToList());

            Assert.True(xml.erstelleXMLTemplate());
            Assert.True(xml.erstellenXMLDatei(daten, 1, new DateTime(2016, 7, 1), "LuG"));

            XElement tree = XElement.Load(Globals.strDatenDir + "\\xmldaten.xml");
            // This finds the data element whose metadaten/bezeichnungLuG equals the name. First
            // throws if none matches.
            Func<string, XElement> satz = name => tree.Elements().First(d => d.Element("metadaten").Element("bezeichnungLuG").Value == name);
            foreach (string feld in new[] { "Wochenarbeitszeit", "BGR_KV", "Resturlaub", "ErsterAbzurechnenderMonat" })
            {
                // There is one inhalt per employee. 1003's empty values still get an entry for
                // these fields.
                Assert.Equal(3, satz(feld).Elements("inhalt").Count());
            }
            // Only data sets 1 and 2 get a Gueltig_ab, because 1003 has no tax class. The ids are
            // compared as sorted strings.
            Assert.Equal(new[] { "1", "2" }, satz("Gueltig_ab").Elements("inhalt").Select(i => i.Attribute("datensatzid").Value).OrderBy(id => id));
            // Data set 1's Gueltig_ab is the first billing month 07/2016.
            Assert.Equal("07/2016", Datentransformation.getWert(satz("Gueltig_ab"), 1));
        }

        /// <summary>
        /// A registered version below 23.0 is raised to 23.0, while 23.0 and above pass through
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("22.5", "23.0")]
        [InlineData("23.0", "23.0")]
        [InlineData("24.1", "24.1")]
        public void SchnittstellenversionHatEineUntergrenze(string registriert, string erwartet)
        {
            Umgebung.Init(false, true, registriert);

            Assert.Equal(erwartet, new XMLVerarbeitung(Umgebung.NeuesLog()).ErmittleSchnittstellenversionsnummer("LuG"));
        }
    }
}
