/*
 * Plain holder for the folder paths, versions and machine environment section that
 * ConfigDbService.BuildConfigData fills in for one component.
 */
namespace AlvoLia
{
    using Datev.ConfigDB;
    
    public class ConfigData
    {
        public string ProgDir { get; set; }
        public string LogDir { get; set; }
        public string KonfigDir { get; set; }
        public string DataPath { get; set; }
        public string ProductVersion { get; set; }
        public string CompVersion { get; set;}
        public IConfigKey AdditionalInfo { get; set; }
    }
}
