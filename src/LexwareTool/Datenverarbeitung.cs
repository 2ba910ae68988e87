/*
 * Turns a semicolon-separated export file into an import file for a chosen target payroll program.
 * It does this in three calls that pass their data to each other through the instance fields.
 * DatenEinlesen counts the export's lines and stores each line split into fields. DatenVerarbeiten
 * hands those rows to XMLVerarbeitung, which builds and checks a template and a data XML file,
 * transforms them and builds the target lines. DatenSchreiben writes those lines out and reports
 * the employee count. Each call logs its steps, moves the given progress bar and label, and
 * returns "korrekt" on success or a German error message otherwise, so the calls must run in that
 * order.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace LexwareTool
{
    /// <summary>
    /// Holds the run's settings from the constructor, plus the rows and result text that pass from
    /// one public call to the next; no method resets these fields.
    /// </summary>
    internal class Datenverarbeitung
    {
        #region privateAttribute

        /// <summary>
        /// Result text of the latest public call: "korrekt" on success, otherwise the message for
        /// the stage that failed; each call overwrites it and returns it.
        /// </summary>
        private string m_strMeldung;
        /// <summary>
        /// Number of lines in the export, counted in DatenEinlesen; DatenSchreiben reports one less
        /// as the employee count, so an 11-line file is reported as 10 employees.
        /// </summary>
        private int m_iZeilenzaehler;
        private string m_strSoftware;
        private DateTime m_DatumErsteAbrechnung;
        private string m_strLexwareDatei;
        private string m_strImportdatei;
        private int m_intMandantennummer;
        private int m_intBeraternummer;
        private Logging logTechnisch;
        /// <summary>
        /// Lines of the target file returned by konstruiereZieldatei; it is set only in
        /// DatenVerarbeiten and stays null until that call reaches construction.
        /// </summary>
        private ArrayList m_alZieldaten;
        /// <summary>
        /// One string array per export line, in file order, filled by DatenEinlesen and passed
        /// unchanged to erstellenXMLDatei.
        /// </summary>
        private ArrayList m_alLexwareDaten = new ArrayList();
        #endregion privateAttribute

        #region KonstruktorDatenverarbeitung

        /// <summary>
        /// Konstruktor der Klasse Datenverarbeitung
        /// </summary>
        /// <param name="strSoftware">Zielsoftware</param>
        /// <param name="DatumErsteAbrechnung"></param>
        /// <param name="strLexwareDatei"></param>
        /// <param name="strImportdatei"></param>
        /// <param name="intMandantennummer"></param>
        /// <param name="intBeraternummer"></param>
        /// <param name="logTechnisch"></param>
        public Datenverarbeitung(
            string strSoftware,
            DateTime DatumErsteAbrechnung,
            string strLexwareDatei,
            string strImportdatei,
            int intMandantennummer,
            int intBeraternummer,
            Logging logTechnisch
            )
        {
            // Only stores the arguments; no path is checked or opened here, so a bad path first
            // shows up as an error message from DatenEinlesen or DatenSchreiben.
            this.m_strSoftware = strSoftware;
            this.m_DatumErsteAbrechnung = DatumErsteAbrechnung;
            this.m_strLexwareDatei = strLexwareDatei;
            this.m_strImportdatei = strImportdatei;
            this.m_intBeraternummer = intBeraternummer;
            this.m_intMandantennummer = intMandantennummer;
            this.logTechnisch = logTechnisch;
        }

        #endregion KonstruktorDatenverarbeitung

        #region Methoden

        #region PublicMethodDatenVerarbeiten

        /// <summary>
        /// fuehrt die Verarbeitung der Daten durch
        /// </summary>
        /// <param name="progressBar"></param>
        /// <param name="lblProgressBezeichnung"></param>
        /// <returns></returns>
        public string DatenVerarbeiten(ProgressBar progressBar, Label lblProgressBezeichnung)
        {
            // Runs first, before the version line is logged and before any XML step, with the
            // target software name given to the constructor.
            Globals.ProgrammVersionen.setRelevanteSoftware(this.m_strSoftware);
            // One XMLVerarbeitung instance serves every stage below and is given the same
            // technical log as this class.
            XMLVerarbeitung xmlVerarbeitung = new XMLVerarbeitung(this.logTechnisch);

            //Header wegen der lesbaren oberflaeche in den ganz kleinen Font Size 4
            this.logTechnisch.erstelleHinweismeldung(
                0, null, "Textzeile",
                "Beraternummer:          \t" + this.m_intBeraternummer, System.DateTime.Now, "B", 4);
            this.logTechnisch.erstelleHinweismeldung(
                0, null,
                "Textzeile",
                "Mandantennummer:        \t" + this.m_intMandantennummer, System.DateTime.Now, "B", 4);
            this.logTechnisch.erstelleHinweismeldung(
                0, null,
                "Textzeile", "Datum:                     \t" + System.DateTime.Now.ToString("d"), System.DateTime.Now, "B", 4);
            // Only the folder of the import file is logged, not its name; FileInfo does not need
            // the file to exist yet.
            this.logTechnisch.erstelleHinweismeldung(
                0, null,
                "Textzeile", "Speicherort Importdatei:\t" + new FileInfo(m_strImportdatei).DirectoryName, System.DateTime.Now, "B", 4);
            this.logTechnisch.erstelleHinweismeldung(
                0, null,
                "Textzeile", m_strSoftware + "-Version:             \t" + Globals.ProgrammVersionen.MainVersion, System.DateTime.Now, "B", 4);
            this.logTechnisch.erstelleHinweismeldung(0,
                null,
                "Textzeile",
                "Die Datenübernahme wurde mit der Version " + Globals.strProgrammVersion + " des Programmes Datenimport Lohn durchgeführt",
                System.DateTime.Now,
                "B", 4);
            this.logTechnisch.erstelleHinweismeldung(
                0, null, "Information", "Beginn der DatenVerarbeitung", System.DateTime.Now, "T", 1);

            //Zeitpunkt XML Datei erstellen und validieren
            lblProgressBezeichnung.Text = "Daten werden verarbeitet..."
                + "Validieren der Datei xmltemplate.xml";
            // Refresh repaints the label's parent at once, so the new text is visible before the
            // blocking template step starts.
            lblProgressBezeichnung.Parent.Refresh();

            // Each stage runs only when the one before it returned true. The first false sets
            // m_strMeldung for that stage and skips the rest, so the bar stays where the failing
            // stage left it. A false from the template step is reported as a version of the user's
            // payroll program that is not supported.
            if (xmlVerarbeitung.erstelleXMLTemplate())
            {
                // Both XML files are checked by the same method, each under Globals.strDatenDir
                // joined with a backslash.
                if (xmlVerarbeitung.validierenXMLDokument(Globals.strDatenDir + "\\xmltemplate.xml"))
                {
                    ProgressBarSchritt(
                        2,
                        progressBar,
                        lblProgressBezeichnung,
                        "Daten werden verarbeitet..."
                        + "Erstellen der Datei xmldaten.xml");
                    // Uses the rows gathered by DatenEinlesen; if that call has not run, the list
                    // is empty and the XML is built from no rows.
                    if (xmlVerarbeitung.erstellenXMLDatei(
                        m_alLexwareDaten,
                        m_intMandantennummer,
                        m_DatumErsteAbrechnung,
                        m_strSoftware))
                    {
                        // The largest fixed step, taken once the data XML has been written.
                        ProgressBarSchritt(
                            110,
                            progressBar,
                            lblProgressBezeichnung,
                            "Daten werden verarbeitet..."
                            + "Validieren der Datei xmldaten.xml");

                        if (xmlVerarbeitung.validierenXMLDokument(Globals.strDatenDir + "\\xmldaten.xml"))
                        {
                            ProgressBarSchritt(
                                4,
                                progressBar,
                                lblProgressBezeichnung,
                                "Daten werden verarbeitet..."
                                + "Datentransformation wird durchgeführt");

                            // The transformation receives the bar and label and moves them itself,
                            // by an amount not fixed in this method.
                            if (
                                xmlVerarbeitung.fachlicheDatentransformation(
                                m_strSoftware,
                                progressBar,
                                lblProgressBezeichnung))
                            {
                                // The width is computed so the bar lands on exactly 997 whatever
                                // the transformation added: at Value 640 the step is 357, and at
                                // 1000 it is -3, which moves the bar back.
                                ProgressBarSchritt(
                                    997 - progressBar.Value,
                                    progressBar,
                                    lblProgressBezeichnung,
                                    "Daten werden verarbeitet..."
                                    + "Konstruktion der Zieldatei");
                                m_alZieldaten = xmlVerarbeitung.konstruiereZieldatei(
                                    m_strSoftware,
                                    m_intMandantennummer,
                                    m_intBeraternummer,
                                    m_DatumErsteAbrechnung);
                                // Failure of construction shows as a null result, not an
                                // exception; m_alZieldaten then stays null, and DatenSchreiben
                                // would meet it in that state.
                                if (m_alZieldaten == null)
                                {
                                    this.m_strMeldung = "Die Zieldatei konnte nicht erfolgreich erstellt werden";
                                }
                                else
                                {
                                    ProgressBarSchritt(
                                        6,
                                        progressBar,
                                        lblProgressBezeichnung,
                                        "Daten werden verarbeitet..."
                                        + "Konstruktion der Zieldatei erfolgreich");

                                    // "korrekt" is set only here, after every stage has succeeded.
                                    this.m_strMeldung = "korrekt";
                                    this.logTechnisch.erstelleHinweismeldung(
                                        0, null, "Information", "Die DatenVerarbeitung war erfolgreich", System.DateTime.Now, "T", 1);
                                }
                            }
                            else
                            {
                                this.m_strMeldung = "Bei der Datenaufbereitung trat ein Fehler auf";
                            }
                        }
                        else
                        {
                            this.m_strMeldung = "Die Daten konnten nicht korrekt umgesetzt werden.";
                        }
                    }
                    else
                    {
                        this.m_strMeldung = "Die Daten konnten nicht korrekt umgesetzt werden.";
                    }
                }
                else
                {
                    this.m_strMeldung = "Die Daten konnten nicht korrekt umgesetzt werden.";
                }
            }
            else
            {
                this.m_strMeldung = "Die aktuelle Version von Datenimport Lohn (System Lexware) unterstützt Ihre Version des Lohnabrechnungsprogrammes nicht. Installieren Sie eine neue Version von Datenimport Lohn (System Lexware).";
            }
            // Callers compare against "korrekt"; any other text is a message meant for the user.
            return m_strMeldung;
        }

        #endregion PublicMethodDatenVerarbeiten

        #region PublicMethodDatenSchreiben

        /// <summary>
        /// schreibt die Zieldaten in eine Datei
        /// </summary>
        /// <param name="progressBar"></param>
        /// <param name="lblProgressBezeichnung"></param>
        /// <returns></returns>
        public string DatenSchreiben(ProgressBar progressBar, Label lblProgressBezeichnung)
        {
            // Depends on m_alZieldaten from a successful DatenVerarbeiten and on m_iZeilenzaehler
            // from DatenEinlesen.
            this.logTechnisch.erstelleHinweismeldung(
                0, null, "Information", "Beginn der Erstellung der Zieldatei", System.DateTime.Now, "T", 1);
            lblProgressBezeichnung.Text = "Daten werden in die Importdatei geschrieben...";
            lblProgressBezeichnung.Parent.Refresh();

            // Earlier ProgressBarSchritt calls leave Step at their last width (6 after a
            // successful run), so it is set again for the single PerformStep at the end.
            progressBar.Step = 3;
            StreamWriter writeImportdatei = null;
            try
            {
                // Passing false overwrites any existing file instead of appending;
                // Encoding.Default is the system ANSI code page, the same encoding used to read
                // the export.
                writeImportdatei =
                    new StreamWriter(
                    m_strImportdatei,
                    false,
                    Encoding.Default);
                for (int i = 0; i < m_alZieldaten.Count; i++)
                {
                    // Null entries are skipped without writing a blank line; every other entry's
                    // ToString becomes exactly one line.
                    if (m_alZieldaten[i] != null)
                    {
                        writeImportdatei.WriteLine(m_alZieldaten[i].ToString());
                    }
                }
                writeImportdatei.Flush();
                writeImportdatei.Close();
                this.m_strMeldung = "korrekt";
                // The message is shown only after the file is flushed and closed; the count is the
                // export's line count minus one, for example 11 lines give 10 employees.
                MessageBox.Show(
                    "Es wurde(n) insgesamt "
                    + (m_iZeilenzaehler - 1) + " Mitarbeiter des Mandanten "
                    + m_intMandantennummer + " aus der LEXWARE-Exportdatei in die "
                    + m_strSoftware + "-Importdatei geschrieben",
                    "Importdatei erfolgreich erstellt",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1);
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Information", "Die Daten wurden erfolgreich in die Import Datei geschrieben", System.DateTime.Now, "T", 1);
                this.logTechnisch.erstelleHinweismeldung(
                    0, null,
                    "Textzeile", "*********************************************************************************************************************************",
                    System.DateTime.Now, "B", 4);
                this.logTechnisch.erstelleHinweismeldung(
                    0, null,
                    "Textzeile",
                    (m_iZeilenzaehler - 1) + " Mitarbeiter des Mandanten "
                    + m_intMandantennummer + " wurde(n) aus LEXWARE in die "
                    + m_strSoftware + "-Importdatei übernommen",
                    System.DateTime.Now, "B", 4);
                this.logTechnisch.erstelleHinweismeldung(
                    0, null,
                    "Textzeile", "*********************************************************************************************************************************",
                    System.DateTime.Now, "B", 4);
            }
            catch (System.IO.IOException ex)
            {
                // IOException must be caught before SystemException because it derives from it; a
                // null m_alZieldaten throws NullReferenceException at Count and ends in the next
                // handler.
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler", "\tDer Zugriff auf die Importdatei ist nicht möglich.", System.DateTime.Now, "BT", 3);
                // Tabs are put after each newline so the stack trace's later lines line up under
                // the first in the log.
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
                this.m_strMeldung = "Es trat ein Fehler bei der Erstellung der Importdatei auf";
            }
            catch (System.SystemException ex)
            {
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler", "\tDer Zugriff auf die Importdatei ist nicht möglich.", System.DateTime.Now, "BT", 3);
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
                this.m_strMeldung = "Es trat ein Fehler bei der Erstellung der Importdatei auf";
            }
            catch (Exception ex)
            {
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler",
                    "\tDas Schreiben in die Importdatei ist nicht möglich.", System.DateTime.Now, "BT", 3);
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
                this.m_strMeldung = "Es trat ein Fehler bei der Erstellung der Importdatei auf";
            }
            finally
            {
                // Also releases the import file after an error.
                if (writeImportdatei != null)
                {
                    writeImportdatei.Close();
                }
            }
            // Runs after success and failure alike, so the bar always moves one step of 3.
            progressBar.PerformStep();
            progressBar.Parent.Refresh();
            return m_strMeldung;
        }

        #endregion PublicMethodDatenSchreiben

        #region PublicMethodDatenEinlesen

        /// <summary>
        /// liest die Daten aus der LEXWARE-Datei ein
        /// </summary>
        /// <param name="progressBar"></param>
        /// <param name="lblProgressBezeichnung"></param>
        /// <returns></returns>
        public string DatenEinlesen(ProgressBar progressBar, Label lblProgressBezeichnung)
        {
            // Fills m_iZeilenzaehler and m_alLexwareDaten, which the later calls read.
            this.logTechnisch.erstelleHinweismeldung(
                0, null, "Information", "Beginn des Einlesens der Daten", System.DateTime.Now, "T", 1);
            lblProgressBezeichnung.Text = "Daten werden aus der LEXWARE-Datei gelesen...";
            lblProgressBezeichnung.Parent.Refresh();

            StreamReader readLexwareDatei = null;
            try
            {
                // BOM detection is off, so the file is always decoded with the system ANSI code
                // page; the first pass only counts lines.
                readLexwareDatei = new StreamReader(
                    this.m_strLexwareDatei,
                    System.Text.Encoding.Default,
                    false);
                //Ziel zaehle die Zeilen in der uebergabedatei
                while (readLexwareDatei.ReadLine() != null)
                { m_iZeilenzaehler++; }
                // The three PerformStep calls in this method use whatever Step the bar already
                // has, since it is not set here.
                progressBar.PerformStep();
                progressBar.Parent.Refresh();

                //Ziel Uebergabedatei einlesen
                readLexwareDatei.Close();
                readLexwareDatei = new StreamReader(
                    m_strLexwareDatei,
                    System.Text.Encoding.Default,
                    false);
                // The second pass reads exactly as many lines as were counted; an empty file gives
                // zero rows and still returns "korrekt".
                for (int i = 0; i < m_iZeilenzaehler; i++)
                {
                    string strWert = readLexwareDatei.ReadLine();
                    // Split has no quote handling, so "a;b;;c" becomes four fields with an empty
                    // third, and the first line is stored like every other.
                    m_alLexwareDaten.Add(strWert.Split(';'));
                }
                progressBar.PerformStep();
                progressBar.Parent.Refresh();

                // A third step with no work in between, so the bar advances twice in a row.
                progressBar.PerformStep();
                progressBar.Parent.Refresh();
                // The first reader was closed before the second pass.
                readLexwareDatei.Close();
                this.m_strMeldung = "korrekt";
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Information", "Die Daten wurden erfolgreich eingelesen.", System.DateTime.Now, "T", 1);
            }
            catch (IOException ex)
            {
                // FileNotFoundException and DirectoryNotFoundException both derive from
                // IOException, so a missing export file or folder ends here.
                m_strMeldung = "Es trat ein Fehler beim Zugriff auf die Lexware-Datei auf.";
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler", "\tFehler beim Zugriff auf die Lexware-Datei.", System.DateTime.Now, "BT", 3);
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
            }
            catch (System.SystemException ex)
            {
                // Other system errors, such as UnauthorizedAccessException for a file that cannot
                // be read, end here with the same message to the user.
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler",
                    "\tDer Zugriff auf die Importdatei ist nicht möglich.", System.DateTime.Now, "BT", 3);
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
                m_strMeldung = "Es trat ein Fehler beim Zugriff auf die Lexware-Datei auf.";
            }
            catch (Exception ex)
            {
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler", "\tFehler beim Schreiben in die Lexware-Datei.", System.DateTime.Now, "BT", 3);
                this.logTechnisch.erstelleHinweismeldung(
                    0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
                m_strMeldung = "Das Schreiben in die Lexware-Datei ist nicht möglich";
            }
            finally
            {
                // Also releases the export file after an error.
                if (readLexwareDatei != null)
                {
                    readLexwareDatei.Close();
                }
            }
            return m_strMeldung;
        }

        #endregion PublicMethodDatenEinlesen

        #region PrivateMethodProgressBarSchritt

        /// <summary>
        /// Setzt einen Schritt in ProgressBar	und zugehörigem Label
        /// </summary>
        /// <param name="iSchrittweite">Schrittweite als Faktor wdh.</param>
        /// <param name="progressbar">Die ProgressBar, deren Schrittweite gesetzt das PerformStep() ausgefuehrt 
        /// werden soll</param>
        /// <param name="lblLabel">Das Label, dessen Titel geändert werden soll</param>
        /// <param name="strLabelWert">Der String, der dem Labelcaption zugewiesen wird</param>
        public static void ProgressBarSchritt(
            int iSchrittweite, ProgressBar progressbar, Label lblLabel, string strLabelWert)
        {
            // Step keeps this width after the call, so later PerformStep calls on the same bar
            // reuse it; PerformStep adds Step to Value and clamps the result to Minimum and
            // Maximum.
            progressbar.Step = iSchrittweite;
            progressbar.PerformStep();
            progressbar.Refresh();
            lblLabel.Text = strLabelWert;
            // Both controls are repainted at once, so the change shows even while the calling
            // method keeps working without returning.
            lblLabel.Refresh();
        }

        #endregion PrivateMethodProgressBarSchritt

        #endregion Methoden
    }
}
