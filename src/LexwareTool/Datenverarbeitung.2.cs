/*
 * Reads a semicolon-separated Lexware export into memory, runs it through an XML pipeline, and
 * writes the resulting lines to the import file, updating a progress bar and label along the way.
 * The intended order is DatenEinlesen, then DatenVerarbeiten, then DatenSchreiben. DatenEinlesen
 * fills m_alLexwareDaten and the line counter, DatenVerarbeiten turns that list into m_alZieldaten
 * through XMLVerarbeitung, and DatenSchreiben writes m_alZieldaten out and reports the counter.
 * Each of the three stores its result in m_strMeldung and returns it: "korrekt" on success,
 * otherwise a user-facing German message.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Diagnostics; //Für Tracing
using PELSANIA.LexwareTool.Forms;

namespace LexwareTool
{
	/// <summary>
	/// Datenverarbeitung-Klasse mit Methoden 
	/// </summary>
	internal class Datenverarbeitung
	{

		//Membervariablen
		String m_strMeldung;
		/// <summary>
		/// Number of lines counted in the Lexware file by DatenEinlesen; DatenSchreiben reports
		/// this value minus one as the employee count.
		/// </summary>
		int m_iZeilenzaehler;
		String m_strSoftware;
		DateTime m_DatumErsteAbrechnung;
		String m_strLexwareDatei;
		String m_strImportdatei;
		int m_intMandantennummer;
		int m_intBeraternummer;
		/// <summary>
		/// One string array per Lexware line, added in file order by DatenEinlesen and passed
		/// unchanged to erstellenXMLDatei.
		/// </summary>
		private ArrayList m_alLexwareDaten = new ArrayList();
		/// <summary>
		/// Output lines returned by konstruiereZieldatei; stays null if construction fails or
		/// DatenVerarbeiten has not run.
		/// </summary>
		private ArrayList m_alZieldaten;
		private Logging logTechnisch;
		
		/// <summary>
		/// Initialisiert die Membervariablen
		/// </summary>
		public Datenverarbeitung( String strSoftware, DateTime DatumErsteAbrechnung, String strLexwareDatei, String strImportdatei, int intMandantennummer, int intBeraternummer, Logging logTechnisch)
		{
			// The constructor only stores the values; files and numbers are not checked until the
			// processing methods use them.
			m_strSoftware = strSoftware;
			m_DatumErsteAbrechnung = DatumErsteAbrechnung;
			m_strLexwareDatei = strLexwareDatei;
			m_strImportdatei = strImportdatei;
			m_intBeraternummer = intBeraternummer;
			m_intMandantennummer = intMandantennummer;
			this.logTechnisch = logTechnisch;
		}

		/// <summary>
		/// Datenverarbeiten
		/// </summary>
		public String DatenVerarbeiten( ProgressBar progressBar, Label lblProgressBezeichnung)
		{
            // Set before the XML helper is created and before MainVersion is written to the log
            // below.
            Globals.ProgrammVersionen.setRelevanteSoftware(m_strSoftware);
			XMLVerarbeitung xmlVerarbeitung = new XMLVerarbeitung(logTechnisch);
            logTechnisch.erstelleHinweismeldung(0, null, "Textzeile", "Beraternummer:          \t" + m_intBeraternummer, System.DateTime.Now, "B", 4);
            logTechnisch.erstelleHinweismeldung(0, null, "Textzeile", "Mandantennummer:        \t" + m_intMandantennummer, System.DateTime.Now, "B", 4);
            logTechnisch.erstelleHinweismeldung(0, null, "Textzeile", "Datum:                     \t" + System.DateTime.Now.ToString("d"), System.DateTime.Now, "B", 4);
			// Only the folder of the import file is logged, not the file name.
			logTechnisch.erstelleHinweismeldung( 0, null,"Textzeile","Speicherort Importdatei:" + "\t"+
				(new FileInfo(m_strImportdatei)).DirectoryName, System.DateTime.Now, "B", 4);
            logTechnisch.erstelleHinweismeldung(0, null, "Textzeile", m_strSoftware + "-Version:             \t" + Globals.ProgrammVersionen.MainVersion, System.DateTime.Now, "B", 4);
            logTechnisch.erstelleHinweismeldung(0, null, "Textzeile", "Die Datenübernahme wurde mit der Version " + Globals.strProgrammVersion + " des Programmes Datenimport Lohn durchgeführt", System.DateTime.Now, "B", 4);
            logTechnisch.erstelleHinweismeldung(0, null, "Information", "Beginn der DatenVerarbeitung", System.DateTime.Now, "T", 1);

			//Validiere Template-Datei
			lblProgressBezeichnung.Text = "Daten werden verarbeitet...Validieren der Datei xmltemplate.xml";
			// Repainting the parent makes the new label text appear before the long synchronous
			// work that follows.
			lblProgressBezeichnung.Parent.Refresh();
			// A false result here is reported as an unsupported payroll program version, not as a
			// data error.
			if(xmlVerarbeitung.erstelleXMLTemplate())
			{
				if ( xmlVerarbeitung.validierenXMLDokument(Globals.strDatenDir + "\\xmltemplate.xml") )
				{
					//Erstelle XML
					LexwareTool.Datenverarbeitung.ProgressBarSchritt(2, progressBar, lblProgressBezeichnung, "Daten werden verarbeitet...Erstellen der Datei xmldaten.xml");
					// Builds the data XML from the split Lexware lines; the progress step of 110
					// reflects that this stage is the long one.
					if ( xmlVerarbeitung.erstellenXMLDatei(m_alLexwareDaten, m_intMandantennummer, m_DatumErsteAbrechnung, m_strSoftware))
					{
						//Validiere XML-Datei
						LexwareTool.Datenverarbeitung.ProgressBarSchritt(110, progressBar, lblProgressBezeichnung, "Daten werden verarbeitet...Validieren der Datei xmldaten.xml");
						if ( xmlVerarbeitung.validierenXMLDokument(Globals.strDatenDir + "\\xmldaten.xml") )
						{
							//Transformieren XML in fachliche Daten
							LexwareTool.Datenverarbeitung.ProgressBarSchritt(4, progressBar, lblProgressBezeichnung, "Daten werden verarbeitet...Datentransformation wird durchgeführt");

                            // The transformation receives the bar and label so it can advance them
                            // itself.
                            if (xmlVerarbeitung.fachlicheDatentransformation(m_strSoftware, progressBar, lblProgressBezeichnung))
							{
								//Konstruiere Zieldatei
								LexwareTool.Datenverarbeitung.ProgressBarSchritt(997 - progressBar.Value, progressBar, lblProgressBezeichnung, "Daten werden verarbeitet...Konstruktion der Zieldatei");
                                m_alZieldaten = xmlVerarbeitung.konstruiereZieldatei(m_strSoftware, m_intMandantennummer, m_intBeraternummer, m_DatumErsteAbrechnung);
								// A null list is the only failure signal from the construction
								// step; an empty list still counts as success.
								if ( m_alZieldaten == null )
								{
									m_strMeldung = "Die Zieldatei konnte nicht erfolgreich erstellt werden";
								}
								else
								{
									ProgressBarSchritt(6, progressBar, lblProgressBezeichnung, "Daten werden verarbeitet...Konstruktion der Zieldatei erfolgreich");
									m_strMeldung = "korrekt";
                                    logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die DatenVerarbeitung war erfolgreich", System.DateTime.Now, "T", 1);
								}
							}
							else
							{
								m_strMeldung = "Bei der Datenaufbereitung trat ein Fehler auf";
							}
						}
						else
						{
							m_strMeldung = "Die Daten konnten nicht korrekt umgesetzt werden.";
						}
					}
					else
					{
						m_strMeldung = "Die Daten konnten nicht korrekt umgesetzt werden.";
					}
				}
				else
				{
					m_strMeldung = "Die Daten konnten nicht korrekt umgesetzt werden.";
				}
			}
			else
			{
				m_strMeldung = "Die aktuelle Version von Datenimport Lohn (System Lexware) unterstützt Ihre Version des Lohnabrechnungsprogrammes nicht. Installieren Sie eine neue Version von Datenimport Lohn (System Lexware).";
			}
			
			// Every branch above assigns m_strMeldung, so the returned text always belongs to this
			// call.
			return m_strMeldung;
		}
	
		/// <summary>
		/// DatenSchreiben
		/// </summary>
		public String DatenSchreiben( ProgressBar progressBar, Label lblProgressBezeichnung)
		{
			logTechnisch.erstelleHinweismeldung( 0, null,"Information","Beginn der Erstellung der Zieldatei", System.DateTime.Now, "T", 1 );
			lblProgressBezeichnung.Text = "Daten werden in die Importdatei geschrieben...";
			lblProgressBezeichnung.Parent.Refresh();
			// Sets the increment for the single PerformStep after the write, which runs on success
			// and on failure.
			progressBar.Step = 3;

			StreamWriter sdwFileOut = null;
			try 
			{
				// Passing false overwrites any existing import file; the text is written in the
				// system's default encoding.
				sdwFileOut = new StreamWriter(m_strImportdatei, false, System.Text.Encoding.Default);
				//Dateinhalt erstellen
				for(int i = 0; i< m_alZieldaten.Count; i++)
				{
					// Null entries in the target list are skipped, so they produce no empty lines.
					if(m_alZieldaten[i] != null)
					{
						sdwFileOut.WriteLine(m_alZieldaten[i].ToString());
					}
				}
				sdwFileOut.Flush();
				// Closing here and again in finally does no harm, because closing an already
				// closed writer has no effect; finally covers the exception paths.
				sdwFileOut.Close();
				m_strMeldung = "korrekt";
				// The count shown is one less than the Lexware line count; for example, 11 lines
				// read are reported as 10 employees.
				System.Windows.Forms.MessageBox.Show("Es wurde(n) insgesamt " + (m_iZeilenzaehler - 1) + " Mitarbeiter des Mandanten " + m_intMandantennummer + " aus der LEXWARE-Exportdatei in die " + m_strSoftware + "-Importdatei geschrieben"
					,"Importdatei erfolgreich erstellt"
					, System.Windows.Forms.MessageBoxButtons.OK
					, System.Windows.Forms.MessageBoxIcon.Asterisk
					, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				logTechnisch.erstelleHinweismeldung( 0, null,"Information","Die Daten wurden erfolgreich in die Import Datei geschrieben", System.DateTime.Now, "T", 1 );
				logTechnisch.erstelleHinweismeldung( 0, null,"Textzeile",
					"*********************************************************************************************************************************", System.DateTime.Now, "B", 4);
				logTechnisch.erstelleHinweismeldung( 0, null, "Textzeile", (m_iZeilenzaehler - 1) + " Mitarbeiter des Mandanten " + m_intMandantennummer + " wurde(n) aus LEXWARE in die " 
					+ m_strSoftware + "-Importdatei übernommen", System.DateTime.Now, "B", 4);
				logTechnisch.erstelleHinweismeldung( 0, null,"Textzeile",
					"*********************************************************************************************************************************", System.DateTime.Now, "B", 4);
			}
			catch( System.IO.IOException exc)
			{
				// IOException has to be caught before SystemException and Exception, because a
				// later catch cannot handle a subtype of an earlier one.
				logTechnisch.erstelleHinweismeldung( 0, null, "Fehler","\tDer Zugriff auf die Importdatei ist nicht möglich.", System.DateTime.Now, "BT", 3);
				// Newlines in the stack trace get extra tabs so that continuation lines line up in
				// the log.
				logTechnisch.erstelleHinweismeldung( 0, null, "Fehler","\t\t" + exc.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
				m_strMeldung = "Es trat ein Fehler bei der Erstellung der Importdatei auf";
			}
			catch( System.SystemException exc)
			{
				logTechnisch.erstelleHinweismeldung( 0, null, "Fehler","\tDer Zugriff auf die Importdatei ist nicht möglich.", System.DateTime.Now, "BT", 3);
				logTechnisch.erstelleHinweismeldung( 0, null, "Fehler","\t\t" + exc.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
				m_strMeldung = "Es trat ein Fehler bei der Erstellung der Importdatei auf";
			}
			catch (Exception exc)
			{
				// Exceptions that are not system exceptions are logged with a different text but
				// return the same message.
				logTechnisch.erstelleHinweismeldung( 0, null, "Fehler","\tDas Schreiben in die Importdatei ist nicht möglich.", System.DateTime.Now, "BT", 3);
				logTechnisch.erstelleHinweismeldung( 0, null, "Fehler","\t\t" + exc.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
				m_strMeldung = "Es trat ein Fehler bei der Erstellung der Importdatei auf";
			}
			finally
			{
				if (sdwFileOut != null)
				{
					sdwFileOut.Close();
				}
			}
			
			progressBar.PerformStep();
			progressBar.Parent.Refresh();
		
			return m_strMeldung;
		}
		
		/// <summary>
		/// LexwareDatenEinlesen
		/// </summary>
		public String DatenEinlesen( ProgressBar progressBar, Label lblProgressBezeichnung)
		{
			logTechnisch.erstelleHinweismeldung( 0, null,"Information","Beginn des Einlesens der Daten", System.DateTime.Now, "T", 1 );
			lblProgressBezeichnung.Text = "Daten werden aus der LEXWARE-Datei gelesen...";
			lblProgressBezeichnung.Parent.Refresh();
			
			StreamReader sdrLexware = null;
			try
			{
				// Byte order marks are not used to detect the encoding; the file is always read
				// with the system default.
				sdrLexware = new StreamReader(m_strLexwareDatei, System.Text.Encoding.Default, false);
				//zählen der Zeilen in der LEXWARE-Datei
				while (sdrLexware.ReadLine() != null)
				{
					// This first pass only counts lines, so the second pass knows how many lines
					// to read.
					m_iZeilenzaehler = m_iZeilenzaehler + 1;
				}
				
				// PerformStep uses whatever Step value the bar already has.
				progressBar.PerformStep();
				progressBar.Parent.Refresh();
				
				sdrLexware.Close();
				// Opening a new reader starts again at the first line for the parsing pass.
				sdrLexware = new StreamReader(m_strLexwareDatei, System.Text.Encoding.Default, false);
				//Schleife zum abarbeiten der Zeilen in der LEXWARE-Datei
				for (int i = 0; i < m_iZeilenzaehler; i++)
				{
					string zeile = sdrLexware.ReadLine();
					// Fields are split on every semicolon with no handling of quotes, so
					// "12;Meier;Hans" becomes three elements and an empty line becomes one empty
					// element.
					m_alLexwareDaten.Add(zeile.Split(';'));
				}
				progressBar.PerformStep();
				progressBar.Parent.Refresh();

				// A second step in a row advances the bar twice the current Step.
				progressBar.PerformStep();
				progressBar.Parent.Refresh();

				sdrLexware.Close();
				m_strMeldung = "korrekt";
				logTechnisch.erstelleHinweismeldung( 0, null,"Information","Die Daten wurden erfolgreich eingelesen.", System.DateTime.Now, "T", 1 );
			}
			catch( System.IO.IOException exc)
			{
				m_strMeldung = "Es trat ein Fehler beim Zugriff auf die Lexware-Datei auf.";
				logTechnisch.erstelleHinweismeldung( 0, null,"Fehler","\tFehler beim Zugriff auf die Lexware-Datei.", System.DateTime.Now, "BT", 3);
				logTechnisch.erstelleHinweismeldung( 0, null,"Fehler","\t\t" + exc.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
			}
			catch( System.SystemException exc)
			{
				logTechnisch.erstelleHinweismeldung( 0, null, "Fehler","\tDer Zugriff auf die Importdatei ist nicht möglich.", System.DateTime.Now, "BT", 3);
				logTechnisch.erstelleHinweismeldung( 0, null, "Fehler","\t\t" + exc.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
				m_strMeldung = "Es trat ein Fehler beim Zugriff auf die Lexware-Datei auf.";
			}
			catch (Exception exc)
			{
				logTechnisch.erstelleHinweismeldung( 0, null,"Fehler","\tFehler beim Schreiben in die Lexware-Datei.", System.DateTime.Now, "BT", 3);
				logTechnisch.erstelleHinweismeldung( 0, null,"Fehler","\t\t" + exc.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), System.DateTime.Now, "T", 2);
				// The returned message differs from the IO and system cases, so callers cannot
				// treat every failure text as the same.
				m_strMeldung = "Das Schreiben in die Lexware-Datei ist nicht möglich";
			}
			finally
			{
				if (sdrLexware != null)
				{
					sdrLexware.Close();
				}
			}
			// On failure m_alLexwareDaten may already hold the lines parsed before the exception.
			return m_strMeldung;
		}

		//Methoden
		/// <summary>
		/// Führe den nächsten ProgressBarSchritt nach einem Statement aus, das evtl. länger läuft UND aktualisiere das Label dazu
		/// </summary>
		public static void ProgressBarSchritt( int iSchrittweite, ProgressBar progressbar, Label lblLabel, string strLabelWert )
		{
			// Setting Step first makes each call advance the bar by exactly the given amount;
			// PerformStep stops at Maximum.
			progressbar.Step=iSchrittweite;
			progressbar.PerformStep();
			// The control is refreshed explicitly because the calling code blocks the UI thread
			// while it works.
			progressbar.Refresh();
			lblLabel.Text=strLabelWert;
			lblLabel.Refresh();
		}
	}
}
