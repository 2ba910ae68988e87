/*
 * Turns exported payroll rows into a working XML file in stages that must run in order:
 * erstelleXMLTemplate writes xmltemplate.xml from the metadata records, erstellenXMLDatei fills
 * that template with one inhalt element per data row and saves xmldaten.xml, validierenXMLDokument
 * checks a file against the transformation schema, and fachlicheDatentransformation rewrites
 * xmldaten.xml with value mappings and ordered transform steps. anzahlSatzbeschreibungen then
 * reads the finished xmldaten.xml to count distinct tables or field groups, and
 * konstruiereZieldatei hands off to the builder for the chosen target system. The methods share no
 * fields except the logger; they share state only through files under Globals.strKonfigDir and
 * Globals.strDatenDir. Each public step catches its own exceptions, logs them, and reports failure
 * as false, null or 0 instead of throwing.
 */
using System;
using System.Collections;
using System.Linq;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;

namespace LexwareTool {
    partial class XMLVerarbeitung {
        /// <summary>
        /// Logger supplied by the caller; every success message and every catch block writes
        /// through it, with the summary lines tagged "BT" and the indented stack traces tagged "T".
        /// </summary>
        private Logging logTechnisch;

        /// <summary>
        /// Only stores the logger; all other input comes from method arguments and the files named
        /// in Globals, so no other setup is needed before the stage methods are called.
        /// </summary>
        public XMLVerarbeitung(Logging logTechnisch)
        {
            this.logTechnisch = logTechnisch;
        }
     
			/* erstelleXMLTemplate
			 * 
			 * Prozess der die XML Datei für die weitere Verarbeitung vorbereitet
			 * 
			 * Operationen:
			 * 
			 * 1. Läd die Metadatendatei in ein XML-Dokument
			 * 2. Formatiert das Template dabei wird aus den Attributen der metadaten.xml Einträge mit eindeutigerer und zielkonformerer Bezeichnung erstellt.
			 * 3. Speichert das Formatierte XML-Dokument unter xmltemplate.xml ab.
			 * 
			 * Rückgabewert:
			 * true - Verarbeitung erfolgreich
			 * false - Verarbeitung fehlgeschlagen
			 */
			public bool erstelleXMLTemplate()
        {
            // Every catch block below logs two summary lines plus the stack trace and returns
            // false. The order runs from the most specific type to the least specific, because the
            // first matching clause wins.
            TextReader tr = null;
            StreamWriter sw = null;
            try
            {
                // The reader detects a byte order mark and otherwise falls back to the system ANSI
                // code page. The writer overwrites any existing template with that same code page,
                // while the header line below declares iso-8859-1, so changing either encoding
                // requires changing the other for umlauts to survive.
                tr = new StreamReader(Globals.strKonfigDir + "\\" + Globals.strMetaDatei, System.Text.Encoding.Default, true);
                sw = new StreamWriter(Globals.strDatenDir + "\\xmltemplate.xml", false, System.Text.Encoding.Default);

                XDocument xMetadatei = XDocument.Load(tr);
                
                // The template is emitted as raw text lines, not built as an XDocument; the labels
                // and default values are escaped with SecurityElement.Escape, every other inserted
                // value becomes markup as it stands.
                sw.WriteLine("<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>");
                // The root points at the same schema file that validierenXMLDokument loads from
                // the configuration directory.
                sw.WriteLine("<transformationsdaten xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"LexwareTransformation.xsd\">");

	            // Each child of the metadata root becomes exactly one datensatz, in the same
	            // order. erstellenXMLDatei depends on that order, because it compares each record
	            // with the one before it (vorherigerDatensatz).
	            foreach(XElement datensatz in xMetadatei.Element("root").Elements())
                {
                    // Concatenating the XAttribute itself, not its Value, inserts its XML form, so
                    // id 7 produces the comment "<!-- Datensatz id="7"-->". A missing id attribute
                    // concatenates as an empty string.
                    sw.WriteLine("<!-- Datensatz "+ datensatz.Attribute("id") + "-->");
                    sw.WriteLine("");
                    sw.WriteLine("<datensatz>");
                    sw.WriteLine("\t<metadaten>");
                    // The text is LODASwert and the defaultwert attribute comes from LODASdefault.
                    // A record missing any attribute read here throws NullReferenceException,
                    // because Attribute returns null and .Value dereferences it.
                    sw.WriteLine("\t\t<bezeichnungLODAS defaultwert=\"" + SecurityElement.Escape(datensatz.Attribute("LODASdefault").Value) + "\">" + SecurityElement.Escape(datensatz.Attribute("LODASwert").Value) + "</bezeichnungLODAS>");
                    // LuGkombifeld is copied verbatim. erstellenXMLDatei treats the literal text
                    // "null" as meaning the record belongs to no combined field.
                    sw.WriteLine("\t\t<bezeichnungLuG unterkombifeld=\"" + SecurityElement.Escape(datensatz.Attribute("LuGunterkombifeld").Value) + "\" kombifeld=\"" + SecurityElement.Escape(datensatz.Attribute("LuGkombifeld").Value) + "\">" + SecurityElement.Escape(datensatz.Attribute("LuGwert").Value) + "</bezeichnungLuG>");
                    // Only "MPD" records carry a standardwert attribute. Later,
                    // fachlicheDatentransformation passes exactly these records to
                    // bereinigeMandantenstammdaten.
                    if (datensatz.Attribute("art_der_daten").Value == "MPD")
                    {
                        sw.WriteLine("\t\t<bezeichnungLexware ArtDerDaten=\"" + datensatz.Attribute("art_der_daten").Value + "\" standardwert=\"" + SecurityElement.Escape(datensatz.Attribute("standardwert").Value) + "\">" + SecurityElement.Escape(datensatz.Attribute("BezeichnungLexware").Value) + "</bezeichnungLexware>");
                    }
                    else
                    {
                        sw.WriteLine("\t\t<bezeichnungLexware ArtDerDaten=\"" + datensatz.Attribute("art_der_daten").Value + "\">" + SecurityElement.Escape(datensatz.Attribute("BezeichnungLexware").Value) + "</bezeichnungLexware>");
                    }
                    // The feldgruppe id is FeldID. Id "0" gets special handling twice: the LuG gap
                    // filling skips it, and anzahlSatzbeschreibungen subtracts it from the count.
                    sw.WriteLine("\t\t<feldgruppe id = \"" + datensatz.Attribute("FeldID").Value + "\">" + datensatz.Attribute("FeldGruppe").Value + "</feldgruppe>");
                    // The lodasTabelle id is parsed as an int in anzahlSatzbeschreibungen, where
                    // table 0 is subtracted from the LODAS count, so it must be numeric.
                    sw.WriteLine("\t\t<lodasTabelle id=\"" + datensatz.Attribute("LodasTabelleNr").Value + "\">" + datensatz.Attribute("LodasTabelle").Value + "</lodasTabelle>");
                    

                    // With flag "1" the element text is LODASwert, which
                    // fachlicheDatentransformation looks up as a bezeichnung in zuordnung.xml. Any
                    // other flag gets empty text. The flag is later read with int.Parse, so it
                    // must be numeric.
                    if (datensatz.Attribute("LODAStransform").Value == "1")
                    {
                        sw.WriteLine("\t\t<transformationLODAS flag=\"" + datensatz.Attribute("LODAStransform").Value + "\">" + SecurityElement.Escape(datensatz.Attribute("LODASwert").Value) + "</transformationLODAS>");
                    }
                    else {
                        sw.WriteLine("\t\t<transformationLODAS flag=\"" + datensatz.Attribute("LODAStransform").Value + "\"></transformationLODAS>");
                    }
                    // Same rule for the LuG side: flag "1" puts LuGwert into the text as the
                    // mapping group name, and any other flag leaves the text empty.
                    if (datensatz.Attribute("LuGtransform").Value == "1")
                    {
                        sw.WriteLine("\t\t<transformationLuG flag=\"" + datensatz.Attribute("LuGtransform").Value + "\">" + SecurityElement.Escape(datensatz.Attribute("LuGwert").Value) + "</transformationLuG>");
                    }
                    else {
                        sw.WriteLine("\t\t<transformationLuG flag=\"" + datensatz.Attribute("LuGtransform").Value + "\"></transformationLuG>");
                    }

            // Without a first step, a placeholder transform with an empty system and id "0" is
            // written, so every record still carries a transform element. Id "0" matches none of
            // the dispatch branches in fachlicheDatentransformation. Steps 2 to 4 are considered
            // only when system1 is non-empty.
            if (datensatz.Attribute("system1").Value == "") {
                sw.WriteLine("\t\t<transform system=\"" + "" + "\" id=\"" + 0 + "\">" + "" + "</transform>");
            }
            else
            {
                // Only the arithmetic actions carry defaultwert. The nummer and typ values are
                // copied as given; fachlicheDatentransformation acts only on nummer "1", and for
                // id "transform" only on typ "i" or "io".
                if (datensatz.Attribute("aktion1").Value == "subtrahieren" || datensatz.Attribute("aktion1").Value == "multipliziere")
                {
                    sw.WriteLine("\t\t<transform system=\"" + datensatz.Attribute("system1").Value + "\" id=\"" + datensatz.Attribute("aktion1").Value + "\" nummer=\"" + datensatz.Attribute("nummer1").Value + "\" typ=\"" + datensatz.Attribute("typ1").Value + "\" defaultwert=\"" + datensatz.Attribute("defaultwert1").Value + "\">" + datensatz.Attribute("transformWert1").Value + "</transform>");
                }
                else
                {
                    sw.WriteLine("\t\t<transform system=\"" + datensatz.Attribute("system1").Value + "\" id=\"" + datensatz.Attribute("aktion1").Value + "\" nummer=\"" + datensatz.Attribute("nummer1").Value + "\" typ=\"" + datensatz.Attribute("typ1").Value + "\">" + datensatz.Attribute("transformWert1").Value + "</transform>");
                }

                // A second step is detected by searching the record's serialized XML for the text
                // "aktion2". That matches the attribute name, and also any attribute value
                // containing that text. Once it matches, system2, nummer2, typ2 and transformWert2
                // must all exist.
                if (datensatz.ToString().Contains("aktion2"))
                {
                    if (datensatz.Attribute("aktion2").Value == "subtrahieren" || datensatz.Attribute("aktion2").Value == "multipliziere")
                    {
                        sw.WriteLine("\t\t<transform system=\"" + datensatz.Attribute("system2").Value + "\" id=\"" + datensatz.Attribute("aktion2").Value + "\" nummer=\"" + datensatz.Attribute("nummer2").Value + "\" typ=\"" + datensatz.Attribute("typ2").Value + "\" defaultwert=\"" + datensatz.Attribute("defaultwert2").Value + "\">" + datensatz.Attribute("transformWert2").Value + "</transform>");
                    }
                    else
                    {
                        sw.WriteLine("\t\t<transform system=\"" + datensatz.Attribute("system2").Value + "\" id=\"" + datensatz.Attribute("aktion2").Value + "\" nummer=\"" + datensatz.Attribute("nummer2").Value + "\" typ=\"" + datensatz.Attribute("typ2").Value + "\">" + datensatz.Attribute("transformWert2").Value + "</transform>");
                    }
                }
                // Steps 3 and 4 are tested independently of step 2, so a record may carry step 3
                // or 4 without the earlier ones; their transform elements are still written in
                // ascending step order.
                if (datensatz.ToString().Contains("aktion3"))
                {
                    if (datensatz.Attribute("aktion3").Value == "subtrahieren" || datensatz.Attribute("aktion3").Value == "multipliziere")
                    {
                        sw.WriteLine("\t\t<transform system=\"" + datensatz.Attribute("system3").Value + "\" id=\"" + datensatz.Attribute("aktion3").Value + "\" nummer=\"" + datensatz.Attribute("nummer3").Value + "\" typ=\"" + datensatz.Attribute("typ3").Value + "\" defaultwert=\"" + datensatz.Attribute("defaultwert3").Value + "\">" + datensatz.Attribute("transformWert3").Value + "</transform>");
                    }
                    else
                    {
                        sw.WriteLine("\t\t<transform system=\"" + datensatz.Attribute("system3").Value + "\" id=\"" + datensatz.Attribute("aktion3").Value + "\" nummer=\"" + datensatz.Attribute("nummer3").Value + "\" typ=\"" + datensatz.Attribute("typ3").Value + "\">" + datensatz.Attribute("transformWert3").Value + "</transform>");
                    }
                }

                if (datensatz.ToString().Contains("aktion4"))
                {
                    if (datensatz.Attribute("aktion4").Value == "subtrahieren" || datensatz.Attribute("aktion4").Value == "multipliziere")
                    {
                        sw.WriteLine("\t\t<transform system=\"" + datensatz.Attribute("system4").Value + "\" id=\"" + datensatz.Attribute("aktion4").Value + "\" nummer=\"" + datensatz.Attribute("nummer4").Value + "\" typ=\"" + datensatz.Attribute("typ4").Value + "\" defaultwert=\"" + datensatz.Attribute("defaultwert4").Value + "\">" + datensatz.Attribute("transformWert4").Value + "</transform>");
                    }
                    else
                    {
                        sw.WriteLine("\t\t<transform system=\"" + datensatz.Attribute("system4").Value + "\" id=\"" + datensatz.Attribute("aktion4").Value + "\" nummer=\"" + datensatz.Attribute("nummer4").Value + "\" typ=\"" + datensatz.Attribute("typ4").Value + "\">" + datensatz.Attribute("transformWert4").Value + "</transform>");
                    }
                }
            }
                        

                    sw.WriteLine("\t</metadaten>");
                    sw.WriteLine("</datensatz>");
                }

                // The root is closed only after all records; an exception before this point leaves
                // a truncated template on disk, which the finally block below releases.
                sw.WriteLine("</transformationsdaten>");

                // Close flushes the buffered lines, so the template file is complete only after
                // this call returns.
                sw.Close();
                return true;
            }
            catch (XmlException e)
            {
                // Raised by XDocument.Load when the metadata file is not well-formed XML.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Template konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tEs kam zu einem Fehler in der XML-Verarbeitung der Datei xmldaten.xml.", DateTime.Now, "BT", 3);
                // Each newline in the stack trace is followed by six tabs, so a multi-line trace
                // stays indented under its summary lines in the log.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (IOException e)
            {
                // Covers failures to open or read the metadata file and to create or write the
                // template.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Template konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDer Zugriff auf die XML Datei metadaten.xml war nicht möglich.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (SystemException ex)
            {
                // Catches the remaining runtime errors, most commonly NullReferenceException from
                // a metadata record that lacks one of the attributes read above.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Template konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDer Zugriff auf die XML Datei metaxml.xml war nicht möglich.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + ex.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (Exception e)
            {
                // Last resort for any exception type not derived from SystemException.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Template konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tEin allgeminer Fehler bei der Bearbeitung der Datei metaxml.xml trat auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            finally
            {
                // Releases the metadata file and the template on every path.
                if (tr != null)
                {
                    tr.Close();
                }
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

		/* erstellenXMLDatei
		 * 
		 * Prozess, der die Daten aus der Textdatei in die xmltemplate.xml einträgt.
		 * 
		 * Operationen:
		 * 
		 * 1. Läd die Datei xmltemplate.xml in ein XML-Dokument
		 * 2. Trägt die Mandantennummer und den ersten Abrechnungsmonat in die entsprechenden Datensätze ein
		 * 3. Überprüft ob die Spaltenbezeichnung der Textdatei mit dem Datensatz übereinstimmt. Wenn ja wird der Wert aus der Textdatei in das XML-Dokument eingetragen.
		 * 4.1 Spezifische Behandlung bei LuG:s. eigentlich untypisch aber für den ersten Abrechnungsmonat notwendig
		 * 4.2 Spezielle Behandlung für Lug, bei der die fehlen Feldgruppen hinzugefügt werden.
		 * 
		 * Rückgabewert:
		 * true - Operation erfolgreich
		 * false - Operation fehlgeschlagen
		 */
		public bool erstellenXMLDatei(ArrayList alLexwareDaten, int iMandantennummer, DateTime DatumErsteAbrechnung, string strSoftware)
        {
            // alLexwareDaten holds string arrays: entry 0 is the header row of column names, and
            // entries 1 to Count-1 are data rows. A header plus three rows (Count 4) produces
            // datensatzid values 1 to 3 and anzahl_ds 3.
            TextReader tr = null;
            try
            {
                // Holds the header's column count; every data row must have the same length.
                int anzahlSpalten = 0;

                // Reads the file written by erstelleXMLTemplate, so that method must have
                // succeeded first.
                tr = new StreamReader(Globals.strDatenDir + "\\xmltemplate.xml", System.Text.Encoding.Default, true);
                XDocument xDaten = XDocument.Load(tr);
                // Replacing the declaration makes the saved xmldaten.xml declare iso-8859-1 with
                // standalone="yes", matching the template header.
                XDeclaration deklaration = new XDeclaration("1.0", "iso-8859-1", "yes");
                xDaten.Declaration = deklaration;
                // The first node is the root transformationsdaten, because the template's
                // Datensatz comments sit inside the root; Elements() below skips those comments
                // and yields only datensatz elements.
                XElement xWurzel = (XElement)xDaten.FirstNode;
                // Holds the previously processed datensatz, so that a record in a combined field
                // can add a date to a preceding "Gueltig_ab" record; it is assigned at the end of
                // each outer iteration.
                XElement vorherigerDatensatz = null;
 

                foreach (XElement datensatz in xWurzel.Elements())
                {
                    // The per-record row counter restarts at 0, so the inhalt ids of each record
                    // count 1, 2, 3, and so on independently of other records.
                    int dsZaehler = 0;
                    
                    //Spezielle Behandlung für die Mandantennummer aufgrund der bestehenden Werte im Metadatentemplate.
                    //Beraternummer wird seperat behandelt.
                    if (datensatz.Element("metadaten").Element("bezeichnungLuG").Value.Equals("Mandantennummer"))
                    {
                        // Writes the client number once per data row. AddAfterSelf inserts
                        // directly behind metadaten, so each new inhalt lands in front of the ones
                        // added before; with three rows the document order becomes datensatzid 3,
                        // 2, 1. That holds for every inhalt this method adds.
                        for (int j = 1; j < alLexwareDaten.Count; j++)
                        {
                            //datensatzZaehler verwenden, da ansonsten bei der Datensatze Numerierung keine Zuordnung passiert.
                            dsZaehler += 1;
                            datensatz.Element("metadaten").AddAfterSelf(new XElement("inhalt", new XAttribute("datensatzid", dsZaehler), iMandantennummer));    
                        }
                    }

                    // The first billing month goes into every data row of this record in "MM/yyyy"
                    // form.
                    if (datensatz.Element("metadaten").Element("bezeichnungLuG").Value.Equals("ErsterAbzurechnenderMonat"))
                    {
						for (int j = 1; j < alLexwareDaten.Count; j++)
						{
							//datensatzZaehler verwenden, da ansonsten bei der Datensatze Numerierung keine Zuordnung passiert.
							string monat;
							// Pads single-digit months with a leading zero, so month 3 gives "03"
							// and month 11 gives "11"; the year is appended after a slash in full.
							if (DatumErsteAbrechnung.Month < 10)
								monat = "0" + DatumErsteAbrechnung.Month;
							else
								monat = "" + DatumErsteAbrechnung.Month;
							dsZaehler += 1;
							datensatz.Element("metadaten").AddAfterSelf(new XElement("inhalt", new XAttribute("datensatzid", dsZaehler), monat + "/" + DatumErsteAbrechnung.Year));
						}
                    }

                    // For each data row, every column is compared with this record's source label;
                    // the header row is fetched again for each row.
                    for (int i = 1; i < alLexwareDaten.Count; i++)
                    {
                        string[] strKopfzeile = (string[])alLexwareDaten[0];
                        anzahlSpalten = strKopfzeile.Length;

                        for (int k = 0; k < ((string[])alLexwareDaten[i]).Length; k++)
                        {
                            // The length check runs inside the column loop, so a row of a
                            // different length aborts the whole method with BenutzerException. A
                            // row with zero columns never enters the loop and so passes unchecked.
                            if (anzahlSpalten != ((string[])alLexwareDaten[i]).Length)
                            {
                                throw new BenutzerException("Die Datensätze weisen eine ungleiche Anzahl an Elementen auf. Dadurch können die Daten nicht sinnvoll importiert werden");
                            }
                            
                            string[] zeile = ((string[])alLexwareDaten[i]);
                           
                            // Picks up the metadaten element, because the template writes it first
                            // and all inhalt inserts go after it, never before it.
                            XElement metadaten = datensatz.Elements().First();

                            // Stores the number of data rows on the root for
                            // fachlicheDatentransformation, which parses it. With only a header
                            // row no data row is visited, so the attribute is never set.
                            xWurzel.SetAttributeValue("anzahl_ds", alLexwareDaten.Count - 1);

                            // A column feeds a record only when the header text equals the
                            // record's source label exactly; empty header cells never match. A
                            // record with no matching column gets no inhalt from this loop, and
                            // duplicate header labels each add an inhalt with the next counter
                            // value.
                            if (metadaten.Element("bezeichnungLexware").Value == strKopfzeile[k] && strKopfzeile[k] != "")
                            {
                                // The cleaned value is written back into zeile, which is the same
                                // array held in alLexwareDaten, so the caller's row data is
                                // changed as well.
                                if (strKopfzeile[k] == "Personalnr.")
                                {
                                    //dient dazu, nur zahlende in der Personalnummer zu belassen und Buchstaben, Sonderzeichen etc. zu entfernen
                                    char[] chrZeichenkette = zeile[k].ToCharArray();
                                    zeile[k] = "";

                                    for (int anzahlZeichen = 0; anzahlZeichen < chrZeichenkette.Length; anzahlZeichen++)
                                    {
                                        // Keeps only ASCII digits and drops everything else,
                                        // including leading letters; "P-0042a" becomes "0042",
                                        // with the leading zeros kept.
                                        if (chrZeichenkette[anzahlZeichen] == '0' || chrZeichenkette[anzahlZeichen] == '1' || chrZeichenkette[anzahlZeichen] == '2' || chrZeichenkette[anzahlZeichen] == '3'|| chrZeichenkette[anzahlZeichen] == '4'
                                            || chrZeichenkette[anzahlZeichen] == '5' || chrZeichenkette[anzahlZeichen] == '6' || chrZeichenkette[anzahlZeichen] == '7' || chrZeichenkette[anzahlZeichen] == '8' || chrZeichenkette[anzahlZeichen] == '9')
                                        {
                                            zeile[k] += chrZeichenkette[anzahlZeichen];
                                        }
                                    }
                                }
                               
								// The counter advances before the insert, so the first match in a
								// row gets id 1.
								dsZaehler += 1;
								// Replace makes a single left-to-right pass, so each pair of
								// spaces collapses once: four spaces become two, and three spaces
								// become two.
								metadaten.AddAfterSelf(new XElement("inhalt", new XAttribute("datensatzid", dsZaehler), zeile[k].Replace("  ", " ")));
                               

                                //Auf neue Feldgruppe prüfen um die Inhalte der Feldgruppen ggf. zu ändern und alle Inhalte in der korrekten Reihenfolge im XML Dokument zu haben.
                                if (metadaten.Element("bezeichnungLuG").Attribute("kombifeld").Value != "null")
                                {

                                    // Only records whose kombifeld is not the text "null" take
                                    // part in the "Gueltig_ab" backfill.
                                    string strKomb = metadaten.Element("bezeichnungLuG").Attribute("kombifeld").Value;
                                    
                                    //Prüfen ob aus dem vorherigen Element das neue entsteht
                                    if (vorherigerDatensatz.Element("metadaten").Element("bezeichnungLuG").Attribute("kombifeld").Value == strKomb &&
                                        vorherigerDatensatz.Element("metadaten").Element("bezeichnungLuG").Value == "Gueltig_ab" &&
                                        zeile[k].Trim() != "")
                                    {
                                        // When the preceding record belongs to the same combined
                                        // field and is labelled "Gueltig_ab" and the value is not
                                        // empty, it receives the
                                        // first billing month under the same datensatzid as the
                                        // value just added. A validity date therefore exists
                                        // exactly for the rows that have a value in this field.
                                        string monat;
                                        if (DatumErsteAbrechnung.Month < 10)
                                            monat = "0" + DatumErsteAbrechnung.Month;
                                        else
                                            monat = "" + DatumErsteAbrechnung.Month;
                                        vorherigerDatensatz.Element("metadaten").AddAfterSelf(new XElement("inhalt", new XAttribute("datensatzid", dsZaehler), monat + "/" + DatumErsteAbrechnung.Year));
                                    }
                                }
                                // Code Ende
                            }
                        }

                    }
                    // Set only after all rows of the record are processed, so during the next
                    // record it refers to this one.
                    vorherigerDatensatz = datensatz;

                }
                
                // The template reader is released before xmldaten.xml is written; the output file
                // in the data directory is overwritten each run.
                tr.Close();
                StreamWriter swwriter = new StreamWriter(Globals.strDatenDir + "\\xmldaten.xml", false, System.Text.Encoding.Default);
                xDaten.Save(swwriter);
                swwriter.Flush();
                swwriter.Close();

                // The LuG post-pass reloads the saved file and makes every record of a field group
                // hold one inhalt per data row, even if its own column was missing.
                if (strSoftware == "LuG")
                {
                    //Änderung bei Lug: fehlende Feldgruppen in die xmldaten datei einfügen
                    vorherigerDatensatz = null;
                   
                   
                    XElement datenXMLTree = XElement.Load(Globals.strDatenDir + "\\xmldaten.xml");
                    
                    ArrayList alFeldgruppenIDs = new ArrayList();
                    string strFeldgruppenID = null;
                    // A record counts as filled when its last node contains "</inhalt>". Since
                    // inhalt elements always follow metadaten, an empty record ends with
                    // metadaten. Empty inhalt values still serialize with an end tag, so they
                    // count as filled. Group id "0" is excluded.
                    foreach (XElement element in datenXMLTree.Elements())
                    {
                        //Überprüfung um internen Check zu umgehen 
                        if (element.Element("metadaten").Element("feldgruppe").Attribute("id").Value != strFeldgruppenID &&
                            element.Element("metadaten").Element("feldgruppe").Attribute("id").Value != "0" &&
                            element.LastNode.ToString().Contains("</inhalt>"))
                        {
                            // Duplicates are suppressed only against the id collected just before,
                            // so a group whose records are not adjacent is collected twice. The
                            // fill pass then finds those records already filled and adds nothing
                            // more.
                            strFeldgruppenID = element.Element("metadaten").Element("feldgruppe").Attribute("id").Value;
                            alFeldgruppenIDs.Add(strFeldgruppenID);
                        }                        
                    }
                    // Each record of a collected group that has no inhalt receives one empty
                    // inhalt per data row, with ids 1 to Count-1, inserted in the same reversed
                    // order as above.
                    foreach (string strID in alFeldgruppenIDs.ToArray())
                    {
                        foreach (XElement element in datenXMLTree.Elements())
                        {
                            if (element.Element("metadaten").Element("feldgruppe").Attribute("id").Value == strID)
                            {
                                if (!element.LastNode.ToString().Contains("</inhalt>"))
                                {
                                    //in diesem Fall ist in dem Datensatz kein Inhalt vorhanden, aber für die anderen Datensätze
                                    for (int i = 1; i < alLexwareDaten.Count; i++)
                                    {
                                        XElement inhaltFG = new XElement("inhalt", new XAttribute("datensatzid", i), "");
                                        element.Element("metadaten").AddAfterSelf(inhaltFG);
                                    }
                                }
                            }
                        }
                    }

                    //Änderung Ende
                    datenXMLTree.Save(Globals.strDatenDir + "\\xmldaten.xml");
                }

                // Logged only after both the main save and, for LuG, the post-pass save have
                // succeeded.
                logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die Daten der XML-Datei xmldaten.xml wurden erfolgreich eingelesen", DateTime.Now, "T", 1);
                return true;
            }
            catch (XmlException e)
            {
                // XmlException arises here from loading a template or saved file that is not
                // well-formed.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Dokument konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tEs kam zu einem Fehler in der XML-Verarbeitung der Datei xmldaten.xml.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (IOException e)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Dokument konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDer Zugriff auf die XML Datei xmldaten.xml war nicht möglich.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (NullReferenceException e)
            {
                // Raised when an element or attribute navigated above is absent, or when a row
                // entry is null.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Dokument konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDas Array war leer.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (SystemException e)
            {
                // Also covers InvalidCastException when a list entry is not a string array, and
                // index errors from row data.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Dokument konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDer Zugriff auf die XML Datei xmldaten.xml war nicht möglich.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (BenutzerException e)
            {
                // This clause comes after SystemException and still compiles, so BenutzerException
                // cannot derive from SystemException. It receives the unequal-row-length abort,
                // and it logs the summary and stack trace but not the exception's message.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Dokument konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (Exception e)
            {
                // Any other exception type lands here and is reported as a general failure.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDas XML Dokument konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tEin allgeminer Ausnahmefehler trat auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            finally
            {
                // Also releases the template when an error ended the loop.
                if (tr != null)
                {
                    tr.Close();
                }
            }
        }

		/* validierenXMLDokument
		 * 
		 * Prozess zur Validierung des erstellten XML-Dokumentes.
		 *
		 * Operationen:
		 * 
		 * 1. Liest das XML mit Anwendung eines Schema in ein XML Objekt.
		 * 2. Validiert allgemein, dabei werden Abweichungen als Ausnahmemeldungen geworfen. Ist die Validierung falsch breche ich die Verarbeitung ab (result == false)
		 * (Nachteil: Es wird kein Datum auf inhaltliche Richtigkeit überprüft)
		 * 
		 * Rückgabewert:
		 * true - Operation erfolgreich
		 * false - Operation fehlgeschlagen
		 */
		public bool validierenXMLDokument(string strDatei)
        {
            XmlReader xmlReader = null;
            try
            {
                // Validation follows the explicitly added schema only. The default ValidationFlags
                // do not include ProcessSchemaLocation, so the xsi:noNamespaceSchemaLocation hint
                // inside the document is not followed.
                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                xmlSettings.ValidationType = ValidationType.Schema;
                
        			// A null target namespace tells the schema set to take the namespace from the
        			// schema file itself.
        			xmlSettings.Schemas.Add(null, Globals.strKonfigDir + "\\LexwareTransformation.xsd");
                      
                
                // Skipping comments and whitespace means the template's Datensatz comments and
                // indentation produce no reader nodes.
                xmlSettings.IgnoreComments = true;
                xmlSettings.IgnoreWhitespace = true;
                // The handler throws, so reading stops at the first schema error instead of
                // collecting several.
                xmlSettings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(validationCallback);
                
                // strDatei is any path or URI the caller passes. Reading every node to the end of
                // the file is what drives the validation.
                xmlReader = XmlReader.Create(strDatei, xmlSettings);
               
                while (xmlReader.Read());

                // Reaching this line means the whole document was read without a schema or
                // well-formedness error.
                xmlReader.Close();

                logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die Validierung des XML-Dokumentes war erfolgreich", DateTime.Now, "T", 1);
                return true;
            }
            catch (XmlException e)
            {
                // Malformed XML in strDatei lands here; schema violations do not, because their
                // exception type derives from XmlSchemaException, which is a SystemException and
                // so lands in the branch below.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tEs konnte kein valides Dokument erstellt werden." + strDatei, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie Validierung des XML-Dokumentes ist aufgrund eines XML-Fehlers Fehlgeschlagen.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (IOException e)
            {
                // A missing or locked file surfaces as FileNotFoundException or another
                // IOException.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tEs konnte kein valides Dokument erstellt werden." + strDatei, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie Validierung des XML-Dokumentes ist aufgrund eines Dateizugrifffehlers fehlgeschlagen.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (SystemException e)
            {
                // Receives schema violations rethrown by validationCallback, as well as errors
                // while loading the schema itself.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tEs konnte kein valides Dokument erstellt werden." + strDatei, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie Validierung des XML-Dokumentes ist aufgrund eines Dateizugrifffehlers fehlgeschlagen.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (Exception e)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tEs konnte kein valides Dokument erstellt werden." + strDatei, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie Validierung des XML-Dokumentes ist aufgrund einer allgemeinen Ausnahme fehlgeschlagen.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            finally
            {
                // Also releases the file when a schema error ended the read.
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }
        }

        /// <summary>
        /// Rethrows the schema exception from inside XmlReader.Read, which turns the first
        /// validation error into an exception for the caller's catch blocks. The method is static
        /// because it uses no instance state.
        /// </summary>
        private static void validationCallback(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            throw e.Exception;
        }

        /* fachlicheDatentransformation
		 * 
		 * Prozess für die Verarbeitung der fachlichen Daten.
		 * 
		 * Aufgaben:
		 * 1. Erstellt die Datei zuordnung.xml
		 * 2. Lädt die xmldaten.xml in ein XML Dokument.
		 * 3. Erstellt das XML Element "zuordnungsdaten" das die Inhalte der Datei "zuordnung.xml" enthält.
		 * 4. Erstellt ein neues Objekt vom Typ Datentransformation.
		 * 5. Feijen für die Importdateien bei LODAS und LuG werden aufgefüllt.
		 * 6. Betreibt fachliche Verarbeitung im xmldaten.xml Objekt für den spezifischen Typen
		 * 7. Setzt die Prozessbar der Datenverarebitung
		 * 8. Transformiert Beraternummer und Mandantennummer.
		 * 
		 * Rückgabewerte:
		 * true - Operation erfolgreich
		 * false - Erstellung fehlgeschlagen
		 */
		public bool fachlicheDatentransformation(string strSoftwaresystem, ProgressBar progressBar, Label lblProgressbezeichnung)
        {
            // The stages below must run in this order: value mappings and ordinary steps per
            // record, then the "transform" steps by level, then cleanup of the MPD records.
            try
            {
                logTechnisch.erstelleDatensatzPersonalnummerZuordnung();

                // zuordnung.xml lives in the configuration directory. Its zuordnungsdaten child
                // holds mapping groups, each with a bezeichnung attribute and child pairs of a
                // source label and a target label.
                XElement zuordXMLtree = XElement.Load(Globals.strKonfigDir + "\\zuordnung.xml");
                XElement datenXMLTree = XElement.Load(Globals.strDatenDir + "\\xmldaten.xml");
                XElement zuordnungsdaten = zuordXMLtree.Element("zuordnungsdaten");

                // The row count comes from the anzahl_ds attribute set by erstellenXMLDatei, so
                // that method must have run. If the attribute is missing, the resulting
                // NullReferenceException ends in the SystemException branch.
                Datentransformation datentransformation = new Datentransformation(int.Parse(datenXMLTree.Attribute("anzahl_ds").Value), Globals.strKonfigDir + "\\zuordnung.xml", logTechnisch);
               
                int prozesszaehler = 1;

                // Records are processed in document order, so steps attached to earlier records
                // change the shared tree before later records are examined.
                foreach (XElement element in datenXMLTree.Elements())
                {
                    //eigentliche Verarbeitung für die Transformationen im Geschütz
                    //Zufügen und Austauschen von Inhalten in den jeweiligen Elementen
                    if (int.Parse(element.Element("metadaten").Element("transformationLODAS").Attribute("flag").Value) == 1 && strSoftwaresystem == "LODAS")
                    {
                        // Finds the mapping group named by the transformationLODAS text and
                        // replaces every inhalt equal to a pair's source label with its target
                        // label. Pairs apply one after another to the updated values, so pairs A
                        // to B and B to C turn "A" into "C".
                        foreach (XElement z in zuordnungsdaten.Elements())
                        {
                            if (z.Attribute("bezeichnung").Value == element.Element("metadaten").Element("transformationLODAS").Value)
                            {
                                foreach (XElement bezeichnungKind in z.Elements())
                                {
                                    foreach (XElement inhaltKind in element.Elements("inhalt"))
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
                    
                    // The same mapping applies for LuG when that flag is 1. strSoftwaresystem
                    // selects at most one of the two blocks.
                    if (int.Parse(element.Element("metadaten").Element("transformationLuG").Attribute("flag").Value) == 1 && strSoftwaresystem == "LuG")
                    {
                        foreach (XElement z in zuordnungsdaten.Elements())
                        {
                            if (z.Attribute("bezeichnung").Value == element.Element("metadaten").Element("transformationLuG").Value)
                            {
                                foreach (XElement bezeichnungKind in z.Elements())
                                {
                                    foreach (XElement inhaltKind in element.Elements("inhalt"))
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

                    
                    // The whole tree is written back once per record, so xmldaten.xml reflects all
                    // changes up to the current record.
                    datenXMLTree.Save(Globals.strDatenDir + "\\xmldaten.xml");


                    //Datenaufbereitung
                    // Nach Systemen unterscheidende Transformationsabfrage
                    // Transformationen finden immer über das transform element statt.
                    
                    foreach (XElement transform in element.Element("metadaten").Elements("transform"))   
                    {
                        // A step runs only if datentransformation.datensatzRelevant accepts it for
                        // the selected system and datentransformation.inhalteVorhanden finds content
                        // in the record. Each step receives its transformWert and the entire tree,
                        // so it can read and change other records.
                        if (datentransformation.datensatzRelevant(transform, strSoftwaresystem) && (datentransformation.inhalteVorhanden(element)))
                        {
                            // Most actions fire only on the transform with nummer "1"; "ersetzen"
                            // fires whatever its nummer. Ids "0" and "transform" match none of
                            // these branches.
                            if (transform.Attribute("id").Value == "konkat" && transform.Attribute("nummer").Value =="1")
                            {
                                datentransformation.konkat(transform.Value, datenXMLTree);
                            }

                            if (transform.Attribute("id").Value == "ersetzen")
                            {
                                datentransformation.ersetzen(transform.Value, datenXMLTree);
                            }

                            if (transform.Attribute("id").Value == "multipliziere" && transform.Attribute("nummer").Value == "1")
                            {
                                datentransformation.arithmetischeOperation(transform.Value, datenXMLTree, transform.Attribute("id").Value, strSoftwaresystem);
                            }

                            if (transform.Attribute("id").Value == "subtrahieren" && transform.Attribute("nummer").Value == "1")
                            {
                                datentransformation.arithmetischeOperation(transform.Value, datenXMLTree, transform.Attribute("id").Value, strSoftwaresystem);
                            }
                            if (transform.Attribute("id").Value == "split" && transform.Attribute("nummer").Value == "1")
                            {
                                datentransformation.split(transform.Value, datenXMLTree);
                            }
                            if (transform.Attribute("id").Value == "split2" && transform.Attribute("nummer").Value == "1")
                            {
                                datentransformation.split_zeichenkette(transform.Value, datenXMLTree);
                            }
                            if (transform.Attribute("id").Value == "auffuellen" && transform.Attribute("nummer").Value == "1")
                            {
                                datentransformation.zeichenAuffuellen(transform.Value, datenXMLTree);
                            }
                        }
                    }

                    // Advances the progress bar once per record, whether or not any step ran.
                    Datenverarbeitung.ProgressBarSchritt(1, progressBar, lblProgressbezeichnung, "Daten werden verarbeitet..." + "Transformation des Datenelementes " + prozesszaehler + " " + element.Element("metadaten").Element("bezeichnungLexware").Value);
                    prozesszaehler++;
                }



                //Transformationsabfrage bezogen auf die Transformation der Daten

                int intErmittlungKomplexität = 0;

                // Finds the highest level among "transform" steps; int.Parse fails with
                // FormatException on non-numeric text. Levels 1, 3 and 2 yield three passes.
                foreach (XElement kind in datenXMLTree.Elements())
                {
                    foreach (XElement transform in kind.Element("metadaten").Elements("transform"))
                    {
                        if (transform.Attribute("id").Value == "transform" && int.Parse(transform.Value) > intErmittlungKomplexität)
                        {
                            intErmittlungKomplexität = int.Parse(transform.Value);
                        }
                    }
                }

                // Pass i runs only the "transform" steps whose value equals i, so every level-1
                // transformation across all records finishes before any level-2 one starts.
                for (int i = 1; i <= intErmittlungKomplexität; i++)
                {
                    // The record counter restarts each pass and appears in the progress text,
                    // which advances only when a step actually runs.
                    prozesszaehler = 1;
                    foreach (XElement element in datenXMLTree.Elements())
                    {
                        foreach (XElement transform in element.Element("metadaten").Elements("transform"))
                        {
                            if (datentransformation.datensatzRelevant(transform, strSoftwaresystem) && (datentransformation.inhalteVorhanden(element)))
                            {
                                //Transform Elementunterscheidung
                                if (transform.Attribute("id").Value == "transform")
                                {
                                    // Only steps of typ "i" or "io" with nummer "1" take part in
                                    // the level passes.
                                    if (transform.Attribute("typ").Value == "i" || transform.Attribute("typ").Value == "io")
                                    {
                                        if (transform.Attribute("nummer").Value == "1" && int.Parse(transform.Value) == i)
                                            {
                                                datentransformation.transformieren(transform.Value, datenXMLTree, strSoftwaresystem);
                                                Datenverarbeitung.ProgressBarSchritt(1, progressBar, lblProgressbezeichnung, "Daten werden verarbeitet..." + "Transformation des Datenelementes " + prozesszaehler + " " + element.Element("metadaten").Element("bezeichnungLexware").Value);
                                            }
                                    }
                                }
                            }
                        }
                        prozesszaehler++;
                    }
                }

                //Bereinigung der Mandantenstammdaten.
                // Only "MPD" records go through bereinigeMandantenstammdaten. The tree is saved
                // after every record, so the last save holds the final state.
                foreach (XElement element in datenXMLTree.Elements())
                {
                    if (element.Element("metadaten").Element("bezeichnungLexware").Attribute("ArtDerDaten").Value == "MPD")
                    {
                        datentransformation.bereinigeMandantenstammdaten(element);
                    }

                    Datenverarbeitung.ProgressBarSchritt(1, progressBar, lblProgressbezeichnung, "Daten werden verarbeitet...Verarbeitung Stammdaten");
                    datenXMLTree.Save(Globals.strDatenDir + "\\xmldaten.xml");
                }

                // Logged only after all three stages completed without an exception.
                logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die fachliche Datentransformation war erfolgreich", DateTime.Now, "T", 1);
                return true;
            }
            catch (XmlException e)
            {
                // XmlException here comes from loading zuordnung.xml or xmldaten.xml when either
                // is not well-formed.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tBei der Datenaufbereitung trat ein Fehler auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie XML Datei ist fehlerhaft.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (IOException e)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tBei der Datenaufbereitung trat ein Fehler auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDer Zugriff auf die XML-Datei war nicht möglich.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (SystemException e)
            {
                // Catches FormatException from the int.Parse calls on flags and levels, and
                // NullReferenceException from absent elements or attributes.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tBei der Datenaufbereitung trat ein Fehler auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tDie Verarbeitung der XML Datei war nicht möglich.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return false;
            }
            catch (Exception e)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tBei der Datenaufbereitung trat ein Fehler auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\tEin allgemeiner Fehler trat auf.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 1);
                return false;
            }
        }

		/* konstruiereZieldatei
		 * 
		 * Prozess zur Erstellung der zielkonformen Datei.
		 * 
		 * Aufgabe:
		 * 
		 * 1. Ruft Prozess zur Erstellung des LODAS bzw. LuG File auf (Systemunterscheidung)
		 * 2. Meldet die erfolgreiche Erstellung an das Logging
		 * 
		 * Rückgabewerte:
		 * Die Zieldaten, null bei Fehler
		 */
		public ArrayList konstruiereZieldatei(string strSoftware, int intMandantennummer, int intBeraternummer, DateTime dtDatumErsteAbrechnung)
        {
            // Only the exact value "LODAS" selects the LODAS builder; any other value, including
            // "LuG" or null, takes the LuG path with the first billing date.
            ArrayList alZieldaten;

            if (strSoftware == "LODAS")
            {
                alZieldaten = erstelleLODASDatei(intMandantennummer, intBeraternummer);
            }
            else
            {
                alZieldaten = erstelleLuGDatei(intMandantennummer, intBeraternummer, dtDatumErsteAbrechnung);
            }

            // A null result means the builder failed; it is passed back to the caller without a
            // log entry here.
            if (alZieldaten != null)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die Importdatei für " + strSoftware + " wurde erfolgreich erstellt.", DateTime.Now, "T", 1);
            }
            return alZieldaten;
        }

        /// <summary>
        /// Counts distinct lodasTabelle ids for "LODAS", or distinct feldgruppe ids otherwise, and
        /// subtracts 1 when id 0 occurs. Tables 0, 5, 5 and 7 give the distinct set {0, 5, 7},
        /// which is 3 minus 1, so 2.
        /// </summary>
        public int anzahlSatzbeschreibungen(string strSoftware)
        {
            try
            {
                // These two act as 0/1 flags recording whether id 0 was seen, so at most 1 is ever
                // subtracted.
                int intFeldgruppeNull = 0;
                int intTabelleNull = 0;
                // Both flags start true and are reset to true after each comparison, so every
                // record is checked on its own.
                bool neueTabelle = true;
                bool neueFeldgruppe = true;
                XElement datenXMLTree = XElement.Load(Globals.strDatenDir + "\\xmldaten.xml");

                ArrayList alFeldgruppen = new ArrayList();
                ArrayList alTabellen = new ArrayList();

                foreach (XElement element in datenXMLTree.Elements())
                {
                    // Non-numeric ids raise FormatException, which the SystemException branch
                    // turns into a return value of 0.
                    int intFeldgruppe = int.Parse(element.Element("metadaten").Element("feldgruppe").Attribute("id").Value);
                    int intTabelle = int.Parse(element.Element("metadaten").Element("lodasTabelle").Attribute("id").Value);

                    if (intTabelle == 0)
                    {
                        intTabelleNull = 1;
                    }

                    if (intFeldgruppe == 0)
                    {
                        intFeldgruppeNull = 1;
                    }
                    // The first record seeds both lists; every later id is searched linearly and
                    // added only when not already present.
                    if (alFeldgruppen.Count == 0 && alTabellen.Count == 0)
                    {
                        alFeldgruppen.Add(intFeldgruppe);
                        alTabellen.Add(intTabelle);
                    }
                    else
                    {
                        for (int i = 0; i < alFeldgruppen.Count; i++)
                        {
                            if (intFeldgruppe == int.Parse(alFeldgruppen[i].ToString()))
                            {
                                neueFeldgruppe = false;
                            }
                        }
                        for (int i = 0; i < alTabellen.Count; i++)
                        {
                            if (intTabelle == int.Parse(alTabellen[i].ToString()))
                            {
                                neueTabelle = false;
                            }
                        }
                        if (neueTabelle)
                        {
                            alTabellen.Add(intTabelle);
                        }
                        if (neueFeldgruppe)
                        {
                            alFeldgruppen.Add(intFeldgruppe);
                        }
                        neueTabelle = true;
                        neueFeldgruppe = true;
                    }
                }
                // The result can be 0 for valid data, and every failure below also returns 0.
                if (strSoftware == "LODAS")
                {
                    return (alTabellen.Count - intTabelleNull);
                }
                else
                {
                    return (alFeldgruppen.Count - intFeldgruppeNull);
                }
            }
            catch (XmlException e)
            {
                // XmlException here means xmldaten.xml is not well-formed.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tFehler beim Ermitteln der Anzahl der Tabellen/ Feldgruppe.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return 0;
            }
            catch (IOException e)
            {
                // IOException here means xmldaten.xml could not be opened or read; the message is
                // logged alongside the trace.
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDateizugriffsfehler beim Ermitteln der Anzahl der Tabellen/ Feldgruppe\n\t\t" + e.Message, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return 0;
            }
            catch (SystemException e)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDateizugriffsfehler beim Ermitteln der Anzahl der Tabellen/ Feldgruppe\n\t\t" + e.Message, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return 0;
            }
            catch (Exception e)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tAllgemeiner Fehler beim Ermitteln der Anzahl der Tabellen/ Feldgruppe\n\t\t" + e.Message, DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return 0;
            }
        }

        /// <summary>
        /// Reads the "Version" value of the "STIM-Schnittstelle" key from Globals.LuGConfigData.
        /// </summary>
        public string ErmittleSchnittstellenversionsnummer(string strSoftware)
        {
	        // CompareTo is a culture-aware string comparison, not a numeric one; any result of 0
	        // or below replaces the value. "22.5" and "23.0" both become "23.0" and "24.1" stays,
	        // but "9.0" also stays because "9" sorts after "2".
	        string strSchnittstellenversion = Globals.LuGConfigData.AdditionalInfo.GetKey("STIM-Schnittstelle").AllStringValues["Version"];
	        // Im Problemfall kann die Schnittstellenversion hier noch hart vergeben werden:
	        if (strSchnittstellenversion.CompareTo("23.0") < 1)
	        	strSchnittstellenversion = "23.0";
 

            // strSoftware does not affect the result; the same configured or raised version is
            // returned for either system.
            return strSchnittstellenversion;
        }
    }
}
