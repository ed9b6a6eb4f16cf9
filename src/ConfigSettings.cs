using System;
using System.IO;

namespace MeterView
{
    /// <summary>
    /// A meter's configuration and display settings, kept together in one JSON file per meter.
    /// </summary>
    public class ConfigSettings
    {
        public Config config;
        public Settings settings;

        public ConfigSettings()
        {
            config = new Config();
            settings = new Settings();
        }

        private static string FileName(int meterId)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Properties.Settings.Default.CompanyName, "Meters");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, string.Format("meter{0:00}.json", meterId));
        }

        public void Save(int meterId)
        {
            File.WriteAllText(FileName(meterId), this.ToJSON());
        }

        /// <summary>
        /// Returns null when nothing was saved for the meter.
        /// </summary>
        public static ConfigSettings ReadConfigSettingsFile(int meterId)
        {
            string file = FileName(meterId);
            if (!File.Exists(file))
                return null;
            return MVHelper.FromJSON<ConfigSettings>(File.ReadAllText(file));
        }
    }
}
