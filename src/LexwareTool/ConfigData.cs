/*
 * Holds one ConfigDB component's directories, versions and machine app-binary key, as filled in by
 * ConfigDbService.BuildConfigData.
 */
using Datev.ConfigDB;
using Datev.Framework.WorkItemModel;

namespace LexwareTool
{
    public class ConfigData
    {
        public string ProgDir { get; set; }
        public string LogDir { get; set; }
        public string KonfigDir { get; set; }
        /// <summary>
        /// Path of the active directory in the chosen data category, not a component path.
        /// </summary>
        public string DataPath { get; set; }
        public string ProductVersion { get; set; }
        public string CompVersion { get; set; }
        public IConfigKey AdditionalInfo { get; set; }
    }
}
