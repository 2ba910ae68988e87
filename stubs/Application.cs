/*
 * Stand-in for the host's application framework (not to be had here): Run creates the root work
 * item, puts the configuration database manager into its services and calls Start. The registry
 * file comes from the setting ConfigDBRegistry of the program's App.config.
 */
using System;
using System.Configuration;
using System.IO;
using Datev.ConfigDB.Interfaces.WorkItem;
using Datev.Framework.ConfigurationModel;

namespace Datev.Framework.ApplicationModel
{
    public abstract class Application<TWorkItem> where TWorkItem : WorkItemModel.WorkItem, new()
    {
        public AppConfigProfile ConfigurationProfile { get; set; }

        public ApplicationSetup Setup { get; } = new ApplicationSetup();

        public TWorkItem RootWorkItem { get; private set; }

        public void Run()
        {
            RootWorkItem = new TWorkItem();
            RootWorkItem.AddConfigDB(ConfigurationProfile.GetPath("ConfigDBRegistry"));
            Start();
        }

        protected abstract void Start();
    }

    public class ApplicationSetup
    {
        public string Name { get; set; }
    }
}

namespace Datev.Framework.ConfigurationModel
{
    /// <summary>Reads the settings of the program's App.config; a relative path is taken from the program's folder.</summary>
    public class AppConfigProfile
    {
        public string GetPath(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[name]);
        }
    }
}
