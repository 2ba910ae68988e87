/*
 * Collects import messages in memory and later writes them to two text files: a technical log with
 * timestamps and a user log with wrapped paragraphs. Callers queue messages through
 * erstelleHinweismeldung and build a record-to-personnel-number table and a field-name table from
 * the XML data and meta files. They then call schreibeLogEintrag, which routes each message by its
 * ID and merges consecutive messages with ID 11 or 12, and finally Close to flush both files.
 * setSoftware must come before erstelleDatensatzFeldbezeichnungZuordnung to choose which meta
 * attributes are used, and lookups made before the tables are built return null.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Linq;

namespace LexwareTool
{
    /// <summary>
    /// Diese Klasse beinhaltet die Log.-Ausgabe der Datenübernahme. Dazu gehören
    /// die technische Log.-Datei und die für den Benutzer erstellte Datei.
    /// </summary>
    public class Logging
    {
        /// <summary>
        /// Scheibt alle Meldungen in die Log.-Datei
        /// </summary>
        StreamWriter m_logdatei;

        /// <summary>
        /// Schreibt alle Log.-Meldungen in die für den Benutzer bestimmte Datei
        /// </summary>
        StreamWriter m_benutzerdatei;

        /// <summary>
        /// Liste aller Zuordnungen von Datensatznummer und Personalnummer
        /// </summary>
        System.Collections.ArrayList m_alDatensatz_PersNrZuordnung = new System.Collections.ArrayList();

        /// <summary>
        /// Liste aller Meldungen
        /// </summary>
        System.Collections.ArrayList m_alMeldungen = new System.Collections.ArrayList();

        /// <summary>
        /// Liste aller Feldbezeichnungen
        /// </summary>
        System.Collections.ArrayList m_alDatensatz_FeldZuordnung = new System.Collections.ArrayList();

        /// <summary>
        /// speichert die Benennung des Personalnummerfeldes
        /// </summary>
        string m_strPersonalnummer_Bezeichnung;

        /// <summary>
        /// Zählvariable für die Nummerierung des Logs
        /// </summary>
        int iLogZaehler;

        /// <summary>
        /// Ziel Software
        /// </summary>
        string strSoftware;

        /// <summary>
        /// Konstruktor der Logging-Klasse
        /// </summary>
        /// <param name="strLogdatei">Dateipfad der Log.-Datei</param>
        /// <param name="strBenutzerLog">Dateipfad der Benutzer-Log.-Datei</param>
        public Logging(string strLogdatei, string strBenutzerLog)
        {
            // Both writers live inside a single try block. If the user log fails to open, the
            // technical log is already open and is then closed and replaced by the dummy log
            // below.
            try
            {
                // strSoftware starts as "LODAS", and any value other than exactly "LuG" passed to
                // setSoftware keeps the LODAS columns.
                strSoftware = "LODAS";
                // Opening a StreamWriter on a path replaces an existing file there, so each
                // Logging instance starts both logs afresh.
                m_logdatei = new StreamWriter(strLogdatei);
                m_logdatei.WriteLine("********************************** Log-Datei für das Programm Datenübernahme System Lexware *******************");
                m_logdatei.WriteLine("\n");
                m_logdatei.WriteLine("  Diese Datei liefert Informationen über die Daten der Import-Datei für das DATEV-Lohnprogramm");
                m_logdatei.WriteLine("  In den folgenden Zeilen finden Sie allgemeine Informationen über die Datenübernahme, sowie ");
                m_logdatei.WriteLine("  Besonderheiten, die im Rahmen der Datenübernahme aufgetreten sind und von Ihnen nach dem Ein-");
                m_logdatei.WriteLine("  lesen noch einmal untersucht werden sollten. Weiterhin ist es empfehlenswert, dass Sie nach dem ");
                m_logdatei.WriteLine("  ASCII-Import nochmals alle Daten auf Korrektheit überprüfen sollten.");
                m_logdatei.WriteLine("\n");
                m_logdatei.WriteLine("  Information:    \tInformation über ein programmgemäßes Erreichen eines Zwischenschrittes");
                m_logdatei.WriteLine("  Hinweismeldung:\tEs wurde im Programmlauf eine Ersetzung vorgenommen, die keine negative");
                m_logdatei.WriteLine("                 \tAuswirkung auf die Datenqualität hat.");
                m_logdatei.WriteLine("  Warnmeldung:  \tDie genannten Daten müssen auf Korrektheit überprüft werden.");
                m_logdatei.WriteLine("  Fehlermeldung: \taufgrund eines Fehlers im Programmablauf wird das Programm abgebrochen");
                m_logdatei.WriteLine("*********************************************************************************************************************************");

                m_benutzerdatei = new StreamWriter(strBenutzerLog);
                m_benutzerdatei.WriteLine("********************************** Log-Datei für das Programm Datenübernahme System Lexware *******************");
                m_benutzerdatei.WriteLine("\n");
                m_benutzerdatei.WriteLine("  Diese Datei liefert Informationen über die Daten der Import-Datei für das DATEV-Lohnprogramm");
                m_benutzerdatei.WriteLine("  In den folgenden Zeilen finden Sie allgemeine Informationen über die Datenübernahme, sowie ");
                m_benutzerdatei.WriteLine("  Besonderheiten, die im Rahmen der Datenübernahme aufgetreten sind und von Ihnen nach dem Ein-");
                m_benutzerdatei.WriteLine("  lesen noch einmal untersucht werden sollten. Weiterhin ist es empfehlenswert, dass Sie nach dem ");
                m_benutzerdatei.WriteLine("  ASCII-Import nochmals alle Daten auf Korrektheit überprüfen sollten.");
                m_benutzerdatei.WriteLine("\n");
                m_benutzerdatei.WriteLine("  Information:    \tInformation über ein programmgemäßes Erreichen eines Zwischenschrittes");
                m_benutzerdatei.WriteLine("  Hinweismeldung:\tEs wurde im Programmlauf eine Ersetzung vorgenommen, die keine negative");
                m_benutzerdatei.WriteLine("                 \tAuswirkung auf die Datenqualität hat.");
                m_benutzerdatei.WriteLine("  Warnmeldung:  \tDie genannten Daten müssen auf Korrektheit überprüft werden.");
                m_benutzerdatei.WriteLine("  Fehlermeldung: \taufgrund eines Fehlers im Programmablauf wird das Programm abgebrochen");
                m_benutzerdatei.WriteLine("*********************************************************************************************************************************");


            }
            catch (SystemException ex)
            {
                // Fallback when a path cannot be opened. A user log that could not be opened
                // writes nowhere, so the messages for the technical log are still written.
                if (m_logdatei != null)
                {
                    m_logdatei.Close();
                }
                // The fallback file goes into the log directory taken from Globals and is also
                // rewritten from scratch each time this path is taken.
                m_logdatei = new StreamWriter(Globals.strLogDir + "\\dummylog.txt");
                if (m_benutzerdatei == null)
                {
                    m_benutzerdatei = StreamWriter.Null;
                }
                m_logdatei.WriteLine(DateTime.Now + ":\tFehler in der Klasse Logging Methode schreibeLogEintrag");
                m_logdatei.WriteLine("\t\t" + ex.Message);
            }
        }

        /// <summary>
        /// Die Methode gibt die Meldungen in der Reihenfolge des DS aus.
        /// </summary>
        /// <returns></returns>
        public bool schreibeLogEintrag()
        {
            // Any exception stops the loop and yields false; lines already handed to the writers
            // stay written and the remaining messages are not output. For example, a message with
            // ID 3 and a null reason fails inside benutzerAufbereitung.
            try
            {
                // boHinweisAusgabe and boWarnungAusgabe record whether the last ID 11 or ID 12
                // message closed its group; strGrund and strVariableTemp hold the pending group
                // text and its field, and both IDs share them.
                bool boHinweisAusgabe = false;
                bool boWarnungAusgabe = false;
                string strGrund = "";
                string strVariableTemp = "";
                for (int i = 0; i < m_alMeldungen.Count; i++)
                {
                    Meldung meldung = (Meldung)m_alMeldungen[i];
                    // This is looked up for every message, even where the case ignores it; a
                    // record without a mapping yields null, which concatenates as an empty string.
                    string strDatensatzBezeichnung = getPersonalnummer(meldung.iDatensatzID);


                    // IDs 1 and 2 go only to the technical log, ID 4 only to the user log, and IDs
                    // 6 to 9 to the technical log with the personnel number. IDs 3, 5 and 10 go to
                    // both logs, with a separator line and the type in the user log; any other ID
                    // is dropped.
                    switch (meldung.iMeldungID)
                    {
                        case 1:
                            m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + ":\t" + meldung.strGrund);
                            break;
                        case 2:
                            // IDs 2 and 3 differ from 1 and 5 in the technical log only by a
                            // second tab after the type.
                            m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + ":\t\t" + meldung.strGrund);
                            break;
                        case 3:
                            m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + ":\t\t" + meldung.strGrund);
                            m_benutzerdatei.WriteLine("*********************************************************************************************************************************");
                            m_benutzerdatei.WriteLine(meldung.strTyp);
                            benutzerAufbereitung(meldung.strGrund);
                            break;
                        case 4:
                            m_benutzerdatei.WriteLine(meldung.strGrund);
                            break;
                        case 5:
                            m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + ":\t" + meldung.strGrund);
                            m_benutzerdatei.WriteLine("*********************************************************************************************************************************");
                            m_benutzerdatei.WriteLine(meldung.strTyp);
                            benutzerAufbereitung(meldung.strGrund);
                            break;
                        case 6:
                            m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + ":\tPersonalnummer " + strDatensatzBezeichnung + " " + meldung.strGrund);
                            break;
                        case 7:
                            m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + ":\tPersonalnummer " + strDatensatzBezeichnung + " " + meldung.strGrund);
                            break;
                        case 8:
                            m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + ":\tPersonalnummer " + strDatensatzBezeichnung + " " + meldung.strGrund);
                            break;
                        case 9:
                            m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + ":\t\tPersonalnummer " + strDatensatzBezeichnung + " " + meldung.strGrund);
                            break;
                        case 10:
                            m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + ":\t\tPersonalnummer " + strDatensatzBezeichnung + " " + meldung.strGrund);
                            m_benutzerdatei.WriteLine("*********************************************************************************************************************************");
                            m_benutzerdatei.WriteLine(meldung.strTyp);
                            // For ID 10 the personnel number prefix is part of the user text, so
                            // it is wrapped together with the reason.
                            benutzerAufbereitung("Personalnummer " + strDatensatzBezeichnung + " " + meldung.strGrund);
                            break;
                        case 11:
                            // Consecutive type 11 messages with the same variable collapse into
                            // one line listing all personnel numbers. Example: three messages for
                            // field X with numbers 1, 2 and 3 give one entry ending in
                            // "...Personalnummer(n): 1, 2, 3". A written run leaves strGrund
                            // empty, so a later run for the same field starts with its heading.
                            if (strVariableTemp == meldung.strVariable && !String.IsNullOrEmpty(strGrund))
                            {
                                strGrund += ", " + strDatensatzBezeichnung;
                            }
                            else
                            {
                                // This flushes the previous group when the field changes inside a
                                // run. Example: ID 11 messages for field A with numbers 1 and 2,
                                // then field B with 3, write one entry for A ending "1, 2" here
                                // and one for B ending "3" when the run ends. The flushed entry
                                // takes the current message's timestamp and type.
                                if (!String.IsNullOrEmpty(strGrund) && !boHinweisAusgabe)
                                {
                                    m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + strGrund);

                                    m_benutzerdatei.WriteLine("*********************************************************************************************************************************");
                                    m_benutzerdatei.WriteLine(meldung.strTyp);
                                    benutzerAufbereitung(strGrund);
                                }
                                strVariableTemp = meldung.strVariable;
                                // The field name comes from getFeldname, so
                                // erstelleDatensatzFeldbezeichnungZuordnung must have run;
                                // otherwise the name is null and the quotes stay empty.
                                strGrund = ("Im Feld '" + getFeldname(meldung.strVariable) + "' wurde ein Standardwert gesetzt. Überprüfen Sie den Wert für folgende Personalnummer(n): " + strDatensatzBezeichnung);
                            }
                            // A run ends at the end of the list or where the next message has a
                            // different ID; the field of the next message does not matter for this
                            // test.
                            if (i + 1 >= m_alMeldungen.Count || ((Meldung)m_alMeldungen[i + 1]).iMeldungID != 11)
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + strGrund);

                                m_benutzerdatei.WriteLine("*********************************************************************************************************************************");
                                m_benutzerdatei.WriteLine(meldung.strTyp);
                                benutzerAufbereitung(strGrund);
                                boHinweisAusgabe = true;
                                strGrund = "";
                            }
                            else
                            {
                                boHinweisAusgabe = false;
                            }
                            break;
                        case 12:
                            // Grouping works as for ID 11, but the text starts from the first
                            // message's own reason rather than a field name; later messages for
                            // the same field add only their personnel number.
                            if (strVariableTemp == meldung.strVariable && !String.IsNullOrEmpty(strGrund))
                            {
                                strGrund += ", " + strDatensatzBezeichnung;
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(strGrund) && !boWarnungAusgabe)
                                {
                                    m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + strGrund);

                                    m_benutzerdatei.WriteLine("*********************************************************************************************************************************");
                                    m_benutzerdatei.WriteLine(meldung.strTyp);
                                    benutzerAufbereitung(strGrund);
                                }
                                strVariableTemp = meldung.strVariable;
                                strGrund = (meldung.strGrund + ". Dies gilt für folgende Personalnummer(n): " + strDatensatzBezeichnung);
                            }
                            // The run end writes the group and sets boWarnungAusgabe, so a
                            // following run does not write the same text again as a previous
                            // group.
                            if (i + 1 >= m_alMeldungen.Count || ((Meldung)m_alMeldungen[i + 1]).iMeldungID != 12)
                            {
                                m_logdatei.WriteLine(meldung.dtZeitpunkt.ToString() + " " + meldung.strTyp + strGrund);

                                m_benutzerdatei.WriteLine("*********************************************************************************************************************************");
                                m_benutzerdatei.WriteLine(meldung.strTyp);
                                benutzerAufbereitung(strGrund);
                                strGrund = "";
                                boWarnungAusgabe = true;
                            }
                            else
                            {
                                boWarnungAusgabe = false;
                            }
                            break;
                        default:
                            break;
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
        /// Die Methode schließt die Log.-Datei
        /// </summary>
        /// <returns></returns>
        public bool Close()
        {
            // The user log is closed before the technical log. After the fallback in the
            // constructor the user log is StreamWriter.Null.
            m_benutzerdatei.Flush();
            m_benutzerdatei.Close();
            // Exceptions from flushing or closing are not caught here, so the method returns true
            // only when both writers closed.
            m_logdatei.Flush();
            m_logdatei.Close();
            return true;
        }

        /// <summary>
        /// Die Methode erstellt temporär eine Array-Liste, welche die Datensatznummer und die Personalnummer enthält.
        /// </summary>
        public void erstelleDatensatzPersonalnummerZuordnung()
        {
            try
            {
                // The data file is read from the data directory. Any load, parse or lookup failure
                // lands in the catch blocks, which only queue messages, so the table stays empty
                // or partly filled.
                XElement xmlDokument = XElement.Load(Globals.strDatenDir + "\\xmldaten.xml");
                // This runs before the loop because the loop compares each element's
                // metadaten/bezeichnungLODAS value with the name this call stores.
                ermittlePNRBezeichnung();
                foreach (XElement el in xmlDokument.Elements())
                {
                    // Each top-level element needs a metadaten child with a bezeichnungLODAS
                    // child, or the scan ends in the general catch. A matching element adds every
                    // inhalt child as a pair of its text and its datensatzid attribute, and
                    // int.Parse throws on a non-numeric id.
                    if (el.Element("metadaten").Element("bezeichnungLODAS").Value == m_strPersonalnummer_Bezeichnung)
                    {
                        foreach (XElement e in el.Elements("inhalt"))
                            m_alDatensatz_PersNrZuordnung.Add(new PersonDatensatz(e.Value, int.Parse(e.Attribute("datensatzid").Value)));
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                // Each error is queued as two messages: ID 3 with a short text for both logs, and
                // ID 2 with the stack trace for the technical log, its continuation lines indented
                // by tabs.
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Ermittlung der Personalnummerzuordnung.",
                                       DateTime.Now, "BT", 3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"),
                                       DateTime.Now, "T", 2);
            }
            catch (IOException ex)
            {
                // FileNotFoundException has to be caught before IOException, which it derives
                // from; all three handlers queue the same messages.
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Ermittlung der Personalnummerzuordnung.",
                                       DateTime.Now, "BT", 3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"),
                                       DateTime.Now, "T", 2);
            }
            catch (Exception ex)
            {
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Ermittlung der Personalnummerzuordnung.",
                                       DateTime.Now, "BT", 3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"),
                                       DateTime.Now, "T", 2);
            }

        }

        /// <summary>
        /// Die Methode ermittelt die Benennung des Personalnummerfeldes und speichert diesen Wert in der Variable m_strPersonalnummer_Bezeichnung
        /// </summary>
        private void ermittlePNRBezeichnung()
        {
            System.IO.TextReader tr = null;
            try
            {
                // The meta file is read with the system default encoding unless a byte order mark
                // names another, because the third argument turns on BOM detection.
                tr = new System.IO.StreamReader(Globals.strKonfigDir + "\\" + Globals.strMetaDatei, System.Text.Encoding.Default, true);
                System.Xml.Linq.XDocument meta = System.Xml.Linq.XDocument.Load(tr);
                // On an exception the name stays null and the reader is closed below. In that case
                // the mapping loop finds no match.
                m_strPersonalnummer_Bezeichnung = meta.Element("root").Attribute("personalnummer").Value;
                tr.Close();
            }
            catch (FileNotFoundException ex)
            {
                // Errors are queued as messages and not rethrown, so the caller continues its
                // scan.
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Ermittlung der Personalnummerbezeichnung.",
                                       DateTime.Now, "BT", 3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"),
                                       DateTime.Now, "T", 2);
            }
            catch (IOException ex)
            {
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Ermittlung der Personalnummerbezeichnung.",
                                       DateTime.Now, "BT", 3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"),
                                       DateTime.Now, "T", 2);
            }
            catch (Exception ex)
            {
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Ermittlung der Personalnummerbezeichnung.",
                                       DateTime.Now, "BT", 3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"),
                                       DateTime.Now, "T", 2);
            }
            finally
            {
                // The finally block closes the reader after an exception too; on success it runs
                // after the close already done in the try block.
                if (tr != null)
                {
                    tr.Close();
                }
            }
        }

        /// <summary>
        /// Die Methode fügt eine neue Meldung der Meldungsliste hinzu.
        /// </summary>
        /// <param name="iDatensatzID">Datensatznummer</param>
        /// <param name="strVariable">Variablenbenennung des Lohnartenparameters</param>
        /// <param name="strTyp">Typ der Meldung</param>
        /// <param name="strGrund">Begründung dieser Log.-Meldung</param>
        /// <param name="dtZeitpunkt">Zeitpunkt der Log.-Meldung</param>
        /// <param name="strLogTyp">Typ des Logs</param>
        /// <param name="iMeldungID">ID der Meldung</param>
        public void erstelleHinweismeldung(int iDatensatzID, string strVariable, string strTyp, string strGrund, DateTime dtZeitpunkt, string strLogTyp, int iMeldungID)
        {
            // The counter increases before use, so the first message of an instance is numbered 1.
            // Messages are only stored here and reach a file when schreibeLogEintrag runs, in the
            // order they were added.
            iLogZaehler++;
            m_alMeldungen.Add(new Meldung(iDatensatzID, strVariable, strTyp, strGrund, dtZeitpunkt, strLogTyp, iLogZaehler, iMeldungID));
        }

        /// <summary>
        /// Die Methode gibt die Personalnummer eines Datensatzes zurück.
        /// </summary>
        /// <param name="iDatensatznummer"></param>
        /// <returns></returns>
        public string getPersonalnummer(int iDatensatznummer)
        {
            // This is a linear search; with duplicate record numbers the first added pair wins,
            // and an unknown number returns null.
            for (int i = 0; i < m_alDatensatz_PersNrZuordnung.Count; i++)
            {
                PersonDatensatz person = (PersonDatensatz)m_alDatensatz_PersNrZuordnung[i];
                if (person.iDatensatzNummer == iDatensatznummer)
                {
                    return person.strPersonalnummer;
                }
            }
            return null;
        }

        /// <summary>
        /// Die Methode setzt die gewünschte Software
        /// </summary>
        /// <param name="strSoftware"></param>
        public void setSoftware(string strSoftware)
        {
            // This must come before erstelleDatensatzFeldbezeichnungZuordnung, which is where the
            // value is read.
            this.strSoftware = strSoftware;
        }

        /// <summary>
        /// Die Methode erstellt ein Objekt aller Originalbezeichnung des Lohnartenparameters
        /// </summary>
        public void erstelleDatensatzFeldbezeichnungZuordnung()
        {
            try
            {
                // Each child of the meta file's root gives at most one table entry; a child
                // missing an attribute that is read throws, and the entries added before it stay
                // in the table.
                XElement xmlDokument = XElement.Load(Globals.strKonfigDir + "\\" + Globals.strMetaDatei);
                foreach (XElement element in xmlDokument.Elements())
                {

                    // The comparison is case-sensitive, so "LUG" or "lug" take the LODAS branch.
                    if (strSoftware == "LuG")
                    {
                        if (element.Attribute("LuGwert").Value != "")
                        {
                            // For LuG the technical name joins group and value, for example
                            // FeldGruppe "A" with LuGwert "x" gives "A|x", while the lookup key
                            // stays the bare LuGwert.
                            m_alDatensatz_FeldZuordnung.Add(new FeldbezeichnungDatensatz(element.Attribute("LuGwert").Value,
                                                        element.Attribute("FeldGruppe").Value + "|" + element.Attribute("LuGwert").Value,
                                                        element.Attribute("BezeichnungLexware").Value));
                        }
                    }
                    else
                    {
                        // For LODAS the technical name comes directly from feldbezeichnungLODAS;
                        // in both branches an element with an empty value attribute gets no entry.
                        if (element.Attribute("LODASwert").Value != "")
                        {
                            m_alDatensatz_FeldZuordnung.Add(new FeldbezeichnungDatensatz(element.Attribute("LODASwert").Value,
                                                        element.Attribute("feldbezeichnungLODAS").Value,
                                                        element.Attribute("BezeichnungLexware").Value));
                        }

                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                // The same two-message error pattern as for the personnel number table applies
                // here.
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Erstellung der Logdatei.",
                                       DateTime.Now, "BT", 3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"),
                                       DateTime.Now, "T", 2);
            }
            catch (IOException ex)
            {
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Erstellung der Logdatei.",
                                       DateTime.Now, "BT", 3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"),
                                       DateTime.Now, "T", 2);
            }
            catch (Exception ex)
            {
                erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Erstellung der Logdatei.",
                                       DateTime.Now, "BT", 3);
                erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"),
                                       DateTime.Now, "T", 2);
            }
        }

        /// <summary>
        /// Die Methode ermittelt den technischen Feldnamen über die Angabe in der Log.-Meldung
        /// </summary>
        /// <param name="strFeldbezeichnung"></param>
        /// <returns></returns>
        public string getFeldname(string strFeldbezeichnung)
        {
            // The match is on the LuGwert or LODASwert key stored as strBezeichnung; the first
            // matching entry wins, and null means no entry matched.
            for (int i = 0; i < m_alDatensatz_FeldZuordnung.Count; i++)
            {
                FeldbezeichnungDatensatz feld = (FeldbezeichnungDatensatz)m_alDatensatz_FeldZuordnung[i];
                if (feld.strBezeichnung == strFeldbezeichnung)
                {
                    return feld.strFeldname;
                }
            }
            return null;
        }
        /// <summary>
        /// Die Methode ermittelt den technischen Feldnamen über die Lexware-Bezeichnung
        /// </summary>
        /// <param name="strFeldbezeichnung"></param>
        /// <returns></returns>
        public string getFeldnameLW(string strFeldbezeichnung)
        {
            // The same search is keyed on the Lexware designation, which several entries may
            // share, so the first added entry wins.
            for (int i = 0; i < m_alDatensatz_FeldZuordnung.Count; i++)
            {
                FeldbezeichnungDatensatz feld = (FeldbezeichnungDatensatz)m_alDatensatz_FeldZuordnung[i];
                if (feld.strLexware == strFeldbezeichnung)
                {
                    return feld.strFeldname;
                }
            }
            return null;
        }

        /// <summary>
        /// Zerlegt einen langen String, so dass die Zeilen nicht umgebrochen werden.
        /// </summary>
        /// <param name="strGrund"></param>
        public void benutzerAufbereitung(string strGrund)
        {
            // A null argument throws here, and an empty string writes nothing.
            char[] cChar = strGrund.ToCharArray();
            string strPuffer = "";
            bool boSonderzeichen = false;
            int iZeichenAnzahl = 0;

            for (int i = 0; i < cChar.Length; i++)
            {
                // Zeichengrenze
                if (!boSonderzeichen)
                {
                    // Characters are copied while fewer than 98 are buffered and the current one
                    // is not the last.
                    if (iZeichenAnzahl != 98 && i < (cChar.Length - 1))
                    {
                        strPuffer += cChar[i];
                        iZeichenAnzahl++;
                    }
                    else
                    {
                        // Once 98 characters are buffered, a space or the final character ends the
                        // line at once. Any other character sets the flag, so the line keeps
                        // growing until the next space and words stay whole. Example: 120
                        // characters with a space at index 100 give a 101-character line ending in
                        // that space and a 19-character line.
                        if (cChar[i] == ' ' || i == (cChar.Length - 1))
                        {
                            strPuffer += cChar[i];
                            m_benutzerdatei.WriteLine(strPuffer);
                            strPuffer = "";
                            iZeichenAnzahl = 0;
                            boSonderzeichen = false;
                        }
                        else
                        {
                            strPuffer += cChar[i];
                            iZeichenAnzahl++;
                            boSonderzeichen = true;
                        }
                    }
                }
                else
                {
                    // The final character always flushes the buffer, so no text is left behind; a
                    // string without spaces becomes a single line of any length.
                    if (cChar[i] == ' ' || i == (cChar.Length - 1))
                    {
                        strPuffer += cChar[i];
                        m_benutzerdatei.WriteLine(strPuffer);
                        strPuffer = "";
                        iZeichenAnzahl = 0;
                        boSonderzeichen = false;
                    }
                    else
                    {
                        strPuffer += cChar[i];
                        iZeichenAnzahl++;
                        boSonderzeichen = true;
                    }
                }
            }
        }


        /// <summary>
        /// private-Klasse, die die Personalnummer
        /// und die Datensatznummer abspeichert.
        /// </summary>
        private class PersonDatensatz
        {
            /// <summary>
            /// Pairs one record number with its personnel number text; note that the constructor
            /// takes the personnel number first.
            /// </summary>
            public int iDatensatzNummer;
            public string strPersonalnummer;

            public PersonDatensatz(string strPersonalnummer, int iDatensatzNummer)
            {
                this.iDatensatzNummer = iDatensatzNummer;
                this.strPersonalnummer = strPersonalnummer;
            }
        }

        /// <summary>
        /// Die Meldungsklasse
        /// </summary>
        private class Meldung
        {
            /// <summary>
            /// Datensatz ID
            /// </summary>
            public int iDatensatzID;
            /// <summary>
            /// Variablenbenennung
            /// </summary>
            public string strVariable;
            /// <summary>
            /// Typ der Log.-Meldung
            /// </summary>
            public string strTyp;
            /// <summary>
            /// Begründung der Log.-Meldung
            /// </summary>
            public string strGrund;
            /// <summary>
            /// Zeitpunkt der Log.-Meldung
            /// </summary>
            public DateTime dtZeitpunkt;
            /// <summary>
            /// LogTyp
            /// </summary>
            public string strLogTyp;
            /// <summary>
            /// Nummerierung
            /// </summary>
            public int iNummerierung;
            /// <summary>
            /// ID der Meldung
            /// </summary>
            public int iMeldungID;

            /// <summary>
            /// Der Konstruktor erstellt ein Meldungsobjekt
            /// </summary>
            /// <param name="iDatensatzID"></param>
            /// <param name="strVariable"></param>
            /// <param name="strTyp"></param>
            /// <param name="strGrund"></param>
            /// <param name="dtZeitpunkt"></param>
            /// <param name="strLogTyp"></param>
            /// <param name="iNummerierung"></param>
            /// <param name="iMeldungID"></param>
            public Meldung(int iDatensatzID, string strVariable, string strTyp, string strGrund, DateTime dtZeitpunkt, string strLogTyp,
                            int iNummerierung, int iMeldungID)
            {
                this.iDatensatzID = iDatensatzID;
                this.strVariable = strVariable;
                this.strTyp = strTyp;
                this.strGrund = strGrund;
                this.dtZeitpunkt = dtZeitpunkt;
                this.strLogTyp = strLogTyp;
                // iNummerierung receives the counter value assigned by erstelleHinweismeldung.
                this.iNummerierung = iNummerierung;
                this.iMeldungID = iMeldungID;
            }

            /// <summary>
            /// Textdarstellung einer Meldung
            /// </summary>
            /// <returns></returns>
            public string toString()
            {
                // Returns a semicolon-joined line of all fields except the message ID; with its
                // lowercase name it is a separate method and does not override Object.ToString.
                return iDatensatzID + ";" + strVariable + ";" + strTyp + ";" + strGrund + ";" + dtZeitpunkt + ";" + strLogTyp + ";" + iNummerierung;
            }
        }

        /// <summary>
        /// Feldbezeichnungentabelle
        /// </summary>
        private class FeldbezeichnungDatensatz
        {
            /// <summary>
            /// strBezeichnung is the key getFeldname searches, strFeldname the value both lookups
            /// return, and strLexware the key getFeldnameLW searches.
            /// </summary>
            public string strBezeichnung;
            public string strFeldname;
            public string strLexware;

            /// <summary>
            /// Der Konstruktor erstellt einen Datensatz, der die Original Werte der Lohnartenparameter ordnet.
            /// </summary>
            /// <param name="strBezeichnung"></param>
            /// <param name="strFeldname"></param>
            /// <param name="strLexware"></param>
            public FeldbezeichnungDatensatz(string strBezeichnung, string strFeldname, string strLexware)
            {
                this.strBezeichnung = strBezeichnung;
                this.strFeldname = strFeldname;
                this.strLexware = strLexware;
            }
        }
    }
}
