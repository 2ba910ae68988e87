/*
 * Collects messages in memory and writes them later into two text files: a technical log with
 * timestamps and a user log of separated, word-wrapped hints. The constructor opens both files and
 * writes the same header, and erstelleHinweismeldung queues messages. The two erstelle…Zuordnung
 * methods read XML files from the Globals directories so record ids can be turned into personnel
 * numbers and field keys into field names. schreibeLogEintrag walks the queue and routes each
 * message by its iMeldungID, and Close flushes both files. Build both lookups before writing, and
 * call setSoftware before the field lookup; lookup errors are queued as messages, not thrown.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Xml.Linq;

namespace LexwareTool
{
    /// <summary>
    /// Logging-Klasse
    /// sammelt Meldungen und schreibt sie in eine Debug-Datei (Log)
    /// und in eine Datei mit Hinweismeldungen für den Benutzer.
    /// </summary>
    public class Logging
    {
        #region variablen

        /// <summary>
        /// Technical log, which gets timestamped lines for most message IDs; the constructor's
        /// catch replaces it with a fallback file.
        /// </summary>
        private StreamWriter m_logdatei;
        /// <summary>
        /// User log, which gets separator lines, message types and wrapped text; when the
        /// constructor ends in its catch without it, it writes to StreamWriter.Null.
        /// </summary>
        private StreamWriter m_benutzerdatei;

        /// <summary>
        /// PersonDatensatz entries mapping record id to personnel number, filled by
        /// erstelleDatensatzPersonalnummerZuordnung and searched linearly by getPersonalnummer.
        /// </summary>
        private ArrayList m_alDatensatz_PersNrZuordnung = new ArrayList();
        /// <summary>
        /// Queued Meldung objects in insertion order; schreibeLogEintrag relies on this order to
        /// merge adjacent messages with IDs 11 and 12. Nothing removes entries.
        /// </summary>
        private ArrayList m_alMeldungen = new ArrayList();
        /// <summary>
        /// FeldbezeichnungDatensatz entries built by erstelleDatensatzFeldbezeichnungZuordnung and
        /// searched by getFeldname and getFeldnameLW.
        /// </summary>
        private ArrayList m_alDatensatz_FeldZuordnung = new ArrayList();
        /// <summary>
        /// Label that marks the personnel-number elements in the data file, read from the metadata
        /// root; null until ermittlePNRBezeichnung succeeds.
        /// </summary>
        private string m_strPersonalnummer_Bezeichnung;
        /// <summary>
        /// Running counter copied into each message: the first queued message gets 1, the next 2,
        /// and so on.
        /// </summary>
        private int iLogZaehler;

        /// <summary>
        /// Chooses which metadata attributes build the field lookup; it is compared
        /// case-sensitively in erstelleDatensatzFeldbezeichnungZuordnung.
        /// </summary>
        private string strSoftware;

        #endregion

        #region konstruktoren

        /// <summary>
        /// Konstruktor - erstellt beim Aufruf des Konstruktors die Debug-Datei (Log) 
        /// und die Datei für den Benutzer (Hinweismeldungen)
        /// </summary>
        /// <param name="strLogdatei"><c>string</c> - Wert, der den Pfad und den Dateinamen der Debug-Datei enthält.</param>
        /// <param name="strBenutzerLog"><c>string</c> - Wert, der den Pfad und den Dateinamen der Hinweismeldungsdatei enthält.</param>
        public Logging(string strLogdatei, string strBenutzerLog)
        {
            // Both files are created with StreamWriter(path), which overwrites an existing file
            // and writes UTF-8, and each gets the same header.
            try
            {
                // Default for the field lookup until setSoftware is called.
                strSoftware = "LODAS";
                m_logdatei = new StreamWriter(strLogdatei);

                m_logdatei.WriteLine("********************************** Log-Datei für das " +
                                     "Programm Datenübernahme System Lexware *******************");
                m_logdatei.WriteLine("\n");
                m_logdatei.WriteLine("  Diese Datei liefert Informationen über die Daten der " +
                                     "Import-Datei für das DATEV-Lohnprogramm");
                m_logdatei.WriteLine("  In den folgenden Zeilen finden Sie allgemeine Informationen über die Datenübernahme, sowie ");
                m_logdatei.WriteLine("  Besonderheiten, die im Rahmen der Datenübernahme aufgetreten sind und von Ihnen nach dem Ein-");
                m_logdatei.WriteLine("  lesen noch einmal untersucht werden sollten. Weiterhin ist es empfehlenswert, " +
                                     "dass Sie nach dem ");
                m_logdatei.WriteLine("  ASCII-Import nochmals alle Daten auf Korrektheit überprüfen sollten.");
                m_logdatei.WriteLine("\n");
                m_logdatei.WriteLine("  Information:    \tInformation über ein programmgemäßes Erreichen eines Zwischenschrittes");
                m_logdatei.WriteLine("  Hinweismeldung:\tEs wurde im Programmlauf eine Ersetzung vorgenommen, die keine negative");
                m_logdatei.WriteLine("                 \tAuswirkung auf die Datenqualität hat.");
                m_logdatei.WriteLine("  Warnmeldung:  \tDie genannten Daten müssen auf Korrektheit überprüft werden.");
                m_logdatei.WriteLine("  Fehlermeldung: \taufgrund eines Fehlers im Programmablauf wird das Programm abgebrochen");
                m_logdatei.WriteLine("*********************************************************************************************************************************");

                // Created only after the technical header is written; if this fails, the catch
                // below closes and replaces m_logdatei and m_benutzerdatei writes nowhere.
                m_benutzerdatei = new StreamWriter(strBenutzerLog);

                m_benutzerdatei.WriteLine("********************************** Log-Datei für das " +
                                          "Programm Datenübernahme System Lexware *******************");
                m_benutzerdatei.WriteLine("\n");
                m_benutzerdatei.WriteLine("  Diese Datei liefert Informationen über die Daten der Import-Datei für " +
                                          "das DATEV-Lohnprogramm");
                m_benutzerdatei.WriteLine("  In den folgenden Zeilen finden Sie allgemeine Informationen über die Datenübernahme, sowie ");
                m_benutzerdatei.WriteLine("  Besonderheiten, die im Rahmen der Datenübernahme aufgetreten sind und von Ihnen nach dem Ein-");
                m_benutzerdatei.WriteLine("  lesen noch einmal untersucht werden sollten. Weiterhin ist es empfehlenswert, " +
                                     "dass Sie nach dem ");
                m_benutzerdatei.WriteLine("  ASCII-Import nochmals alle Daten auf Korrektheit überprüfen sollten.");
                m_benutzerdatei.WriteLine("\n");
                m_benutzerdatei.WriteLine("  Information:    \tInformation über ein programmgemäßes Erreichen eines Zwischenschrittes");
                m_benutzerdatei.WriteLine("  Hinweismeldung:\tEs wurde im Programmlauf eine Ersetzung vorgenommen, die keine negative");
                m_benutzerdatei.WriteLine("                 \tAuswirkung auf die Datenqualität hat.");
                m_benutzerdatei.WriteLine("  Warnmeldung:  \tDie genannten Daten müssen auf Korrektheit überprüft werden.");
                m_benutzerdatei.WriteLine("  Fehlermeldung: \taufgrund eines Fehlers im Programmablauf wird das Programm abgebrochen");
                m_benutzerdatei.WriteLine("*********************************************************************************************************************************");                
            }
            catch (SystemException e)
            {
                // The fallback file lies in Globals.strLogDir, so InitGlobals must have run first.
                // A technical log that was already opened is closed first, so its header is kept.
                // Only the technical writer is recreated; a user log that could not be opened
                // writes nowhere, so the technical messages still reach the fallback file.
                if (m_logdatei != null)
                {
                    m_logdatei.Close();
                }
                m_logdatei = new StreamWriter(Globals.strLogDir + "\\dummylog.txt");
                if (m_benutzerdatei == null)
                {
                    m_benutzerdatei = StreamWriter.Null;
                }
                m_logdatei.WriteLine(DateTime.Now + ":\tFehler in der Klasse Logging Methode schreibeLogEintrag");
                m_logdatei.WriteLine("\t\t" + e.Message);
            }
        }

        #endregion

        #region speichern

        /// <summary>
        /// schreibt die Logdateien
        /// </summary>
        /// <returns></returns>
        public bool schreibeLogEintrag()
        {
            // Writes every queued message once, in queue order, routed by iMeldungID; IDs outside
            // 1 to 12 are skipped silently. Any exception, such as a null text reaching
            // benutzerAufbereitung, stops the loop and returns false, and
            // lines already written stay. The queue is not cleared, so a second call writes
            // everything again.
            try
            {
                // Set to true after a run of ID 11 messages is flushed at its end, so the
                // change-of-field branch does not write that text again; the next flag does the
                // same for ID 12.
                bool boHinweisAusgabe = false;
                bool boWarnungAusgabe = false;

                // Accumulated group text for IDs 11 and 12. Both cases share it and strVariable,
                // which holds the field key of the group being built.
                var benutzerMeldung = "";
                var strVariable = "";

                for (int i = 0; i < m_alMeldungen.Count; i++)
                {
                    Meldung meldung = (Meldung) m_alMeldungen[i];
                    // Resolved for every message; null when no record matches, and string
                    // concatenation prints null as nothing.
                    string strPersonalnummer = getPersonalnummer(meldung.iDatensatzID);

                    switch (meldung.iMeldungID)
                    {
                        // IDs 1 and 2 go only to the technical log and differ only in the number
                        // of tabs.
                        case 1:
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + ":\t" + meldung.strGrund);
                                break;
                            }
                        case 2:
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + ":\t\t" + meldung.strGrund);
                                break;
                            }
                        // IDs 3 and 5 also write a block to the user log: a separator line, the
                        // type, then the text wrapped by benutzerAufbereitung.
                        case 3:
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + ":\t\t" + meldung.strGrund);

                                m_benutzerdatei.WriteLine(
                                    "*********************************************************************************************************************************");
                                m_benutzerdatei.WriteLine(meldung.strTyp);
                                benutzerAufbereitung(meldung.strGrund);
                                break;
                            }
                        // ID 4 writes the raw text to the user log only, with no separator, type
                        // or wrapping.
                        case 4:
                            {
                                m_benutzerdatei.WriteLine(meldung.strGrund);
                                break;
                            }
                        case 5:
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + ":\t" + meldung.strGrund);

                                m_benutzerdatei.WriteLine(
                                    "*********************************************************************************************************************************");
                                m_benutzerdatei.WriteLine(meldung.strTyp);
                                benutzerAufbereitung(meldung.strGrund);
                                break;
                            }
                        // IDs 6 to 9 put the resolved personnel number before the text and go to
                        // the technical log only; ID 10 also writes it as a user-log block.
                        case 6:
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + ":\tPersonalnummer " + strPersonalnummer + " " + meldung.strGrund);
                                break;
                            }
                        case 7:
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + ":\tPersonalnummer " + strPersonalnummer + " " + meldung.strGrund);
                                break;
                            }
                        case 8:
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + ":\tPersonalnummer " + strPersonalnummer + " " + meldung.strGrund);
                                break;
                            }
                        case 9:
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + ":\t\tPersonalnummer " + strPersonalnummer + " " + meldung.strGrund);
                                break;
                            }
                        case 10:
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + ":\t\tPersonalnummer " + strPersonalnummer + " " + meldung.strGrund);

                                m_benutzerdatei.WriteLine(
                                    "*********************************************************************************************************************************");
                                m_benutzerdatei.WriteLine(meldung.strTyp);
                                benutzerAufbereitung("Personalnummer " + strPersonalnummer + " " + meldung.strGrund);
                                break;
                            }
                        // Adjacent ID 11 messages for the same field are merged into one text
                        // listing all their personnel numbers. Example: queue x/1, x/2, y/3, all
                        // ID 11. Step one starts the text for x with 1, and step two appends ",
                        // 2". Step three sees a new field, writes the x text, starts y with 3, and
                        // writes that too because it is last. A written group leaves the text
                        // empty, so a later run for the same field starts with its heading again.
                        case 11:
                            {
                                if (strVariable == meldung.strVariable && !string.IsNullOrEmpty(benutzerMeldung))
                                {
                                    benutzerMeldung += ", " + strPersonalnummer;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(benutzerMeldung))
                                    {
                                        if (!boHinweisAusgabe)
                                        {
                                            m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + benutzerMeldung);

                                            m_benutzerdatei.WriteLine(
                                                "*********************************************************************************************************************************");
                                            m_benutzerdatei.WriteLine(meldung.strTyp);
                                            benutzerAufbereitung(benutzerMeldung);
                                        }
                                    }
                                    strVariable = meldung.strVariable;
                                    // The heading names the field through getFeldname, so the
                                    // field lookup must be built first, or the name comes out
                                    // empty.
                                    benutzerMeldung = "Im Feld '" + getFeldname(meldung.strVariable) +
                                                          "' wurde ein Standardwert gesetzt. Überprüfen Sie den Wert für folgende Personalnummer(n): " + strPersonalnummer;
                                }
                                // Flush when this is the last message or the next one has another
                                // ID, so a group never waits for a later message.
                                if (i + 1 >= m_alMeldungen.Count || ((Meldung) (m_alMeldungen[i + 1])).iMeldungID != 11)
                                {
                                    m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + benutzerMeldung);

                                    m_benutzerdatei.WriteLine(
                                        "*********************************************************************************************************************************");
                                    m_benutzerdatei.WriteLine(meldung.strTyp);
                                    benutzerAufbereitung(benutzerMeldung);
                                    boHinweisAusgabe = true;
                                    benutzerMeldung = "";
                                }
                                else
                                {
                                    boHinweisAusgabe = false;
                                }
                                break;
                            }
                        // ID 12 merges the same way as ID 11, but its text starts with the
                        // message's own strGrund instead of a field name.
                        case 12:
                            {
                                if (strVariable == meldung.strVariable && !string.IsNullOrEmpty(benutzerMeldung))
                                {
                                    benutzerMeldung += ", " + strPersonalnummer;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(benutzerMeldung))
                                    {
                                        if (!boWarnungAusgabe)
                                        {
                                            m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + benutzerMeldung);

                                            m_benutzerdatei.WriteLine(
                                                "*********************************************************************************************************************************");
                                            m_benutzerdatei.WriteLine(meldung.strTyp);
                                            benutzerAufbereitung(benutzerMeldung);
                                        }
                                    }
                                    strVariable = meldung.strVariable;
                                    benutzerMeldung = meldung.strGrund + ". Dies gilt für folgende Personalnummer(n): " +
                                                          strPersonalnummer;
                                }
                                if (i + 1 >= m_alMeldungen.Count || ((Meldung)m_alMeldungen[i + 1]).iMeldungID != 12)
                                {
                                    m_logdatei.WriteLine(meldung.dtZeitpunkt + " " + meldung.strTyp + benutzerMeldung);

                                    m_benutzerdatei.WriteLine(
                                        "*********************************************************************************************************************************");
                                    m_benutzerdatei.WriteLine(meldung.strTyp);
                                    benutzerAufbereitung(benutzerMeldung);
                                    benutzerMeldung = "";
                                    boWarnungAusgabe = true;
                                }
                                else
                                {
                                    boWarnungAusgabe = false;
                                }
                                break;
                            }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Speichert die Datei(en) auf der Festplatte und schließt zum Abschluss den Logging-Vorgang
        /// </summary>
        public bool Close()
        {
            // Closes the user log first, then the technical log; both writers must exist. Returns
            // true whenever it completes, and exceptions propagate.
            m_benutzerdatei.Flush();
            m_benutzerdatei.Close();

            m_logdatei.Flush();
            m_logdatei.Close();

            return true;
        }

        /// <summary>
        /// sichert die ermittelte Zuordnung von Datensatznummer zu Personalnummer
        /// </summary>
        /// <returns></returns>
        public void erstelleDatensatzPersonalnummerZuordnung()
        {
            // Must run before schreibeLogEintrag so personnel numbers resolve. Reads xmldaten.xml
            // from Globals.strDatenDir and first fetches the label via ermittlePNRBezeichnung.
            // Each child whose metadaten/bezeichnungLODAS text equals that label adds one entry
            // per inhalt child: its text as the personnel number and its datensatzid attribute as
            // the record id.
            try
            {
                XElement e = XElement.Load(Globals.strDatenDir + "\\xmldaten.xml");

                // ermitteln der Personalnummerbezeichnung in LODAS
                ermittlePNRBezeichnung();

                // If the label could not be read it is null, and since XElement.Value is never
                // null, no child matches and the lookup stays empty.
                foreach (XElement x in e.Elements())
                {
                    // A child missing metadaten or bezeichnungLODAS, or a non-numeric datensatzid,
                    // throws and ends the loop; entries added before that remain.
                    if (x.Element("metadaten").Element("bezeichnungLODAS").Value ==
                        m_strPersonalnummer_Bezeichnung)
                    {
                        foreach (XElement i in x.Elements("inhalt"))
                        {
                            m_alDatensatz_PersNrZuordnung.Add(new PersonDatensatz(i.Value,
                                                                                        int.Parse(i.Attribute("datensatzid").Value)));
                        }
                    }
                }
            }
            catch (FileNotFoundException f)
            {
                // Failures are queued, not thrown: an ID 3 summary for both logs and an ID 2 stack
                // trace for the technical log, its lines indented under the tab layout. They
                // appear only if schreibeLogEintrag runs afterwards. FileNotFoundException must
                // come before IOException, its base class; all three handlers do the same.
                erstelleHinweismeldung(0, null, "Fehler",
                                       "\tFehler bei der Ermittlung der Personalnummerzuordnung.", DateTime.Now, "BT",
                                       3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + f.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T",
                                       2);
            }
            catch (IOException e)
            {
                erstelleHinweismeldung(0, null, "Fehler",
                                       "\tFehler bei der Ermittlung der Personalnummerzuordnung.", DateTime.Now, "BT",
                                       3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T",
                                       2);
            }
            catch (Exception f)
            {
                erstelleHinweismeldung(0, null, "Fehler",
                                       "\tFehler bei der Ermittlung der Personalnummerzuordnung.", DateTime.Now, "BT",
                                       3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + f.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T",
                                       2);
            }
        }

        /// <summary>
        /// Holt über die Metadaten die Bezeichnung der Personalnummer in LODAS
        /// </summary>
        private void ermittlePNRBezeichnung()
        {
            StreamReader srMeta = null;
            try
            {
                // Reads through a StreamReader using the system ANSI code page unless a byte-order
                // mark is found; the reader's encoding wins over any encoding in the XML
                // declaration.
                srMeta = new StreamReader(
                    Globals.strKonfigDir + "\\" + Globals.strMetaDatei, Encoding.Default, true);
                XDocument docMeta = XDocument.Load(srMeta);
                // Takes the personnel-number attribute of the element named root; another root
                // name or a missing attribute throws and leaves the label null.
                m_strPersonalnummer_Bezeichnung = docMeta.Element("root").Attribute("personalnummer").Value;
                srMeta.Close();
            }
            catch (FileNotFoundException e)
            {
                // Errors are queued as ID 3 and ID 2 messages, as in
                // erstelleDatensatzPersonalnummerZuordnung.
                erstelleHinweismeldung(0, null, "Fehler",
                                       "\tFehler bei der Ermittlung der Personalnummerbezeichnung.", DateTime.Now, "BT",
                                       3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T",
                                       2);
            }
            catch (IOException e)
            {
                erstelleHinweismeldung(0, null, "Fehler",
                                       "\tFehler bei der Ermittlung der Personalnummerbezeichnung.", DateTime.Now, "BT",
                                       3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T",
                                       2);
            }
            catch (Exception e)
            {
                erstelleHinweismeldung(0, null, "Fehler",
                                       "\tFehler bei der Ermittlung der Personalnummerbezeichnung.", DateTime.Now, "BT",
                                       3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T",
                                       2);
            }
            finally
            {
                // Also releases the metadata file when reading it failed.
                if (srMeta != null)
                {
                    srMeta.Close();
                }
            }
        }




        /// <summary>
        /// Fügt eine Meldung der List hinzu, die beim erstellen der Log-Datei und der 
        /// Benutzer-Datei verwendet wird.
        /// </summary>
        /// <param name="iDatensatzID"><c>Integer</c> - wert mit der der Datensatzezuordnung</param>
        /// <param name="strVariable"><c>String</c> - Variable wo der Fehler auftritt</param>
        /// <param name="strTyp"><c>String</c> - Typ des Fehlers</param>
        /// <param name="strGrund"><c>String</c> - Grund des Fehler</param>
        /// <param name="dtZeitpunkt">DateTime - Zeitpunkt des Fehlers</param>
        /// <param name="strLogTyp">String- LOG-Typ des Fehlers</param>
        /// <param name="iMeldungID">Integer- MeldungsID des Fehlers</param>
        public void erstelleHinweismeldung(int iDatensatzID, string strVariable, string strTyp, string strGrund, DateTime dtZeitpunkt, string strLogTyp, int iMeldungID)
        {
            // Only queues; nothing reaches a file until schreibeLogEintrag. The counter is
            // incremented first, so numbering starts at 1. For ID 11, strVariable must be the
            // field key that getFeldname looks up.
            iLogZaehler++;
            m_alMeldungen.Add(new Meldung(iDatensatzID, strVariable, strTyp, strGrund, dtZeitpunkt, strLogTyp, iLogZaehler, iMeldungID));
        }

        /// <summary>
        /// ermittelt aus der PersonalnummerDatensatzZuordnung anhand der Datensatznummer die Personalnummer
        /// </summary>
        /// <param name="iDatensatznummer"> Datensatznummer </param>
        /// <returns> Personalnummer </returns>
        public string getPersonalnummer(int iDatensatznummer)
        {
            // Linear search: the first entry with that record id wins when ids repeat. Returns
            // null when none matches or the lookup was never built.
            for (int i = 0; i < m_alDatensatz_PersNrZuordnung.Count; i++)
            {
                PersonDatensatz person = (PersonDatensatz)m_alDatensatz_PersNrZuordnung[i];

                if (person.iDatensatzNummer == iDatensatznummer)
                    return person.strPersonalnummer;
            }
            return null;
        }

        /// <summary>
        /// setzt die verwendete Software
        /// </summary>
        /// <param name="strSoftware"> Software (LuG oder Lodas) </param>
        public void setSoftware(string strSoftware)
        {
            // Affects only later calls to erstelleDatensatzFeldbezeichnungZuordnung; entries
            // already built are kept.
            this.strSoftware = strSoftware;
        }

        /// <summary>
        /// erstellt die Zuordnung von Feldnamen (intern) auf Feldnamen und Bezeichnungen
        /// </summary>
        public void erstelleDatensatzFeldbezeichnungZuordnung()
        {
            try
            {
                // Loads the same metadata file as ermittlePNRBezeichnung, but XElement.Load takes
                // the encoding from the file itself. Each child of the root describes one field.
                XElement eMeta = XElement.Load(Globals.strKonfigDir + "\\" + Globals.strMetaDatei);

                foreach (XElement x in eMeta.Elements())
                {
                    // Exact, case-sensitive comparison with the value from setSoftware; any other
                    // value, null included, takes the second branch.
                    if (strSoftware == "LuG")
                    {
                        // Children with an empty key attribute are skipped; a missing attribute
                        // throws and stops the loop, keeping earlier entries.
                        if (x.Attribute("LuGwert").Value != "")
                        {
                            // Key is LuGwert; the field name is FeldGruppe and LuGwert joined by a
                            // bar, so group A with key 12 gives A|12; the third value is
                            // BezeichnungLexware.
                            m_alDatensatz_FeldZuordnung.Add(new FeldbezeichnungDatensatz(x.Attribute("LuGwert").Value, x.Attribute("FeldGruppe").Value + "|" + x.Attribute("LuGwert").Value,
                                                                                         x.Attribute("BezeichnungLexware").Value));
                        }
                    }
                    else
                    {
                        if (x.Attribute("LODASwert").Value != "")
                        {
                            // Key is LODASwert and the field name comes unchanged from
                            // feldbezeichnungLODAS.
                            m_alDatensatz_FeldZuordnung.Add(new FeldbezeichnungDatensatz(x.Attribute("LODASwert").Value,
                                                                                         x.Attribute("feldbezeichnungLODAS").Value,
                                                                                         x.Attribute("BezeichnungLexware").Value));
                        }
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                // Errors are queued as ID 3 and ID 2 messages, as in the other lookup methods.
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Erstellung der Logdatei.", DateTime.Now, "BT",
                                       3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T",
                                       2);
            }
            catch (IOException e)
            {
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Erstellung der Logdatei.", DateTime.Now, "BT",
                                       3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T",
                                       2);
            }
            catch (Exception e)
            {
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Erstellung der Logdatei.", DateTime.Now, "BT",
                                       3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T",
                                       2);
            }
        }

        /// <summary>
        /// ermittelt Feldname (intern) anhand seiner Bezeichnung (extern)
        /// </summary>
        /// <param name="strFeldbezeichnung"> Feldbezeichnung (extern) </param>
        /// <returns> Feldname (intern) </returns>
        public string getFeldname(string strFeldbezeichnung)
        {
            // Matches the key taken from LuGwert or LODASwert and returns the composed field name.
            // The first match wins; null when there is none.
            for (int i = 0; i < m_alDatensatz_FeldZuordnung.Count; i++)
            {
                FeldbezeichnungDatensatz feld = (FeldbezeichnungDatensatz)m_alDatensatz_FeldZuordnung[i];

                if (feld.strBezeichnung == strFeldbezeichnung)
                    return feld.strFeldname;
            }
            return null;
        }

        /// <summary>
        /// ermittelt Feldname (intern) anhand der Bezeichnung aus Lexware
        /// </summary>
        /// <param name="strFeldbezeichnung"> Feldbezeichnung (extern) </param>
        /// <returns> Feldname (intern) </returns>
        public string getFeldnameLW(string strFeldbezeichnung)
        {
            // Same search as getFeldname, but compares the BezeichnungLexware value.
            for (int i = 0; i < m_alDatensatz_FeldZuordnung.Count; i++)
            {
                FeldbezeichnungDatensatz feld = (FeldbezeichnungDatensatz)m_alDatensatz_FeldZuordnung[i];

                if (feld.strLexware == strFeldbezeichnung)
                    return feld.strFeldname;
            }
            return null;
        }

        /// <summary>
        /// ermöglicht das umbrechen der Benutzermeldungen nach 100 Zeichen
        /// </summary>
        /// <param name="strGrund"> Meldung </param>
        public void benutzerAufbereitung(string strGrund)
        {
            // Wraps text into user-log lines of at least 99 characters, breaking only at the first
            // space from the 99th character on; the space stays at the line's end. A word spanning
            // that point is not split, so lines can run longer. Example: with spaces at index 95
            // and 104, the first line holds characters 0 to 104. Empty text writes nothing.
            char[] cGrund = strGrund.ToCharArray();
            string strAusgabe = "";
            bool boUmbruch = false;
            int iGrund = 0;

            for (int i = 0; i < cGrund.Length; i++)
            {
                if (!boUmbruch)
                {
                    // Normal mode copies characters until 98 are on the line. The text's last
                    // character always reaches the else branch, so the remainder is always
                    // written.
                    if (iGrund != 98 && i < cGrund.Length - 1)
                    {
                        strAusgabe += cGrund[i];
                        iGrund += 1;
                    }
                    else
                    {
                        if (cGrund[i] == ' ' || i == cGrund.Length - 1)
                        {
                            strAusgabe += cGrund[i];
                            m_benutzerdatei.WriteLine(strAusgabe);
                            strAusgabe = "";
                            iGrund = 0;
                            boUmbruch = false;
                        }
                        else
                        {
                            // Limit reached inside a word: switch to break mode, which keeps
                            // appending until a space or the end of the text.
                            boUmbruch = true;
                            strAusgabe += cGrund[i];
                            iGrund += 1;
                        }
                    }
                }
                else
                {
                    // Break mode ends the line at the next space or the final character, then
                    // resets the count for the next line.
                    if (cGrund[i] == ' ' || i == cGrund.Length - 1)
                    {
                        strAusgabe += cGrund[i];
                        m_benutzerdatei.WriteLine(strAusgabe);
                        strAusgabe = "";
                        iGrund = 0;
                        boUmbruch = false;
                    }
                    else
                    {
                        strAusgabe += cGrund[i];
                        iGrund += 1;
                        boUmbruch = true;
                    }
                }
            }
        }

        #endregion

        #region innere Klassen

        // **************************************************************
        // Innere Klasse für Personalnummer-Datensatzzuordnung
        // **************************************************************
        private class PersonDatensatz
        {
            public int iDatensatzNummer;
            public string strPersonalnummer;

            /// <summary>
            /// Takes the personnel number first and the record id second, the reverse of the field
            /// order.
            /// </summary>
            public PersonDatensatz(string strPersonalnummer, int iDatensatzNummer)
            {
                this.iDatensatzNummer = iDatensatzNummer;
                this.strPersonalnummer = strPersonalnummer;
            }
        }

        // **************************************************************
        // Innere Klasse für Meldungen 
        // **************************************************************
        private class Meldung
        {
            public int iDatensatzID;
            public string strVariable;
            public string strTyp;
            public string strGrund;
            public DateTime dtZeitpunkt;
            public string strLogTyp;
            /// <summary>
            /// Sequence number from iLogZaehler; routing in schreibeLogEintrag uses iMeldungID, not
            /// this.
            /// </summary>
            public int iNummerierung;
            public int iMeldungID;

            public Meldung(int iDatensatzID, string strVariable, string strTyp, string strGrund, DateTime dtZeitpunkt, string strLogTyp, int iNummerierung, int iMeldungID)
            {
                this.iDatensatzID = iDatensatzID;
                this.strVariable = strVariable;
                this.strTyp = strTyp;
                this.strGrund = strGrund;
                this.dtZeitpunkt = dtZeitpunkt;
                this.strLogTyp = strLogTyp;
                this.iNummerierung = iNummerierung;
                this.iMeldungID = iMeldungID;
            }

            /// <summary>
            /// Joins the fields with semicolons in constructor order, leaving out iMeldungID; with
            /// its lowercase name it does not override Object.ToString.
            /// </summary>
            public string toString()
            {
                return iDatensatzID + ";" + strVariable + ";" + strTyp + ";" + strGrund + ";" + dtZeitpunkt + ";" + strLogTyp + ";" + iNummerierung;
            }
        }

        // **************************************************************
        //  innere Klasse für Feldbezeichnungszuordnung
        // **************************************************************
        private class FeldbezeichnungDatensatz
        {
            /// <summary>
            /// Key compared by getFeldname, taken from LuGwert or LODASwert.
            /// </summary>
            public string strBezeichnung;
            /// <summary>
            /// Field name that both lookup methods return.
            /// </summary>
            public string strFeldname;
            /// <summary>
            /// BezeichnungLexware value compared by getFeldnameLW.
            /// </summary>
            public string strLexware;

            public FeldbezeichnungDatensatz(string strBezeichnung, string strFeldname, string strLexware)
            {
                this.strBezeichnung = strBezeichnung;
                this.strFeldname = strFeldname;
                this.strLexware = strLexware;
            }
        }

        #endregion
    }
}
