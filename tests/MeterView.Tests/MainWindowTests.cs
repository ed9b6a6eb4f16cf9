/*
 * Drives the running main window, frmSingle, end to end. Each test runs its checks through App.Run
 * against Ui.Main and reaches controls through the Ui helpers, while the shared Ui.Closer answers
 * any modal window that opens. The private helpers at the end feed decoded poll replies to a
 * meter's display, click menu items or buttons without waiting, set how the closer answers, and
 * close relay alerts. Tests that stop polling, change the baud rate, move a meter's address or
 * toggle saved options put them back before returning, because the tests of the App collection
 * share the same window and settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MeterView.Tests
{
    /// <summary>
    /// The main window as the program runs it: meter 0 at address 00 answers, meter 1 at 01 does
    /// not; meters 2-5 belong to MeterConfigTests, meters 6 and 7 are borrowed here and left disabled.
    /// </summary>
    [Collection("App")]
    public class MainWindowTests
    {
        /// <summary>
        /// A live reading: an optional minus, digits, a point and exactly two decimals, as in 12.34
        /// or -5.67. "----", "Err" and blank do not match.
        /// </summary>
        private const string Reading = @"^-?\d+\.\d\d$";

        [Fact]
        public void FirstStartAsksForTheNumberOfMeters()
        {
            App.Run(() =>
            {
                // By the time the body runs, the setup window is expected to have been shown
                // twice, with ten meters in both the saved settings and the window.
                Assert.Equal(2, App.SetupsShown);
                Assert.True(Properties.Settings.Default.Configured);
                Assert.Equal(10, Properties.Settings.Default.TotalMeters);
                Assert.Equal(10, Ui.Main.TotalMeters);
            });
        }

        [Fact]
        public void AReadingFromTheMeterReachesTheDisplay()
        {
            // Meter 0 answers, so its label parses as a number once a reply has been shown.
            App.Run(() => Ui.WaitFor(() => Ui.On(Ui.Main, f => double.TryParse(Ui.Get<Label[]>(f, "lblDisplay")[0].Text, out double v))));
        }

        [Fact]
        public void NumberOfMetersOpensTheSetupAgainAndCancelKeepsTheProgramRunning()
        {
            App.Run(() =>
            {
                // frmSetup is answered with Cancel. Click posts the menu click because the setup
                // window is modal and would block a direct call.
                Answer(DialogResult.Cancel, "frmSetup");
                Click("numberOfMetersToolStripMenuItem");
                // The closer records each window's texts, so seeing "Number of Meters" shows that
                // the setup window really opened.
                Ui.WaitFor(() => Ui.Closer.Saw("Number of Meters"), 5000);
                Ui.WaitFor(() => !Application.OpenForms.OfType<frmSetup>().Any(), 5000);
                // Cancel leaves the meter count at 10 and polling running.
                Assert.Equal(10, Properties.Settings.Default.TotalMeters);
                Assert.True(Ui.Main.CommStarted);
            });
        }

        [Fact]
        public void StartUpReadsEachMetersSettingsFindsThePortAndStartsPolling()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                // The port name is trimmed before comparing, so any padding around the value does
                // not matter.
                Assert.Equal("COM1", f.TelnodorComm.getPortName().Trim());
                Assert.Equal("COM1", Properties.Settings.Default.PortName);
                // After startup, no slot of configArray may be null.
                Assert.All(f.configArray, cs => Assert.NotNull(cs));
                Assert.Equal("01", f.configArray[1].settings.MeterAddress);
                Assert.True(f.CommStarted);
                Assert.Equal("MeterView 3.3 - Communication Started", Ui.On(f, x => x.Text));

                // A saved port that is gone: the scan finds the meter on a listed port and saves it.
                Ui.On(f, x => x.StopComm());
                // The pause lets polling wind down before the port is scanned; the same
                // three-second wait follows stops elsewhere in this file.
                Thread.Sleep(3000);
                try
                {
                    Properties.Settings.Default.PortName = "COM3";
                    // COM3 is not where the meter is, so DetectAvailablePort scans, returns COM1
                    // and writes it back to the setting.
                    Assert.Equal("COM1", f.TelnodorComm.DetectAvailablePort());
                    Assert.Equal("COM1", Properties.Settings.Default.PortName);
                }
                finally
                {
                    // Polling is restarted even if an assertion fails, so later tests find it
                    // running.
                    Ui.On(f, x => x.StartComm());
                }
            });
        }

        [Fact]
        public void LiveReadingsRelayButtonsAndStatusStripFollowTheMeter()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                // Waits for meter 0's first reading, then pauses just over a second before the
                // relay buttons and status strip are compared.
                Ui.WaitFor(() => Ui.On(f, x => Regex.IsMatch(Ui.Get<Label[]>(x, "lblDisplay")[0].Text.Trim(), Reading)));
                Thread.Sleep(1100);
                Ui.On(f, x =>
                {
                    Settings s = x.configArray[0].settings;
                    TelnodorMeter m = x.meterList[0];
                    Button r1 = Ui.Get<Button[]>(x, "btnRelay1")[0], r2 = Ui.Get<Button[]>(x, "btnRelay2")[0];
                    // A relay status of "1" shows the Off tag and colour; any other value shows
                    // the On ones.
                    Assert.Equal(m.Relay1Status == "1" ? s.Relay1OffTag : s.Relay1OnTag, r1.Text);
                    Assert.Equal(Color.FromName(m.Relay1Status == "1" ? s.Relay1OffColor : s.Relay1OnColor), r1.BackColor);
                    Assert.Equal(m.Relay2Status == "1" ? s.Relay2OffTag : s.Relay2OnTag, r2.Text);
                    Assert.Equal(Color.FromName(m.Relay2Status == "1" ? s.Relay2OffColor : s.Relay2OnColor), r2.BackColor);
                    Assert.Equal("COM1", Ui.Get<ToolStripStatusLabel>(x, "tsStatusComPort").Text);
                    // Only meters 0 and 1 are enabled, so the address shown is one of theirs.
                    Assert.Contains(Ui.Get<ToolStripStatusLabel>(x, "tsStatusAddr").Text, new[] { "00", "01" });
                    Assert.StartsWith("Update rate: ", Ui.Get<ToolStripStatusLabel>(x, "tsStatusUpdateRate").Text);
                    Assert.DoesNotContain("stopped", Ui.Get<ToolStripStatusLabel>(x, "tsStatusUpdateRate").Text);
                    // Duration makes the difference absolute; the clock label must be within three
                    // seconds of now.
                    Assert.True((DateTime.Now - DateTime.Parse(Ui.Get<ToolStripStatusLabel>(x, "tsStatusClock").Text)).Duration().TotalSeconds < 3);
                    Assert.Equal(DateTime.Now.Date.ToShortDateString(), Ui.Get<ToolStripStatusLabel>(x, "tsStatusCal").Text);
                });
            });
        }

        [Fact]
        public void CommStopAndStartByMenuAndKeys()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                // Stop runs through Ui.On and is done before CommStarted is read, and the display
                // shows dashes at once.
                Ui.On(f, x => Ui.Get<ToolStripMenuItem>(x, "stopToolStripMenuItem").PerformClick());
                Assert.False(f.CommStarted);
                Assert.Equal("----", Ui.Get<Label[]>(f, "lblDisplay")[0].Text);
                // Three seconds later, no reply still in flight has replaced the dashes.
                Thread.Sleep(3000);
                Assert.Equal("----", Ui.Get<Label[]>(f, "lblDisplay")[0].Text);
                Assert.Equal("Update rate: stopped", Ui.Get<ToolStripStatusLabel>(f, "tsStatusUpdateRate").Text);
                Ui.On(f, x => Ui.Get<ToolStripMenuItem>(x, "startToolStripMenuItem").PerformClick());
                // Start resumes polling, and a reading returns within eight seconds.
                Ui.WaitFor(() => Regex.IsMatch(Ui.Get<Label[]>(f, "lblDisplay")[0].Text.Trim(), Reading), 8000);

                // Ctrl+P and Ctrl+T go through the KeyDown handler and stop and start polling as
                // the menu items do.
                Ui.Call(f, "frmSingle_KeyDown", f, new KeyEventArgs(Keys.Control | Keys.P));
                Assert.False(f.CommStarted);
                Thread.Sleep(3000);
                Assert.Equal("----", Ui.Get<Label[]>(f, "lblDisplay")[0].Text);
                Ui.Call(f, "frmSingle_KeyDown", f, new KeyEventArgs(Keys.Control | Keys.T));
                Assert.True(f.CommStarted);
                Ui.WaitFor(() => Regex.IsMatch(Ui.Get<Label[]>(f, "lblDisplay")[0].Text.Trim(), Reading), 8000);
            });
        }

        [Fact]
        public void AMeterWhereNoneAnswersShowsErrFlashesAndIsReported()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                // Meter 1's label; address 01 never answers.
                Label display = Ui.Get<Label[]>(f, "lblDisplay")[1];
                // A fresh start, so that the error window (one for all meters) reports meter 1 first.
                Ui.On(f, x => Ui.Get<ToolStripMenuItem>(x, "stopToolStripMenuItem").PerformClick());
                Thread.Sleep(3000);
                Ui.On(f, x =>
                {
                    // The single error window is dismissed and polling restarted in the same call.
                    Ui.Get<Button>(frmErrDialog.GetInstance(x), "btnOK").PerformClick();
                    Ui.Get<ToolStripMenuItem>(x, "startToolStripMenuItem").PerformClick();
                });
                // The unanswered meter shows Err within 15 seconds, then flashes: it is hidden and
                // shown again within two seconds each.
                Ui.WaitFor(() => display.Text == "Err", 15000);
                Ui.WaitFor(() => !display.Visible, 2000);
                Ui.WaitFor(() => display.Visible, 2000);
                Ui.WaitFor(() => Application.OpenForms.OfType<frmErrDialog>().Any(d => d.Visible), 5000);
                frmErrDialog dialog = Application.OpenForms.OfType<frmErrDialog>().First();
                // The message names the meter number and its address.
                Assert.Equal("Meter #01 at address 01 communication error.", Ui.On(dialog, d => Ui.Get<Label>(d, "lblMessage").Text));
            });
        }

        [Fact]
        public void ARelayChangeOpensTheAlertWhileAlertsAreShownAndTheToggleIsSaved()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                // The last digit of the three-character prefix carries the relays. A 3 leaves both
                // off, and a 2 turns relay 1 on, so the second reply is a change that opens an
                // alert.
                Ui.On(f, x => Display(x, 1, "103+0001.0000"));
                // Alerts from earlier changes are closed first, so the alert found next belongs to
                // this change.
                CloseAlerts();
                Ui.On(f, x => Display(x, 1, "102+0001.0000"));
                Ui.WaitFor(() => Application.OpenForms.OfType<frmAlert>().Any(), 3000);
                Assert.Equal("Meter #01 at address 01 relay/alarm 1 on.", Ui.On(f, x => Ui.Get<Label>(Application.OpenForms.OfType<frmAlert>().First(), "lblMessage").Text));
                CloseAlerts();

                // Unchecking the item saves ShowRelayAlerts as false; a new Settings instance
                // loads the saved value rather than the one in memory.
                Ui.On(f, x => Ui.Get<ToolStripMenuItem>(x, "showRelayAlertsToolStripMenuItem").PerformClick());
                Assert.False(f.showRelayAlertsToolStripMenuItem.Checked);
                Assert.False(new Properties.Settings().ShowRelayAlerts);
                // Relay 1 goes back off while alerts are hidden, and half a second later no alert
                // is visible.
                Ui.On(f, x => Display(x, 1, "103+0001.0000"));
                Thread.Sleep(500);
                Assert.False(Application.OpenForms.OfType<frmAlert>().Any(a => a.Visible));

                Ui.On(f, x => Ui.Get<ToolStripMenuItem>(x, "showRelayAlertsToolStripMenuItem").PerformClick());
                Assert.True(new Properties.Settings().ShowRelayAlerts);
                // Alerts are on again, and meter 1 is put back to Err, its state as the meter that
                // does not answer.
                Ui.On(f, x => Display(x, 1, "Err"));
            });
        }

        [Fact]
        public void ARelayButtonClickSendsThatMetersAcknowledgeBeforeItsNextReading()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                // Meter 1's group box is clicked first, but the relay buttons clicked next belong
                // to meter 0, and the flags are expected on meter 0.
                Ui.Call(f, "GroupBox_Click", Ui.Get<GroupBox[]>(f, "groupBox")[1], EventArgs.Empty);
                Ui.On(f, x => Ui.Get<Button[]>(x, "btnRelay1")[0].PerformClick());
                // The click only sets the acknowledge flag; it is expected to clear within eight
                // seconds, once the acknowledge has gone out before that meter's next reading.
                Assert.True(f.meterList[0].Relay1Ack);
                Ui.WaitFor(() => !f.meterList[0].Relay1Ack, 8000);
                Ui.On(f, x => Ui.Get<Button[]>(x, "btnRelay2")[0].PerformClick());
                Assert.True(f.meterList[0].Relay2Ack);
                Ui.WaitFor(() => !f.meterList[0].Relay2Ack, 8000);
            });
        }

        [Fact]
        public void TheMeterMenuEnablesAMeterAtANewAddressShowsItsRelaysCustomizesItAndDisablesIt()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                // Meter 6 starts disabled. Enabling it from its group box menu shows dashes and
                // makes three enabled meters.
                Label display = Ui.Get<Label[]>(f, "lblDisplay")[6];
                MeterMenu(6, "enabledToolStripMenuItem");
                Ui.WaitFor(() => f.configArray[6].settings.Enabled && display.Text == "----", 5000);
                Assert.Equal(3, f.TotalEnabledMeters);

                // The address window is given 02 and accepted. The saved file is reread until it
                // holds the new address, and a meter answering there must then produce a reading.
                Answer(DialogResult.OK, "frmAddress", d => ((ComboBox)d.Controls.Find("cbAddress", true)[0]).SelectedItem = "02");
                MeterMenu(6, "changeAddressToolStripMenuItem");
                Ui.WaitFor(() => ConfigSettings.ReadConfigSettingsFile(6).settings.MeterAddress == "02", 5000);
                Ui.WaitFor(() => Regex.IsMatch(display.Text.Trim(), Reading), 10000);

                Button relay1 = Ui.Get<Button[]>(f, "btnRelay1")[6];
                // Switching the relay display off hides the buttons and saves RelayMode as the
                // string "False"; switching it on brings them back and saves "True".
                MeterMenu(6, "noRelaysToolStripMenuItem");
                Ui.WaitFor(() => !relay1.Visible && ConfigSettings.ReadConfigSettingsFile(6).settings.RelayMode == "False", 3000);
                MeterMenu(6, "relaysToolStripMenuItem");
                Ui.WaitFor(() => relay1.Visible && ConfigSettings.ReadConfigSettingsFile(6).settings.RelayMode == "True", 3000);

                // Customize is filled with a tag, units, a text colour, and relay 1's On label and
                // colour, then accepted.
                Answer(DialogResult.OK, "frmCustomize", d =>
                {
                    d.Controls.Find("txtTag", true)[0].Text = "Boiler";
                    d.Controls.Find("txtDisplayUnits", true)[0].Text = "bar";
                    ((CheckBox)d.Controls.Find("chkShowDisplayUnits", true)[0]).Checked = true;
                    d.Controls.Find("cbForeColor", true)[0].Text = "Yellow";
                    d.Controls.Find("txtRelay1OnTag", true)[0].Text = "High";
                    d.Controls.Find("cbRelay1OnColor", true)[0].Text = "Orange";
                });
                MeterMenu(6, "customizeToolStripMenuItem");
                // The tag becomes the group box caption, the colour and units show on the labels,
                // and both the saved file and the in-memory settings carry the relay 1 changes.
                Ui.WaitFor(() => Ui.Get<GroupBox[]>(f, "groupBox")[6].Text == "Boiler", 5000);
                Assert.Equal(Color.Yellow, display.ForeColor);
                Assert.Equal("bar", Ui.Get<Label[]>(f, "lblEngUnits")[6].Text);
                Assert.True(Ui.Get<Label[]>(f, "lblEngUnits")[6].Visible);
                Settings saved = ConfigSettings.ReadConfigSettingsFile(6).settings;
                Assert.Equal("High", saved.Relay1OnTag);
                Assert.Equal("Orange", f.configArray[6].settings.Relay1OnColor);

                // Disabling blanks the display and brings the enabled count back to two.
                MeterMenu(6, "enabledToolStripMenuItem");
                Ui.WaitFor(() => !f.configArray[6].settings.Enabled && display.Text == "", 5000);
                Assert.Equal(2, f.TotalEnabledMeters);
                // Enabled again, the box's Tag is the user's tag; Enabled still finds the meter.
                MeterMenu(6, "enabledToolStripMenuItem");
                Ui.WaitFor(() => f.configArray[6].settings.Enabled, 5000);
                MeterMenu(6, "enabledToolStripMenuItem");
                Ui.WaitFor(() => !f.configArray[6].settings.Enabled && display.Text == "", 5000);
                // Meter 6 is put back at address 06 and saved, which other tests rely on.
                Ui.On(f, x =>
                {
                    x.configArray[6].settings.MeterAddress = "06";
                    x.configArray[6].Save(6);
                });
            });
        }

        [Fact]
        public void DataLoggingWritesTheHtmlTableByIntervalAndByHand()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                // A fresh file name is used for each run. The Prepare delegate captures the
                // variable, so reassigning file later also names the next file the dialog saves.
                string file = Path.Combine(Path.GetTempPath(), "mv-log-" + Guid.NewGuid() + ".htm");
                Answer(DialogResult.OK, "DialogForm", d => Ui.TypeFileName(d, file));
                Button start = Ui.Get<Button>(f, "btnStartLog"), pause = Ui.Get<Button>(f, "btnPauseLog");
                // Counts the table rows in the current file by their <tr><td> openings.
                Func<int> rows = () => Ui.On(f, x => Regex.Matches(File.ReadAllText(file), "<tr><td>").Count);
                // Start asks for a file through the save dialog, which is answered with the name
                // above, then writes the header and the first rows.
                Click("btnStartLog");
                Ui.WaitFor(() => start.Text == "&Stop", 5000);
                string html = Ui.On(f, x => File.ReadAllText(file));
                Assert.Contains("<b>Serial Port:</b> COM1", html);
                // The header records the port and the default two-second interval.
                Assert.Contains("1 update every 2 seconds", html);
                Assert.Contains("<td>Meter #00</td>" + Environment.NewLine + "<td>00</td>", html);
                // There are two rows straight after start, and at least four once the two-second
                // timer has fired.
                Assert.Equal(2, rows());
                Ui.WaitFor(() => rows() >= 4, 5000);

                // While logging is paused, the row count holds through 2.5 seconds, longer than
                // one interval; resuming adds rows again.
                Click("btnPauseLog");
                Ui.WaitFor(() => pause.Text == "Resume", 3000);
                int paused = rows();
                Thread.Sleep(2500);
                Assert.Equal(paused, rows());
                Click("btnPauseLog");
                Ui.WaitFor(() => pause.Text == "&Pause" && rows() > paused, 5000);
                Click("btnStartLog");
                Ui.WaitFor(() => start.Text == "&Start", 3000);
                // Stop closes the table and the page.
                Assert.EndsWith("</table></center></table></body></html>" + Environment.NewLine, Ui.On(f, x => File.ReadAllText(file)));

                // With the Manual interval, the Pause button becomes Log and the header says
                // manual logging. Rows then appear only when Log is clicked, two at a time.
                file = file.Replace(".htm", "-manual.htm");
                ComboBox interval = Ui.Get<ComboBox>(f, "cbInterval"), units = Ui.Get<ComboBox>(f, "cbIntervalUnits");
                Ui.On(f, x => interval.SelectedItem = "Manual");
                Click("btnStartLog");
                Ui.WaitFor(() => pause.Text == "&Log", 5000);
                Assert.Contains("manual logging", Ui.On(f, x => File.ReadAllText(file)));
                Thread.Sleep(2500);
                Assert.Equal(2, rows());
                Click("btnPauseLog");
                Ui.WaitFor(() => rows() == 4, 3000);
                Click("btnStartLog");
                Ui.WaitFor(() => start.Text == "&Start", 3000);

                // The timer interval follows both combo boxes: 5 minutes is 300000 ms and 5 hours
                // is 18000000 ms. Setting 2 seconds restores 2000 ms for later tests.
                System.Timers.Timer timer = Ui.Get<System.Timers.Timer>(f, "loggingTimer");
                Ui.On(f, x => interval.SelectedItem = "5");
                Ui.On(f, x => units.SelectedItem = "minutes");
                Assert.Equal(300000, timer.Interval);
                Ui.On(f, x => units.SelectedItem = "hours");
                Assert.Equal(18000000, timer.Interval);
                Ui.On(f, x => units.SelectedItem = "seconds");
                Ui.On(f, x => interval.SelectedItem = "2");
                Assert.Equal(2000, timer.Interval);
            });
        }

        [Fact]
        public void TheDebugSwitchMakesTheSameButtonsWriteTheTabSeparatedTextLog()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                string file = Path.Combine(Path.GetTempPath(), "mv-log-" + Guid.NewGuid() + ".txt");
                Answer(DialogResult.OK, "DialogForm", d => Ui.TypeFileName(d, file));
                // A second main window as Program.Main makes it with the switch, sharing the first one's meters (never shown).
                frmSingle debug = Ui.On(f, x => new frmSingle(true) { TotalMeters = x.TotalMeters, configArray = x.configArray, meterList = x.meterList });
                // Reading Handle creates the hidden window's handle.
                Ui.On(f, x => debug.Handle);
                // The second window is given the main window's logImages array.
                typeof(frmSingle).GetField("logImages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(debug, Ui.Get<Icon[]>(f, "logImages"));
                Button start = Ui.Get<Button>(debug, "btnStartLog");
                try
                {
                    // With the switch, Start writes a tab-separated text file and no HTML.
                    Ui.Call(debug, "btnStartLog_Click", start, EventArgs.Empty);
                    Assert.Equal("&Stop", start.Text);
                    Ui.WaitFor(() => Ui.On(f, x => File.ReadAllLines(file).Length) >= 2, 5000);
                    Ui.Call(debug, "btnStartLog_Click", start, EventArgs.Empty);
                    Assert.Equal("&Start", start.Text);
                    // The event log must hold no entry naming the click handler.
                    Assert.DoesNotContain("btnStartLog_Click", Ui.Retry(() => File.ReadAllText(MVLogger.LogFileName)));
                    string first = file;

                    // Manual: no timer, and Log writes the text log's line.
                    file = file.Replace(".txt", "-manual.txt");
                    Ui.On(f, x => Ui.Get<ComboBox>(debug, "cbInterval").Text = "Manual");
                    Ui.Call(debug, "btnStartLog_Click", start, EventArgs.Empty);
                    Thread.Sleep(2500);
                    Assert.Single(Ui.On(f, x => File.ReadAllLines(file)));
                    // Log is clicked through Ui.Post, and the second line is then awaited.
                    Ui.Post(debug, "btnPauseLog_Click", start, EventArgs.Empty);
                    Ui.WaitFor(() => Ui.On(f, x => File.ReadAllLines(file).Length) == 2, 3000);
                    Ui.Call(debug, "btnStartLog_Click", start, EventArgs.Empty);
                    // Every line of both files is a date, a time, a tab, then two fields, each
                    // ending in a tab.
                    foreach (string line in Ui.On(f, x => File.ReadAllLines(first).Concat(File.ReadAllLines(file))))
                        Assert.Matches(@"^\d\d/\d\d/\d\d \d+:\d\d:\d\d\t[^\t]*\t[^\t]*\t$", line);
                    // No HTML file is made beside the text log.
                    Assert.False(File.Exists(Path.ChangeExtension(first, ".htm")));
                }
                finally
                {
                    // The second window is disposed whatever fails.
                    Ui.On(debug, x => x.Dispose());
                }
            });
        }

        [Fact]
        public void SerialSettingsChangeTheBaudRateSaveItAndPollingResumes()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                List<string> ports = new List<string>();
                // Prepare runs before the closer looks for a button, so setting Answer here picks
                // OK for frmSerialSetup and Yes for the message asking to stop. It also records
                // the ports listed and picks 9600.
                Answer(DialogResult.Yes, "frmSerialSetup", d =>
                {
                    Ui.Closer.Answer = d is frmSerialSetup ? DialogResult.OK : DialogResult.Yes;
                    if (!(d is frmSerialSetup)) return;
                    ComboBox port = (ComboBox)d.Controls.Find("cbPortName", true)[0];
                    ports.AddRange(port.Items.Cast<string>());
                    ((ComboBox)d.Controls.Find("cbBaudRate", true)[0]).SelectedItem = "9600";
                });
                // A poll of the absent meter 01 still in flight after the stop would reopen the
                // port under the change (the program does not wait for it): only 00 is polled here.
                f.configArray[1].settings.Enabled = false;
                // This gives a poll already sent time to finish before the dialog stops polling.
                Thread.Sleep(3000);
                Click("serialSettingsToolStripMenuItem");
                try
                {
                    // The change is done once 9600 is saved and polling has restarted. The port
                    // list offered only COM1, and a new Settings instance confirms the saved
                    // value.
                    Ui.WaitFor(() => Properties.Settings.Default.BaudRate == "9600" && f.CommStarted, 8000);
                    Assert.True(Ui.Closer.Saw("Serial Settings can not be changed while running"));
                    Assert.Equal(new[] { "COM1" }, ports);
                    Assert.Equal("9600", f.TelnodorComm.getBaudRate());
                    Assert.Equal("9600", new Properties.Settings().BaudRate);
                    Ui.WaitFor(() => Regex.IsMatch(Ui.Get<Label[]>(f, "lblDisplay")[0].Text.Trim(), Reading), 8000);
                }
                finally
                {
                    // Meter 1, the port's baud rate and the saved setting go back to 2400, and
                    // polling restarts, whether or not the checks passed.
                    f.configArray[1].settings.Enabled = true;
                    Ui.On(f, x =>
                    {
                        x.TelnodorComm.setBaudRate("2400");
                        Properties.Settings.Default.BaudRate = "2400";
                        Properties.Settings.Default.Save();
                        x.StartComm();
                    });
                }
            });
        }

        [Fact]
        public void EventLogAboutAndOnlineResourcesOpenTheirWindows()
        {
            App.Run(() =>
            {
                string log = null;
                // The log viewer's text is captured as it is answered. frmAbout is closed too,
                // with its caption and build number recorded.
                Answer(DialogResult.OK, "frmLogViewer", d => { if (d is frmLogViewer) log = d.Controls.Find("txtLog", true)[0].Text; });
                Ui.Closer.Dialogs.Add("frmAbout");
                Click("eventLogToolStripMenuItem");
                Ui.WaitFor(() => log != null, 5000);
                Assert.Contains("\tStart program", log);
                Click("aboutMeterView4ToolStripMenuItem");
                Ui.WaitFor(() => Ui.Closer.Saw("About: ") && Ui.Closer.Saw("Build " + Properties.Settings.Default.BuildNumber), 5000);
                Click("registerMeterViewToolStripMenuItem");
                // Register is expected to report in a message box that the link could not be
                // opened.
                Ui.WaitFor(() => Ui.Closer.Saw("Exception caught while attempting to access the MeterView http://localhost/"), 5000);
                Ui.WaitFor(() => !Application.OpenForms.Cast<Form>().Any(x => x is frmLogViewer || x is frmAbout), 3000);
            });
        }

        [Fact]
        public void ClosingAsksAndYesStopsPollingAndSavesEachMetersDisplaySettings()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                // Answering No to the exit question cancels the close, and polling continues.
                Answer(DialogResult.No);
                FormClosingEventArgs no = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Ui.Call(f, "frmSingle_FormClosing", f, no);
                Assert.True(no.Cancel);
                Assert.True(Ui.Closer.Saw("Are you sure you want to exit?"));
                Assert.True(f.CommStarted);

                // Meter 7's tag hidden as Customize hides it; a short session's log (emptied here).
                Ui.On(f, x =>
                {
                    x.configArray[7].settings.Tag = "Tank A";
                    x.configArray[7].settings.ShowTag = "False";
                    x.ShowTag(7, false, "Tank A");
                });
                // The log so far is kept and the file emptied, so the session read after closing
                // holds only what closing wrote. The kept text is then written back ahead of it.
                string log = Ui.Retry(() => { string text = File.ReadAllText(MVLogger.LogFileName); File.WriteAllText(MVLogger.LogFileName, ""); return text; });
                // Yes closes: the handler logs, stops polling and saves each meter, including
                // meter 7's hidden tag.
                Ui.Closer.Answer = DialogResult.Yes;
                FormClosingEventArgs yes = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Ui.Call(f, "frmSingle_FormClosing", f, yes);
                string session = Ui.Retry(() => { string text = File.ReadAllText(MVLogger.LogFileName); File.WriteAllText(MVLogger.LogFileName, log + text); return text; });
                Assert.Contains("\tProgram closing.", session);
                Assert.Equal("Tank A", ConfigSettings.ReadConfigSettingsFile(7).settings.Tag);
                Assert.False(yes.Cancel);
                Assert.False(f.CommStarted);
                // Meter 0's saved file is read before polling restarts, and its tag, relay mode
                // and colour are checked afterwards.
                Settings saved = ConfigSettings.ReadConfigSettingsFile(0).settings;
                Thread.Sleep(3000);
                Ui.On(f, x => x.StartComm());
                Assert.Equal("Meter #00", saved.Tag);
                Assert.Equal("True", saved.RelayMode);
                Assert.Equal("Red", saved.ForeColor);
            });
        }

        [Fact]
        public void GetNextMeterSkipsDisabledMetersAndPrefersAPendingAcknowledge()
        {
            App.Run(() =>
            {
                frmSingle f = Ui.Main;
                PropertyInfo counter = typeof(frmSingle).GetProperty("Counter", BindingFlags.Instance | BindingFlags.NonPublic);
                lock (Ui.Get<object>(f, "_locker"))
                {
                    // Counter 9 is the last of ten slots, so the next meter wraps to 0. With only
                    // 0 and 1 enabled, the calls give 0, 1, 0 and skip 2 to 9.
                    counter.SetValue(f, (Counter)9);
                    Assert.Equal(0, f.GetNextMeter());
                    Assert.Equal(1, f.GetNextMeter());
                    Assert.Equal(0, f.GetNextMeter());
                    // A pending relay 2 acknowledge on meter 0 makes it next again, ahead of meter
                    // 1.
                    f.meterList[0].Relay2Ack = true;
                    Assert.Equal(0, f.GetNextMeter());
                    f.meterList[0].Relay2Ack = false;
                }
            });
        }

        [Fact]
        public void UpdateMeterDisplayFormatsTheReadingAndShowsUnderOverOpen()
        {
            App.Run(() => Ui.On(Ui.Main, f =>
            {
                Config c = f.configArray[1].config;
                // The prefix is followed by a sign and digits. With two decimals, 12.3400 shows as
                // 12.34, and a 0 in the sign place reads as plus.
                Assert.Equal("12.34", Display(f, 1, "103+0012.3400"));
                Assert.Equal("12.34", Display(f, 1, "10300012.3400"));
                Assert.Equal("-5.67", Display(f, 1, "101-0005.6700"));
                // 123.456 shows as 123.5, one decimal fewer, and a reply without a point shows as
                // "  12" with two leading spaces.
                Assert.Equal("123.5", Display(f, 1, "103+0123.4560"));
                Assert.Equal("  12", Display(f, 1, "103+000001200"));
                // The 3 Decimal setting gives 12.340, but a Thermocouple input shows one decimal,
                // 12.3, under the same setting.
                c.DecimalPoint = "3 Decimal";
                Assert.Equal("12.340", Display(f, 1, "103+0012.3400"));
                c.InputType = "Thermocouple";
                Assert.Equal("12.3", Display(f, 1, "103+0012.3400"));
                // The settings are restored. Runs of U, O and P show as under, over and open, and
                // Err passes through.
                c.DecimalPoint = "2 Decimal";
                c.InputType = "4 to 20 mA";
                Assert.Equal("under", Display(f, 1, "103UUUUUUUU00"));
                Assert.Equal("over", Display(f, 1, "103OOOOOOOO00"));
                Assert.Equal("open", Display(f, 1, "103PPPPPPPP00"));
                Assert.Equal("Err", Display(f, 1, "Err"));
            }));
        }

        [Fact]
        public void UpdateRelaysPaintsRelay1FromBit3AndRelay2FromBit2OnlyOnAChange()
        {
            App.Run(() =>
            {
                Ui.On(Ui.Main, f =>
                {
                    // Relay 1 gets Orange and High for On, to tell it apart from relay 2's default
                    // Red and On.
                    Settings s = f.configArray[1].settings;
                    Button r1 = Ui.Get<Button[]>(f, "btnRelay1")[1], r2 = Ui.Get<Button[]>(f, "btnRelay2")[1];
                    s.Relay1OnColor = "Orange";
                    s.Relay1OnTag = "High";
                    // A last digit of 3 leaves both relays off, 1 turns relay 2 on, and 2 turns
                    // relay 1 on; statuses are stored as "1" for off and "0" for on.
                    Display(f, 1, "103+0001.0000");
                    Assert.Equal(new object[] { "Off", Color.Lime, "Off", Color.Lime }, new object[] { r1.Text, r1.BackColor, r2.Text, r2.BackColor });
                    Display(f, 1, "101+0001.0000");
                    Assert.Equal(new object[] { "Off", Color.Lime, "On", Color.Red }, new object[] { r1.Text, r1.BackColor, r2.Text, r2.BackColor });
                    Assert.Equal(new[] { "1", "0" }, new[] { f.meterList[1].Relay1Status, f.meterList[1].Relay2Status });
                    Display(f, 1, "102+0001.0000");
                    Assert.Equal(new object[] { "High", Color.Orange, "Off", Color.Lime }, new object[] { r1.Text, r1.BackColor, r2.Text, r2.BackColor });
                    // Fail-safe relays show the flipped bits.
                    f.configArray[1].config.Relay1FailSafe = f.configArray[1].config.Relay2FailSafe = "True";
                    // Fail-safe flips each bit, so a 2 shows relay 1 off and relay 2 on.
                    Display(f, 1, "102+0001.0000");
                    Assert.Equal(new object[] { "Off", Color.Lime, "On", Color.Red }, new object[] { r1.Text, r1.BackColor, r2.Text, r2.BackColor });
                    f.configArray[1].config.Relay1FailSafe = f.configArray[1].config.Relay2FailSafe = "False";
                    Display(f, 1, "102+0001.0000");
                    // Called directly with these arguments, UpdateRelays leaves relay 1 as the
                    // last reply painted it.
                    Ui.Call(f, "UpdateRelays", 1, "3", true);
                    Assert.Equal(new object[] { "High", Color.Orange }, new object[] { r1.Text, r1.BackColor });
                    // Meter 1's default relay 1 colour and tag and its Err display are put back;
                    // the alerts these changes raised are closed afterwards.
                    s.Relay1OnColor = "Red";
                    s.Relay1OnTag = "On";
                    Display(f, 1, "Err");
                });
                CloseAlerts();
            });
        }

        /// <summary>Gives meter a decoded poll reply as Consume does and returns what its display shows (on the UI thread).</summary>
        private static string Display(frmSingle f, int meter, string msg)
        {
            Ui.Call(f, "UpdateMeterDisplay", meter, msg);
            return Ui.Get<Label[]>(f, "lblDisplay")[meter].Text;
        }

        /// <summary>Clicks a menu item or button of the main window without waiting (it may open a modal window).</summary>
        private static void Click(string member)
        {
            frmSingle f = Ui.Main;
            // BeginInvoke returns at once, so a modal window opened by the click does not hold up
            // the test, and the closer answers it.
            f.BeginInvoke((Action)(() =>
            {
                object item = Ui.Get<object>(f, member);
                // Menu items and buttons both have PerformClick but share no type that declares
                // it, hence the two casts.
                if (item is ToolStripItem)
                    ((ToolStripItem)item).PerformClick();
                else
                    ((Button)item).PerformClick();
            }));
        }

        /// <summary>Opens the right-click menu on a meter's group box and clicks one of its items, without waiting.</summary>
        private static void MeterMenu(int meter, string item)
        {
            frmSingle f = Ui.Main;
            f.BeginInvoke((Action)(() =>
            {
                ContextMenuStrip menu = Ui.Get<ContextMenuStrip>(f, "contextMenuStrip1");
                GroupBox box = Ui.Get<GroupBox[]>(f, "groupBox")[meter];
                // Mono's right-click sets the source control before showing the menu.
                typeof(ContextMenuStrip).GetMethod("SetSourceControl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, new object[] { box });
                // The menu is shown inside the box, the item is clicked, then the menu is closed.
                menu.Show(box, new Point(10, 10));
                Ui.Get<ToolStripItem>(f, item).PerformClick();
                menu.Close();
            }));
        }

        /// <summary>Sets how the Closer answers; dialog is added to the dialogs it closes. Clears what it saw.</summary>
        private static void Answer(DialogResult answer, string dialog = null, Action<Form> prepare = null)
        {
            Ui.Closer.Answer = answer;
            Ui.Closer.Prepare = prepare ?? (f => { });
            // A dialog type is added only once. Seen is cleared under the same lock the closer
            // takes when it adds to it.
            if (dialog != null && !Ui.Closer.Dialogs.Contains(dialog))
                Ui.Closer.Dialogs.Add(dialog);
            lock (Ui.Closer.Seen) Ui.Closer.Seen.Clear();
        }

        private static void CloseAlerts()
        {
            Ui.On(Ui.Main, f =>
            {
                // ToList copies the open alerts first, because closing them changes
                // Application.OpenForms.
                foreach (frmAlert a in Application.OpenForms.OfType<frmAlert>().ToList())
                    a.Close();
            });
        }
    }
}
