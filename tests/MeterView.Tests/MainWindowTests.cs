using System;
using System.Windows.Forms;
using Xunit;

namespace MeterView.Tests
{
    [Collection("App")]
    public class MainWindowTests
    {
        [Fact]
        public void FirstStartAsksForTheNumberOfMeters()
        {
            App.Run(() =>
            {
                Assert.True(Ui.Closer.Saw("frmSetup") || Properties.Settings.Default.Configured);
                Assert.Equal(10, Properties.Settings.Default.TotalMeters);
                Assert.Equal(10, Ui.Main.TotalMeters);
            });
        }

        [Fact]
        public void AReadingFromTheMeterReachesTheDisplay()
        {
            App.Run(() =>
            {
                try { Ui.WaitFor(() => Ui.On(Ui.Main, f => double.TryParse(Ui.Get<Label[]>(f, "lblDisplay")[0].Text, out double v))); }
                catch (Exception) { MVLogger.Instance.FlushLog(); throw new Exception(Ui.Main.Text + " " + Ui.On(Ui.Main, f => Ui.Get<Label[]>(f, "lblDisplay")[0].Text)); }
            });
        }
    }
}
