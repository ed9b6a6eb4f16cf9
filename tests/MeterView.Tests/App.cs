using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MeterView.Tests
{
    /// <summary>
    /// The program as it runs: MeterView.exe (stub build) executed in an application domain of its
    /// own, so that Program.Main starts it and the entry assembly is the program's. The stand-in
    /// line has meters at 00 (firmware 3.10), 02 (1.50), 03 (2.30), 04 (2.70) and 05 (3.10); none at 01.
    /// Tests run their code inside that domain with Run.
    /// </summary>
    public sealed class App : IDisposable
    {
        private static AppDomain domain;
        /// <summary>How often frmSetup was shown at the first start (in the program's domain).</summary>
        public static int SetupsShown;
        private readonly Thread thread;

        public App()
        {
            // A data folder of its own: the program's settings, meter files and logs start empty.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "meterview-" + Guid.NewGuid())).FullName);
            Environment.SetEnvironmentVariable("METERVIEW_STUB_ADDRESSES", "00,02,03,04,05");
            Environment.SetEnvironmentVariable("METERVIEW_STUB_FIRMWARE", "3.10,1.50,2.30,2.70,3.10");
            string dir = Path.GetDirectoryName(new Uri(typeof(App).Assembly.CodeBase).LocalPath);
            domain = AppDomain.CreateDomain("MeterView", null, new AppDomainSetup { ApplicationBase = dir, ShadowCopyFiles = "false" });
            domain.DoCallBack(Prepare);
            thread = new Thread(() => { try { domain.ExecuteAssembly(Path.Combine(dir, "MeterView.exe")); } catch (Exception e) { Console.Error.WriteLine(e); } });
            thread.Start();
            Run(() => Ui.WaitFor(() => Ui.Main != null && Ui.Get<bool>(Ui.Main, "IsLoadComplete"), 20000));
        }

        /// <summary>
        /// First start: nothing saved, so frmSetup asks for the number of meters: it is cancelled,
        /// "Please try again" is answered Yes, and the second time 10 is chosen; meter 0 is enabled
        /// by default, meter 1 is enabled at the absent address 01.
        /// </summary>
        private static void Prepare()
        {
            for (int i = 0; i < 10; i++)
            {
                ConfigSettings cs = new ConfigSettings();
                cs.settings.MeterAddress = i.ToString("00");
                cs.settings.Tag = "Meter #" + cs.settings.MeterAddress;
                cs.settings.Enabled = i < 2;
                cs.Save(i);
            }
            Ui.Closer = new DialogCloser(DialogResult.Cancel, "frmSetup");
            Ui.Closer.Prepare = f =>
            {
                if (f is frmSetup && ++SetupsShown == 2)
                {
                    ((ComboBox)f.Controls.Find("cbMeters", true)[0]).SelectedItem = "10";
                    Ui.Closer.Answer = DialogResult.OK;
                }
                else if (SetupsShown == 1)
                    Ui.Closer.Answer = f is frmSetup ? DialogResult.Cancel : DialogResult.Yes;
            };
        }

        /// <summary>
        /// Runs code inside the program's domain; it must capture nothing. A failure comes back as
        /// an exception carrying the inner one's text.
        /// </summary>
        public static void Run(CrossAppDomainDelegate code)
        {
            domain.SetData("error", null);
            domain.DoCallBack(new Call { Code = code }.Go);
            string error = (string)domain.GetData("error");
            if (error != null) throw new Exception(error);
        }

        [Serializable]
        private class Call
        {
            public CrossAppDomainDelegate Code;

            public void Go()
            {
                try { Code(); }
                catch (Exception e) { AppDomain.CurrentDomain.SetData("error", e.ToString()); }
            }
        }

        public void Dispose()
        {
            try { Run(() => Ui.On(Ui.Main, f => f.Dispose())); } catch (Exception) { }
            thread.Join(10000);
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<App> { }
}
