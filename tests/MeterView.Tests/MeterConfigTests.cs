/*
 * UI tests that drive the meter configuration dialog through the main window's Configure handler
 * against stubbed meters, covering opening, writing and reading back, validation, locking, and
 * file import and export. Open sets the main window's current slot by reflection, posts the menu
 * click and polls until the dialog's status text shows where its values came from. With wraps each
 * test in Open and Close. Close keeps retrying until the dialog is gone and polling has restarted.
 * Message boxes and password forms are answered through the shared Ui.Closer, whose Answer,
 * Prepare and Seen each test sets or clears before acting. Helpers read and write controls by name
 * on the UI thread and put numbers into one form so they can be compared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace MeterView.Tests
{
    /// <summary>
    /// The meter configuration dialog as frmSingle's Configure item opens it, on meter slots 2-5
    /// (addresses 02 firmware 1.50, 03 2.30, 04 2.70, 05 3.10); slot 6 has no meter.
    /// </summary>
    [Collection("App")]
    public class MeterConfigTests
    {
        /// <summary>
        /// Set by Open's polling loop whenever a FrmProgress is open at any poll, so a progress
        /// form that opened and closed between polls still counts. Static and reset on each Open;
        /// only the download test reads it.
        /// </summary>
        private static bool progressShown;

        /// <summary>Opens the dialog for a slot, answering its Load question, and waits for the source shown.</summary>
        private static frmMeterConfig Open(int slot, DialogResult answer, string source)
        {
            // Answer is what the closer returns to the message boxes it sees, and first of all to
            // the question asked when the dialog loads.
            Ui.Closer.Answer = answer;
            // Seen is cleared under its lock, as everywhere in this file, so later Saw checks only
            // match messages shown after this point.
            lock (Ui.Closer.Seen) Ui.Closer.Seen.Clear();
            progressShown = false;
            // CurrentMeter is non-public, so it is set by reflection. The slot number picks which
            // stubbed meter address the dialog works on.
            typeof(frmSingle).GetProperty("CurrentMeter", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Ui.Main, slot);
            // Posted rather than called, so the test thread stays free to poll for the dialog the
            // handler opens.
            Ui.Post(Ui.Main, "configureToolStripMenuItem_Click", null, EventArgs.Empty);
            frmMeterConfig form = null;
            // The lambda assigns form as a side effect, so the last dialog found is what is
            // returned. A matching status suffix means loading has finished.
            Ui.WaitFor(() =>
            {
                progressShown |= Application.OpenForms.OfType<FrmProgress>().Any();
                return (form = Application.OpenForms.OfType<frmMeterConfig>().FirstOrDefault()) != null
                    && form.IsHandleCreated && Ui.On(form, f => f.toolStripStatusLabel1.Text.EndsWith(source));
            }, 30000);
            return form;
        }

        /// <summary>Opens the dialog, runs the test on it and closes it whatever happens.</summary>
        private static void With(int slot, DialogResult answer, string source, Action<frmMeterConfig> test)
        {
            // Open already waited for the load, so the test body starts from a settled form.
            frmMeterConfig form = Open(slot, answer, source);
            try
            {
                test(form);
            }
            finally
            {
                // Closing in finally means a failed assertion still leaves no dialog open and
                // polling running for the next test.
                Close(form);
            }
        }

        /// <summary>
        /// Closes the dialog and waits for frmSingle to restart polling. Under Mono closing
        /// validates every box, and the "n/a" of firmware below 2.5 never passes (see report),
        /// so those are set to 0 first.
        /// </summary>
        private static void Close(frmMeterConfig form)
        {
            // Any question raised while closing is answered OK.
            Ui.Closer.Answer = DialogResult.OK;
            Ui.WaitFor(() =>
            {
                // The form is closed again on each poll until it is gone. The "n/a" boxes are
                // replaced only while it is still open.
                if (Application.OpenForms.OfType<frmMeterConfig>().Any())
                    Ui.On(form, f => { foreach (TextBox t in Ui.All(f).OfType<TextBox>().Where(t => t.Text == "n/a")) t.Text = "0"; f.Close(); });
                // Polling must be running again as well as the dialog being gone, or the next test
                // could open the dialog while communication is stopped.
                return !Application.OpenForms.OfType<frmMeterConfig>().Any() && Ui.Main.CommStarted;
            });
            // A progress form left open by a failed upload (see report).
            foreach (FrmProgress p in Application.OpenForms.OfType<FrmProgress>().ToList())
                Ui.On(p, x => x.Close());
        }

        /// <summary>
        /// Reads a control's raw text by field name, on the UI thread.
        /// </summary>
        private static string Text(frmMeterConfig form, string box)
        {
            return Ui.On(form, f => Ui.Get<Control>(f, box).Text);
        }

        private static void Set(frmMeterConfig form, string box, string text)
        {
            Ui.On(form, f => { Ui.Get<Control>(f, box).Text = text; });
        }

        /// <summary>The value a control shows: a check box's state, a list's index, a box's number or text.</summary>
        private static string Value(frmMeterConfig form, string name)
        {
            // The read runs on the UI thread, and its string is handed back to the test thread.
            return Ui.On(form, f =>
            {
                Control c = Ui.Get<Control>(f, name);
                double d;
                if (c is CheckBox) return ((CheckBox)c).Checked.ToString();
                if (c is ComboBox) return ((ComboBox)c).SelectedIndex.ToString();
                // Numbers are parsed and printed in the invariant culture so the same value
                // formatted two ways compares equal. For example "4.50" and "4.5" both give "4.5".
                // Text that is not a number, such as "n/a", is returned as it is.
                return double.TryParse(c.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d.ToString(CultureInfo.InvariantCulture) : c.Text;
            });
        }

        /// <summary>Waits for the save or open dialog (a Mono DialogForm), types the path and presses Save/Open.</summary>
        private static void FileDialog(string path)
        {
            Form dialog = null;
            // The dialog is matched by type name, because DialogForm is Mono's own form class.
            // Visible is required so a hidden leftover instance is not picked.
            Ui.WaitFor(() => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible)) != null);
            Ui.On(dialog, f => Ui.TypeFileName(f, path));
        }

        /// <summary>
        /// Fields compared in the round trips of slots 3, 4 and 5. Slot 2 compares only filter,
        /// bypass and adjust.
        /// </summary>
        private static readonly string[] Common =
        {
            "txtRA1SetPoint", "txtRA1Reset", "txtRA2SetPoint", "txtRA2Reset", "txtRA1Delay", "txtRA1OffDelay", "txtRA2Delay", "txtRA2OffDelay",
            "cbRA1Mode", "cbRA2Mode", "cbFailSafe1", "cbFailSafe2", "txtFilter", "txtBypass", "txtAdjust", "txtTransDelay",
            "txtScalingCurrentDisplay1", "txtScalingCurrentDisplay2", "txtScalingCurrentInput2"
        };

        /// <summary>
        /// Fields added to Common only for slots 4 and 5 (firmware 2.70 and 3.10).
        /// </summary>
        private static readonly string[] From25 =
        {
            "txtCutoff", "cbFunctionType", "txtScalingCurrentInput1", "txtScalingVoltageInput1", "txtScalingVoltageInput2",
            "txtScalingVoltageDisplay1", "txtScalingVoltageDisplay2", "txtAnalogOutDisplay1", "txtAnalogOutDisplay2",
            "txtAnalogOutOutput1", "txtAnalogOutOutput2", "txtSensorBreak"
        };

        /// <summary>
        /// Opens the slot with its saved settings, fills the form with values unlike the meter's,
        /// writes them, reads the meter again and checks the fields the firmware's write and read
        /// share; the read is saved as the slot's configuration and is what the dialog shows.
        /// A write that throws, or that a command goes unanswered in, is reported as failed.
        /// </summary>
        private static void RoundTrip(int slot, string dimming, params string[] fields)
        {
            // No skips the download, so the form starts from the slot's saved settings.
            With(slot, DialogResult.No, "Saved settings", form =>
            {
                Assert.True(Ui.On(form, f =>
                {
                    // Index 4 is passed through first, so the move to 5 has to undo the lock that
                    // index 4 puts on relay 2's mode.
                    Ui.Get<ComboBox>(f, "cbRA1Mode").SelectedIndex = 4;
                    Ui.Get<ComboBox>(f, "cbRA1Mode").SelectedIndex = 5;
                    return Ui.Get<ComboBox>(f, "cbRA2Mode").Enabled;
                }), "relay 2 stays locked after relay 1 leaves alternating for off");
                Ui.On(form, f =>
                {
                    string[] texts =
                    {
                        "txtRA1SetPoint", "12.34", "txtRA1Reset", "-1.50", "txtRA2SetPoint", "8.75", "txtRA2Reset", "2.25",
                        "txtRA1Delay", "5", "txtRA1OffDelay", "6", "txtRA2Delay", "7", "txtRA2OffDelay", "8",
                        "txtFilter", "20", "txtBypass", "1.5", "txtAdjust", "1.5", "txtTransDelay", "15", "txtCutoff", "1.25",
                        "txtScalingCurrentInput1", "4.50", "txtScalingCurrentDisplay1", "-5.00", "txtScalingCurrentInput2", "19.00", "txtScalingCurrentDisplay2", "50.00",
                        "txtScalingVoltageInput1", "1.00", "txtScalingVoltageDisplay1", "-2.00", "txtScalingVoltageInput2", "9.00", "txtScalingVoltageDisplay2", "80.00",
                        "txtAnalogOutDisplay1", "1.00", "txtAnalogOutOutput1", "4.50", "txtAnalogOutDisplay2", "90.00", "txtAnalogOutOutput2", "19.50", "txtSensorBreak", "3.50"
                    };
                    // texts holds name and value pairs: i steps by two and i + 1 is the value for
                    // the name at i.
                    for (int i = 0; i < texts.Length; i += 2)
                        Ui.Get<Control>(f, texts[i]).Text = texts[i + 1];
                    Ui.Get<ComboBox>(f, "cbRA1Mode").SelectedIndex = 2;
                    Ui.Get<ComboBox>(f, "cbRA2Mode").SelectedIndex = 3;
                    Ui.Get<CheckBox>(f, "cbFailSafe1").Checked = true;
                    Ui.Get<CheckBox>(f, "cbFailSafe2").Checked = false;
                    Ui.Get<ComboBox>(f, "cbFunctionType").SelectedIndex = 1;
                    Ui.Get<ComboBox>(f, "cbIntensity").SelectedIndex = 3;
            });
            // The values are captured before any write, in Value's normalized form. After a write
            // and a read, the meter must give back exactly these.
            string[] written = fields.Select(x => Value(form, x)).ToArray();
            // Yes answers the confirmation questions the write asks.
            Ui.Closer.Answer = DialogResult.Yes;
            // Text that is no number ends the write with the error shown and the progress form closed.
            Set(form, "txtScalingCurrentInput1", "x");
            // Call, unlike Post, returns only when the handler has finished, so the assertion
            // below sees its messages.
            Ui.Call(form, "btnWriteToMeter_Click", null, EventArgs.Empty);
            Assert.True(Ui.Closer.Saw("Exception caught in UploadSettings") && !Application.OpenForms.OfType<FrmProgress>().Any(), "upload error not shown");
            // The valid value is put back, or every later write would stop at the same error.
            Set(form, "txtScalingCurrentInput1", "4.50");
            // The meter stops answering after the filter (1.x) or the transmit delay (relay 1's mode is next), until two timeouts.
            var meters = (System.Collections.IDictionary)typeof(MeterView.Stubs.Line).GetField("meters", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // Addresses are "0" plus the slot, for example slot 4 gives "04". The prefix to watch
            // starts with byte 2 followed by "22" for slot 2 and "29" for the other slots.
            string address = "0" + slot, after = "\x02" + (slot == 2 ? "22" : "29");
            // The meter object is kept, so the same instance, with its state, can be put back.
            object meter = meters[address], port = Ui.Get<object>(Ui.Main.TelnodorComm, "comPort");
            // The stub port's DataReceived backing field is reached by reflection so a handler can
            // be placed before the existing ones.
            FieldInfo received = port.GetType().GetField("DataReceived", BindingFlags.Instance | BindingFlags.NonPublic);
            Delegate drop = new System.IO.Ports.SerialDataReceivedEventHandler((s, e) =>
            {
                // The port's input queue is read as characters. When it starts with the prefix,
                // the meter is removed, so the commands after it go unanswered.
                if (new string(Ui.Get<Queue<byte>>(port, "input").Select(b => (char)b).ToArray()).StartsWith(after)) meters.Remove(address);
            });
            // Combine(drop, existing) runs drop first, so it looks at the queue before the
            // existing handlers act on it.
            received.SetValue(port, Delegate.Combine(drop, (Delegate)received.GetValue(port)));
            // Prepare runs as the closer handles each dialog. Once two timeout messages have been
            // seen, the meter returns and the rest of the write is answered again.
            Ui.Closer.Prepare = f => { if (Ui.Closer.Seen.Count(x => x.Contains("Meter Timeout")) == 2) meters[address] = meter; };
            // Cleared after Prepare is set, so the count of two only covers timeouts from this
            // write.
            lock (Ui.Closer.Seen) Ui.Closer.Seen.Clear();
            Ui.Call(form, "btnWriteToMeter_Click", null, EventArgs.Empty);
            // The drop handler and Prepare are removed before the passes below, so those writes
            // reach the meter normally.
            received.SetValue(port, Delegate.Remove((Delegate)received.GetValue(port), drop));
            Ui.Closer.Prepare = f => { };
            Assert.True(Ui.Closer.Saw("A communication error occurred") && !Ui.Closer.Saw("Settings successfully written"), "failed upload reported as written");
            // The second pass writes back, unchanged, what the first one read.
            for (int pass = 0; pass < 2; pass++)
            {
                // Each pass clears the messages so its assertions cannot be met by the previous
                // pass.
                lock (Ui.Closer.Seen) Ui.Closer.Seen.Clear();
                Ui.Call(form, "btnWriteToMeter_Click", null, EventArgs.Empty);
                Assert.True(Ui.Closer.Saw("Settings successfully written to the meter."), "upload did not finish");
                Ui.Call(form, "btnReadMeter_Click", null, EventArgs.Empty);
                Assert.True(Ui.Closer.Saw("Settings download complete."));
                // Each field is paired with its name, so a mismatch shows which field differs.
                Assert.Equal(fields.Select((x, i) => x + "=" + written[i]), fields.Select(x => x + "=" + Value(form, x)));
            }
            // The file is read after the last download, which is the configuration the dialog
            // saved for the slot.
            Config file = ConfigSettings.ReadConfigSettingsFile(slot).config;
            // Dimming is passed in: slots 2 to 4 expect "8" even though cbIntensity was changed,
            // and slot 5 expects "4".
            Assert.Equal(new[] { Text(form, "txtRA1SetPoint"), Text(form, "txtFilter"), dimming }, new[] { file.Relay1SetPoint, file.Filter, file.DisplayDimming });
            });
        }

        [Fact]
        public void OpeningWithYesDownloadsTheMeterWithProgress()
        {
            App.Run(() =>
            {
                // Yes makes the dialog download from the meter while it loads, with a progress
                // form.
                With(5, DialogResult.Yes, "Download from meter", form =>
                {
                    Assert.True(Ui.Closer.Saw("Would you like to read the meter settings now?"));
                    Assert.True(progressShown);
                    Assert.True(Ui.Closer.Saw("Settings download complete."));
                    // Slot 5's stub meter reports firmware 3.10.
                    Assert.Equal("3.10", Text(form, "txtFirmwareRev"));
                    Assert.Equal("SFT031", Text(form, "txtProductId"));
                    Config file = ConfigSettings.ReadConfigSettingsFile(5).config;
                    // The saved file must hold what the download put into the form.
                    Assert.Equal(file.Relay2ResetPoint, Text(form, "txtRA2Reset"));
                    Assert.Equal(file.TransmitDelay, Text(form, "txtTransDelay"));
                    // On a comma culture (Invoke hands it to the UI thread), relay 1 in a mode the
                    // program does not know: 3.10 still reads as 3.1, and the download is not
                    // reported complete; then the meter is read again.
                    CultureInfo culture = CultureInfo.CurrentCulture;
                    lock (Ui.Closer.Seen) Ui.Closer.Seen.Clear();
                    // QueryMeter is called on the UI thread. Sending "005" puts relay 1 into the
                    // mode the comment above describes, and "000" puts it back in the finally.
                    Ui.On(form, f => f.FormParent.TelnodorComm.QueryMeter("27", "05", "005"));
                    try
                    {
                        // The culture is changed on this thread. The comment above describes how
                        // it reaches the UI thread.
                        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                        Ui.Call(form, "btnReadMeter_Click", null, EventArgs.Empty);
                        // The stored firmware version stays "3.10" even though de-DE uses a comma.
                        Assert.Equal("3.10", Properties.Settings.Default.FirmwareVersion);
                        Assert.True(Ui.Closer.Saw("Invalid Relay Mode"));
                        Assert.False(Ui.Closer.Saw("Settings download complete."));
                    }
                    finally
                    {
                        // The culture is restored and relay 1's mode reset before the final read,
                        // even if an assertion failed.
                        CultureInfo.CurrentCulture = culture;
                        Ui.On(form, f => f.FormParent.TelnodorComm.QueryMeter("27", "05", "000"));
                    }
                    // With a known relay mode again, the read must complete, which shows the form
                    // recovers.
                    Ui.Call(form, "btnReadMeter_Click", null, EventArgs.Empty);
                    Assert.True(Ui.Closer.Saw("Settings download complete."));
                });
            });
        }

        [Fact]
        public void OpeningWithNoShowsSavedSettingsAndDetectsFirmwareAndLock()
        {
            App.Run(() =>
            {
                // Slot 4's in-memory config is changed before opening, so opening with No shows
                // these saved values.
                Config saved = Ui.Main.configArray[4].config;
                saved.Relay1SetPoint = "1.23";
                saved.Locked = "True";
                With(4, DialogResult.No, "Saved settings", form =>
                {
                    Assert.False(Ui.Closer.Saw("Settings download complete."));
                    Assert.Equal("1.23", Text(form, "txtRA1SetPoint"));
                    // Trimmed, since only the version digits are compared.
                    Assert.Equal("2.70", Text(form, "txtFirmwareRev").Trim());
                    // The file says "False", not the "True" put into memory, so the lock state
                    // saved on opening comes from the meter.
                    Assert.Equal("False", ConfigSettings.ReadConfigSettingsFile(4).config.Locked);
                    // Under a decimal-comma culture firmware 2.70 is still below 3.3, so RS422 stays offered.
                    Assert.True(Ui.On(form, f =>
                    {
                        // This lambda runs on the UI thread, so this is the UI thread's culture.
                        System.Threading.Thread ui = System.Threading.Thread.CurrentThread;
                        CultureInfo culture = ui.CurrentCulture;
                        Config config = Ui.Get<ConfigSettings>(f, "saved").config;
                        // The page holding cbRS422 is selected first, because Visible reads false
                        // while any parent is hidden.
                        f.tabControl1.SelectedTab = Ui.Get<TabPage>(f, "tabPage4");
                        ui.CurrentCulture = new CultureInfo("de-DE");
                        try { f.SyncFormControlsToConfigSettings(config); return Ui.Get<CheckBox>(f, "cbRS422").Visible; }
                        finally { ui.CurrentCulture = culture; f.SyncFormControlsToConfigSettings(config); }
                    }));
                });
            });
        }

        [Fact]
        public void OpeningWithNoMeterAtTheAddressOffersDefaultsOrCloses()
        {
            App.Run(() =>
            {
                // No declines the defaults question, so the dialog must close by itself.
                Ui.Closer.Answer = DialogResult.No;
                lock (Ui.Closer.Seen) Ui.Closer.Seen.Clear();
                // Slot 6 has no meter, so opening it has to fail.
                typeof(frmSingle).GetProperty("CurrentMeter", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Ui.Main, 6);
                Ui.Post(Ui.Main, "configureToolStripMenuItem_Click", null, EventArgs.Empty);
                // The longer timeout allows for the search for an absent meter to run out. Polling
                // must also have restarted.
                Ui.WaitFor(() => Ui.Closer.Saw("Meter not found.") && !Application.OpenForms.OfType<frmMeterConfig>().Any() && Ui.Main.CommStarted, 40000);
                Assert.True(Ui.Closer.Saw("Would you like to continue with default settings?"));
            });
        }

        [Fact]
        public void Firmware150WritesAndReadsBackFilterBypassAndAdjust()
        {
            // Slot 2 compares only the three fields its firmware shares between write and read.
            App.Run(() => RoundTrip(2, "8", "txtFilter", "txtBypass", "txtAdjust"));
        }

        [Fact]
        public void Firmware230WritesAndReadsBackRelaysResponseAndCurrentScaling()
        {
            // Slot 3 also compares current input 1 and voltage display 1 and 2 beyond Common.
            App.Run(() => RoundTrip(3, "8", Common.Concat(new[] { "txtScalingCurrentInput1", "txtScalingVoltageDisplay1", "txtScalingVoltageDisplay2" }).ToArray()));
        }

        [Fact]
        public void Firmware270WritesAndReadsBackCutoffScalingAndAnalogOutputWithoutDimming()
        {
            // Slot 4 compares Common and From25, but its dimming must stay "8".
            App.Run(() => RoundTrip(4, "8", Common.Concat(From25).ToArray()));
        }

        [Fact]
        public void Firmware310WritesAndReadsBackEverythingWithDimming()
        {
            // Only slot 5 compares cbIntensity, and its saved dimming becomes "4".
            App.Run(() => RoundTrip(5, "4", Common.Concat(From25).Concat(new[] { "cbIntensity" }).ToArray()));
        }

        /// <summary>Types text into a box and runs its Validating handler: whether it refused, and the text left.</summary>
        private static string Validate(frmMeterConfig form, string box, string text)
        {
            // The handler is found by the name pattern box + "_Validating" and invoked by
            // reflection with a fresh CancelEventArgs. Cancel shows a refusal. The text is read
            // after the handler, because handlers clamp or reformat it: "100" in txtRA1SetPoint
            // gives "refused 99.99".
            return Ui.On(form, f =>
            {
                Control c = Ui.Get<Control>(f, box);
                c.Text = text;
                CancelEventArgs e = new CancelEventArgs();
                f.GetType().GetMethod(box + "_Validating", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { c, e });
                return (e.Cancel ? "refused " : "accepted ") + c.Text;
            });
        }

        [Fact]
        public void ValidatingRefusesWhatEachFieldRefusesAndAcceptsGoodValues()
        {
            App.Run(() =>
            {
                With(5, DialogResult.No, "Saved settings", form =>
                {
                    // Slot 5 uses two display decimals, which is why accepted set points below
                    // show two places, such as 12.3 becoming 12.30.
                    Assert.Equal(2, Ui.On(form, f => Ui.Get<int>(f, "displayDP")));
                    // Cases come in threes: box name, typed text, and the expected result.
                    string[] cases =
                    {
                        "txtRA1SetPoint", "100", "refused 99.99", "txtRA1SetPoint", "abc", "refused abc", "txtRA1SetPoint", "12.3", "accepted 12.30",
                        "txtRA2SetPoint", "-20", "refused -19.99", "txtRA2SetPoint", "9", "accepted 9.00",
                        "txtRA1Reset", "-19.995", "refused -19.99", "txtRA1Reset", "-5", "accepted -5.00", "txtRA2Reset", "99.999", "refused 99.99", "txtRA2Reset", "3", "accepted 3.00",
                        "txtRA1Delay", "200", "refused 200", "txtRA1Delay", "1.5", "refused 1.5", "txtRA1Delay", "199", "accepted 199",
                        "txtRA1OffDelay", "-1", "refused -1", "txtRA1OffDelay", "0", "accepted 0", "txtRA2Delay", "x", "refused x", "txtRA2Delay", "3", "accepted 3",
                        "txtRA2OffDelay", "200", "refused 200", "txtRA2OffDelay", "4", "accepted 4",
                        "txtFilter", "1", "refused 1", "txtFilter", "200", "refused 200", "txtFilter", "0", "accepted 0", "txtFilter", "2", "accepted 2",
                        "txtBypass", "0.1", "refused 0.1", "txtBypass", "100", "refused 100", "txtBypass", "0.2", "accepted 0.2", "txtBypass", "99.9", "accepted 99.9",
                        "txtTransDelay", "200", "refused 200", "txtTransDelay", "10", "accepted 10",
                        "txtAdjust", "20", "refused 20", "txtAdjust", "a", "refused a", "txtAdjust", "-19.9", "accepted -19.9",
                        "txtCutoff", "-1", "refused 0", "txtCutoff", "100", "refused 99.99", "txtCutoff", "x", "refused x", "txtCutoff", "1.5", "accepted 1.50",
                        "txtAnalogOutDisplay1", "100", "refused 99.99", "txtAnalogOutDisplay1", "x", "refused x", "txtAnalogOutDisplay1", "1", "accepted 1.00",
                        "txtAnalogOutDisplay2", "-20", "refused -19.99", "txtAnalogOutDisplay2", "90", "accepted 90.00",
                        "txtAnalogOutOutput1", "24", "refused 24", "txtAnalogOutOutput1", "4", "accepted 4.00", "txtAnalogOutOutput2", "-1", "refused -1", "txtAnalogOutOutput2", "20", "accepted 20.00",
                        "txtSensorBreak", "abc", "refused abc", "txtSensorBreak", "3.5", "accepted 3.50",
                        "txtScalingCurrentInput1", "x", "refused x", "txtScalingCurrentInput1", "4", "accepted 4.00", "txtScalingCurrentInput2", "20", "accepted 20.00",
                        "txtScalingVoltageInput1", "y", "refused y", "txtScalingVoltageInput1", "0", "accepted 0.00", "txtScalingVoltageInput2", "10", "accepted 10.00",
                        // The display scaling boxes refuse only text that is not a number (and keep it); a number past the range is clamped.
                        "txtScalingCurrentDisplay1", "x", "refused x", "txtScalingCurrentDisplay1", "150", "accepted 99.99",
                        "txtScalingCurrentDisplay2", "-30", "accepted -19.99", "txtScalingVoltageDisplay1", "5", "accepted 5.00", "txtScalingVoltageDisplay2", "z", "refused z"
                    };
                    string[] got = new string[cases.Length / 3];
                    for (int i = 0; i < cases.Length; i += 3)
                        got[i / 3] = cases[i] + " " + cases[i + 1] + ": " + Validate(form, cases[i], cases[i + 1]);
                    // The expected list is built from the third item of each triple in the same
                    // format, and the whole list is compared at once.
                    Assert.Equal(Enumerable.Range(0, got.Length).Select(i => cases[3 * i] + " " + cases[3 * i + 1] + ": " + cases[3 * i + 2]), got);
                    // These two boxes were left at 99.99 and "z". Giving them valid numbers keeps
                    // closing from stopping on a refused box.
                    Ui.On(form, f => { Ui.Get<Control>(f, "txtScalingCurrentDisplay1").Text = "4.00"; Ui.Get<Control>(f, "txtScalingVoltageDisplay2").Text = "10.00"; });
                    // A display value with four digits before its point is rounded to a whole number; zero stays 0.
                    Assert.Equal(new[] { "1235", "0" }, new[] { "1234.5", "0" }.Select(v => Ui.On(form, f => { string s; f.FormatDisplayValue(v, out s); return s; })));
                });
            });
        }

        private static string Password(frmMeterConfig form)
        {
            // GetLockoutPassword is asked for address "04" and fills p. "failed" stands for a
            // false return.
            return Ui.On(form, f => { string p = null; return f.GetLockoutPassword("04", ref p) ? p : "failed"; });
        }

        [Fact]
        public void LockChangePasswordAndUnlockGoOutWith21AndComeBackThroughEF02()
        {
            App.Run(() =>
            {
                With(4, DialogResult.No, "Saved settings", form =>
                {
                    // Slot 4's meter starts unlocked with "0000".
                    Assert.Equal("0000", Password(form));
                    string typed = "1234";
                    // The closer's dialog list outlives a test, so the password forms are added
                    // only once.
                    if (!Ui.Closer.Dialogs.Contains("frmPwd")) Ui.Closer.Dialogs.AddRange(new[] { "frmPwd", "frmChangePwd" });
                    Ui.Closer.Answer = DialogResult.OK;
                    // Prepare fills the password forms before the closer answers OK. typed is
                    // captured, so changing it later changes what is entered.
                    Ui.Closer.Prepare = f =>
                    {
                        if (f is frmPwd) f.Controls.Find("txtPwd", true)[0].Text = typed;
                        if (f is frmChangePwd) { f.Controls.Find("txtOldPwd", true)[0].Text = "1234"; f.Controls.Find("txtNewPwd", true)[0].Text = "5678"; }
                    };
                    try
                    {
                        Ui.Call(form, "lockMeterToolStripMenuItem_Click", null, EventArgs.Empty);
                        Assert.Equal("1234", Password(form));
                        Assert.Equal("True", ConfigSettings.ReadConfigSettingsFile(4).config.Locked);
                        Ui.Call(form, "changePasswordToolStripMenuItem_Click", null, EventArgs.Empty);
                        Assert.Equal("5678", Password(form));
                        typed = "1111";
                        // A wrong password must leave the meter locked with its password
                        // unchanged.
                        Ui.Call(form, "picImageLock_Click", null, EventArgs.Empty);
                        Assert.True(Ui.Closer.Saw("Incorrect password. Meter is still locked."));
                        Assert.Equal("5678", Password(form));
                        // Cancelling the password when writing stops the write.
                        Action<Form> typing = Ui.Closer.Prepare;
                        // Only the password form is cancelled; any other question is answered Yes,
                        // so the write can stop only at the password.
                        Ui.Closer.Prepare = f => Ui.Closer.Answer = f is frmPwd ? DialogResult.Cancel : DialogResult.Yes;
                        Ui.Call(form, "btnWriteToMeter_Click", null, EventArgs.Empty);
                        Assert.False(Ui.Closer.Saw("Settings successfully written to the meter."), "written without the password");
                        // Typing and OK are restored, so the unlock below enters "5678".
                        Ui.Closer.Prepare = typing;
                        Ui.Closer.Answer = DialogResult.OK;
                        typed = "5678";
                        Ui.Call(form, "unlockMeterToolStripMenuItem_Click", null, EventArgs.Empty);
                        Assert.Equal("0000", Password(form));
                        Assert.Equal("False", ConfigSettings.ReadConfigSettingsFile(4).config.Locked);
                    }
                    finally
                    {
                        // Prepare is reset, and command 21 with "0000" is sent to address 04, so a
                        // failure midway still leaves the password the test started with.
                        Ui.Closer.Prepare = f => { };
                        Ui.On(form, f => { f.FormParent.TelnodorComm.QueryMeter("21", "04", "0000"); });
                    }
                });
            });
        }

        [Fact]
        public void SaveAndLoadConfigurationGoThroughATelnodorFile()
        {
            App.Run(() =>
            {
                With(5, DialogResult.No, "Saved settings", form =>
                {
                    // A fresh GUID keeps the temporary file from clashing with other runs.
                    string path = Path.Combine(Path.GetTempPath(), "meterconfig-" + Guid.NewGuid() + ".telnodor");
                    Set(form, "txtRA1SetPoint", "3.21");
                    // Posted, because the save handler waits on a file dialog that FileDialog then
                    // fills in.
                    Ui.Post(form, "saveConfigurationToolStripMenuItem_Click", null, EventArgs.Empty);
                    FileDialog(path);
                    Ui.WaitFor(() => Ui.Closer.Saw("Configuration successfully written."));
                    // The file is checked through Config.LoadFile, apart from the form.
                    Assert.Equal("3.21", Config.LoadFile(path).Relay1SetPoint);
                    // The form is changed first, so the load visibly brings 3.21 back.
                    Set(form, "txtRA1SetPoint", "1.11");
                    Ui.Post(form, "loadConfigurationCtrlToolStripMenuItem_Click", null, EventArgs.Empty);
                    FileDialog(path);
                    Ui.WaitFor(() => Ui.On(form, f => f.toolStripStatusLabel1.Text.Contains("Loaded from file")));
                    Assert.Equal("3.21", Text(form, "txtRA1SetPoint"));
                    File.Delete(path);
                });
            });
        }

        [Fact]
        public void ExportToHtmlAndImportBringTheFormBack()
        {
            App.Run(() =>
            {
                With(5, DialogResult.No, "Saved settings", form =>
                {
                    string path = Path.Combine(Path.GetTempPath(), "meterconfig-" + Guid.NewGuid() + ".htm");
                    Ui.On(form, f =>
                    {
                        Ui.Get<Control>(f, "txtRA1SetPoint").Text = "3.21";
                        Ui.Get<Control>(f, "txtRA2OffDelay").Text = "9";
                        Ui.Get<Control>(f, "txtCutoff").Text = "1.25";
                        Ui.Get<ComboBox>(f, "cbRA2Mode").SelectedIndex = 2;
                        Ui.Get<CheckBox>(f, "cbFailSafe2").Checked = true;
                        Ui.Get<ComboBox>(f, "cbIntensity").SelectedIndex = 5;
                        Ui.Get<ComboBox>(f, "cbInputType").SelectedIndex = 3;
                        Ui.Get<ComboBox>(f, "cbTempSensor").SelectedIndex = 1;
                    });
                    // Every TextBox, ComboBox and CheckBox field of the form is gathered by
                    // reflection, so the import is checked on all controls, not only the ones set
                    // above.
                    string[] names = typeof(frmMeterConfig).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                        .Where(x => typeof(TextBox).IsAssignableFrom(x.FieldType) || typeof(ComboBox).IsAssignableFrom(x.FieldType) || typeof(CheckBox).IsAssignableFrom(x.FieldType))
                        .Select(x => x.Name).ToArray();
                    string[] before = names.Select(x => x + "=" + Value(form, x)).ToArray();
                    Ui.Post(form, "exportToHTMLCtrlEToolStripMenuItem_Click", null, EventArgs.Empty);
                    FileDialog(path);
                    Ui.WaitFor(() => Ui.Closer.Saw("Configuration exported successfully"));
                    // Splitting on "<TS>" into two parts means the export holds exactly one
                    // marker.
                    Assert.Equal(2, File.ReadAllText(path).Split(new[] { "<TS>" }, StringSplitOptions.None).Length);
                    // Defaults overwrite the form. 7.00 differing from 3.21 shows the import has
                    // something to restore.
                    Ui.Call(form, "loadDefaultsToolStripMenuItem_Click", null, EventArgs.Empty);
                    Assert.Equal("7.00", Text(form, "txtRA1SetPoint"));
                    Ui.Post(form, "importFromHTMLCtrlIToolStripMenuItem_Click", null, EventArgs.Empty);
                    FileDialog(path);
                    Ui.WaitFor(() => Ui.Closer.Saw("Configuration imported successfully."));
                    // Every control must show what it showed before the export, in Value's
                    // normalized form.
                    Assert.Equal(before, names.Select(x => x + "=" + Value(form, x)).ToArray());
                    File.Delete(path);
                });
            });
        }

        [Fact]
        public void LoadDefaultsPrintAndExit()
        {
            App.Run(() =>
            {
                With(5, DialogResult.No, "Saved settings", form =>
                {
                    Set(form, "txtRA1SetPoint", "3.21");
                    Set(form, "txtFilter", "30");
                    // The defaults replace the two values typed in, and the form must match a new
                    // Config.
                    Ui.Call(form, "loadDefaultsToolStripMenuItem_Click", null, EventArgs.Empty);
                    Config defaults = new Config();
                    Assert.Equal(new[] { defaults.Relay1SetPoint, defaults.Relay2SetPoint, defaults.Filter, defaults.Bypass },
                        new[] { Text(form, "txtRA1SetPoint"), Text(form, "txtRA2SetPoint"), Text(form, "txtFilter"), Text(form, "txtBypass") });
                    Assert.EndsWith("Default settings", Ui.On(form, f => f.toolStripStatusLabel1.Text));
                    // Print writes the report to a fixed temporary file and gives it to a WebBrowser;
                    // under Mono the browser never completes, so the file stays and no print dialog opens.
                    string report = Path.GetTempPath() + "tmpMeterConfig.html";
                    // The file is deleted first, so reading it proves this print wrote it.
                    File.Delete(report);
                    Ui.Call(form, "printConfigurationCtrlPToolStripMenuItem_Click", null, EventArgs.Empty);
                    string html = File.ReadAllText(report);
                    Assert.Contains("Configuration File - Meter #05", html);
                    Assert.Contains("Set point : " + defaults.Relay1SetPoint, html);
                    Assert.Contains("Meter address: 05", html);
                    // Exit closes the dialog itself. With's Close then finds none open and only
                    // waits for polling.
                    Ui.Call(form, "exitToolStripMenuItem_Click", null, EventArgs.Empty);
                    Ui.WaitFor(() => !Application.OpenForms.OfType<frmMeterConfig>().Any() && Ui.Main.CommStarted);
                });
            });
        }
    }
}
