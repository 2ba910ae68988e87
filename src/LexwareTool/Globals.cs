/*
 * Holds process-wide paths, configuration handles and user options as static state that the rest
 * of the program reads, Logging included. Init must be called once with the root work item before
 * any of these members are used. It creates the configuration service, reads this tool's own
 * configuration, probes which payroll products are registered, then calls InitGlobals to copy
 * directories and load the saved user options. speichereEinstellungen writes the six user options
 * back, so changes made to those fields in between last only if it is called.
 */
using Datev.ConfigDB.Interfaces.WorkItem;
using Datev.Framework.WorkItemModel;
using System;
using System.Xml.Linq;

namespace LexwareTool
{
    /// <summary>
    /// Globale Variablen ...
    /// wird unverändert aus der Vorgängerversion übernommen - sehr umstritten für eine OO-Programmierung ...
    /// </summary>
    public static class Globals
    {
        // Programmverzeichnis
        public static string strProgramDir;

        // Konfigurationsverzeichnis beinhaltet die Datei metaxml.xml
        public static string strKonfigDir;

        // Datenverzeichnis
        public static string strDatenDir;

        // Verzeichnis für die Logdateien
        public static string strLogDir;

        // Name der Metadaten-Datei
        public static string strMetaDatei;

        // Zugriff auf die Konfigurationsdatenbank
        public static ConfigDbService CfgSvc { get; private set; }

        /// <summary>
        /// Set by ErmittleInstallierteSoftware only when a probe succeeds, otherwise null. When
        /// both variants register, the compact variant's data wins because it is probed second.
        /// </summary>
        public static ConfigData LodConfigData  { get; private set; }

        /// <summary>
        /// Same rule for the other product family: null when neither of its two probes succeeds,
        /// the compact variant's data when both do.
        /// </summary>
        public static ConfigData LuGConfigData  { get; private set; }

        /// <summary>
        /// Configuration of this tool itself; InitGlobals copies its directories, so it must be set
        /// before that call.
        /// </summary>
        public static ConfigData AppConfigData { get; private set; }


        public static string strInstallierteSoftware;
        /// <summary>
        /// This field and the five below are the user options: InitGlobals loads them from Settings
        /// and speichereEinstellungen saves them back. strLUGSoftware maps to the setting named
        /// software.
        /// </summary>
        public static string strProgrammVersion;
        public static string strLexwareverzeichnis;
        public static string strImportverzeichnis;
        public static string strDefaultBeraternummer;
        public static string strErstabrechnung;
        public static string strLUGSoftware;

        public static XDocument xSysteminformation;

        // die möglichen LohnProg-Abfragen ....
        public static string strLUG_Programm;
        public static string strLODAS_Programm;


        // installierte Lohnsoftware (LUG und/oder LODAS)
        public static string LohnProg { get; private set; }

        /// <summary>
        /// globale Eigenschaft dient zum speichern der Information, ob der Dialog abgebrochen wurde. 
        /// </summary>
        public static bool boRestart;

        
        public static Version ProgrammVersionen;


        // LOD identification constants
        public const string LOD_COMPONENT_ID = "P0000004";      // LODAS Client
        public const string LOD_COMPONENT_COMPACT_ID = "P0000042";      // LODAS BC
        public const string LOD_DATACATEGORY = "Data";
        /// <summary>
        /// Registry version and data category are passed together with the component id to
        /// BuildConfigData.
        /// </summary>
        public const string LOD_REGISTRY_VER = "2.0";

        // LUG identification constants
        public const string LUG_COMPONENT_ID = "P0000000";      // LUG Client
        public const string LUG_COMPONENT_COMPACT_ID = "P0000041";      // LUG BC
        public const string LUG_DATACATEGORY = "Database";
        public const string LUG_REGISTRY_VER = "1.0";

        // Application identification constants
        public const string APP_COMPONENT_ID = "P0000046";      // LexwareTool
        public const string APP_DATACATEGORY = "Data";
        public const string APP_REGISTRY_VER = "1.0";

        public static void Init(WorkItem rootWorkItem)
        {
            // Created first because every BuildConfigData call below goes through it.
            CfgSvc = new ConfigDbService(rootWorkItem);

            // Not wrapped in a try, so a failure here ends Init before LohnProg and the
            // directories are set.
            AppConfigData = CfgSvc.BuildConfigData(APP_COMPONENT_ID, APP_REGISTRY_VER, APP_DATACATEGORY);

            LohnProg = ErmittleInstallierteSoftware();
            
            // Runs last because it copies directories from AppConfigData, which is set above.
            InitGlobals();
        }

        /// <summary>
        /// registriert welche Lohnsoftware installiert ist und merkt sich die entsprechenden Konfigurationseinstellung
        /// </summary>
        /// <returns></returns>
        private static string ErmittleInstallierteSoftware()
        {
            // Each probe that returns without throwing appends its family tag, so the result is a
            // concatenation. It is empty when nothing is registered, and a tag appears twice when
            // the client and compact variants of one family both register. A later successful
            // probe replaces the config data set by an earlier probe of the same family.
            string strSoftware = "";

            try
            {
                LuGConfigData = CfgSvc.BuildConfigData(LUG_COMPONENT_ID, LUG_REGISTRY_VER, LUG_DATACATEGORY);
                strSoftware += "LUG";
            }
            catch
            {
                // ignore
            }

            try
            {
                LuGConfigData = CfgSvc.BuildConfigData(LUG_COMPONENT_COMPACT_ID, LUG_REGISTRY_VER, LUG_DATACATEGORY);
                strSoftware += "LUG";
            }
            catch
            {
                // ignore
            }

            try
            {
                LodConfigData = CfgSvc.BuildConfigData(LOD_COMPONENT_ID, LOD_REGISTRY_VER, LOD_DATACATEGORY);
                strSoftware += "LODAS";
            }
            catch
            {
                // ignore
            }

            try
            {
                LodConfigData = CfgSvc.BuildConfigData(LOD_COMPONENT_COMPACT_ID, LOD_REGISTRY_VER, LOD_DATACATEGORY);   // LODAS BC
                strSoftware += "LODAS";
            }
            catch
            {
                // ignore
            }
            return strSoftware;
        }



		/// <summary>
		/// Initialisierung der Globalen Variablen mit Default-Einstellungen bzw. aus der Registry
		/// </summary>
		public static void InitGlobals()
		{
			// Cleared on every initialisation so an earlier cancellation does not carry over.
			boRestart = false;

            strMetaDatei = "metaxml.xml";

            // Logging builds its file paths from these directories by appending a backslash and a
            // file name.
            strProgramDir = AppConfigData.ProgDir;
            strLogDir = AppConfigData.LogDir;           // hier müssen Logdateien abgelegt werden
            strKonfigDir = AppConfigData.KonfigDir;
            strDatenDir = AppConfigData.DataPath;

            // A Settings instance loads the saved user values when a property is first read.
            var settings = new LexwareTool.Properties.Settings();

            // If any read fails, all six options take the defaults below, including those already
            // read successfully.
            try
            {
                strProgrammVersion = settings.version;
                strDefaultBeraternummer = settings.beraternummer;
                strLexwareverzeichnis = settings.lexwareverzeichnis;
                strImportverzeichnis = settings.importverzeichnis;
                strErstabrechnung = settings.erstabrechnung;
                strLUGSoftware = settings.software;
            }
            catch (Exception)
            {
                strProgrammVersion = "0.0";
                strDefaultBeraternummer = "";
                strLexwareverzeichnis = "C:\\";
                strImportverzeichnis = "C:\\";
                strErstabrechnung = "";
                strLUGSoftware = "";
            }
		}

        /// <summary>
        /// Sichern der aktuellen Einstellungen in die Benutzereinstellungen.
        /// </summary>
        public static void speichereEinstellungen()
        {
            // Persists the current values of all six options with a single Save on a fresh
            // Settings instance.
            var settings = new LexwareTool.Properties.Settings
            {
                version = strProgrammVersion,
                beraternummer = strDefaultBeraternummer,
                lexwareverzeichnis = strLexwareverzeichnis,
                importverzeichnis = strImportverzeichnis,
                erstabrechnung = strErstabrechnung,
                software = strLUGSoftware
            };
            settings.Save();

        }
    }
}
