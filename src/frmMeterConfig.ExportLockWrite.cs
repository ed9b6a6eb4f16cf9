/*
 * Part of the meter configuration form that moves settings between the form controls, the
 * persisted saved object and the meter reached through FormParent.TelnodorComm. ExportToHTML can
 * first download fresh settings, then writes the controls' current values into an HTML report
 * where each field sits between custom marker tags. The lock icon and the write button both call
 * GetLockoutPassword first. That call reads the meter's lockout password, refreshes the icon and
 * the saved Locked flag, and decides whether a password prompt is needed; a password of 0000 means
 * unlocked. Writes go through Upload, which Upload10Settings chains into a sixteen-step,
 * progress-reported command sequence that stops sending after the first failure.
 */
using Microsoft.VisualBasic;
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;

namespace MeterView
{
    public partial class frmMeterConfig : Form
    {
        /// <summary>
        /// Builds the report from the form controls rather than from saved.config, so it shows
        /// exactly what the form displays. Only IOException is wrapped into ApplicationException;
        /// other exceptions, such as a FormatException from the firmware parsing below, leave the
        /// method as they are.
        /// </summary>
        private void ExportToHTML()
        {
            try
            {
                // Answering No skips the download and exports whatever the controls currently
                // hold.
                if (MessageBox.Show("Would you like to read the meter settings now?", "Important", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Config config = new Config();
                    // The second TestRead runs only when the first fails, because &&
                    // short-circuits, so the meter gets two chances before the export is
                    // abandoned.
                    if (!FormParent.TelnodorComm.TestRead(saved.settings.MeterAddress) && !FormParent.TelnodorComm.TestRead(saved.settings.MeterAddress))
                    {
                        MessageBox.Show("Communication failure! Meter not found.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    else
                    {
                        // The download fills a fresh Config. The controls are refreshed from it,
                        // and it then replaces saved.config and is persisted, so the report below
                        // reflects the meter.
                        FormParent.TelnodorComm.DownloadMeterConfig(saved.settings.MeterAddress, config);
                        SyncFormControlsToConfigSettings(config);
                        toolStripStatusLabel1.Text = "Source of configuration: Download from meter";
                        saved.config = config;
                        saved.Save(meterId);
                    }
                }
                // now is captured once so the suggested file name and the Created timestamp in the
                // report agree; the name is cfg followed by a twelve-digit year-to-minute stamp
                // and .htm.
                DateTime now = DateTime.Now;
                string fileName = "cfg" + now.ToString("yyyyMMddHHmm") + ".htm";
                string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName);
                saveFileDialog1.Filter = "HTML file (*.htm)|*.htm*|All files (*.*)|*.*";
                saveFileDialog1.FilterIndex = 0;
                saveFileDialog1.DefaultExt = "htm";
                saveFileDialog1.FileName = fileName;
                if (saveFileDialog1.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // From here on the report uses the path the user chose, and that path is written
                // into the Filename cell.
                filePath = saveFileDialog1.FileName;
                FileStream fileStream;
                try
                {
                    // An existing file is deleted first. Any failure here or while creating the
                    // stream is logged and shown, and the export stops before anything is written.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    fileStream = new FileStream(saveFileDialog1.FileName, FileMode.Create);
                }
                catch (Exception ex)
                {
                    MVLogWriter.LogEvent("File I/O Exception in CreateConfigFile: " + ex.Message.ToString(), false);
                    MessageBox.Show("A valid config file name is required. Please try again.", Properties.Settings.Default.CompanyProgramName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // Closing the HtmlTextWriter closes the StreamWriter and FileStream beneath it.
                // Every exported value sits between a custom marker and a matching END marker,
                // such as DP and DPEND; browsers still display text inside unknown tags, so the
                // report stays readable while each value stays delimited.
                using (HtmlTextWriter renderer = new HtmlTextWriter(new StreamWriter(fileStream)))
                {
                    string header = "<h1><center>" + Properties.Settings.Default.CompanyModelName + " Configuration File</center></h1>";
                    renderer.WriteLine(header);
                    renderer.WriteLine("<FONT SIZE = 4><center><table border=0><tr>" + "<td width=350 nowrap=\"nowrap\"><b>Filename:</b> " + filePath + "</td>");
                    string format = "yyyy-MM-dd HH:mm:ss";
                    // space1, space3 and space4 pad header text with one, three or four
                    // non-breaking space entities to widen the columns.
                    string space1 = "&nbsp";
                    string space3 = "&nbsp&nbsp&nbsp";
                    string space4 = "&nbsp&nbsp&nbsp&nbsp";
                    renderer.WriteLine("<td nowrap=\"nowrap\" width=300><b>Created: </b>" + now.ToString(format) + "</td>");
                    renderer.WriteLine("<td nowrap=\"nowrap\" width=300>" + "<b>Generated by: </b>" + Properties.Settings.Default.CompanyProgramName + ", " + Properties.Settings.Default.BuildVersion + " - Build " + Properties.Settings.Default.BuildNumber + "</td></tr></table></center></FONT>");
                    renderer.WriteLine("<center><hr><table border = 1><tr><th COLSPAN = 4>Input Configuration</th></tr>");
                    renderer.WriteLine("<tr><th>" + space3 + "Input Selected" + space3 + "</th><th>" + space3 + "Decimal Point" + space3 + "</th>" + "<th>" + space3 + "Temperature sensor" + space3 + "</th>" + "<th>" + space3 + "Degrees F or C" + space3 + "</th></tr>");
                    renderer.WriteLine("<tr><td><center><INPUTYPE>" + cbInputType.SelectedItem + "<INPUTYPEEND></center></td>");
                    // The Decimal Point column follows the selected input: index 0 uses
                    // cbDecimalI, 1 uses cbDecimalV, and every other index uses cbDecimalRT.
                    switch (cbInputType.SelectedIndex)
                    {
                        case 0:
                            renderer.WriteLine("<td><center><DP>" + cbDecimalI.SelectedItem + "<DPEND></center></td>");
                            break;
                        case 1:
                            renderer.WriteLine("<td><center><DP>" + cbDecimalV.SelectedItem + "<DPEND></center></td>");
                            break;
                        default:
                            renderer.WriteLine("<td><center><DP>" + cbDecimalRT.SelectedItem + "<DPEND></center></td>");
                            break;
                    }
                    // Both the current and the voltage decimal settings are written whatever the
                    // input type, outside any table cell.
                    renderer.WriteLine("<DPI>" + cbDecimalI.SelectedItem + "<DPIEND>");
                    renderer.WriteLine("<DPV>" + cbDecimalV.SelectedItem + "<DPVEND>");
                    // Input index 3 always gets one of two fixed RTD labels, chosen by whether
                    // sensor index is 0. For other inputs, sensor index 3 gets a fixed label in
                    // place of its list text, and every other sensor prints its selected item.
                    if (cbInputType.SelectedIndex == 3)
                    {
                        if (cbTempSensor.SelectedIndex == 0)
                            renderer.WriteLine("<td><center><TS>100 ohm RTD, 385<TSEND></center></td>");
                        else
                            renderer.WriteLine("<td><center><TS>100 ohm RTD, 392<TSEND></center></td>");
                    }
                    else if (cbTempSensor.SelectedIndex == 3)
                    {
                        renderer.WriteLine("<td><center><TS>Type T, 0.1 deg<TSEND></center></td>");
                    }
                    else
                    {
                        renderer.WriteLine("<td><center><TS>" + cbTempSensor.SelectedItem + "<TSEND></center></td>");
                    }
                    // cbTemperature index 0 is reported as Fahrenheit and any other index as
                    // Celsius; Upload10Settings encodes the same index 0 as bit 1.
                    if (cbTemperature.SelectedIndex == 0)
                    {
                        renderer.WriteLine("<td><center><FC>degrees F<FCEND></center></td></tr></table><br>");
                    }
                    else
                    {
                        renderer.WriteLine("<td><center><FC>degrees C<FCEND></center></td></tr></table><br>");
                    }
                    renderer.WriteLine("<center><table border = 0><tr>");
                    // The text is parsed with the invariant culture, so a firmware text such as
                    // 2.5 compares the same under any regional setting; non-numeric text throws
                    // FormatException, which the IOException handler does not catch. This check
                    // reads txtFirmwareRev, while the later checks read FirmwareVersion.
                    if (Convert.ToSingle(txtFirmwareRev.Text, CultureInfo.InvariantCulture) >= 2.5)
                    {
                        renderer.WriteLine("<td><table border=1><tr><th nowrap=\"nowrap\" COLSPAN=1>Function Type</th></tr>");
                        renderer.WriteLine("<tr><td><center><FUNCTIONTYPE>" + cbFunctionType.SelectedItem + "<FUNCTIONTYPEEND></center></td></tr></table>");
                    }
                    renderer.WriteLine("<td><table border = 1><tr><th nowrap=\"nowrap\" COLSPAN = 3>Current and Voltage Scaling </th></tr>");
                    renderer.WriteLine("<tr><td><b><center>" + space4 + "Input Type" + space4 + "</center></b></td><td><b><center>" + space4 + "Input" + space4 + "</center></b></td>" + "<td><b><center>" + space4 + "Display" + space4 + "</center></b></td></tr>");
                    // Each scaling block spans two rows, point 1 then point 2, first for 4-20 mA
                    // and then for 0-10 V. The markers are numbered INPUT0 to INPUT3 and DISPLAY0
                    // to DISPLAY3 in that order.
                    renderer.WriteLine("<tr><td ROWSPAN=2><b><center> 4-20 mA </center></b></td>");
                    renderer.WriteLine("<td><center><INPUT0>" + txtScalingCurrentInput1.Text + "<INPUT0END></center></td>");
                    renderer.WriteLine("<td><center><DISPLAY0>" + txtScalingCurrentDisplay1.Text + "<DISPLAY0END></center></td></tr>");
                    renderer.WriteLine("<tr><td><center><INPUT1>" + txtScalingCurrentInput2.Text + "<INPUT1END></center></td>");
                    renderer.WriteLine("<td><center><DISPLAY1>" + txtScalingCurrentDisplay2.Text + "<DISPLAY1END></center></td></tr>");
                    renderer.WriteLine("<tr><td ROWSPAN=2><b><center> 0-10 V </center> </b></td>");
                    renderer.WriteLine("<td><center><INPUT2>" + txtScalingVoltageInput1.Text + "<INPUT2END></center></td>");
                    renderer.WriteLine("<td><center><DISPLAY2>" + txtScalingVoltageDisplay1.Text + "<DISPLAY2END></center></td></tr>");
                    renderer.WriteLine("<tr><td><center><INPUT3>" + txtScalingVoltageInput2.Text + "<INPUT3END></center></td>");
                    renderer.WriteLine("<td><center><DISPLAY3>" + txtScalingVoltageDisplay2.Text + "<DISPLAY3END></td></tr></table></td>");
                    renderer.WriteLine("<td><table border = 1><th COLSPAN = 3>Relay/Alarm Settings</th>");
                    renderer.WriteLine("<tr><td><center><b>" + space4 + "Parameter" + space4 + "</b></center></td>");
                    renderer.WriteLine("<td><center><b>" + space4 + "Relay 1" + space4 + "</b></center></td>");
                    renderer.WriteLine("<td><center><b>" + space4 + "Relay 2" + space4 + "</b></center></td></tr>");
                    renderer.WriteLine("<tr><td><b>Action</b></td>");
                    renderer.WriteLine("<td><center><RELAYMODE1>" + cbRA1Mode.SelectedItem + "<RELAYMODE1END></center></td>");
                    renderer.WriteLine("<td><center><RELAYMODE2>" + cbRA2Mode.SelectedItem + "<RELAYMODE2END></center></td></tr>");
                    // The Fail-Safe checkboxes are exported as the words On or Off.
                    if (!cbFailSafe1.Checked)
                    {
                        renderer.WriteLine("<tr><td><b>Fail-Safe</b></td><td><center><RELAYSAFE1>Off<RELAYSAFE1END></center></td>");
                    }
                    else
                    {
                        renderer.WriteLine("<tr><td><b>Fail-Safe</b></td><td><center><RELAYSAFE1>On<RELAYSAFE1END></center></td>");
                    }
                    if (!cbFailSafe2.Checked)
                    {
                        renderer.WriteLine("<td><center><RELAYSAFE2>Off<RELAYSAFE2END></center></td>");
                    }
                    else
                    {
                        renderer.WriteLine("<td><center><RELAYSAFE2>On<RELAYSAFE2END></center></td>");
                    }
                    renderer.WriteLine("<tr><td><b>Set Value</b></td>");
                    renderer.WriteLine("<td><center><RELAYSET1>" + txtRA1SetPoint.Text + "<RELAYSET1END></center></td>");
                    renderer.WriteLine("<td><center><RELAYSET2>" + txtRA2SetPoint.Text + "<RELAYSET2END></center></td>");
                    renderer.WriteLine("<tr><td><b>Reset Value</b></td>");
                    renderer.WriteLine("<td><center><RELAYRESET1>" + txtRA1Reset.Text + "<RELAYRESET1END></center></td>");
                    renderer.WriteLine("<td><center><RELAYRESET2>" + txtRA2Reset.Text + "<RELAYRESET2END></center></td>");
                    renderer.WriteLine("<tr><td><b>On Delay</b></td>");
                    renderer.WriteLine("<td><center><RELAYON1>" + txtRA1Delay.Text + "<RELAYON1END> sec.</center></td>");
                    renderer.WriteLine("<td><center><RELAYON2>" + txtRA2Delay.Text + "<RELAYON2END> sec.</center></td>");
                    renderer.WriteLine("<tr><td><b>Off Delay</b></td>");
                    renderer.WriteLine("<td><center><RELAYOFF1>" + txtRA1OffDelay.Text + "<RELAYOFF1END> sec.</center></td>");
                    renderer.WriteLine("<td><center><RELAYOFF2>" + txtRA2OffDelay.Text + "<RELAYOFF2END> sec.</center></td></table></td>");
                    renderer.WriteLine("<table border=0><tr><td><center><table border=1>");
                    renderer.WriteLine("<tr><th COLSPAN = 6>Display Response Variables</th></tr>");
                    renderer.WriteLine("<tr><th>Adjust</th>" + "<th>Filter</th>" + "<th>Bypass</th>" + "<th>Trans. Delay</th>");
                    // The Cutoff and RS422 Mode header cells and their data cells below are gated
                    // by the same 2.5 check, so headers and data stay in aligned columns. RS422 is
                    // written with bool.ToString, giving True or False.
                    if (Convert.ToDouble(FirmwareVersion, CultureInfo.InvariantCulture) >= 2.5)
                    {
                        renderer.WriteLine("<th>Cutoff</th>");
                        renderer.WriteLine("<th>RS422 Mode</th>");
                    }
                    renderer.WriteLine("</tr><tr>");
                    renderer.WriteLine("<td><center><ADJUST>" + txtAdjust.Text + "<ADJUSTEND></center></td>" + "<td><center><FILTER>" + txtFilter.Text + "<FILTEREND></center></td>" + "<td><center><BYPASS>" + txtBypass.Text + "<BYPASSEND></center>" + "<td><center><TTD>" + txtTransDelay.Text + "<TTDEND></center></td>");
                    if (Convert.ToDouble(FirmwareVersion, CultureInfo.InvariantCulture) >= 2.5)
                    {
                        renderer.WriteLine("<td><center><CUTOFF>" + txtCutoff.Text + "<CUTOFFEND></center></td>");
                        renderer.WriteLine("<td><center><RS422>" + cbRS422.Checked.ToString() + "<RS422END></center></td>");
                    }
                    renderer.WriteLine("</tr></table>");
                    renderer.WriteLine("<td><table border=1><tr><th COLSPAN = 4>Miscellaneous</th></tr>");
                    renderer.WriteLine("<tr><th> Password </th><th> Meter Address </th></tr>");
                    // The Password cell is written with nothing between its markers; only the
                    // meter address from saved.settings is filled in.
                    renderer.WriteLine("<tr><td><center><PASSWORD><PASSWORDEND></center></td>" + "<td><center><Address>" + saved.settings.MeterAddress + "<AddressEND></center></td>");
                    renderer.WriteLine("</tr></table></center></td></tr></table><br>");
                    renderer.WriteLine("<table border=0><tr><td>");
                    // Display Intensity is written only for firmware 3.0 or later, a check nested
                    // inside the 2.5 branch.
                    if (Convert.ToDouble(FirmwareVersion, CultureInfo.InvariantCulture) >= 2.5)
                    {
                        renderer.WriteLine("<center><table border=1>");
                        if (Convert.ToDouble(FirmwareVersion, CultureInfo.InvariantCulture) >= 3.0)
                        {
                            renderer.WriteLine("<tr><th COLSPAN=1>Display Intensity</th></tr>");
                            renderer.WriteLine("<tr><td><center><DISPLAYDIMMING>" + cbIntensity.SelectedItem + "<DISPLAYDIMMINGEND></center></td></tr></table><br>");
                            renderer.WriteLine("<table border=1>");
                        }
                    }
                    // Output Option is the text box contents as shown, such as Not installed, the
                    // same text that cbInstalledOption_SelectedIndexChanged tests.
                    renderer.WriteLine("<table border=1><tr><th nowrap=\"nowrap\" COLSPAN = 3>Output Option Installed</th></tr>");
                    renderer.WriteLine("<tr><td><center><OUTPUTOPTION>" + txtAnalogOutput.Text + "<OUTPUTOPTIONEND></center></td></tr></table><br>");
                    renderer.WriteLine("<table border=1><tr><th nowrap=\"nowrap\" COLSPAN = 3>Analog Output Settings</th></tr>");
                    renderer.WriteLine("<tr><th>" + space1 + "Display" + space1 + "</th>" + "<th>" + space1 + "Output" + space1 + "</th>" + "<th>" + space1 + "Sensor Break" + space1 + "</th></tr>");
                    renderer.WriteLine("<tr><td><center><DACDISPLAY1>" + txtAnalogOutDisplay1.Text + "<DACDISPLAY1END></center></td>" + "<td><center><DACOUTPUT1>" + txtAnalogOutOutput1.Text + "<DACOUTPUT1END></center></td>");
                    renderer.WriteLine("<td ROWSPAN=2><center><SENSORBREAK>" + txtSensorBreak.Text + "<SENSORBREAKEND></center></td></tr>");
                    renderer.WriteLine("<tr><td><center><DACDISPLAY2>" + txtAnalogOutDisplay2.Text + "<DACDISPLAY2END></center></td>" + "<td><center><DACOUTPUT2>" + txtAnalogOutOutput2.Text + "<DACOUTPUT2END></center></td>");
                    renderer.WriteLine("</tr></table></center></td><td>");
                    renderer.WriteLine("</td></table>");
                    renderer.WriteLine("<center><table border=0><tr>");
                    // The footer takes the company name, address and phone number from application
                    // settings, so the report shows whatever those settings hold.
                    renderer.WriteLine("<td width=720 align=center valign=bottom><br><h5><b>" + Properties.Settings.Default.CompanyName + "</b><br>");
                    renderer.WriteLine(Properties.Settings.Default.CompanyAddress + "<br>" + Properties.Settings.Default.CompanyPhoneNumber + "</h5></td>");
                    renderer.WriteLine("</tr></table>");
                    // Close flushes the StreamWriter and closes the file before the success
                    // message, so the file is complete by the time the user is told it was
                    // exported.
                    renderer.Close();
                    MessageBox.Show("Configuration exported successfully", "MeterView 3", MessageBoxButtons.OK);
                }
            }
            catch (IOException ex)
            {
                // An IOException becomes an ApplicationException that carries its message, so the
                // caller must be ready to handle ApplicationException.
                throw new ApplicationException("Exception caught in ExportToHTML: " + ex.Message);
            }
        }
    
        /// <summary>
        /// Writes 0000 with function code 21. GetLockoutPassword treats 0000 as unlocked, so this
        /// clears the lock. The result is Upload's: true once a non-empty reply arrives.
        /// </summary>
        private  bool UnlockMeter(string address)
        {
            if (!Upload("21", address, "0000"))
            {
                return false;
            }
            return true;
        }

         /// <summary>
         /// Uses the same function code 21 as UnlockMeter but sends the user's password, so a
         /// chosen password of 0000 would leave the meter reading as unlocked.
         /// </summary>
         private bool LockMeter(string address, string pwd)
        {
            if (!Upload("21", address, pwd))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The old image is disposed before it is replaced, which releases its bitmap resources.
        /// The new icon is loaded from a resource embedded in the entry assembly, so a wrong
        /// resource name makes the Bitmap construction throw.
        /// </summary>
        private void SetLocked()
        {
            if (picImageLock.Image != null)
                picImageLock.Image.Dispose();
            picImageLock.Image = new Bitmap(System.Reflection.Assembly.GetEntryAssembly().GetManifestResourceStream("MeterView.Resources.locked.png"));
            // Locked is stored as the strings True or False. saved.Save runs only when the value
            // changes, so repeated refreshes do not save again.
            if (saved.config.Locked != "True")
            {
                saved.config.Locked = "True";
                saved.Save(meterId);
            }
        }

        private void SetUnlocked()
        {
            if (picImageLock.Image != null)
                picImageLock.Image.Dispose();
            picImageLock.Image = new Bitmap(System.Reflection.Assembly.GetEntryAssembly().GetManifestResourceStream("MeterView.Resources.unlocked.png"));
            if (saved.config.Locked != "False")
            {
                saved.config.Locked = "False";
                saved.Save(meterId);
            }
        }

        /// <summary>
        /// Toggles the lock. GetLockoutPassword first reads the meter and syncs the icon; a 0000
        /// result leads to a lock prompt, and any other password leads to an unlock prompt. The
        /// entered password is compared here with the one read from the meter.
        /// </summary>
        private void picImageLock_Click(object sender, EventArgs e)
        {
            string oPwd = string.Empty;
            if (!GetLockoutPassword(saved.settings.MeterAddress, ref oPwd))
            {
                return;
            }
            if (oPwd == "0000")
            {
                // The password chosen in lockPwd is written by LockMeter, and the icon changes
                // only after that upload succeeds.
                frmPwd lockPwd = new frmPwd(true);
                if (lockPwd.ShowDialog(this) == DialogResult.OK)
                {
                    if (!LockMeter(saved.settings.MeterAddress, lockPwd.pwd))
                    {
                        MessageBox.Show("Failed to lock meter. Meter is still unlocked.");
                        MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " failed to lock", false);
                        return;
                    }
                    else
                    {
                        MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " locked", false);
                    }
                    SetLocked();
                }
            }
            else
            {
                frmPwd unlockPwd = new frmPwd(false);
                if (unlockPwd.ShowDialog() == DialogResult.OK)
                {
                    // A match makes UnlockMeter write 0000. A mismatch returns early, and a
                    // cancelled dialog skips the whole branch, leaving both the meter and the icon
                    // unchanged.
                    if (oPwd == unlockPwd.pwd)
                    {
                        if (!UnlockMeter(saved.settings.MeterAddress))
                        {
                            MessageBox.Show("Correct password. Failed to unlock meter.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " failed to unlock", false);
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Incorrect password. Meter is still locked.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // Reached only after a successful unlock, since both failure branches return.
                    MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " unlocked", false);
                    SetUnlocked();
                }
            }
        }


        /// <summary>
        /// Hover feedback: a darker background and a hand cursor while the pointer is over the
        /// icon; MouseLeave restores WhiteSmoke and the default cursor.
        /// </summary>
        private void picImageLock_MouseEnter(object sender, EventArgs e)
        {
            picImageLock.BackColor = Color.DarkGray;
            Cursor = Cursors.Hand;
        }

        private void picImageLock_MouseLeave(object sender, EventArgs e)
        {
            picImageLock.BackColor = Color.WhiteSmoke;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Returns false after showing a message when the meter does not answer or the password
        /// cannot be read. On success it sets oPwd and, as a side effect, updates the icon and the
        /// saved Locked flag, so callers always act on a fresh lock state.
        /// </summary>
        public bool GetLockoutPassword(string address, ref string oPwd)
        {
            string password = "0000";
            int retries = 0;
            // As elsewhere, the second TestRead is attempted only if the first fails.
            if (!FormParent.TelnodorComm.TestRead(address) && !FormParent.TelnodorComm.TestRead(address))
            {
                MessageBox.Show("Communication failure! Meter not found.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // Up to three queries are made. Success resets retries to 0 and breaks, so a nonzero
            // count after the loop means all three attempts failed; for example, two bad replies
            // followed by a good one still end with retries at 0.
            while (retries < 3)
            {
                // A usable reply must be exactly 42 characters long; empty, shorter or longer
                // replies count as a failed attempt.
                string response = FormParent.TelnodorComm.QueryMeter("EF", address, "02", true);
                if (!string.IsNullOrEmpty(response) && response.Length == 42)
                {
                    // The password is built from two five-character slices, characters 15 to 19
                    // first and 9 to 13 second, joined by a space and passed to Hex2DecString;
                    // only a numeric result is accepted.
                    password = MVHelper.Hex2DecString(response.Substring(15, 5) + " " + response.Substring(9, 5));
                    if (MVHelper.IsNumeric(password, false))
                    {
                        retries = 0;
                        break;
                    }
                }
                retries++;
            }
            if (retries > 0)
            {
                MVLogWriter.LogEvent("Error retrieving Lockout status", false);
                MessageBox.Show("Error retrieving Lockout status", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // 0000 is the unlocked password. Anything else marks the meter as locked and is
            // returned so it can be compared with what the user enters.
            if (password == "0000")
            {
                SetUnlocked();
                oPwd = "0000";
            }
            else
            {
                SetLocked();
                oPwd = password;
            }
            return true;
        }

        /// <summary>
        /// A locked meter must be unlocked with the correct password before writing; a cancelled
        /// prompt, a wrong password or a failed unlock stops the write. An unlocked meter skips the
        /// prompt.
        /// </summary>
        private void btnWriteToMeter_Click(object sender, EventArgs e)
        {
            string oPwd = string.Empty;
            if (MessageBox.Show("Overwrite current meter settings?", "MeterView 3", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            if (!GetLockoutPassword(saved.settings.MeterAddress, ref oPwd))
            {
                return;
            }
            if (oPwd != "0000")
            {
                frmPwd unlockPwd = new frmPwd(false);
                if (unlockPwd.ShowDialog() == DialogResult.OK)
                {
                    if (oPwd == unlockPwd.pwd)
                    {
                        if (!UnlockMeter(saved.settings.MeterAddress))
                        {
                            MessageBox.Show("Correct password. Failed to unlock meter.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " failed to unlock", false);
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Incorrect password. Meter is still locked.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " unlocked", false);
                    SetUnlocked();
                }
                else
                {
                    return;
                }
            }
            // Reached only with the meter unlocked. saved.config is passed to
            // SyncConfigSettingsToFormControls and saved before UploadSettings sends to
            // saved.settings.MeterAddress.
            SyncConfigSettingsToFormControls(saved.config);
            saved.Save(meterId);
            UploadSettings(saved.settings.MeterAddress);
        }

        /// <summary>
        /// Replaces saved.config as a whole with a freshly downloaded Config and persists it before
        /// refreshing the controls, so nothing of the previous saved configuration survives the
        /// read.
        /// </summary>
        private void btnReadMeter_Click(object sender, EventArgs e)
        {
            Config cfgMeter = new Config();
            if (!FormParent.TelnodorComm.TestRead(saved.settings.MeterAddress) && !FormParent.TelnodorComm.TestRead(saved.settings.MeterAddress))
            {
                MessageBox.Show("Communication failure! Meter not found.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            FormParent.TelnodorComm.DownloadMeterConfig(saved.settings.MeterAddress, cfgMeter);
            saved.config = cfgMeter;
            saved.Save(meterId);
            SyncFormControlsToConfigSettings(cfgMeter);
            toolStripStatusLabel1.Text = "Source of configuration: Download from meter";
        }

        /// <summary>
        /// Enables the analog output fields unless txtAnalogOutput holds exactly Not installed. The
        /// == comparison is ordinal and case-sensitive, so any other text, including empty text,
        /// enables them.
        /// </summary>
        private void cbInstalledOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (txtAnalogOutput.Text == "Not installed")
            {
                txtAnalogOutDisplay1.Enabled = false;
                txtAnalogOutDisplay2.Enabled = false;
                txtAnalogOutOutput1.Enabled = false;
                txtAnalogOutOutput2.Enabled = false;
                txtSensorBreak.Enabled = false;
            }
            else
            {
                txtAnalogOutDisplay1.Enabled = true;
                txtAnalogOutDisplay2.Enabled = true;
                txtAnalogOutOutput1.Enabled = true;
                txtAnalogOutOutput2.Enabled = true;
                txtSensorBreak.Enabled = true;
            }
        }

        /// <summary>
        /// Sends one command and tries at most twice while the reply is empty. The result is false
        /// when an exception is thrown or both replies are empty.
        /// </summary>
        public bool Upload(string functionCode, string address, string value)
        {
            // x counts empty replies. The loop ends on the first non-empty reply or after two
            // empty ones, so x finishes at 0, 1 or 2, and x < 2 means a reply arrived; for
            // example, an empty reply followed by a non-empty one gives x = 1 and true.
            int x = 0;
            try
            {
                while (x < 2)
                {
                    string response = FormParent.TelnodorComm.QueryMeter(functionCode, address, value, true);
                    if (string.IsNullOrEmpty(response))
                    {
                        x++;
                    }
                    else
                    {
                        // The last two characters are dropped. A reply shorter than two characters
                        // makes Substring throw, and the catch turns that into false.
                        response = response.Substring(0, response.Length - 2);
                        break;
                    }
                }
            }
            catch
            {
                // Any exception from QueryMeter or the trimming yields false instead of
                // propagating to the caller.
                return false;
            }
            return x < 2;
        }

        /// <summary>
        /// Uploads the current, voltage, input and response settings as one sequence. AddSteps(16)
        /// matches the sixteen CompleteStep calls below, so keep the two counts equal when adding
        /// or removing steps. After the first command that fails no further command is sent, and
        /// the result is false after a message.
        /// </summary>
        private bool Upload10Settings(string address, FrmProgress frmProgress)
        {
            string value1 = string.Empty;
            // CompleteStep runs unconditionally after every command, so the progress form reaches
            // all 16 steps even after a failure; only the Upload calls are skipped by the ok &&
            // chain.
            frmProgress.AddSteps(16);

            // Turns the list position into a count from the end: with 4 items, index 0 gives 3 and
            // index 3 gives 0. Counts 1 to 3 map to their 3-bit binary form and 0 maps to 110; any
            // other count appends nothing, which leaves the word three bits short.
            int dp1 = cbDecimalI.Items.Count - (cbDecimalI.SelectedIndex + 1);
            // Current-input word: 9 fixed bits, 3 decimal bits and 4 fixed bits make 16; with dp1
            // = 2 the string is 0001000110100100 before Bin2Hex.
            value1 = "000100011";
            if (dp1 == 1)
                value1 += "001";
            else if (dp1 == 2)
                value1 += "010";
            else if (dp1 == 3)
                value1 += "011";
            else if (dp1 == 0)
                value1 += "110";
            value1 += "0100";
            value1 = MVHelper.Bin2Hex(value1);
            // The first command always runs; each later one runs only while ok is still true.
            bool ok = Upload("20", address, value1);
            frmProgress.CompleteStep(1);
            ok = ok && this.Upload("32", address, "");
            frmProgress.CompleteStep(1);
            // The display value is formatted as hex, padded with leading zeros and cut to its last
            // four digits, then duplicated to eight. If MoveDecimalPoint returns 500, hex 1F4
            // becomes 01F4 and then 01F401F4.
            value1 = "0000" + string.Format("{0:X}", MVHelper.MoveDecimalPoint(txtScalingCurrentDisplay1.Text, 0));
            value1 = value1.Substring(value1.Length - 4, 4);
            value1 += value1.Substring(value1.Length - 4, 4);
            // Reorders the characters as 3-4, 1-2, 7-8, 5-6 using 1-based Mid, which swaps the two
            // bytes of each four-digit half: 01F401F4 becomes F401F401, and this is sent after the
            // 38 prefix.
            string value2 = Strings.Mid(value1, 3, 2) + value1.Substring(0, 2) + value1.Substring(value1.Length - 2, 2) + Strings.Mid(value1, 5, 2);
            ok = ok && Upload("EF", address, "38" + value2);
            frmProgress.CompleteStep(1);
            // 48 is formatted as hex "30" and used as the register prefix. The input is multiplied
            // by 100 before conversion, so 4 becomes 400.
            string value3 = string.Format("{0:X}", 48) + MVHelper.FloatToHex(100 * Convert.ToSingle(txtScalingCurrentInput1.Text));
            // Only txtScalingCurrentInput1 is sent for the current group. Convert.ToSingle uses
            // the current culture and throws on non-numeric text, which ends the sequence with an
            // exception rather than a false result.
            ok = ok && Upload("EF", address, value3);
            frmProgress.CompleteStep(1);
            ok = ok && Upload("EF", address, "I");
            frmProgress.CompleteStep(1);
            // Sleep blocks the calling thread for half a second between command groups; together
            // the two pauses add a second to every upload.
            Thread.Sleep(500);
            // Same position-to-count mapping and 3-bit decimal encoding as dp1, applied to the
            // voltage decimal list.
            int dp2 = cbDecimalV.Items.Count - (cbDecimalV.SelectedIndex + 1);
            // The voltage word's nine leading bits differ from the current word's 000100011; the
            // rest follows the same 16-bit layout.
            value1 = "000000001";
            if (dp2 == 1)
            {
                value1 += "001";
            }
            else if (dp2 == 2)
            {
                value1 += "010";
            }
            else if (dp2 == 3)
            {
                value1 += "011";
            }
            else if (dp2 == 0)
            {
                value1 += "110";
            }
            value1 += "0100";
            value1 = MVHelper.Bin2Hex(value1);
            ok = ok && Upload("20", address, value1);
            frmProgress.CompleteStep(1);
            ok = ok && Upload("32", address, "");
            frmProgress.CompleteStep(1);
            // Same pad, duplicate and byte-swap steps as the current display value, sent after the
            // prefix 48.
            value1 = "0000" + string.Format("{0:X}", MVHelper.MoveDecimalPoint(txtScalingVoltageDisplay1.Text, 0));
            value1 = value1.Substring(value1.Length - 4, 4);
            value1 += value1.Substring(value1.Length - 4, 4);
            string value4 = Strings.Mid(value1, 3, 2) + value1.Substring(0, 2) + value1.Substring(value1.Length - 2, 2) + Strings.Mid(value1, 5, 2);
            ok = ok && Upload("EF", address, "48" + value4);
            frmProgress.CompleteStep(1);
            // 64 and 68 format as hex 40 and 44, the prefixes paired with the first and second
            // voltage input points. Each input is multiplied by 100 before FloatToHex, so 10
            // becomes 1000.
            string value5 = string.Format("{0:X}", 64) + MVHelper.FloatToHex(100 * Convert.ToSingle(txtScalingVoltageInput1.Text));
            ok = ok && Upload("EF", address, value5);
            frmProgress.CompleteStep(1);
            value5 = string.Format("{0:X}", 68) + MVHelper.FloatToHex(100 * Convert.ToSingle(txtScalingVoltageInput2.Text));
            ok = ok && Upload("EF", address, value5);
            frmProgress.CompleteStep(1);
            txtScalingVoltageInput2.Text = txtScalingVoltageInput2.Text;
            ok = ok && Upload("33", address, "V");
            frmProgress.CompleteStep(1);
            Thread.Sleep(500);


            // The input word is 8 input-type bits, 1 temperature-unit bit, 3 display decimal bits
            // from displayDP and 4 sensor bits, 16 in all.
            if (cbInputType.SelectedIndex == 0)
            {
                value1 = "00010001";
            }
            else if (cbInputType.SelectedIndex == 1)
            {
                value1 = "00000000";
            }
            else if (cbInputType.SelectedIndex == 2)
            {
                value1 = "00100011";
            }
            else if (cbInputType.SelectedIndex == 3)
            {
                value1 = "00100010";
            }
            // Index 0 gives 1 and index 1 gives 0, appended as a digit; index 0 is the setting the
            // export reports as degrees F.
            value1 += Math.Abs(cbTemperature.SelectedIndex - 1);
            // displayDP uses the same 3-bit mapping as the input decimal settings, with 0 encoded
            // as 110.
            if (displayDP == 1)
            {
                value1 += "001";
            }
            else if (displayDP == 2)
            {
                value1 += "010";
            }
            else if (displayDP == 3)
            {
                value1 += "011";
            }
            else if (displayDP == 0)
            {
                value1 += "110";
            }
            // For input index 3 the only distinction is whether sensor index is 0 (0101) or not
            // (0110). Other input types encode sensor index 0 to 4 as its 4-bit binary value, and
            // any other index appends nothing.
            if (cbInputType.SelectedIndex == 3)
            {
                if (cbTempSensor.SelectedIndex == 0)
                {
                    value1 += "0101";
                }
                else
                {
                    value1 += "0110";
                }
            }
            else if (cbTempSensor.SelectedIndex == 0)
            {
                value1 += "0000";
            }
            else if (cbTempSensor.SelectedIndex == 1)
            {
                value1 += "0001";
            }
            else if (cbTempSensor.SelectedIndex == 2)
            {
                value1 += "0010";
            }
            else if (cbTempSensor.SelectedIndex == 3)
            {
                value1 += "0011";
            }
            else if (cbTempSensor.SelectedIndex == 4)
            {
                value1 += "0100";
            }
            value1 = MVHelper.Bin2Hex(value1);
            ok = ok && Upload("20", address, value1);
            frmProgress.CompleteStep(1);
            ok = ok && Upload("32", address, "");
            frmProgress.CompleteStep(1);
            // The sign comes from parsing the text and the digits from the absolute value, padded
            // to at least three; if MoveDecimalPoint yields -15, the value sent is -000015.
            if (Convert.ToSingle(txtAdjust.Text) < 0)
            {
                value1 = "-000" + string.Format("{0:000}", Math.Abs(Convert.ToInt32(MVHelper.MoveDecimalPoint(txtAdjust.Text, 0))));
            }
            else
            {
                value1 = "+000" + string.Format("{0:000}", Math.Abs(Convert.ToInt32(MVHelper.MoveDecimalPoint(txtAdjust.Text, 0))));
            }
            ok = ok && Upload("24", address, value1);
            frmProgress.CompleteStep(1);
            // Filter and bypass always carry a plus sign and the absolute value, so a negative
            // entry is sent as its magnitude; for example, 7 becomes +000007.
            value1 = "+000" + string.Format("{0:000}", Math.Abs(Convert.ToInt32(MVHelper.MoveDecimalPoint(txtFilter.Text, 0))));
            ok = ok && Upload("22", address, value1);
            frmProgress.CompleteStep(1);
            value1 = "+000" + string.Format("{0:000}", Math.Abs(Convert.ToInt32(MVHelper.MoveDecimalPoint(txtBypass.Text, 0))));
            ok = ok && Upload("23", address, value1);
            frmProgress.CompleteStep(1);
            // Because the chain stops at the first failure, a single message covers whichever
            // command failed, and the caller receives false.
            if (!ok)
            {
                MessageBox.Show("A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return ok;
        }
    }
}
