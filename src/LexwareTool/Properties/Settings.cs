// Benutzereinstellungen, die Globals liest und sichert (wie vom Einstellungs-Designer erzeugt).
namespace LexwareTool.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// User-scoped, so a value assigned here lasts beyond the run only after Save is called,
        /// and it is kept for the current user. Until then the getter returns the default "1.0".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.0")]
        public string version
        {
            // The ApplicationSettingsBase indexer returns object, so the value is cast back to
            // string. The key must match the property name exactly, or the indexer finds no such
            // setting.
            get { return ((string)(this["version"])); }
            set { this["version"] = value; }
        }

        /// <summary>
        /// The default is the empty string, not null, so readers must treat "" as not yet entered.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string beraternummer
        {
            get { return ((string)(this["beraternummer"])); }
            set { this["beraternummer"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string lexwareverzeichnis
        {
            get { return ((string)(this["lexwareverzeichnis"])); }
            set { this["lexwareverzeichnis"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string importverzeichnis
        {
            get { return ((string)(this["importverzeichnis"])); }
            set { this["importverzeichnis"] = value; }
        }

        /// <summary>
        /// Kept as a string like every setting here. The empty default stands for no value, so any
        /// use as a date needs a conversion that copes with "".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string erstabrechnung
        {
            get { return ((string)(this["erstabrechnung"])); }
            set { this["erstabrechnung"] = value; }
        }

        /// <summary>
        /// Same pattern as the others: an empty default, and the value is cast back to string from
        /// the indexer's object.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string software
        {
            get { return ((string)(this["software"])); }
            set { this["software"] = value; }
        }
    }
}
