/*
 * Reads the installed LuG and LODAS versions from the Globals configuration once, at construction,
 * and answers version queries for whichever program setRelevanteSoftware last selected. Every
 * getter returns the LODAS value unless the selection is "LUG", which includes the time before any
 * selection.
 */
using System;

namespace LexwareTool
{
	public class Version
	{
		private string versionLuG;
		private string versionLODAS;
		private double dVersionLuG;
		private double dVersionLODAS;
		private string relevanteSoftware;

		/// <summary>
		///  Für die IDE optimiierter Standardkonstruktor sowie Prüfung der Versionsnummern
		/// </summary>
        public Version(Logging logTechnisch)
        {

            try
            {
                versionLuG = Globals.LuGConfigData.CompVersion;
                // The dot is swapped for a comma before parsing and back after formatting, so
                // parsing follows the current culture. Under a culture with comma decimals, "9.7"
                // becomes "09.70", which then parses as 970 with the dot read as a group separator
                // and is stored as 97.
                versionLuG = string.Format("{0:00.00}", double.Parse(versionLuG.Replace('.', ','))).Replace(',', '.');
                dVersionLuG = double.Parse(versionLuG) / 10;
            }
            catch (Exception)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "Fehler  in VersionAccess.Init", DateTime.Now, "T", 2);
                // On failure the numeric value keeps its default of 0, so VersionDouble reports 0
                // and the version checks fail; "00.00" keeps the Substring calls in MainVersion
                // and SubVersion valid.
                versionLuG = "00.00";
            }

            try
            {
                versionLODAS = Globals.LodConfigData.CompVersion;
                versionLODAS = string.Format("{0:00.00}", double.Parse(versionLODAS.Replace('.', ','))).Replace(',', '.');
                dVersionLODAS = double.Parse(versionLODAS) / 10;
            }
            catch (Exception)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "Fehler  in VersionAccess.Init", DateTime.Now, "T", 2);
                versionLODAS = "00.00";
            }

        }

		/// <summary>
		/// die Hauptversionsnummer der Software, an die die Publisher-Aufrufe gehen
		/// </summary>
		public string MainVersion
		{
			get
			{
				if (relevanteSoftware == "LUG")
				{
					// Takes the first four characters, e.g. "09.7" from "09.70"; SubVersion takes
					// five, giving "09.70".
					return this.versionLuG.Substring(0,4);
				}
				else
				{
					return this.versionLODAS.Substring(0,4);
				}
			}
		}

		/// <summary>
		/// die gesamte Versionsnummer
		/// </summary>
		public string SubVersion
		{
			get 
			{
				if (relevanteSoftware == "LUG")
				{
					return this.versionLuG.Substring(0, 5);
				}
				else
				{
					return this.versionLODAS.Substring(0, 5);
				}
			}			
		}

		/// <summary>
		/// die Version der betrachteten Software als Double
		/// </summary>
		public double VersionDouble
		{
			get 
			{
				if (relevanteSoftware == "LUG")
				{
					return this.dVersionLuG;
				}
				else
				{
					return this.dVersionLODAS;
				}
			}			
		}

		public void setRelevanteSoftware(string TatsaechlicheSoftware)
		{
			// When both programs are installed, only "LuG" in exactly that case, or null, selects
			// LuG, and any other value selects LODAS. When the installed software matches none of
			// the three values, the previous selection is kept.
			if (Globals.strInstallierteSoftware == "LUGLODAS")
			{
				if ((TatsaechlicheSoftware == "LuG") || (TatsaechlicheSoftware == null))
				{
					this.relevanteSoftware = "LUG";
				}
				else
				{
					this.relevanteSoftware = "LODAS";
				}
			}
			if (Globals.strInstallierteSoftware == "LUG")
			{
				this.relevanteSoftware = "LUG";
			}
			if (Globals.strInstallierteSoftware == "LODAS")
			{
				this.relevanteSoftware = "LODAS";
			}
		}
	}
}
