namespace MeterView.Properties
{
    /// <summary>
    /// The program's application settings. The values the program writes are user-scoped and kept
    /// by Save() in the user's configuration file.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono's settings provider saves a value still at its default as an empty one, so every
        /// value is set before a save.
        /// </summary>
        public Settings()
        {
            SettingsSaving += delegate
            {
                foreach (global::System.Configuration.SettingsProperty p in Properties)
                    this[p.Name] = this[p.Name];
            };
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ApplicationVersion
        {
            get { return ((string)(this["ApplicationVersion"])); }
            set { this["ApplicationVersion"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2400")]
        public string BaudRate
        {
            get { return ((string)(this["BaudRate"])); }
            set { this["BaudRate"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string BuildNumber
        {
            get { return ((string)(this["BuildNumber"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Version 3.0")]
        public string BuildVersion
        {
            get { return ((string)(this["BuildVersion"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Street Address, City")]
        public string CompanyAddress
        {
            get { return ((string)(this["CompanyAddress"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Telnodor")]
        public string CompanyModelName
        {
            get { return ((string)(this["CompanyModelName"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MeterView")]
        public string CompanyName
        {
            get { return ((string)(this["CompanyName"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("000-000-0000")]
        public string CompanyPhoneNumber
        {
            get { return ((string)(this["CompanyPhoneNumber"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MeterView 3")]
        public string CompanyProgramName
        {
            get { return ((string)(this["CompanyProgramName"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/")]
        public string CompanyWebPage
        {
            get { return ((string)(this["CompanyWebPage"])); }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Configured
        {
            get { return ((bool)(this["Configured"])); }
            set { this["Configured"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FirmwareSFT
        {
            get { return ((string)(this["FirmwareSFT"])); }
            set { this["FirmwareSFT"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.00")]
        public string FirmwareVersion
        {
            get { return ((string)(this["FirmwareVersion"])); }
            set { this["FirmwareVersion"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000")]
        public string LogTimerInterval
        {
            get { return ((string)(this["LogTimerInterval"])); }
            set { this["LogTimerInterval"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("COM1")]
        public string PortName
        {
            get { return ((string)(this["PortName"])); }
            set { this["PortName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowRelayAlerts
        {
            get { return ((bool)(this["ShowRelayAlerts"])); }
            set { this["ShowRelayAlerts"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int TotalMeters
        {
            get { return ((int)(this["TotalMeters"])); }
            set { this["TotalMeters"] = value; }
        }
    }
}
