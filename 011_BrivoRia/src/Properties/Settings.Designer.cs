namespace BrivoRia.Properties
{
    /// <summary>The add-in's application settings (Settings.settings, app.config).</summary>
    [global::System.Configuration.SettingsProvider(typeof(global::System.Configuration.LocalFileSettingsProvider))]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>The remote data service (QuaneTec/Data.svc); callers set the server's own address.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8011/QuaneTec/Data.svc")]
        public string BrivoRia_com_garnefen_www_Data
        {
            get { return ((string)(this["BrivoRia_com_garnefen_www_Data"])); }
        }
    }
}
