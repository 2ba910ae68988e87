/*
 * Stand-in for the host's configuration database (not to be had here). It reads a registry file
 * on this machine: plain XML with components by id and registry version, their paths and versions,
 * data categories with their active directory, and machine sections of keys with string values.
 * Relative paths are taken from the registry file's own folder; the data and log folders that it
 * hands out are created when missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Datev.ConfigDB
{
    public enum ConfigKeySection { AppBinary, AppEnv }

    public interface IConfigDBManager { IConfigDB ConfigDB { get; } }

    public interface IConfigDB { IConfigComponent GetComponent(string componentId, string registryVersion); }

    public interface IConfigComponent
    {
        string ConfigPath { get; }
        string LogPath { get; }
        string ProgPath { get; }
        string ProductVersion { get; }
        string CompVersion { get; }
        IConfigDataCategory GetDataCategory(string name);
        IConfigKey GetAppSectionMachine(ConfigKeySection section);
    }

    public interface IConfigDataCategory { IConfigAvailableDirectory GetActiveDirectory(); }

    public interface IConfigAvailableDirectory { string PathDnc { get; } }

    public interface IConfigKey
    {
        IConfigKey GetKey(string name);
        IDictionary<string, string> AllStringValues { get; }
    }

    /// <summary>The configuration database read from one registry file.</summary>
    public class ConfigDBManager : IConfigDBManager, IConfigDB
    {
        private readonly XElement registry;
        private readonly string ordner;

        public ConfigDBManager(string registryPath)
        {
            registry = XElement.Load(registryPath);
            ordner = Path.GetDirectoryName(Path.GetFullPath(registryPath));
        }

        public IConfigDB ConfigDB { get { return this; } }

        public IConfigComponent GetComponent(string componentId, string registryVersion)
        {
            XElement komponente = registry.Elements("component").FirstOrDefault(
                k => (string)k.Attribute("id") == componentId && (string)k.Attribute("version") == registryVersion);
            if (komponente == null)
            {
                throw new KeyNotFoundException("Component " + componentId + " " + registryVersion + " is not registered");
            }
            return new Component(komponente, ordner);
        }

        private class Component : IConfigComponent
        {
            private readonly XElement k;
            private readonly string ordner;

            public Component(XElement komponente, string ordner)
            {
                k = komponente;
                this.ordner = ordner;
            }

            private string Pfad(string relativ, bool anlegen)
            {
                string pfad = Path.Combine(ordner, relativ);
                if (anlegen)
                {
                    Directory.CreateDirectory(pfad);
                }
                return pfad;
            }

            public string ConfigPath { get { return Pfad((string)k.Attribute("configPath"), false); } }
            public string LogPath { get { return Pfad((string)k.Attribute("logPath"), true); } }
            public string ProgPath { get { return Pfad((string)k.Attribute("progPath"), false); } }
            public string ProductVersion { get { return (string)k.Attribute("productVersion"); } }
            public string CompVersion { get { return (string)k.Attribute("compVersion"); } }

            public IConfigDataCategory GetDataCategory(string name)
            {
                XElement kategorie = k.Elements("dataCategory").First(c => (string)c.Attribute("name") == name);
                return new DataDirectory(Pfad((string)kategorie.Attribute("activeDirectory"), true));
            }

            public IConfigKey GetAppSectionMachine(ConfigKeySection section)
            {
                return new Key(k.Elements("section").FirstOrDefault(s => (string)s.Attribute("name") == section.ToString()));
            }
        }

        private class DataDirectory : IConfigDataCategory, IConfigAvailableDirectory
        {
            public DataDirectory(string pfad) { PathDnc = pfad; }
            public IConfigAvailableDirectory GetActiveDirectory() { return this; }
            public string PathDnc { get; private set; }
        }

        private class Key : IConfigKey
        {
            private readonly XElement k;

            public Key(XElement schluessel) { k = schluessel; }

            public IConfigKey GetKey(string name)
            {
                return new Key(k.Elements("key").First(e => (string)e.Attribute("name") == name));
            }

            public IDictionary<string, string> AllStringValues
            {
                get { return k.Elements("value").ToDictionary(v => (string)v.Attribute("name"), v => v.Value); }
            }
        }
    }
}

namespace Datev.ConfigDB.Interfaces.WorkItem
{
    using Datev.Framework.WorkItemModel;

    public static class WorkItemExtensions
    {
        /// <summary>Puts the configuration database of the given registry file into the work item's services.</summary>
        public static void AddConfigDB(this WorkItem workItem, string registryPath)
        {
            workItem.Services.Add<IConfigDBManager>(new ConfigDBManager(registryPath));
        }
    }
}
