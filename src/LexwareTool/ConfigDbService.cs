/*
 * Fetches a component from the ConfigDB manager in a root work item's services and copies its
 * paths, versions, active data directory and machine app-binary section into a new ConfigData. The
 * constructor must run before BuildConfigData, because it sets the static manager that
 * BuildConfigData reads.
 */
using Datev.ConfigDB;
using Datev.Framework.WorkItemModel;

namespace LexwareTool
{
    public class ConfigDbService
    {
        /// <summary>
        /// Static, so each newly constructed service replaces the manager that every instance uses.
        /// </summary>
        public static IConfigDBManager ConfigDBManager { get; private set; }

        public ConfigDbService(WorkItem rootWorkItem)
        {
            ConfigDBManager = rootWorkItem.Services.Get<IConfigDBManager>();
        }

        public ConfigData BuildConfigData(string ComponentID, string RegVersion = "1.0", string DataCategory = "DATA")
        {
            IConfigComponent ConfigDbComponent = ConfigDBManager.ConfigDB.GetComponent(ComponentID, RegVersion);

            ConfigData ReturnConfigData = new ConfigData();

            ReturnConfigData.KonfigDir = ConfigDbComponent.ConfigPath;
            ReturnConfigData.LogDir = ConfigDbComponent.LogPath;
            ReturnConfigData.ProgDir = ConfigDbComponent.ProgPath;
            ReturnConfigData.ProductVersion = ConfigDbComponent.ProductVersion;
            ReturnConfigData.CompVersion = ConfigDbComponent.CompVersion;
            // With the defaults, this reads category "DATA" of component version "1.0", and its
            // active directory supplies DataPath.
            IConfigDataCategory ConfigDbDataCat = ConfigDbComponent.GetDataCategory(DataCategory);
            IConfigAvailableDirectory ConfigDbAvailDir = ConfigDbDataCat.GetActiveDirectory();
            ReturnConfigData.DataPath = ConfigDbAvailDir.PathDnc;
            ReturnConfigData.AdditionalInfo = ConfigDbComponent.GetAppSectionMachine(ConfigKeySection.AppBinary);

            return ReturnConfigData;
        }
    }
}
