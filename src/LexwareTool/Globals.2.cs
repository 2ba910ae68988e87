/*
 * Holds process-wide state that other classes share for the tool. Init builds a ConfigDB service
 * from the root work item, loads this tool's own configuration and probes which payroll programs
 * are configured. It then fills the directory paths from that configuration and the user's choices
 * from the application settings. InitGlobals repeats only the path and settings part and reads
 * AppConfigData, so Init has to run first. speichereEinstellungen writes the six user-editable
 * values back to the settings store, and other classes can read and change the static fields
 * between these calls.
 */
using System;
using System.Windows.Forms;
using System.Xml.Linq;

using Datev.Framework.MicroKernel;
using Datev.Framework.WorkItemModel;
using Datev.ConfigDB.Interfaces;

namespace LexwareTool
{
    /// <summary>
    /// Die Klasse Globals enthält nutzserspezifische Einstellungen
    /// sowie statische Variablen, auf denen jede Klasse Zugriff hat.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Component identifier, registry version and data category for LODAS, passed together to
        /// BuildConfigData; the two IDs are probed one after the other by
        /// ErmittleInstallierteSoftware and share the same version and category.
        /// </summary>
        public const string LOD_COMPONENT_ID = "P0000004";
        public const string LOD_COMPONENT_COMPACT_ID = "P0000042";
        public const string LOD_DATACATEGORY = "Data";                  //einheitliches Datacategory für alle Dienstprogramme
        public const string LOD_REGISTRY_VER = "2.0";                   //Version wird in der Registry verwendet f. LODAS DIALOGWIN

        /// <summary>
        /// The same triple for LUG, again with a normal and a compact ID that are both probed in
        /// turn.
        /// </summary>
        public const string LUG_COMPONENT_ID = "P0000000";
        public const string LUG_COMPONENT_COMPACT_ID = "P0000041";
        public const string LUG_DATACATEGORY = "Database";              //einheitliches Datacategory für alle Dienstprogramme
        public const string LUG_REGISTRY_VER = "1.0";                   //Version wird in der Registry verwendet L&G PC

        /// <summary>
        /// The triple for this tool's own configuration, loaded in Init outside any try block, so a
        /// failure there ends Init before anything else is set.
        /// </summary>
        public const string APP_COMPONENT_ID = "P0000046";
        public const string APP_DATACATEGORY = "Data";
        public const string APP_REGISTRY_VER = "1.0";

        /// <summary>
        /// The four directory paths are copied from AppConfigData by Init and InitGlobals and stay
        /// null until one of them has run.
        /// </summary>
        public static string strProgramDir;
        public static string strKonfigDir;
        public static string strDatenDir;
        public static string strLogDir;
        public static string strMetaDatei;
        public static string strInstallierteSoftware;
        /// <summary>
        /// strProgrammVersion, strLexwareverzeichnis, strImportverzeichnis,
        /// strDefaultBeraternummer, strErstabrechnung and strLUGSoftware mirror the six entries of
        /// Properties.Settings; they are loaded by Init or InitGlobals and persisted by
        /// speichereEinstellungen.
        /// </summary>
        public static string strProgrammVersion;
        public static string strLexwareverzeichnis;
        public static string strImportverzeichnis;
        public static string strDefaultBeraternummer;
        public static string strErstabrechnung;
        public static string strLUGSoftware;
        public static XDocument xSysteminformation;
        public static string strLUG_Programm;
        public static string strLODAS_Programm;
        public static bool boRestart;
        public static Version ProgrammVersionen;

        /// <summary>
        /// Only Init assigns these; LuGConfigData and LodConfigData stay null when none of their
        /// probes succeed, and LohnProg holds the tag string built by the probes.
        /// </summary>
        public static ConfigDbService CfgSvc { get; private set; }
        public static ConfigData LodConfigData { get; private set; }
        public static ConfigData LuGConfigData { get; private set; }
        public static ConfigData AppConfigData { get; private set; }
        public static string LohnProg { get; private set; }

        public static void Init(WorkItem rootWorkItem)
        {
            // The service must exist before the next two calls, because both build their
            // configuration through it.
            CfgSvc = new ConfigDbService(rootWorkItem);//Instanziierung des ConfigureDBManagers

            AppConfigData = CfgSvc.BuildConfigData(APP_COMPONENT_ID, APP_REGISTRY_VER, APP_DATACATEGORY);
            // LohnProg receives a concatenation of tags such as "LUGLODAS", or an empty string
            // when no payroll program could be loaded.
            LohnProg = ErmittleInstallierteSoftware();

            boRestart = false;//wird nur in diesem Workitem benötigt
            strMetaDatei = "metaxml.xml";//Name der Meta-Datei

            //Setzen des KonfigDir von LuSim
            strProgramDir = AppConfigData.ProgDir;
            strLogDir = AppConfigData.LogDir;
            strKonfigDir = AppConfigData.KonfigDir;
            strDatenDir = AppConfigData.DataPath;

            //Auslesen der vom Anwender geänderten Einstellungen
            Properties.Settings settings = new Properties.Settings();
            // If reading any one setting throws, all six values fall back to the defaults below,
            // including those already read; for example a failure on importverzeichnis still
            // resets strProgrammVersion to "0.0" and strDefaultBeraternummer to an empty string.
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

        //ermittelt die installierten Lohnprogramme
        private static string ErmittleInstallierteSoftware()
        {
            // Four independent probes each append a tag on success and swallow any exception. With
            // both LUG IDs and only the first LODAS ID configured, the result is "LUGLUGLODAS";
            // with none configured, it is the empty string.
            string configname = "";
            try
            {
                LuGConfigData = CfgSvc.BuildConfigData(LUG_COMPONENT_ID, LUG_REGISTRY_VER, LUG_DATACATEGORY);
                configname = configname + "LUG";
            }
            catch { }
            try
            {
                // A success here replaces the LuGConfigData from the first probe, so when both IDs
                // load, the compact one is kept.
                LuGConfigData = CfgSvc.BuildConfigData(LUG_COMPONENT_COMPACT_ID, LUG_REGISTRY_VER, LUG_DATACATEGORY);
                configname = configname + "LUG";
            }
            catch { }
            try
            {
                LodConfigData = CfgSvc.BuildConfigData(LOD_COMPONENT_ID, LOD_REGISTRY_VER, LOD_DATACATEGORY);
                configname = configname + "LODAS";
            }
            catch { }
            try
            {
                // As with LUG, a successful compact probe overwrites the LodConfigData from the
                // normal LODAS ID.
                LodConfigData = CfgSvc.BuildConfigData(LOD_COMPONENT_COMPACT_ID, LOD_REGISTRY_VER, LOD_DATACATEGORY);
                configname = configname + "LODAS";
            }
            catch { }
            return configname;
        }

        /// <summary>
        /// Die Methode initialisiert alle globalen Variablen und
        /// lädt spezifische Einstellungen
        /// </summary>
        public static void InitGlobals()
        {
            // InitGlobals reads AppConfigData, which only Init assigns, so calling it before Init
            // throws a NullReferenceException at the path assignments; it does not repeat the
            // payroll program probes.
            boRestart = false;//wird nur in diesem Workitem benötigt
            strMetaDatei = "metaxml.xml";//Name der Meta-Datei

            //Setzen des KonfigDir von LuSim
            strProgramDir = AppConfigData.ProgDir;
            strLogDir = AppConfigData.LogDir;
            strKonfigDir = AppConfigData.KonfigDir;
            strDatenDir = AppConfigData.DataPath;

            //Auslesen der vom Anwender geänderten Einstellungen
            Properties.Settings settings = new Properties.Settings();
            // The same all-or-nothing fallback as in Init applies here.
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
        /// Die Methode schreibt die Einstellungen aus den globalen Variablen in die
        /// settings Datei.
        /// </summary>
        public static void speichereEinstellungen()
        {
            // A fresh Settings instance receives all six globals before Save, so every stored
            // value is overwritten, not only the ones a caller changed.
            Properties.Settings settings = new Properties.Settings();
            settings.version = strProgrammVersion;
            settings.beraternummer = strDefaultBeraternummer;
            settings.lexwareverzeichnis = strLexwareverzeichnis;
            settings.importverzeichnis = strImportverzeichnis;
            settings.erstabrechnung = strErstabrechnung;
            settings.software = strLUGSoftware;
            settings.Save();
        }
    }
}
