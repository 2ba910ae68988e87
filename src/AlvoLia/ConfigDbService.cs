/*
 * Reads one component's settings from the configuration database into a ConfigData. The
 * constructor must run before BuildConfigData is called. It takes the manager from the work item's
 * services and stores it in a static property, so every instance shares whichever manager was
 * fetched last.
 */
using Datev.ConfigDB;
using Datev.Framework.WorkItemModel;

namespace AlvoLia
{
    public class ConfigDbService
    {
        public static IConfigDBManager ConfigDBManager { get; private set; }

        public ConfigDbService(Datev.Framework.WorkItemModel.WorkItem rootWorkItem)
        {
            ConfigDBManager = rootWorkItem.Services.Get<IConfigDBManager>();
        }

        public ConfigData BuildConfigData(string ComponentID, string RegVersion = "1.0", string DataCategory = "DATA")
        {
            IConfigComponent cfgComponent = ConfigDBManager.ConfigDB.GetComponent(ComponentID, RegVersion);
            
            ConfigData retVal = new ConfigData()
            {
                KonfigDir = cfgComponent.ConfigPath,
                LogDir = cfgComponent.LogPath,
                ProgDir = cfgComponent.ProgPath,
                ProductVersion = cfgComponent.ProductVersion,
                CompVersion = cfgComponent.CompVersion,
            };

            // Takes the directory currently marked active within the requested category, so
            // DataPath follows whichever data folder the database has selected.
            IConfigAvailableDirectory adir = cfgComponent.GetDataCategory(DataCategory).GetActiveDirectory();
            retVal.DataPath = adir.PathDnc;
            retVal.AdditionalInfo = cfgComponent.GetAppSectionMachine(ConfigKeySection.AppEnv);
            return retVal;

        }

    }
}
