/*
 * Round-trips a meter configuration through its file, checks that a file that is not JSON is
 * refused with a message, and checks the HTML settings report, including an older file missing
 * some fields. It then saves and reads back a numbered meter's settings. Message boxes opened by
 * the Config methods are answered by a DialogCloser, whose Saw checks the text they showed.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace MeterView.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void SaveFileThenLoadFileGivesTheSameConfiguration()
        {
            string file = Path.Combine(Path.GetTempPath(), "mv-save.telnodor");
            Config config = new Config { Relay1SetPoint = "12.34", Relay2Mode = "Latched", Filter = "8" };
            // SaveFile confirms with a message box, and the closer answers it so that the call
            // returns.
            using (DialogCloser closer = new DialogCloser())
            {
                config.SaveFile(file);
                Assert.True(closer.Saw("Configuration successfully written."));
            }
            // Adjust is never set, yet it must come back equal to the saved object's value.
            Config loaded = Config.LoadFile(file);
            Assert.Equal("12.34", loaded.Relay1SetPoint);
            Assert.Equal("Latched", loaded.Relay2Mode);
            Assert.Equal(config.Adjust, loaded.Adjust);
        }

        [Fact]
        public void LoadFileRefusesAFileThatIsNotJson()
        {
            string file = Path.Combine(Path.GetTempPath(), "mv-old.telnodor");
            // XML-shaped content: LoadFile is expected to return null and show a message rather
            // than throw.
            File.WriteAllText(file, "<Config><Adjust>1</Adjust></Config>");
            using (DialogCloser closer = new DialogCloser())
            {
                Assert.Null(Config.LoadFile(file));
                Assert.True(closer.Saw("File must be in Json format"));
            }
        }

        [Fact]
        public void PrintSettingsToFileWritesTheHtmlReport()
        {
            string file = Path.Combine(Path.GetTempPath(), "mv-report.htm");
            Properties.Settings.Default.FirmwareVersion = "3.10";
            Config config = new Config { Relay2SetPoint = "45.60", OutputOption = "Installed", Locked = "True" };
            // Meter number 7 and address "07" feed the header and the address line checked below.
            config.PrintSettingsToFile(file, 7, "07");
            string html = File.ReadAllText(file);
            Assert.Contains("Meter #07", html);
            Assert.Contains("<li>Set point : 45.60</li>", html);
            // With Locked set to "True", the password line is masked as xxxx.
            Assert.Contains("<li>Password: xxxx</li>", html);
            Assert.Contains("<li>Option: Installed</li>", html);
            Assert.Contains("<li>Meter address: 07</li>", html);

            // An older file without the sensor and fail-safe fields prints them empty and Off.
            File.WriteAllText(file, "{\"AnalogOutDisplay1\":\"0.00\"}");
            // The loaded configuration is printed over the same file it was read from.
            Config.LoadFile(file).PrintSettingsToFile(file, 7, "07");
            Assert.Contains("<li>Fail-safe : Off</li>", File.ReadAllText(file));
        }

        [Fact]
        public void MeterSettingsAreSavedAndReadBack()
        {
            ConfigSettings cs = new ConfigSettings();
            cs.settings.Tag = "Boiler";
            cs.settings.Enabled = true;
            cs.config.Relay1SetPoint = "50.00";
            // Saved under meter number 42 and read back by that number; DisplayUnits is never set,
            // so it comes back as its default °F.
            cs.Save(42);
            ConfigSettings read = ConfigSettings.ReadConfigSettingsFile(42);
            Assert.Equal("Boiler", read.settings.Tag);
            Assert.True(read.settings.Enabled);
            Assert.Equal("°F", read.settings.DisplayUnits);
            Assert.Equal("50.00", read.config.Relay1SetPoint);
        }

        [Fact]
        public void NothingSavedReadsAsNull()
        {
            // Nothing was saved for meter number 4711, so reading it gives null instead of an
            // object.
            Assert.Null(ConfigSettings.ReadConfigSettingsFile(4711));
        }
    }
}
