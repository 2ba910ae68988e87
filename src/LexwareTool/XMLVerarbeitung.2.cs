/*
 * Builds a transformation template XML file from a metadata file, then works on the data file
 * xmldaten.xml: it validates a document against an XSD, rewrites record contents through name
 * mappings and ordered transformation steps, counts distinct table or field-group ids, and hands
 * creation of the import file to a LODAS or LuG builder. The metadata and mapping files are read
 * from Globals.strKonfigDir, and the template and xmldaten.xml live in Globals.strDatenDir.
 * fachlicheDatentransformation rewrites xmldaten.xml in place, so anything that reads that file
 * afterwards, such as anzahlSatzbeschreibungen, sees the transformed values. All methods except
 * the version lookup catch their own exceptions, log them through the shared logger and return a
 * failure value instead of rethrowing.
 */
using System;
using System.Text;
using System.Collections;

using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

using System.IO;
using System.Security;


namespace LexwareTool
{
    partial class XMLVerarbeitung
    {
        /// <summary>
        /// Logger shared by every method of this class. The catch blocks write their error entries
        /// through it, and the successful steps write their information entries through it.
        /// </summary>
        private Logging logTechnisch;

        /// <summary>
        /// Stores the logger without checking it, so a null logger only fails later, when a method
        /// first tries to log.
        /// </summary>
        public XMLVerarbeitung(Logging logTechnisch)
        {
            this.logTechnisch = logTechnisch;
        }


        // erstellt XML-Template zur Datentransformation
        public bool erstelleXMLTemplate()
        {
            // Writes xmltemplate.xml with one datensatz block per child of the metadata root, then
            // returns true; any exception returns false after logging. The reader and writer are
            // declared outside the try so the finally block can close them on every path.
            TextReader txtreader = null;
            StreamWriter textwriter = null;
            try
            {
                // The last argument turns on byte-order-mark detection, so a BOM in the metadata
                // file overrides Encoding.Default when the file is read.
                txtreader = new StreamReader(Globals.strKonfigDir + "\\" + Globals.strMetaDatei, System.Text.Encoding.Default, true);
                // append is false, so an existing template file is overwritten rather than
                // extended.
                textwriter = new StreamWriter(Globals.strDatenDir + "\\xmltemplate.xml",false ,System.Text.Encoding.Default);
                // Parses the whole metadata file into memory; malformed XML raises XmlException,
                // which the first catch handles.
                XDocument xMetadatei = XDocument.Load(txtreader);

                // The template is written as raw text lines rather than through an XmlWriter, so
                // the code must build every tag, quote and escape by hand.
                textwriter.WriteLine("<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>");
                textwriter.WriteLine("<transformationsdaten xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"LexwareTransformation.xsd\">");

                // If the metadata has no root element, Element returns null and the loop throws
                // NullReferenceException, which the SystemException handler catches.
                foreach (XElement datensatz in xMetadatei.Element("root").Elements())
                {
                    // The XAttribute itself is concatenated, not its Value, so the comment text
                    // contains the full attribute, e.g. id="7" gives <!-- Datensatz id="7"-->; a
                    // missing id attribute concatenates as nothing.
                    textwriter.WriteLine("<!-- Datensatz " + datensatz.Attribute("id") + "-->");
                    textwriter.WriteLine("");

                    textwriter.WriteLine("<datensatz>");
                    textwriter.WriteLine("\t<metadaten>");

                    // The labels and default values are escaped with SecurityElement.Escape, so
                    // ampersands, quotes and angle brackets do not break the template.
                    textwriter.WriteLine("\t\t<bezeichnungLODAS defaultwert=\"" +
                                            SecurityElement.Escape(datensatz.Attribute("LODASdefault").Value) +
                                            "\">" +
                                            SecurityElement.Escape(datensatz.Attribute("LODASwert").Value) +
                                            "</bezeichnungLODAS>");
                    // Reading .Value on a missing attribute throws NullReferenceException, so
                    // every attribute used here is effectively required; one missing attribute
                    // ends the whole template through the SystemException handler.
                    textwriter.WriteLine("\t\t<bezeichnungLuG unterkombifeld=\"" +
                                            SecurityElement.Escape(datensatz.Attribute("LuGunterkombifeld").Value) +
                                            "\" kombifeld=\"" + 
                                            SecurityElement.Escape(datensatz.Attribute("LuGkombifeld").Value) +
                                            "\">" +
                                            SecurityElement.Escape(datensatz.Attribute("LuGwert").Value) +
                                            "</bezeichnungLuG>");
                    // Only records whose art_der_daten is exactly "MPD" get the standardwert
                    // attribute; fachlicheDatentransformation later selects the same "MPD" value
                    // from ArtDerDaten for master-data cleanup.
                    if (datensatz.Attribute("art_der_daten").Value == "MPD")
                    {
                        textwriter.WriteLine("\t\t<bezeichnungLexware ArtDerDaten=\"" +
                                datensatz.Attribute("art_der_daten").Value +
                                "\" standardwert=\"" +
                                SecurityElement.Escape(datensatz.Attribute("standardwert").Value) +
                                "\">" +
                                SecurityElement.Escape(datensatz.Attribute("BezeichnungLexware").Value) +
                                "</bezeichnungLexware>");
                    }
                    else
                    {
                        // Any value other than "MPD", including an empty one, takes this shorter
                        // form without standardwert.
                        textwriter.WriteLine("\t\t<bezeichnungLexware ArtDerDaten=\"" +
                                datensatz.Attribute("art_der_daten").Value +
                                "\">" +
                                SecurityElement.Escape(datensatz.Attribute("BezeichnungLexware").Value) +
                                "</bezeichnungLexware>");
                    }
                    // Field-group id and text are written as they stand; the spaces around '=' are
                    // still well-formed XML.
                    textwriter.WriteLine("\t\t<feldgruppe id = \"" +
                                            datensatz.Attribute("FeldID").Value +
                                            "\">" +
                                            datensatz.Attribute("FeldGruppe").Value +
                                            "</feldgruppe>");
                    // Writes the table number as the id attribute and the table name as text.
                    // anzahlSatzbeschreibungen later parses such ids with int.Parse, so they must
                    // be integers there.
                    textwriter.WriteLine("\t\t<lodasTabelle id=\"" +
                                            datensatz.Attribute("LodasTabelleNr").Value +
                                            "\">" +
                                            datensatz.Attribute("LodasTabelle").Value +
                                            "</lodasTabelle>");
                    //----Transformationen LODAS/LuG----
                    if (datensatz.Attribute("LODAStransform").Value == "1")
                    {
                        // With flag "1", the element text is the LODASwert label.
                        // fachlicheDatentransformation compares this text with a mapping's
                        // bezeichnung attribute to choose which name mapping to apply.
                        textwriter.WriteLine("\t\t<transformationLODAS flag=\"" +
                                                datensatz.Attribute("LODAStransform").Value +
                                                "\">" +
                                                SecurityElement.Escape(datensatz.Attribute("LODASwert").Value) +
                                                "</transformationLODAS>");
                    }
                    else
                    {
                        // Any flag other than "1", including "0" or empty, gives an empty element
                        // that keeps the flag value. fachlicheDatentransformation then parses the
                        // flag with int.Parse, so an empty flag would throw there.
                        textwriter.WriteLine("\t\t<transformationLODAS flag=\"" +
                                                datensatz.Attribute("LODAStransform").Value +
                                                "\"></transformationLODAS>");
                    }
                    // Same rule as the LODAS flag, but for the LuG label. It is checked only when
                    // the target system is "LuG".
                    if (datensatz.Attribute("LuGtransform").Value == "1")
                    {
                        textwriter.WriteLine("\t\t<transformationLuG flag=\"" +
                                                datensatz.Attribute("LuGtransform").Value +
                                                "\">" +
                                                SecurityElement.Escape(datensatz.Attribute("LuGwert").Value) +
                                                "</transformationLuG>");
                    }
                    else
                    {
                        textwriter.WriteLine("\t\t<transformationLuG flag=\"" +
                                                datensatz.Attribute("LuGtransform").Value +
                                                "\"></transformationLuG>");
                    }
                    //----Transformationen----
                    if (datensatz.Attribute("system1").Value == "")
	                {
                        // An empty system1 writes a single placeholder transform with id "0".
                        // Slots 2 to 4 are only considered in the else branch, so they are dropped
                        // for such a record even if filled.
                        textwriter.WriteLine("\t\t<transform system=\"\" id=\"0\"></transform>");
	                }
                    else
                    {
                        // Only the two arithmetic actions carry a defaultwert attribute; every
                        // other action, such as konkat or split, omits it.
                        if (datensatz.Attribute("aktion1").Value == "subtrahieren" || datensatz.Attribute("aktion1").Value == "multipliziere")
                        {
                            // The slot number is part of each attribute name: system1, aktion1,
                            // nummer1, typ1, defaultwert1 and transformWert1 are all read for slot
                            // 1. The transformWert text becomes the value passed to the
                            // Datentransformation operations.
                            textwriter.WriteLine("\t\t<transform system=\""    + 
                                datensatz.Attribute("system1").Value         +
                                "\" id=\""                              +
                                datensatz.Attribute("aktion1").Value         + 
                                "\" nummer=\""                          +
                                datensatz.Attribute("nummer1").Value         +
                                "\" typ=\""                             +
                                datensatz.Attribute("typ1").Value            +
                                "\" defaultwert=\""                     +
                                datensatz.Attribute("defaultwert1").Value    +
                                "\">"                                   +
                                datensatz.Attribute("transformWert1").Value  +
                                "</transform>");   
                        }
                        else
                        {
                            // Non-arithmetic form: the same fields as above without defaultwert.
                            textwriter.WriteLine("\t\t<transform system=\""+ 
                                datensatz.Attribute("system1").Value         +
                                "\" id=\""                              +
                                datensatz.Attribute("aktion1").Value         + 
                                "\" nummer=\""                          +
                                datensatz.Attribute("nummer1").Value         +
                                "\" typ=\""                             +
                                datensatz.Attribute("typ1").Value            +
                                "\">"                                   +
                                datensatz.Attribute("transformWert1").Value  +
                                "</transform>");   
                        }
                        
                        // The test searches the serialized element text, so it is true whenever
                        // the text "aktion2" appears anywhere in the record, whether as an
                        // attribute name or inside a value. Slots 2, 3 and 4 are tested
                        // independently, so slot 3 can be written without slot 2.
                        if (datensatz.ToString().Contains("aktion2"))
                        {
                            // Same arithmetic/non-arithmetic split as slot 1, with the attribute
                            // names ending in 2.
                            if (datensatz.Attribute("aktion2").Value == "subtrahieren" || datensatz.Attribute("aktion2").Value == "multipliziere")
                            {
                                textwriter.WriteLine("\t\t<transform system=\""    +
                                    datensatz.Attribute("system2").Value         +
                                    "\" id=\""                              +
                                    datensatz.Attribute("aktion2").Value         +
                                    "\" nummer=\""                          +
                                    datensatz.Attribute("nummer2").Value         +
                                    "\" typ=\""                             +
                                    datensatz.Attribute("typ2").Value            +
                                    "\" defaultwert=\""                     +
                                    datensatz.Attribute("defaultwert2").Value    +
                                    "\">"                                   +
                                    datensatz.Attribute("transformWert2").Value  +
                                    "</transform>");
                            }
                            else
                            {
                                textwriter.WriteLine("\t\t<transform system=\"" +
                                    datensatz.Attribute("system2").Value         +
                                    "\" id=\""                              +
                                    datensatz.Attribute("aktion2").Value         +
                                    "\" nummer=\""                          +
                                    datensatz.Attribute("nummer2").Value         +
                                    "\" typ=\""                             +
                                    datensatz.Attribute("typ2").Value            +
                                    "\">"                                   +
                                    datensatz.Attribute("transformWert2").Value  +
                                    "</transform>");
                            }
                            
                        }
                        // Third optional slot, with the same substring test and layout as slot 2.
                        if (datensatz.ToString().Contains("aktion3"))
                        {
                            if (datensatz.Attribute("aktion3").Value == "subtrahieren" || datensatz.Attribute("aktion3").Value == "multipliziere")
                            {
                                textwriter.WriteLine("\t\t<transform system=\""    +
                                    datensatz.Attribute("system3").Value         +
                                    "\" id=\""                              +
                                    datensatz.Attribute("aktion3").Value         +
                                    "\" nummer=\""                          +
                                    datensatz.Attribute("nummer3").Value         +
                                    "\" typ=\""                             +
                                    datensatz.Attribute("typ3").Value            +
                                    "\" defaultwert=\""                     +
                                    datensatz.Attribute("defaultwert3").Value    +
                                    "\">"                                   +
                                    datensatz.Attribute("transformWert3").Value  +
                                    "</transform>");
                            }
                            else
                            {
                                textwriter.WriteLine("\t\t<transform system=\"" +
                                    datensatz.Attribute("system3").Value         +
                                    "\" id=\""                              +
                                    datensatz.Attribute("aktion3").Value         +
                                    "\" nummer=\""                          +
                                    datensatz.Attribute("nummer3").Value         +
                                    "\" typ=\""                             +
                                    datensatz.Attribute("typ3").Value            +
                                    "\">"                                   +
                                    datensatz.Attribute("transformWert3").Value  +
                                    "</transform>");
                            }
                         }
                        // Fourth and last optional slot; a record can therefore carry at most four
                        // transform elements.
                        if (datensatz.ToString().Contains("aktion4"))
                        {
                            if (datensatz.Attribute("aktion4").Value == "subtrahieren" || datensatz.Attribute("aktion4").Value == "multipliziere")
                            {
                                textwriter.WriteLine("\t\t<transform system=\""    +
                                    datensatz.Attribute("system4").Value         +
                                    "\" id=\""                              +
                                    datensatz.Attribute("aktion4").Value         +
                                    "\" nummer=\""                          +
                                    datensatz.Attribute("nummer4").Value         +
                                    "\" typ=\""                             +
                                    datensatz.Attribute("typ4").Value            +
                                    "\" defaultwert=\""                     +
                                    datensatz.Attribute("defaultwert4").Value    +
                                    "\">"                                   +
                                    datensatz.Attribute("transformWert4").Value  +
                                    "</transform>");
                            }
                            else
                            {
                                textwriter.WriteLine("\t\t<transform system=\"" +
                                    datensatz.Attribute("system4").Value         +
                                    "\" id=\""                              +
                                    datensatz.Attribute("aktion4").Value         +
                                    "\" nummer=\""                          +
                                    datensatz.Attribute("nummer4").Value         +
                                    "\" typ=\""                             +
                                    datensatz.Attribute("typ4").Value            +
                                    "\">"                                   +
                                    datensatz.Attribute("transformWert4").Value  +
                                    "</transform>");
                            }
                       }
                    }

                    // Closes the metadaten and datensatz elements opened for this record.
                    textwriter.WriteLine("\t</metadaten>");
                    textwriter.WriteLine("</datensatz>");
                }
                // The root element is closed only after the last record, so the file is complete
                // XML only on this path.
                textwriter.WriteLine("</transformationsdaten>");
                // The writer is also closed on an exception, by the finally block below; the file
                // may then be incomplete.
                textwriter.Close();

                // Returning true means the whole template was written; the reader is still closed
                // by the finally block.
                return true;
            }
            catch (XmlException xml)
            {
                // Each handler logs three entries: two summary lines with "BT" and level 3, then
                // the stack trace with "T" and level 2. Newlines in the stack trace are followed
                // by extra tabs so it lines up in the log.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Template konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tEs kam zu einem Fehler in der XML-Verarbeitung der Datei xmldaten.xml.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + xml.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (IOException io)
            {
                // IOException covers failures to open or read the metadata file and failures to
                // create or write the template.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Template konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDer Zugriff auf die XML Datei metadaten.xml war nicht möglich.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + io.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (SystemException sys)
            {
                // Catches the remaining system exceptions, such as NullReferenceException from a
                // missing attribute or root element. It must come after the two more specific
                // handlers, which also derive from SystemException.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Template konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDer Zugriff auf die XML Datei metaxml.xml war nicht möglich.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + sys.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (Exception e)
            {
                // Catches exceptions that do not derive from SystemException.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Template konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tEin allgeminer Fehler bei der Bearbeitung der Datei metaxml.xml trat auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            finally
            {
                // Runs on success and on every failure. Closing an already closed StreamWriter
                // again has no effect, so the earlier Close on the success path does no harm.
                if (txtreader != null)
                {
                    txtreader.Close();
                }
                if (textwriter != null)
                {
                    textwriter.Close();
                }
            }
        }


        // Validierung des XML Dokumentes nach der Datentransformation
        public bool validierenXMLDokument(string strDatei)
        {
            // Reads the given file once through a validating reader and returns true only if the
            // read ends with no validation event. The reader is declared outside the try so the
            // finally block can close it.
            XmlReader reader = null;
            try
            {
                //wählt Validierungstyp Schema
                XmlReaderSettings settings = new XmlReaderSettings();
                // Schema validation uses LexwareTransformation.xsd from the configuration
                // directory. It is added with a null namespace, so the schema's own
                // targetNamespace is used; the template declares it through
                // noNamespaceSchemaLocation.
                settings.ValidationType = ValidationType.Schema;
                //Schema zu XML-Dokument hinzufügen
                settings.Schemas.Add(null, Globals.strKonfigDir + "\\LexwareTransformation.xsd");

                //Kommentare sowie Leerzeichen ignorieren
                settings.IgnoreComments = true;
                // Comments and whitespace-only text are skipped while reading. These options do
                // not change which constraints the schema enforces.
                settings.IgnoreWhitespace = true;

                //Der Schemaverknüpfung wird ein Ereignishandler angeheftet -> wird bei Schemavalidierung aufgerufen
                settings.ValidationEventHandler += new ValidationEventHandler(validationCallback);

                //XML-Dokument nach vorhandensein der Validierungssettings öffnen
                reader = XmlReader.Create(strDatei, settings);

                //Einlesen des XML-Dokumentes
                while (reader.Read()) ;

                // A validation error throws out of the loop; the finally block below closes the
                // reader then.
                reader.Close();
                // Reached only if the loop read to the end, because validationCallback throws on
                // the first validation event.
                logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die Validierung des XML-Dokumentes war erfolgreich", DateTime.Now, "T", 1);
                return true;
            }
            catch (XmlException xml)
            {
                // XmlException here means the file itself is not well-formed XML, as opposed to a
                // schema violation.
                logTechnisch.erstelleHinweismeldung(0,null,"Fehler","\tEs konnte kein valides Dokument erstellt werden." + strDatei, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie Validierung des XML-Dokumentes ist aufgrund eines XML-Fehlers Fehlgeschlagen.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + xml.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);

                return false;
            }
            catch (IOException io)
            {
                // File-access failures while opening the data file or loading the schema end up
                // here.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tEs konnte kein valides Dokument erstellt werden." + strDatei, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie Validierung des XML-Dokumentes ist aufgrund eines Dateizugrifffehlers fehlgeschlagen.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + io.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (SystemException sys)
            {
                // Schema violations arrive here: the callback throws XmlSchemaValidationException,
                // which derives from XmlSchemaException and so from SystemException.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tEs konnte kein valides Dokument erstellt werden." + strDatei, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie Validierung des XML-Dokumentes ist aufgrund eines Dateizugrifffehlers fehlgeschlagen.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + sys.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (Exception e)
            {
                // Catches exceptions that do not derive from SystemException.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tEs konnte kein valides Dokument erstellt werden." + strDatei, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie Validierung des XML-Dokumentes ist aufgrund einer allgemeinen Ausnahme fehlgeschlagen.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            finally
            {
                // Closes the reader on every path, including when a validation error left the read
                // loop early.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        // -------------------------------XMLTransformation-------------------------------
        // Fehlermeldungen für die XMl-Validierung
        private static void validationCallback(object sender, ValidationEventArgs e)
        {
            // Rethrows the event's exception out of reader.Read(), so validation stops at the
            // first reported problem instead of collecting all of them. The method is static and
            // has no logger; validierenXMLDokument does the logging.
            throw e.Exception;
        }


        // transformiert betragsrelevante Daten
        public bool fachlicheDatentransformation(string strSoftwaresystem, System.Windows.Forms.ProgressBar progressBar, System.Windows.Forms.Label lblProgressbezeichnung)
        {
            // Transforms xmldaten.xml in place in four stages: name mappings from zuordnung.xml,
            // then the simple per-record operations, then the numbered "transform" steps in
            // ascending order, then the MPD master-data cleanup. The document is saved after each
            // record. The progress bar is advanced per record in the first and last stages, and
            // per executed step in the third.
            try
            {
                // Called first, before either XML file is loaded.
                logTechnisch.erstelleDatensatzPersonalnummerZuordnung();
                
                // zuordnung.xml holds the name mappings; the same path is also passed to
                // Datentransformation below.
                XElement xTransformation = XElement.Load(Globals.strKonfigDir + "\\zuordnung.xml");
                // The whole data file is held in memory and mutated; each Save below writes that
                // in-memory state back over the same file.
                XElement xTransformData = XElement.Load(Globals.strDatenDir + "\\xmldaten.xml");
                
                // A missing anzahl_ds attribute throws NullReferenceException and a non-numeric
                // value throws FormatException; both end in the SystemException handler.
                int anzahl = int.Parse(xTransformData.Attribute("anzahl_ds").Value);
                // One-based record counter, used only in the progress text.
                int i = 1;
                // If zuordnung.xml has no zuordnungsdaten element, this is null. That fails only
                // when a record's flag requests a mapping for the selected system.
                XElement zuordnungsdaten = xTransformation.Element("zuordnungsdaten");
                // One Datentransformation instance serves all stages, so any state it keeps
                // carries over between records and passes.
                Datentransformation datentransformation = new Datentransformation(anzahl, Globals.strKonfigDir + "\\zuordnung.xml", logTechnisch);

                //Transformation nach Zuordnung (Abmahnungsvorlage, Beschäftigungsart, ...)
                foreach (XElement datensatz in xTransformData.Elements())
                {
                    //transformationsflag für diese Software geforded?
                    if ((int.Parse(datensatz.Element("metadaten").Element("transformationLODAS").Attribute("flag").Value) == 1) && (strSoftwaresystem == "LODAS"))
                    {
                        //Zuordnungsdäten durchgehen
                        foreach (XElement zuordnung in zuordnungsdaten.Elements())
                        {
                            // A mapping applies when its bezeichnung equals the text of
                            // transformationLODAS, which the template fills with the LODASwert
                            // label. Every mapping with that name is applied.
                            if (zuordnung.Attribute("bezeichnung").Value == datensatz.Element("metadaten").Element("transformationLODAS").Value)
                            {
                                //alle Elemente wurden analysiert
                                foreach (XElement bezeichnungKind in zuordnung.Elements())
                                {
                                    // Iteration über die Transforamtionen
                                    foreach (XElement inhaltKind in datensatz.Elements("inhalt"))
                                    {
                                        // Entries are the outer loop, so replacements can chain.
                                        // Example: with content "A" and entries A→X then X→Y, "A"
                                        // first becomes "X" and then "Y". If the entries are in
                                        // the reverse order, the result is "X".
                                        if (bezeichnungKind.Element("lexwarebezeichnung").Value == inhaltKind.Value)
                                        {
                                            // The match must be exact and covers the whole inhalt
                                            // text; partial matches are not replaced.
                                            inhaltKind.Value = bezeichnungKind.Element("datevbezeichnung").Value;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The LuG branch is identical to the LODAS branch. Because strSoftwaresystem
                    // equals at most one of the two names, at most one branch runs for each
                    // record.
                    if ((int.Parse(datensatz.Element("metadaten").Element("transformationLuG").Attribute("flag").Value) == 1) && (strSoftwaresystem == "LuG"))
                    {
                        //Zuordnungsdäten durchgehen
                        foreach (XElement zuordnung in zuordnungsdaten.Elements())
                        {
                            if (zuordnung.Attribute("bezeichnung").Value == datensatz.Element("metadaten").Element("transformationLuG").Value)
                            {
                                //alle Elemente wurden analysiert
                                foreach (XElement bezeichnungKind in zuordnung.Elements())
                                {
                                    // Iteration über die Transforamtionen
                                    foreach (XElement inhaltKind in datensatz.Elements("inhalt"))
                                    {
                                        if (bezeichnungKind.Element("lexwarebezeichnung").Value == inhaltKind.Value)
                                        {
                                            inhaltKind.Value = bezeichnungKind.Element("datevbezeichnung").Value;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The file is rewritten after each record, so if a later record fails, the
                    // mappings already applied remain saved on disk.
                    xTransformData.Save(Globals.strDatenDir + "\\xmldaten.xml");

                    // A step runs only when both datensatzRelevant and inhalteVorhanden return
                    // true for it. Each operation gets the step's text value and the whole
                    // document, not only the current record.
                    foreach (XElement xTransform in datensatz.Element("metadaten").Elements("transform"))
                    {
                        //alle verwalteten Transformationen ausführen
                        if ((datentransformation.datensatzRelevant(xTransform, strSoftwaresystem)) && (datentransformation.inhalteVorhanden(datensatz)))
                        {
                            // Except for ersetzen, every operation here needs nummer "1". A step
                            // with any other nummer is skipped in this stage. The ifs are
                            // independent, but each tests a different id, so at most one fires per
                            // step.
                            if (xTransform.Attribute("id").Value == "konkat" && xTransform.Attribute("nummer").Value == "1")
                            {
                                datentransformation.konkat(xTransform.Value,xTransformData);
                            }
                            // ersetzen is the one operation that runs regardless of its nummer
                            // attribute.
                            if (xTransform.Attribute("id").Value == "ersetzen")
                            {
                                datentransformation.ersetzen(xTransform.Value, xTransformData);
                            }
                            if (xTransform.Attribute("id").Value == "multipliziere" && xTransform.Attribute("nummer").Value == "1")
                            {
                                // multipliziere and subtrahieren share one method, which gets the
                                // id to choose the operation and the software system.
                                datentransformation.arithmetischeOperation(xTransform.Value, xTransformData, xTransform.Attribute("id").Value,strSoftwaresystem);
                            }
                            if (xTransform.Attribute("id").Value == "subtrahieren" && xTransform.Attribute("nummer").Value == "1")
                            {
                                datentransformation.arithmetischeOperation(xTransform.Value, xTransformData, xTransform.Attribute("id").Value, strSoftwaresystem);
                            }
                            // "split" and "split2" call different methods: split and
                            // split_zeichenkette.
                            if (xTransform.Attribute("id").Value == "split" && xTransform.Attribute("nummer").Value == "1")
                            {
                                datentransformation.split(xTransform.Value, xTransformData);
                            }
                            if (xTransform.Attribute("id").Value == "split2" && xTransform.Attribute("nummer").Value == "1")
                            {
                                datentransformation.split_zeichenkette(xTransform.Value, xTransformData);
                            }
                            // Runs zeichenAuffuellen for steps with id "auffuellen" and nummer
                            // "1".
                            if (xTransform.Attribute("id").Value == "auffuellen" && xTransform.Attribute("nummer").Value == "1")
                            {
                                datentransformation.zeichenAuffuellen(xTransform.Value, xTransformData);
                            }
                        }
                    }
                    //Fortschrittszähler
                    Datenverarbeitung.ProgressBarSchritt(1, progressBar, lblProgressbezeichnung, "Daten werden verarbeitet..." +
                                                            "Transformation des Datenelementes " + i + " " + datensatz.Element("metadaten").Element("bezeichnungLexware").Value);
                    // The counter advances once per record, whether or not any step ran for it.
                    i++;
                }

                //anzahl an transformationsideen ermitteln
                int iAnzahlTransformationsideen = 0;
                // Finds the highest step number among all "transform" steps, which decides how
                // many ordered passes follow. Example: step values 2, 5 and 3 give 5 passes. The
                // text of each such step must be an integer, or int.Parse throws.
                foreach (XElement datensatz in xTransformData.Elements())
                {
                    foreach (XElement xTransform in datensatz.Element("metadaten").Elements("transform"))
                    {
                        if (xTransform.Attribute("id").Value == "transform")
                        {
                            // Steps with id "transform" are never handled in the first stage; they
                            // run only in the ordered passes below.
                            if (int.Parse(xTransform.Value) > iAnzahlTransformationsideen)
                            {
                                iAnzahlTransformationsideen = int.Parse(xTransform.Value);
                            }
                        }
                    }
                }

                //Durchlaufen der Transformationen nach Reihenfolge
                for (int j = 1; j <= iAnzahlTransformationsideen; j++)
			    {
                    // The counter is reset so that each pass numbers the records from 1 again.
                    i = 1;
                    // Pass j scans every record again, so numbered steps from different records
                    // run in step-number order, not in record order.
                    foreach (XElement datensatz in xTransformData.Elements())
                    {
                        foreach (XElement xTransform in datensatz.Element("metadaten").Elements("transform"))
                        {
                            //alle verwalteten Transformationen ausführen
                            if ((datentransformation.datensatzRelevant(xTransform, strSoftwaresystem)) && (datentransformation.inhalteVorhanden(datensatz)))
                            {
                                if (xTransform.Attribute("id").Value == "transform")
                                {
                                    // Only steps of typ "i" or "io" run here; other typ values
                                    // with id "transform" are ignored.
                                    if (xTransform.Attribute("typ").Value == "i" || xTransform.Attribute("typ").Value == "io")
                                    {
                                        // A step runs in the pass equal to its value. Example:
                                        // values 1 and 3 give passes 1, 2 and 3, and pass 2 runs
                                        // nothing. A value of 0 or below never runs.
                                        if (xTransform.Attribute("nummer").Value == "1" && int.Parse(xTransform.Value) == j)
                                        {
                                            // xTransform.Value equals j at this point. The
                                            // progress bar moves only when a step actually runs.
                                            datentransformation.transformieren(xTransform.Value,xTransformData,strSoftwaresystem);
                                            //Fortschrittszähler
                                            Datenverarbeitung.ProgressBarSchritt(1, progressBar, lblProgressbezeichnung, "Daten werden verarbeitet..." +
                                                                                        "Transformation des Datenelementes " + i + " " + datensatz.Element("metadaten").Element("bezeichnungLexware").Value);
                                        }
                                    }
                                }
                            }
                        }
                        // Counts records within the current pass.
                        i++;
                    }
			    }

                //Stammdateien für MPD verarbeiten(Leerzeichen)
                // ------ bis hier alle Datensätze transformiert
                foreach (XElement datensatz in xTransformData.Elements())
                {
                    // The ArtDerDaten attribute written by the template chooses the records that
                    // get bereinigeMandantenstammdaten.
                    if (datensatz.Element("metadaten").Element("bezeichnungLexware").Attribute("ArtDerDaten").Value == "MPD")
                    {
                        datentransformation.bereinigeMandantenstammdaten(datensatz);
                    }

                    Datenverarbeitung.ProgressBarSchritt(1, progressBar, lblProgressbezeichnung, "Daten werden verarbeitet..." +
                                            "Verarbeitung Stammdaten");

                    // As in the first stage, the file is saved after each record.
                    xTransformData.Save(Globals.strDatenDir + "\\xmldaten.xml");

                }

                // Logged only after every stage has finished; on any failure, the changes saved so
                // far stay on disk.
                logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die fachliche Datentransformation war erfolgreich", DateTime.Now, "T", 1);
                return true;
            }
            catch (XmlException xmlexc)                                 //-> Fehler XML verarbeitung
            {
                // XmlException here comes from loading either file, for example malformed XML or a
                // failed Save.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tBei der Datenaufbereitung trat ein Fehler auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie XML Datei ist fehlerhaft.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + xmlexc.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (IOException ioexc)                                   //-> Fehler File-Input-Output
            {
                // File-access failures while loading or saving the XML files end up here.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tBei der Datenaufbereitung trat ein Fehler auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDer Zugriff auf die XML-Datei war nicht möglich.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ioexc.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (SystemException syst)                                //-> Systemfehler
            {
                // NullReferenceException from missing elements or attributes and FormatException
                // from int.Parse end up here.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tBei der Datenaufbereitung trat ein Fehler auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie Verarbeitung der XML Datei war nicht möglich.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + syst.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (Exception all)                                       //-> allgemeine Ausnahmen
            {
                // Catches exceptions that do not derive from SystemException.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tBei der Datenaufbereitung trat ein Fehler auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tEin allgemeiner Fehler trat auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + all.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 1);
                return false;
            }
        }

        // erzeugt die Zieldatei (LODAS/ LuG)
        public ArrayList konstruiereZieldatei(string strSoftware, int intMandantennummer, int intBeraternummer, DateTime dtDatumErsteAbrechnung)
        {
            
            // Any software value other than "LODAS", including null, goes to the LuG branch. The
            // first-payroll date is passed only to the LuG builder.
            ArrayList alRueckgabe;
            if (strSoftware == "LODAS")
            {
                //Erstellen der LODAS-Datenimportdatei
                alRueckgabe = erstelleLODASDatei(intMandantennummer, intBeraternummer);
            }
            else
            {
                //Erstellen der LuG-Datenimportdatei
                alRueckgabe = erstelleLuGDatei(intMandantennummer, intBeraternummer, dtDatumErsteAbrechnung);
            }
            // A null list counts as failure. This method logs only success; any failure logging is
            // left to the builder methods.
            if (alRueckgabe != null)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die Importdatei für " + strSoftware + " wurde erfolgreich erstellt.", DateTime.Now, "T", 1);
            }
            // Returns the builder's list unchanged, or null.
            return alRueckgabe;
        }

        // Ermittelt die Anzahl an importierbaren Dateien und erstellt ggf. Fehlermeldung in Log-Datei
        public int anzahlSatzbeschreibungen(string strSoftware)
        {
            // Counts distinct ids in xmldaten.xml: table ids for "LODAS", field-group ids for any
            // other value. Id 0 is excluded from the count. Any exception returns 0, which cannot
            // be told apart from a file with no countable records.
            try
            {
                // Set to 1 once any record has id 0, so that id 0, which is stored in the lists
                // like any other id, is subtracted once at the end.
                int intTabelleNull = 0, intFeldgruppeNull = 0;
                // Start as true; the check below clears them when the id is already stored.
                bool neueTabelle = true, neueFeldgruppe = true;

                // The file is read again from disk, so the result reflects whatever was last saved
                // there.
                XElement XMLDatei = XElement.Load(Globals.strDatenDir + "\\xmldaten.xml");
                ArrayList alFgruppe = new ArrayList(), alTabelle = new ArrayList();
                foreach (XElement datensatz in XMLDatei.Elements())
                {
                    // Both ids must parse as integers; a missing element, missing attribute or
                    // non-numeric text ends in a catch block and returns 0.
                    int intFeldgruppe = int.Parse(datensatz.Element("metadaten").Element("feldgruppe").Attribute("id").Value),
                        intTabelle = int.Parse(datensatz.Element("metadaten").Element("lodasTabelle").Attribute("id").Value);

                    //Anzahl an sonstigen Daten ermitteln (z.b. eingetragene "0" für die feldgruppen id, Mappen / ZusatzMappen)
                    if (intTabelle == 0)
                    {
                        intTabelleNull = 1;
                    }
                    if (intFeldgruppe == 0)
                    {
                        intFeldgruppeNull = 1;
                    }

                    // The first record seeds both lists directly. After that, the lists only grow,
                    // so this branch runs only once.
                    if (alFgruppe.Count == 0 && alTabelle.Count == 0)
                    {
                        alFgruppe.Add(intFeldgruppe);
                        alTabelle.Add(intTabelle);
                    }
                    else
                    {
                        // Linear scans over the stored ids; boxed ints are compared by converting
                        // them to text and parsing them back.
                        for (int i = 0; i < alFgruppe.Count; i++)
			            {
                            if (intFeldgruppe == int.Parse(alFgruppe[i].ToString()))
	                        {
		                        neueFeldgruppe = false;
	                        }
			            }
                        for (int j = 0; j < alTabelle.Count; j++)
			            {
                            if (intTabelle == int.Parse(alTabelle[j].ToString()))
	                        {
		                        neueTabelle = false;
	                        }
			            }
                        // Each list gets the id only if no stored id matched it.
                        if (neueTabelle)
                        {
                            alTabelle.Add(intTabelle);
                        }
                        if (neueFeldgruppe)
                        {
                            alFgruppe.Add(intFeldgruppe);
                        }

                        // The new-id flags are reset per record so that the next record is checked
                        // fresh.
                        neueTabelle = true;
                        neueFeldgruppe = true;
                    }
                }
                // Example for LODAS: table ids 0, 10, 10, 12 give the list {0, 10, 12}. That is a
                // count of 3, minus 1 for the zero, so 2.
                if (strSoftware == "LODAS")
                {
                    return (alTabelle.Count - intTabelleNull);
                }
                else
                {
                    // Same calculation as for LODAS, but over the field-group ids.
                    return (alFgruppe.Count - intFeldgruppeNull);
                }
            }
            catch (XmlException xmlexc)
            {
                // Each handler logs a summary entry and the stack trace, then returns 0. The three
                // handlers below also add the exception message to the summary.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tFehler beim Ermitteln der Anzahl der Tabellen/ Feldgruppe.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + xmlexc.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return 0;
            }
            catch (IOException ioexc)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDateizugriffsfehler beim Ermitteln der Anzahl der Tabellen/ Feldgruppe\n\t\t" + ioexc.Message, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ioexc.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return 0;
            }
            catch (SystemException syst)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDateizugriffsfehler beim Ermitteln der Anzahl der Tabellen/ Feldgruppe\n\t\t" + syst.Message, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + syst.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return 0;
            }
            catch (Exception all)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tAllgemeiner Fehler beim Ermitteln der Anzahl der Tabellen/ Feldgruppe\n\t\t" + all.Message, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + all.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return 0;
            }
        }


        // Ermittelt die Versionsnummer des STIM-Schnittstellen abhängigen Tools (LODAS / Lug)
        public string ErmittleSchnittstellenversionsnummer(string strSoftware)
        {
            // Reads the Version value from the "STIM-Schnittstelle" key of Globals.LuGConfigData.
            // There is no try block, so a missing key or value surfaces as an exception to the
            // caller.
            Datev.ConfigDB.IConfigKey LuGVarKey = Globals.LuGConfigData.AdditionalInfo.GetKey("STIM-Schnittstelle");
            return LuGVarKey.AllStringValues["Version"];
        }
    }
}
