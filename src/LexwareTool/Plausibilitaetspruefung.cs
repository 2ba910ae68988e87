/*
 * Validates the inputs a payroll export run needs and prepares the chosen export file for
 * conversion. The number and date checks parse user text and return either a bool or a message
 * string, writing an information entry to the technical log on success. StartFreigabe only
 * combines values the caller already holds. ExportDateiAuswahl checks the export file's column
 * layout; if the check fails, it calls korrigiereExportdatei to rewrite the file in place and
 * checks again. The version checks first select which installed program Globals.ProgrammVersionen
 * reports on, then read its numbers, and one of them also sets Globals.strMetaDatei.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows.Forms;

namespace LexwareTool 
{
	/// <summary>
	/// Keeps no state besides the technical log, so one instance can serve all checks in any order.
	/// </summary>
	class Plausibilitaetspruefung
	{
		/// <summary>
		/// Every method writes to this log, so it must be set before any check runs.
		/// </summary>
		private Logging logTechnisch;

		/// <summary>
		/// Standardkonstruktor
		/// </summary>
		public Plausibilitaetspruefung(Logging logTechnisch)
		{
			this.logTechnisch = logTechnisch;
		}

		/// <summary>
		/// prüft die Syntax und Fachlogik einer Beraternummer
		/// </summary>
		/// <param name="strBeraternummer">zu prüfende Zeichenkette</param>
		/// <returns>true, Beraternummer ist ok; false Beraternummer nicht ok</returns>
		public bool BeraternummerOK(string strBeraternummer)
		{
			bool blnReturn = false;

			try
			{
				// int.Parse accepts surrounding whitespace and a sign; non-numeric or empty text
				// lands in the FormatException handler and a value outside int range in the
				// OverflowException handler, while null throws ArgumentNullException, which is
				// not caught here.
				int iBnrFromStrBnr = int.Parse(strBeraternummer);
				// Accepts values from 1000 to 9999999: "999" and "10000000" are rejected, while
				// "1000" and "0001000" both pass as 1000.
				if (iBnrFromStrBnr >= 1000 && iBnrFromStrBnr < 10000000)
				{
					blnReturn = true;
					logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die Beraternummer ist fachlich und syntaktisch korrekt", DateTime.Now, "T", 1);
				}
				else
				{
					blnReturn = false;
				}
			}
			catch (FormatException)
			{
				blnReturn = false;
			}
			catch (OverflowException)
			{
				blnReturn = false;
			}

			return blnReturn;
		}

		/// <summary>
		/// stellt fest, ob der Start des LZ-Rechenprozesses möglich ist
		/// </summary>
		/// <param name="strSoftware">String, der bestimmt, welche Abrechnungssysteme an einem Client installiert sind</param>
		/// <param name="DatumErsteAbrechnung">das Datum der ersten Abrechnung</param>
		/// <param name="strLexwareDatei">der Name der zu verwendenden Lexware-Dateizur Konvertierung</param>
		/// <param name="strImportdatei">der Name der der Import-Datei</param>
		/// <param name="intMandantennummer">die Mandantennummer des Mandanten</param>
		/// <param name="intBeraternummer">die Beraternummer des Mandanten</param>
		/// <returns>true, Start der Anwendung ist möglich; false Start nicht möglich</returns>
		public bool StartFreigabe(string strSoftware, DateTime DatumErsteAbrechnung, string strLexwareDatei, string strImportdatei, int intMandantennummer, int intBeraternummer)
	    {
			bool blnReturn = false;
			
			// -1000 in either number, a missing file name or the Lexware name "falsch" blocks the
			// start before any other test runs.
			if (intBeraternummer == -1000 || intMandantennummer == -1000 || strImportdatei == null || strLexwareDatei == null || strLexwareDatei == "falsch")
			{
				blnReturn = false;
			}
			else if (strImportdatei.EndsWith(".txt") && strLexwareDatei.EndsWith(".txt"))
			{
				// Both names must end in lowercase ".txt"; with LODAS the billing date is not
				// consulted at all.
				if (strSoftware == "LODAS")
				{
					logTechnisch.erstelleHinweismeldung(0, null, "Information", "Start der Anwendung ist möglich", DateTime.Now, "T", 1);
					blnReturn = true;
				}
				else if (DatumErsteAbrechnung == new DateTime(9999,12,1))
				{
					// For any other software, a first billing date of 1 December 9999 blocks the
					// start.
					blnReturn = false;
				}
				else
				{
					logTechnisch.erstelleHinweismeldung (0, null, "Information", "Start der Anwendung ist möglich", DateTime.Now, "T", 1);
					blnReturn = true;
				}
			}
			else
			{
				blnReturn = false;
			}

			return blnReturn;
		}

		/// <summary>
		/// prüft die Syntax und Fachlogik einer Mandantennummer
		/// </summary>
		/// <param name="strMandantennummer">zu prüfende Zeichenkette</param>
		/// <returns>true, Mandantennummer ist ok; false Mandantennummer ist nicht ok</returns>
		public bool MandantennummerOK(string strMandantennummer)
		{
			bool blnReturn = false;

			try
			{
				// Same parsing rules as for the advisor number, including the
				// OverflowException handler for text outside int range.
				int iMnrFromStrMnr = int.Parse(strMandantennummer);
				// Zero is allowed, so "0" and "00000" pass; "99999" is the largest accepted value
				// and "100000" fails.
				if (iMnrFromStrMnr >= 0 && iMnrFromStrMnr < 100000)
				{
					blnReturn = true;
					logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die Mandantennummer ist fachlich und syntaktisch korrekt", DateTime.Now, "T", 1);
				}
				else
				{
					blnReturn = false;
				}
			}
			catch (FormatException)
			{
				blnReturn = false;
			}
			catch (OverflowException)
			{
				blnReturn = false;
			}

			return blnReturn;
		}

		/// <summary>
		/// prüft die Syntax und Fachlogik des Datums der Erstabrechnung
		/// </summary>
		/// <param name="strDatumErsteAbrechnung">zu prüfende Zeichenkette</param>
		/// <returns>ein String, der deutlich macht, ob Datum ersteAbrechnung ok ist</returns>
		public string DatumErsteAbrechnungOK(string strDatumErsteAbrechnung)
		{
			string stringReturn;

			// A null argument throws here because Length is read before any other check.
			if (strDatumErsteAbrechnung.Length == 7)
			{
				try
				{
					// The month is read from the first two characters; the third character is
					// never inspected, so "03-2015" passes as well as "03/2015".
					int MM = int.Parse(strDatumErsteAbrechnung.Substring(0, 2));
					// The month is checked before the year, so "13/abcd" yields the month message
					// rather than the format message.
					if (MM > 0 && MM <= 12)
					{
						// Example "03/2015": MM is 3 and JJJJ is 2015, so the method returns
						// "Format korrekt", its only non-error result.
						int JJJJ = int.Parse(strDatumErsteAbrechnung.Substring(3, 4));
						if (JJJJ >= 1900 && JJJJ <= 3000)
						{
							logTechnisch.erstelleHinweismeldung(0, null, "Information", "Das Datum der ersten Abrechnung ist fachlich und syntaktisch korrekt", DateTime.Now, "T", 1);
							stringReturn = "Format korrekt";
						}
						else
						{
							stringReturn = "Das Jahr für die erste Abrechnung ist nicht sinnvoll";
						}
					}
					else
					{
						stringReturn = "Der Datumswert muss zwischen 1 (Januar) und 12 (Dezember) liegen";
					}
				}
				catch (FormatException)
				{
					stringReturn = "Das Format des Datums ist nicht korrekt (MM/JJJJ)";
				}
			}
			else
			{
				// Shorter input asks the user to complete the date; longer input gets the length
				// message.
				if (strDatumErsteAbrechnung.Length < 7)
				{
					stringReturn = "Vervollständigen Sie die Datumsangabe";
				}
				else
				{
					stringReturn = "Das Datumsfeld darf nur aus sieben Zeichen bestehen (MM/JJJJ)";
				}
			}

			return stringReturn;
		}

		/// <summary>
		/// prüft die Auswahl der Importdatei
		/// </summary>
		/// <param name="strImportdatei">Name und Pfad Datei, in die geschrieben wird</param>
		/// <param name="strLexwaredatei">Name und Pfad der Lexwaredatei, die gelesen wird</param>
		public string ImportDateiAuswahl(string strImportdatei, string strLexwaredatei)
		{
			string stringReturn;

			// The two paths are compared as plain strings, so two different spellings of the same
			// file are not recognised as identical.
			if (strImportdatei == null)
			{
				stringReturn = "Wählen Sie eine Lexware-Exportdatei und einen Speicherort für die Importdatei aus";
			}
			else if (strImportdatei == strLexwaredatei)
			{
				stringReturn = "Die Import- und Export-Datei sind identisch";
			}
			else
			{
				// An existing file and a new one both yield "korrekt"; only the log text differs.
				if (System.IO.File.Exists(strImportdatei))
				{
					logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die gewählte Importdatei ist korrekt und wird durch explizite Zustimmung überschrieben", DateTime.Now, "T", 1);
					stringReturn = "korrekt";
				}
				else
				{
					logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die gewählte Importdatei " + strImportdatei + " kann verwendet werden", DateTime.Now, "T", 1);
					stringReturn = "korrekt";
				}
			}

			return stringReturn;
		}

		/// <summary>
		/// prüft die Auswahl der Lexwaredatei
		/// </summary>
		/// <param name="strImportdatei">Name und Pfad Datei, in die geschrieben wird</param>
		/// <param name="strLexwaredatei">Name und Pfad der Lexwaredatei, die gelesen wird</param>
		public string ExportDateiAuswahl(string strImportdatei, string strLexwaredatei)
		{
			string stringReturn;

			// Returns "korrekt" only when the export file's layout is valid, an import path is set
			// and the two paths differ; every other result is a message for the user.
			if (strLexwaredatei == null)
			{
				stringReturn = "Wählen Sie eine Lexware-Exportdatei und einen Speicherort für die Importdatei aus";
			}
			else
			{
				try
				{
					if (analysiereExportdateiFormat(strLexwaredatei))
					{
						if (strImportdatei == null)
						{
							stringReturn = "Legen Sie einen Speicherort für die Importdatei fest";
						}
						else
						{
							if (strImportdatei == strLexwaredatei)
							{
								stringReturn = "Die Import- und Export-Datei sind identisch";
							}
							else
							{
								logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die gewählte Importdatei ist korrekt und wird durch explizite Zustimmung überschrieben", DateTime.Now, "T", 1);
								stringReturn = "korrekt";
							}
						}
					}
					else
					{
						// Rewrites the export file on disk; the repair's bool result is not used
						// here, and the second analysis alone decides.
						korrigiereExportdatei(strLexwaredatei);
						// Example: a 12-column header with 10-column records fails the first
						// analysis; the repair appends two semicolons to each record, so the
						// second analysis passes.
						if (analysiereExportdateiFormat(strLexwaredatei))
						{
							if (strImportdatei == null)
							{
								stringReturn = "Legen Sie einen Speicherort für die Importdatei fest";
							}
							else
							{
								if (strImportdatei == strLexwaredatei)
								{
									stringReturn = "Die Import- und Export-Datei sind identisch";
								}
								else
								{
									logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die gewählte Importdatei ist korrekt und wird durch explizite Zustimmung überschrieben", DateTime.Now, "T", 1);
									stringReturn = "korrekt";
								}
							}
						}
						else
						{
							logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "Die gewählte Lexwaredatei besitzt kein gültiges Format", DateTime.Now, "T", 2);
							stringReturn = "Kein gültige LEXWARE-Datei. Entfernen Sie ggf. leere Zeilen am Ende der LEXWARE-Datei.";
						}
					}
				}
				catch (FileNotFoundException)
				{
					logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "Die gewählte Datei " + strLexwaredatei + " besitzt kein gültiges Format", DateTime.Now, "T", 2);
					stringReturn = "Die ausgewählte Datei existiert nicht";
				}
			}

			return stringReturn;
		}

		/// <summary>
		/// analysiert, ob die Datei im korrekten PSV-Format vorliegt.
		/// </summary>
		/// <param name="strLexwaredatei">der Pfad und Name der Kontrolldatei</param>
		/// <returns>true, Hochlade-Datei ist korrekt formatiert; false Hochlade-Datei ist nicht korrekt formatiert bzw. ein Fehler ist aufgetreten; eine fehlende Datei wird an den Aufrufer weitergegeben</returns>
		private bool analysiereExportdateiFormat(string strLexwaredatei)
		{
			// Returns true only when the file has at least one line, every line has as many
			// semicolon-separated fields as the first line, that number is at least two, and no
			// empty line occurs.
			try
			{
				bool blnEinlese = true;

				StreamReader srLexwaredatei = new StreamReader(strLexwaredatei);
				string strZeile = srLexwaredatei.ReadLine();
				int iAnzahlSpalten = 0;

				if (strZeile != null)
				{ 
					// Example: "a;b;c" gives 3.
					iAnzahlSpalten = strZeile.Split(';').Length;	// Speichert Anzahl der Spalten in der Datei
				}
				else
				{
					blnEinlese = false;
				}
				// The loop ends at end of file, where ReadLine returns null, or at the first empty
				// line.
				while(!string.IsNullOrEmpty(strZeile))
				{
					int iAnzahlSpaltenZeile = strZeile.Split(';').Length;
                    // A single-field first line such as "abc" fails even when all lines match it.
                    if (iAnzahlSpalten != iAnzahlSpaltenZeile || iAnzahlSpalten <= 1)
					{
						blnEinlese = false;

						break;
					}
					else
					{
						strZeile = srLexwaredatei.ReadLine();
					}
				}
				// Stopping on an empty line instead of at end of file counts as failure, so a
				// trailing blank line also makes the file invalid.
				if (strZeile == "")
				{
					blnEinlese = false;
				}
				srLexwaredatei.Close();

				return blnEinlese;
			}
			catch (System.IO.FileNotFoundException e)
			{
				logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tKein Zugriff auf die Exportdatei.", DateTime.Now, "BT", 3);
				logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);

				// ExportDateiAuswahl turns this into the message that the file does not exist.
				throw;
			}
		}

		/// <summary>
		/// Korriegiert Fehler in der Datenaufbereitung der Exportdatei, die durch Lexware erzeugt wurde
		/// </summary>
		/// <param name="strLexwareDatei">Name und Pfad der Originalexportdatei aus LuG</param>
		/// <returns>false, wenn ein Fehler geworfen wird; true, wenn nicht</returns>
		public bool korrigiereExportdatei(string strLexwareDatei)
		{
			// Works in two passes through the temporary file korrektur.txt in Globals.strDatenDir,
			// and each pass copies that file over the export file. The first pass's replacements
			// therefore stay in the export file whatever the second pass decides.
			StreamWriter swZielTextDatei = null;
			StreamReader srOriginalTextDatei = null;
			try
			{
				bool blnKorrekturDurchgefuehrt = true;

				// Schreibe Textdatei korrekt
				swZielTextDatei = new StreamWriter(Globals.strDatenDir + "\\korrektur.txt", false, Encoding.Default);

				XElement xConfigData = XElement.Load(Globals.strKonfigDir + "\\zuordnung.xml");

				// Reads and writes with Encoding.Default, so both passes use the same code page.
				srOriginalTextDatei = new StreamReader(strLexwareDatei, Encoding.Default);
				string strZeile = srOriginalTextDatei.ReadLine();
				string strZeileNeu;

				while (strZeile != null)
				{
					strZeileNeu = strZeile;

					// Each child of quelldatenaufbereitung replaces every occurrence of its bisher
					// attribute with its text. The rules run in document order on the already
					// changed line, so a later rule can match the output of an earlier one.
					foreach (XElement x in xConfigData.Element("quelldatenaufbereitung").Elements())
					{
						if (strZeileNeu.Contains(x.Attribute("bisher").Value))
						{
							strZeileNeu = strZeileNeu.Replace(x.Attribute("bisher").Value, x.Value);
						}
					}

					swZielTextDatei.WriteLine(strZeileNeu);

					strZeile = srOriginalTextDatei.ReadLine();
				}

				srOriginalTextDatei.Close();
				swZielTextDatei.Close();
				// The export file now holds the first-pass result.
				System.IO.File.Copy(Globals.strDatenDir + "\\korrektur.txt", strLexwareDatei, true);

				// Behebe Überschüsse an mehr Spalten in der Kopfzeile gegenüber allen anderen Zeilen
				swZielTextDatei = new StreamWriter(Globals.strDatenDir + "\\korrektur.txt", false, Encoding.Default);
				// The second pass compares the header's column count with that of the first
				// record.
				srOriginalTextDatei = new StreamReader(strLexwareDatei, Encoding.Default);
				int iAnzahlSpaltenGesamteDatei = srOriginalTextDatei.ReadLine().Split(';').Length;
				strZeile = srOriginalTextDatei.ReadLine();
				// If the file has only a header line, strZeile is null here, Split throws, and the
				// SystemException handler returns false; finally closes both files.
				int iAnzahlDatensatzSpalten = strZeile.Split(';').Length;
				while (strZeile != null)
				{
					// Every record must match the first record's column count; otherwise no
					// padding is done.
					if (strZeile.Split(';').Length != iAnzahlDatensatzSpalten)
					{
						blnKorrekturDurchgefuehrt = false;
						break;
					}

					strZeile = srOriginalTextDatei.ReadLine();
				}
				srOriginalTextDatei.Close();

				int differenzSpalten = 0;
				// Padding happens only when the header has more columns than the records; equal or
				// fewer header columns return false without a second rewrite.
				if (iAnzahlSpaltenGesamteDatei-iAnzahlDatensatzSpalten>0)
				{
					differenzSpalten = iAnzahlSpaltenGesamteDatei - iAnzahlDatensatzSpalten;
				}
				else
				{
					blnKorrekturDurchgefuehrt = false;
				}

				if (blnKorrekturDurchgefuehrt)
				{
					srOriginalTextDatei = new StreamReader(strLexwareDatei, Encoding.Default);
					strZeile = srOriginalTextDatei.ReadLine();

					// Kopfzeile schreiben
					swZielTextDatei.WriteLine(strZeile);

					// Alle anderen Zeilen der Datei schreiben, wenn die Funktion bis hierher gelaufen ist
					strZeile = srOriginalTextDatei.ReadLine();
					while (strZeile != null)
					{
						// Example: with 12 header columns and 10 record columns the difference is
						// 2, so every record gets ";;" appended and then has 12 columns.
						for (int i = 1; i <= differenzSpalten; ++i)
						{
							strZeile = strZeile + ";";
						}

						swZielTextDatei.WriteLine(strZeile);

						strZeile = srOriginalTextDatei.ReadLine();
					}

					srOriginalTextDatei.Close();
					swZielTextDatei.Close();
					System.IO.File.Copy(Globals.strDatenDir + "\\korrektur.txt", strLexwareDatei, true);
				}
				else
				{
					// The second-pass writer was opened without append, so korrektur.txt is left
					// empty, while the export file keeps its first-pass content.
					swZielTextDatei.Close();
				}

				// True only when the padding pass ran; the replacement pass alone never makes it
				// true.
				return blnKorrekturDurchgefuehrt;
			}
			catch (System.Xml.XmlException e)
			{
				// All four handlers behave the same: each logs a short message plus the stack
				// trace, indented with tabs after each newline, and returns false.
				logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Korrektur der Exportdatei.", DateTime.Now, "BT", 3);
				logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);

				return false;
			}
			catch (System.IO.IOException e)
			{
				logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Korrektur der Exportdatei.", DateTime.Now, "BT", 3);
				logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);

				return false;
			}
			catch(System.SystemException e)
			{
				logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Korrektur der Exportdatei.", DateTime.Now, "BT", 3);
				logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);

				return false;
			}
			catch (Exception e)
			{
				logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tFehler bei der Korrektur der Exportdatei.", DateTime.Now, "BT", 3);
				logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);

				return false;
			}
			finally
			{
				// Also releases the export file and korrektur.txt after an error, so that the next
				// repair can write them again.
				if (srOriginalTextDatei != null)
				{
					srOriginalTextDatei.Close();
				}
				if (swZielTextDatei != null)
				{
					swZielTextDatei.Close();
				}
			}
		}

		/// <summary>
		/// stellt fest, ob die Lohn und Gehalt-Version ausreichend ist
		/// </summary>
		/// <param name="strTatsaechlicheSoftware">die Kürzel der tatsächlich verwendeten Software</param>
		/// <returns>true, Version ist ausreichend, false, Version nicht ausreichend</returns>
		public bool pruefeLuGVersion(string strTatsaechlicheSoftware)
		{
			// Selects the relevant software on the shared version object first, because
			// VersionDouble, MainVersion and SubVersion read that selection.
			Globals.ProgrammVersionen.setRelevanteSoftware(strTatsaechlicheSoftware);

			// A value below 97 counts as too old.
			if (Globals.ProgrammVersionen.VersionDouble < 97)
			{
				return false;	// Version zu alt
			}
			else
			{
				// Builds the meta file name from the main version: for "09.7", characters 0-1 give
				// "09" and character 3 gives "7", so the name is "metaxml09_7.xml".
				Globals.strMetaDatei = "metaxml" + Globals.ProgrammVersionen.MainVersion.Substring(0,2) +
                                            "_" + Globals.ProgrammVersionen.MainVersion.Substring(3,1) + ".xml";

				// der 01.01.2010 erfordert die Minimalversion 9.9
				if (Globals.ProgrammVersionen.SubVersion == "09.85" || Globals.ProgrammVersionen.SubVersion == "09.86" || Globals.ProgrammVersionen.SubVersion == "09.87")
				{
					// For these three sub-versions the computed name would be "metaxml09_8.xml";
					// they get "metaxml09_9.xml" instead.
					Globals.strMetaDatei = "metaxml09_9.xml";
				}

				return true;
			}
		}

		/// <summary>
		/// Uses the same threshold as pruefeLuGVersion, but leaves Globals.strMetaDatei unchanged.
		/// </summary>
		public bool pruefeVersion(String strSoftware)
		{
			Globals.ProgrammVersionen.setRelevanteSoftware(strSoftware);

			if (Globals.ProgrammVersionen.VersionDouble < 97)
			{
				return false;	// Version zu alt
			}
			else
			{
				return true;
			}
		}

	}
}
