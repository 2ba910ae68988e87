/*
 * Exercises Datentransformation directly on small hand-built xmldaten trees, and the export check
 * and a whole LODAS conversion through Plausibilitaetspruefung and Umgebung. Satz builds one
 * datensatz with a single transform step and one inhalt per employee, and Werte reads the values
 * back through getWert. Group membership in every action test rests on each transform's id and
 * text matching the arguments the action receives, and its nummer fixing the order. Each test
 * calls Umgebung.Init before anything else, and Neu does so before reading Globals.strKonfigDir
 * for zuordnung.xml.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using LexwareTool;
using Xunit;

namespace LexwareTool.Tests
{
    public class DatentransformationTests
    {
        // ein Datensatz von xmldaten.xml mit einem Transformationsschritt "id|nummer|typ|wert" und den Werten der Mitarbeiter 1, 2, ...
        private static XElement Satz(string feld, string schritt, params string[] werte)
        {
            // The step string is split into parts 0 to 3, which give id, nummer, typ and text. A
            // fifth part, when present, becomes defaultwert; otherwise it is "0", which the
            // arithmetic test relies on for empty inputs.
            string[] teile = schritt.Split('|');
            // All three field names carry the same text, so messages name the same field whichever
            // name they use. system lists both targets, so a step counts for LODAS and LuG unless
            // a test overwrites it.
            var datensatz = new XElement("datensatz", new XElement("metadaten",
                new XElement("bezeichnungLODAS", new XAttribute("defaultwert", ""), feld),
                new XElement("bezeichnungLuG", feld),
                new XElement("bezeichnungLexware", new XAttribute("ArtDerDaten", "PSD"), feld),
                new XElement("transform", new XAttribute("system", "LODAS,LuG"), new XAttribute("id", teile[0]), new XAttribute("nummer", teile[1]),
                    new XAttribute("typ", teile[2]), new XAttribute("defaultwert", teile.Length > 4 ? teile[4] : "0"), teile[3])));
            // Index i belongs to the employee with datensatzid i + 1. An employee beyond the end
            // of werte gets no inhalt element at all, while an empty string gets an empty one.
            for (int i = 0; i < werte.Length; i++)
            {
                datensatz.Add(new XElement("inhalt", new XAttribute("datensatzid", i + 1), werte[i]));
            }
            return datensatz;
        }

        /// <summary>
        /// Returns one entry per employee from 1 to anzahl, "" where no inhalt exists, so the
        /// asserts do not tell an empty inhalt from a missing one.
        /// </summary>
        private static string[] Werte(XElement datensatz, int anzahl)
        {
            return Enumerable.Range(1, anzahl).Select(ds => Datentransformation.getWert(datensatz, ds)).ToArray();
        }

        private static Datentransformation Neu(int anzahl)
        {
            Umgebung.Init(true, true);
            return new Datentransformation(anzahl, Globals.strKonfigDir + "\\zuordnung.xml", Umgebung.NeuesLog());
        }

        [Fact]
        public void TextaktionenBearbeitenIhreGruppe()
        {
            // Two employees; in each group the second is the edge case: an empty input, a value
            // without a space, a key that is too short, or an empty field.
            Datentransformation odt = Neu(2);
            XElement vorname = Satz("Vorname", "konkat|1|io|Vorname", "Max", "Jürgen");
            XElement zweiterVorname = Satz("2. Vorname", "konkat|2|i|Vorname", "Josef", "");
            XElement geburt = Satz("Geburtsdatum", "ersetzen|1|io|Datum", "01.02.1980", "");
            XElement iban = Satz("IBAN", "ersetzen|1|io|Leerzeichen", "DE12 3456", "DE98 76");
            XElement strasse = Satz("Straße", "split|1|io|Strasse", "Hauptstr. 5a", "Ring");
            XElement hausnummer = Satz("Hausnummer", "split|2|o|Strasse");
            XElement beitragsgruppe = Satz("Beitragsgruppe", "split2|1|i|BGR", "1111", "11");
            // Range(2, 4) gives nummer 2 to 5, so four outputs follow the input at nummer 1, and
            // split_zeichenkette then needs exactly four characters.
            XElement[] bgr = Enumerable.Range(2, 4).Select(n => Satz("BGR" + n, "split2|" + n + "|o|BGR")).ToArray();
            XElement plz = Satz("PLZ", "auffuellen|1|io|5", "1067", "");
            var tree = new XElement("transformationsdaten", vorname, zweiterVorname, geburt, iban, strasse, hausnummer, beitragsgruppe, bgr, plz);

            // Employee 1 gets "Max" + "Josef" = "Max Josef". For employee 2 the empty second name
            // is dropped, leaving "Jürgen" with no trailing space. Only vorname has typ o, so
            // zweiterVorname keeps "Josef".
            odt.konkat("Vorname", tree);
            odt.ersetzen("Datum", tree);
            // Applying the Datum mapping twice must give the same 01/02/1980 as applying it once.
            odt.ersetzen("Datum", tree);
            odt.ersetzen("Leerzeichen", tree);
            // "Hauptstr. 5a" splits at its last space into "Hauptstr." and "5a". "Ring" has no
            // space, so only a warning is logged: strasse keeps "Ring" and hausnummer gets no
            // inhalt.
            odt.split("Strasse", tree);
            // "1111" has four characters for four outputs, so each BGR field gets "1". "11" has
            // two, so nothing is written for employee 2.
            odt.split_zeichenkette("BGR", tree);
            // "5" is both the group's text and the target length, so "1067" becomes "01067". The
            // empty value of employee 2 is skipped rather than padded to "00000".
            odt.zeichenAuffuellen("5", tree);

            Assert.Equal(new[] { "Max Josef", "Jürgen" }, Werte(vorname, 2));
            Assert.Equal(new[] { "Josef", "" }, Werte(zweiterVorname, 2));
            Assert.Equal(new[] { "01/02/1980", "" }, Werte(geburt, 2));
            Assert.Equal(new[] { "DE123456", "DE9876" }, Werte(iban, 2));
            Assert.Equal(new[] { "Hauptstr.", "Ring" }, Werte(strasse, 2));
            Assert.Equal(new[] { "5a", "" }, Werte(hausnummer, 2));
            Assert.All(bgr, b => Assert.Equal(new[] { "1", "" }, Werte(b, 2)));
            Assert.Equal(new[] { "01067", "" }, Werte(plz, 2));
        }

        [Fact]
        public void RechenaktionenSetzenLeereWerteAufIhrenDefaultwert()
        {
            // Three employees: full values, all values empty, and a value that is not a number.
            Datentransformation odt = Neu(3);
            XElement stunden = Satz("Stunden", "multipliziere|1|i|Woche|0", "7,5", "", "acht");
            XElement tage = Satz("Tage", "multipliziere|2|i|Woche|5", "4", "", "5");
            XElement woche = Satz("Wochenarbeitszeit", "multipliziere|3|o|Woche");
            XElement anspruch = Satz("Urlaubsanspruch", "subtrahieren|1|i|Rest", "30", "28", "");
            XElement genommen = Satz("Urlaub genommen", "subtrahieren|2|i|Rest", "12,5", "", "");
            XElement rest = Satz("Resturlaub", "subtrahieren|3|o|Rest");
            var tree = new XElement("transformationsdaten", stunden, tage, woche, anspruch, genommen, rest);

            // Employee 1: 7,5 × 4 = 30,0, which the format 0.## writes as "30". Employee 2 has
            // both inputs empty, so the defaults give 0 × 5 = 0. Employee 3's "acht" does not
            // parse in de-DE, which stops the group and leaves Wochenarbeitszeit without a value.
            odt.arithmetischeOperation("Woche", tree, "multipliziere", "LODAS");
            // Subtraction runs in nummer order. That gives 30 − 12,5 = 17,5, then 28 − 0 = 28 with
            // the empty value taken as default 0, and 0 − 0 = 0 when both are empty.
            odt.arithmetischeOperation("Rest", tree, "subtrahieren", "LODAS");

            Assert.Equal(new[] { "30", "0", "" }, Werte(woche, 3));
            Assert.Equal(new[] { "17,5", "28", "0" }, Werte(rest, 3));
        }

        [Fact]
        public void TransformierenFuelltNurLeereFelderDerZielsoftware()
        {
            Datentransformation odt = Neu(2);
            XElement eintritt = Satz("Eintrittsdatum", "transform|1|i|1", "01/04/2010", "01/01/2015");
            XElement ersteintritt = Satz("Ersteintritt", "transform|2|o|1", "", "01/06/2012");
            XElement nurLuG = Satz("NurLuG", "transform|3|o|1", "", "");
            // Limiting the third output to LuG makes it drop out of the group when transformieren
            // filters by LODAS.
            nurLuG.Element("metadaten").Element("transform").SetAttributeValue("system", "LuG");
            var tree = new XElement("transformationsdaten", eintritt, ersteintritt, nurLuG);

            // "LuG" split on commas gives only "LuG", so the check for LODAS fails.
            Assert.False(odt.datensatzRelevant(nurLuG.Element("metadaten").Element("transform"), "LODAS"));
            // Employee 1's empty Ersteintritt takes "01/04/2010". Employee 2 keeps "01/06/2012",
            // because only empty outputs are filled. The second call finds nothing empty left and
            // changes nothing.
            odt.transformieren("1", tree, "LODAS");
            odt.transformieren("1", tree, "LODAS");

            Assert.Equal(new[] { "01/04/2010", "01/06/2012" }, Werte(ersteintritt, 2));
            Assert.Equal(new[] { "", "" }, Werte(nurLuG, 2));
        }

        [Fact]
        public void MandantenstammdatenErhaltenDenStandardwert()
        {
            Datentransformation odt = Neu(3);
            // The step with an empty id exists only because Satz needs one;
            // bereinigeMandantenstammdaten never reads transform. Employee 2's " " is empty after
            // Trim and employee 3 has no inhalt, so both end up with "000".
            XElement staat = Satz("Staatsangehörigkeit", "|1|i|", "276", " ");
            staat.Element("metadaten").Element("bezeichnungLexware").SetAttributeValue("standardwert", "000");

            odt.bereinigeMandantenstammdaten(staat);

            Assert.Equal(new[] { "276", "000", "000" }, Werte(staat, 3));
        }

        [Fact]
        public void EineFehlerhafteExportdateiWirdKorrigiertEineFremdeAbgelehnt()
        {
            Umgebung.Init(true, false);
            var plausi = new Plausibilitaetspruefung(Umgebung.NeuesLog());
            string export = Globals.strDatenDir + "\\export.txt";
            // The header names four columns, but the rows carry three, and the first personnel
            // number is quoted. Writing and reading with the same Encoding.Default lets Müller and
            // Jürgen compare equal after the round trip.
            File.WriteAllText(export, "Personalnr.;Name;Vorname;Ort\r\n\"1001\";Müller;Jürgen\r\n1002;Schmidt;Anna\r\n", Encoding.Default);
            string fremd = Globals.strDatenDir + "\\brief.txt";
            File.WriteAllText(fremd, "Sehr geehrte Damen und Herren,\r\nanbei die Unterlagen.\r\n", Encoding.Default);

            // Eine fehlgeschlagene Korrektur gibt korrektur.txt für die nächste frei.
            Assert.False(plausi.korrigiereExportdatei(Globals.strDatenDir + "\\fehlt.txt"));

            // With null as the import path, a valid export yields the request for a save location.
            // The file is rewritten with the quotes removed and a trailing empty field added to
            // each row.
            Assert.Equal("Legen Sie einen Speicherort für die Importdatei fest", plausi.ExportDateiAuswahl(null, export));
            Assert.Equal(new[] { "Personalnr.;Name;Vorname;Ort", "1001;Müller;Jürgen;", "1002;Schmidt;Anna;" }, File.ReadAllLines(export, Encoding.Default));
            // With an import path given, a file that is not an export yields the invalid-file
            // message instead.
            Assert.Equal("Kein gültige LEXWARE-Datei. Entfernen Sie ggf. leere Zeilen am Ende der LEXWARE-Datei.", plausi.ExportDateiAuswahl("import.txt", fremd));
        }

        [Fact]
        public void DasBenutzerLogFasstDieStandardwerteEinesFeldesZusammen()
        {
            Umgebung.Init(true, false);
            // Clearing both confession values leaves Konfession empty for every employee, so each
            // of them receives a standard value.
            string export = Umgebung.Export.Replace(";römisch-katholisch;", ";;").Replace(";evangelisch;", ";;");

            Umgebung.Konvertiere("LODAS", export, new System.DateTime(9999, 12, 1));

            // Line breaks are removed so the expected sentence matches even if the log splits it
            // across lines.
            string benutzerLog = Umgebung.BenutzerLog().Replace("\r", "").Replace("\n", "");
            // One summary sentence per field lists all affected personnel numbers, rather than one
            // message per employee.
            Assert.Contains("Im Feld 'Konfession' wurde ein Standardwert gesetzt. Überprüfen Sie den Wert für folgende Personalnummer(n): 1001, 1002, 1003", benutzerLog);
            Assert.Contains("Im Feld 'Steuerklasse' wurde ein Standardwert gesetzt. Überprüfen Sie den Wert für folgende Personalnummer(n): 1003*", benutzerLog);
        }
    }
}
