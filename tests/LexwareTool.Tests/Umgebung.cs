/*
 * Test harness shared by all test classes. Init writes a registry XML into a fresh temp folder,
 * loads it into a new WorkItem and initialises the static Globals from it, so every other helper
 * depends on Init having run first. Konvertiere repeats the dialog's preparation and three
 * processing steps against a sample export and returns the written import file. MitMeldung closes
 * the modal message boxes those steps open, so the tests never block on user input.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Datev.ConfigDB.Interfaces.WorkItem;
using Datev.Framework.WorkItemModel;
using LexwareTool;
using Xunit;

// Globals ist statisch: die Tests laufen nacheinander.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LexwareTool.Tests
{
    /// <summary>
    /// Legt für einen Test eine Registrierung in einem eigenen Ordner an und führt die Verarbeitung
    /// so aus, wie der Dialog sie beim Start verbindet.
    /// </summary>
    static class Umgebung
    {
        /// <summary>
        /// Sample export with a header row and three employees. 1001 has a "P-" prefix, a second
        /// first name and no Ersteintritt. 1002 has a four-digit postcode and an Ersteintritt
        /// before its entry date. 1003 is mostly empty, so it triggers the defaults.
        /// </summary>
        public const string Export =
            "Personalnr.;Name;Vorname;2. Vorname;Straße;PLZ;Ort;Geburtsdatum;Geschlecht;Staatsangehörigkeit;Eintrittsdatum;Ersteintritt;Steuerklasse;Konfession;Kinderfreibetrag;Krankenkasse;Beitragsgruppe;IBAN;BIC;Arbeitsstunden täglich;Arbeitstage je Woche;Urlaubsanspruch;Urlaub genommen\r\n" +
            "P-1001;Mustermann;Max;Josef;Musterstraße 12;80331;München;01.02.1980;männlich;000;01.04.2010;;1;römisch-katholisch;1,0;AOK Bayern;1111;DE12 3456 7890 1234 5678 90;GENODEF1M01;8;5;30;12\r\n" +
            "1002;Müller;Jürgen;;Hauptstr. 5a;1067;Dresden;15.07.1975;männlich;000;01.01.2015;01.06.2012;3;evangelisch;2,0;Techniker Krankenkasse;1111;DE98 7654 3210 9876 5432 10;DRESDEFF850;7,5;4;28;0\r\n" +
            "1003;Schmidt;Anna;;;;;03.11.1990;weiblich;;01.07.2016;;;;;;;;;;;;\r\n";

        /// <summary>Initialisiert Globals mit einer Registrierung, die die genannten Lohnprogramme enthält.</summary>
        public static void Init(bool lodas, bool lug, string schnittstelle = "24.0")
        {
            // A new GUID folder per call keeps each test's registry and files apart from earlier
            // runs.
            string ordner = Path.Combine(Path.GetTempPath(), "LexwareToolTest", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            // The Konfig folder next to the test binaries becomes the tool component's configPath.
            string konfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Konfig");
            // The P0000046 entry is always written. The P0000004 entry is added only for lodas,
            // and the P0000000 entry with its STIM-Schnittstelle version only for lug. This is how
            // the StartTests theory gets its LohnProg combinations.
            string registry = "<registry>"
                + "<component id='P0000046' version='1.0' configPath='" + konfig + "' logPath='Log' progPath='.' productVersion='1.0' compVersion='9.9'>"
                + "<dataCategory name='Data' activeDirectory='Daten'/>"
                + "<section name='AppEnv'><key name='Export'><value name='Ordner'>C:\\Lexware</value></key></section></component>"
                + (lodas ? "<component id='P0000004' version='2.0' configPath='.' logPath='Log' progPath='.' productVersion='9.9' compVersion='9.9'><dataCategory name='Data' activeDirectory='Daten'/></component>" : "")
                + (lug ? "<component id='P0000000' version='1.0' configPath='.' logPath='Log' progPath='.' productVersion='9.9' compVersion='9.9'><dataCategory name='Database' activeDirectory='Daten'/>"
                       + "<section name='AppBinary'><key name='STIM-Schnittstelle'><value name='Version'>" + schnittstelle + "</value></key></section></component>" : "")
                + "</registry>";
            File.WriteAllText(Path.Combine(ordner, "registry.xml"), registry);
            // The registry file must exist before AddConfigDB reads it, and Globals.Init then
            // takes its directories and programs from this new WorkItem.
            WorkItem = new WorkItem();
            WorkItem.AddConfigDB(Path.Combine(ordner, "registry.xml"));
            Globals.Init(WorkItem);
        }

        public static WorkItem WorkItem { get; private set; }

        public static Logging NeuesLog()
        {
            // Both paths come from Globals, so Init must have run before this is called.
            return new Logging(Globals.strLogDir + "\\logdateiTechnisch.txt", Globals.strDatenDir + "\\logdateiBenutzer.txt");
        }

        /// <summary>
        /// Liest die Exportdatei ein, verarbeitet sie und schreibt die Importdatei wie btn_Start_Click;
        /// das Meldungsfenster von DatenSchreiben wird von außen geschlossen. Gibt die Zeilen der Importdatei zurück.
        /// </summary>
        public static string[] Konvertiere(string software, string export, DateTime ersteAbrechnung)
        {
            Logging log = NeuesLog();
            // The order matters. Installed software and versions must be set before
            // pruefeLuGVersion, and the software is set before the field mapping is built.
            Globals.strInstallierteSoftware = Globals.LohnProg;
            Globals.ProgrammVersionen = new LexwareTool.Version(log);
            new Plausibilitaetspruefung(log).pruefeLuGVersion(software);
            log.setSoftware(software);
            log.erstelleDatensatzFeldbezeichnungZuordnung();

            string exportDatei = Globals.strDatenDir + "\\export.txt";
            string importDatei = Globals.strDatenDir + "\\import.txt";
            // The file is written with Encoding.Default and read back the same way, so umlauts
            // match in the asserts.
            File.WriteAllText(exportDatei, export, Encoding.Default);
            var verarbeitung = new Datenverarbeitung(software, ersteAbrechnung, exportDatei, importDatei, 1, 12345, log);

            // The processing steps report progress to a bar and label, which live on a form that
            // is never shown.
            using (var form = new Form())
            {
                var bar = new ProgressBar { Maximum = 1000, Step = 1 };
                var label = new Label();
                form.Controls.Add(bar);
                form.Controls.Add(label);
                Assert.Equal("korrekt", verarbeitung.DatenEinlesen(bar, label));
                Assert.Equal("korrekt", verarbeitung.DatenVerarbeiten(bar, label));
                // DatenSchreiben opens a success box, and MitMeldung closes it so the call
                // returns.
                Assert.Equal("Importdatei erfolgreich erstellt", MitMeldung(() => Assert.Equal("korrekt", verarbeitung.DatenSchreiben(bar, label))));
            }
            // The log is written and closed before BenutzerLog reads the user log file.
            log.schreibeLogEintrag();
            log.Close();
            Assert.Contains("3 Mitarbeiter des Mandanten 1 wurde(n) aus LEXWARE in die " + software + "-Importdatei übernommen", BenutzerLog());
            return File.ReadAllLines(importDatei, Encoding.Default);
        }

        /// <summary>Führt die Aktion aus, schließt das Meldungsfenster, das sie öffnet, und gibt dessen Titel zurück.</summary>
        public static string MitMeldung(Action aktion)
        {
            string meldung = null;
            // A Windows Forms timer ticks through the message loop, which the modal box runs while
            // aktion is blocked. That is what lets the tick close it.
            using (var timer = new Timer { Interval = 300 })
            {
                timer.Tick += (s, e) =>
                {
                    // Each tick closes every open modal form, and the last title seen wins. If
                    // aktion opens no box, null is returned.
                    foreach (Form offen in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        meldung = offen.Text;
                        offen.Close();
                    }
                };
                timer.Start();
                aktion();
            }
            return meldung;
        }

        public static string BenutzerLog()
        {
            // Throws if the user log was never created, for example when no log was closed in this
            // test.
            return File.ReadAllText(Globals.strDatenDir + "\\logdateiBenutzer.txt");
        }
    }
}
