/*
 * Window for editing one meter's configuration, with tools to load it from the meter, a saved
 * file, an HTML export or built-in defaults, and to save, export, print, lock or re-password it.
 * The constructor keeps a ConfigSettings snapshot in saved and a frmSingle parent, whose
 * communication object talks to the meter at saved.settings.MeterAddress. Each source fills a
 * Config and pushes it into the form controls through SyncFormControlsToConfigSettings. Saving and
 * printing go the other way: a new Config is handed to SyncConfigSettingsToFormControls before it
 * is written. Menu handlers wrap import and export so their exceptions are logged and shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Windows.Forms;
using System.IO;
namespace MeterView
{
    public partial class frmMeterConfig : Form
    {
        /// <summary>
        /// Read-only view of the FirmwareSFT application setting; nothing here assigns it.
        /// </summary>
        public string ProductId { get { return MeterView.Properties.Settings.Default.FirmwareSFT; } }
        /// <summary>
        /// Firmware version string from application settings; ImportFromHTML parses it as a number
        /// to decide which optional fields to read.
        /// </summary>
        public string FirmwareVersion { get { return MeterView.Properties.Settings.Default.FirmwareVersion; } }

        /// <summary>
        /// Shared logger instance taken from MVLogger.Instance; the import, export and default
        /// handlers write events through it.
        /// </summary>
        public MVLogger MVLogWriter = MVLogger.Instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="frmMeterConfig"/> class.
        /// </summary>
        /// <param name="meterId">the meter id</param>
        public frmMeterConfig(Form parentForm, int meterId, ConfigSettings cs)
        {
            // The meter id is kept for saved.Save and for the printed header.
            this.meterId = meterId;

            saved = new ConfigSettings();
            // saved is a new ConfigSettings holding cs's config and settings members, so
            // reassigning saved.config later (as the save handler does) does not change the field
            // on cs itself.
            saved.config = cs.config; saved.settings = cs.settings;
            InitializeComponent();
            // The parent must be a frmSingle, or this cast throws InvalidCastException; FormParent
            // supplies the meter communication object used when saving.
            FormParent = (frmSingle)parentForm;
            // Set after InitializeComponent so it replaces whatever title the designer assigned.
            this.Text = "MeterView 3.3";

        }


        /// <summary>
        /// Designer-managed controls and components; the tab pages and combo boxes used below are
        /// held in fields outside this list.
        /// </summary>
        private IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem passwordToolStripMenuItem;
        private Button btnWriteToMeter;
        private Button btnReadMeter;
        private Button btnExit;
        private ToolStripMenuItem saveConfigurationToolStripMenuItem;
        private ToolStripMenuItem loadConfigurationCtrlLToolStripMenuItem;
        private ToolStripMenuItem exportToHTMLCtrlEToolStripMenuItem;
        private ToolStripMenuItem importFromHTMLCtrlIToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem printConfigurationCtrlPToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem loadDefaultsToolStripMenuItem;
        private ToolStripMenuItem lockMeterToolStripMenuItem;
        private ToolStripMenuItem unlockMeterToolStripMenuItem;
        private ToolStripMenuItem changePasswordToolStripMenuItem;
        private Label label2;
        private Label label1;
        private Label label4;
        private StatusStrip statusStrip1;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private PictureBox pictureBox3;
        private Label label12;
        private Label label11;
        private Label label10;
        private Label label9;
        private Label label8;
        private Label label7;
        private Label label6;
        private Label txtInputCurrent;
        private GroupBox groupBoxCfg2;
        private GroupBox groupBoxCfg1;
        private Label label13;
        private Label label18;
        private Label label19;
        private Label label20;
        private Label label21;
        private Label label22;
        private Label label17;
        private Label label16;
        private Label label15;
        private Label label14;
        private Label label32;
        private Label label31;
        private Label label30;
        private Label label29;
        private Label label27;
        private Label txtTransmit;
        private Label label25;
        private Label label24;
        private Label label23;
        private PictureBox picImageLock;
        private GroupBox groupBox5;
        private Label label36;
        private Label label35;
        private Label label34;
        private Label label33;
        private Label label38;
        private Label label37;
        private Label label39;
        private Label label26;
        private SaveFileDialog saveFileDialog1;
        private Label label5;
        private OpenFileDialog openFileDialog1;
        private PrintDialog printDialog1;
        private System.Drawing.Printing.PrintDocument printDocument1;
        private Timer timer1;
        protected TabPage tabPage1;
        private Label label44;
        private Label label42;
        private GroupBox groupBox1;

        /// <summary>
        /// Finds the first occurrence of tagName anywhere in source and returns the text from that
        /// point up to the "&lt;" + tagName + "END&gt;" marker, so the result begins with the tag
        /// name itself. It returns null when tagName does not occur at all. If the end marker is
        /// missing, IndexOf gives -1, the length turns negative and Substring throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetTagValue(string source, string tagName)
        {
            int start = -1;
            if ((start = source.IndexOf(tagName)) != -1)
            {
                return (source.Substring(start, source.IndexOf("<" + tagName + "END>") - start));
            }
            else
                return (null);
        }

        /// <summary>
        /// Reads an exported HTML file and sets the form controls from its tagged values. Any
        /// ArgumentException, including ArgumentOutOfRangeException from a bad index, is caught
        /// here and shown in a message box. Any other exception is wrapped in ApplicationException
        /// for the menu handler to log. Cancelling the dialog returns before any control changes.
        /// </summary>
        private void ImportFromHTML()
        {
            openFileDialog1.FileName = "";
            openFileDialog1.Filter = "HTML file (*.html, *.htm)|*.htm*";
            string desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            DialogResult result = openFileDialog1.ShowDialog();
            // Built before the Cancel check, and used only in the status text after a successful
            // import.
            string filePath = openFileDialog1.InitialDirectory + openFileDialog1.FileName;
            string strLine = null;
            if (result == DialogResult.Cancel)
                return;
            try
            {
                System.IO.StreamReader strSettings = new System.IO.StreamReader(openFileDialog1.FileName);
                strLine = strSettings.ReadToEnd();
                // The whole file is held in strLine; every tag below is looked up in that one
                // string.
                strSettings.Close();

                txtAdjust.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "ADJUST");
                txtBypass.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "BYPASS");
                txtFilter.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "FILTER");
                // A failure reading CUTOFF is swallowed, so txtCutoff keeps its previous text and
                // the import goes on.
                try
                {
                    txtCutoff.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "CUTOFF");
                }
                catch (Exception) { }
                // "RS422 Mode" in the delay tag stands for RS422 operation. The delay box is then
                // set to "10" and the checkbox ticked; any other text is taken as the delay
                // itself, and the checkbox is cleared and disabled.
                if (StringExtensions.StringExtensions.GetTagValue(strLine, "TTD").Equals("RS422 Mode"))
                {
                    txtTransDelay.Text = "10";
                    cbRS422.Checked = true;

                }
                else
                {
                    txtTransDelay.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "TTD");
                    cbRS422.Enabled = false;
                    cbRS422.Checked = false;
                }
                // One try covers both lookups, so if DPI fails, DPV is skipped as well. Index map:
                // "3 Decimal" gives 0, default 2 decimals gives 1, "1 Decimal" gives 2, "None"
                // gives 3.
                try
                {
                    string val = StringExtensions.StringExtensions.GetTagValue(strLine, "DPI");
                    if (val.Equals("1 Decimal")) { cbDecimalI.SelectedIndex = 2; }
                    else if (val.Equals("3 Decimal")) { cbDecimalI.SelectedIndex = 0; }
                    else if (val.Equals("None")) { cbDecimalI.SelectedIndex = 3; }
                    else cbDecimalI.SelectedIndex = 1; //2 decimal


                    val = StringExtensions.StringExtensions.GetTagValue(strLine, "DPV");
                    if (val.Equals("1 Decimal")) { cbDecimalV.SelectedIndex = 2; }
                    else if (val.Equals("3 Decimal")) { cbDecimalV.SelectedIndex = 0; }
                    else if (val.Equals("None")) { cbDecimalV.SelectedIndex = 3; }
                    else cbDecimalV.SelectedIndex = 1; //2 decimal
                }
                catch (Exception) { }



                // DP is the display decimal count, kept in this.displayDP (0 to 3). It is applied
                // after DPI and DPV, so for the active input type it overrides whatever those tags
                // chose.
                string displayDP = StringExtensions.StringExtensions.GetTagValue(strLine, "DP");
                if (displayDP.Equals("1 Decimal")) { this.displayDP = 1; }
                else if (displayDP.Equals("3 Decimal")) { this.displayDP = 3; }
                else if (displayDP.Equals("None")) { this.displayDP = 0; }
                else this.displayDP = 2;
                string inputType = StringExtensions.StringExtensions.GetTagValue(strLine, "INPUTYPE");
                // Current and voltage combos are ordered from 3 decimals down to none, so the
                // index is 3 - displayDP; "1 Decimal" gives displayDP 1 and index 2. The
                // temperature combo uses 1 - displayDP, so "1 Decimal" gives 0 and "None" gives 1.
                if (inputType.Equals("0 to 10 V"))
                {
                    cbInputType.SelectedIndex = 1;
                    cbDecimalV.SelectedIndex = 3 - this.displayDP;
                }
                else if (inputType.Equals("Thermocouple")) { cbInputType.SelectedIndex = 2; cbDecimalRT.SelectedIndex = 1 - this.displayDP; }
                else if (inputType.Equals("RTD")) { cbInputType.SelectedIndex = 3; cbDecimalRT.SelectedIndex = 1 - this.displayDP; }
                else { cbInputType.SelectedIndex = 0; cbDecimalI.SelectedIndex = 3 - this.displayDP; }
                // Thermocouple and RTD names share one combo, so "Type K" and the 392 RTD both map
                // to index 1. Any unrecognised name falls back to 0.
                string tempSensor = StringExtensions.StringExtensions.GetTagValue(strLine, "TS");
                if (tempSensor.Equals("Type K")) { cbTempSensor.SelectedIndex = 1; }
                else if (tempSensor.Equals("Type T")) { cbTempSensor.SelectedIndex = 2; }
                else if (tempSensor.Equals("Type T (0.1°)") || tempSensor.Equals("Type T, 0.1 deg")) { cbTempSensor.SelectedIndex = 3; }
                else if (tempSensor.Equals("Type E")) { cbTempSensor.SelectedIndex = 4; }
                else if (tempSensor.Equals("100 Ohm Pt RTD (385)")) { cbTempSensor.SelectedIndex = 0; }
                else if (tempSensor.Equals("100 Ohm Pt RTD (392)") || tempSensor.Equals("100 ohm RTD, 392")) { cbTempSensor.SelectedIndex = 1; }
                else { cbTempSensor.SelectedIndex = 0; }
                // Anything other than "degrees C" selects index 0.
                if (StringExtensions.StringExtensions.GetTagValue(strLine, "FC").Equals("degrees C")) { cbTemperature.SelectedIndex = 1; }
                else { cbTemperature.SelectedIndex = 0; }

                // Scaling pairs INPUT0/DISPLAY0 and INPUT1/DISPLAY1 belong to the current input;
                // INPUT2/DISPLAY2 and INPUT3/DISPLAY3 belong to the voltage input.
                txtScalingCurrentInput1.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "INPUT0");
                txtScalingCurrentDisplay1.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "DISPLAY0");
                txtScalingCurrentInput2.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "INPUT1");
                txtScalingCurrentDisplay2.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "DISPLAY1");
                txtScalingVoltageInput1.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "INPUT2");
                txtScalingVoltageDisplay1.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "DISPLAY2");
                txtScalingVoltageInput2.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "INPUT3");
                txtScalingVoltageDisplay2.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "DISPLAY3");

                string relayCfg = StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYMODE1");
                // Relay mode text is matched exactly; text that matches none of the six modes
                // leaves the combo's selection unchanged.
                if (relayCfg.Equals("Automatic Reset")) { cbRA1Mode.SelectedIndex = 0; }
                else if (relayCfg.Equals("Automatic and Manual Reset")) { cbRA1Mode.SelectedIndex = 1; }
                else if (relayCfg.Equals("Latched Operation")) { cbRA1Mode.SelectedIndex = 2; }
                else if (relayCfg.Equals("Latched Operation with Clear")) { cbRA1Mode.SelectedIndex = 3; }
                else if (relayCfg.Equals("Alternating Operation")) { cbRA1Mode.SelectedIndex = 4; }
                else if (relayCfg.Equals("Relay Off (Disabled)")) { cbRA1Mode.SelectedIndex = 5; }
                relayCfg = StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYMODE2");
                if (relayCfg.Equals("Automatic Reset")) { cbRA2Mode.SelectedIndex = 0; }
                else if (relayCfg.Equals("Automatic and Manual Reset")) { cbRA2Mode.SelectedIndex = 1; }
                else if (relayCfg.Equals("Latched Operation")) { cbRA2Mode.SelectedIndex = 2; }
                else if (relayCfg.Equals("Latched Operation with Clear")) { cbRA2Mode.SelectedIndex = 3; }
                else if (relayCfg.Equals("Alternating Operation")) { cbRA2Mode.SelectedIndex = 4; }
                else if (relayCfg.Equals("Relay Off (Disabled)")) { cbRA2Mode.SelectedIndex = 5; }
                // Fail-safe is ticked only for the exact text "On"; any other value clears it.
                if (StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYSAFE1").Equals("On")) { cbFailSafe1.Checked = true; }
                else { cbFailSafe1.Checked = false; }
                if (StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYSAFE2").Equals("On")) { cbFailSafe2.Checked = true; }
                else { cbFailSafe2.Checked = false; }
                txtRA1SetPoint.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYSET1");
                txtRA2SetPoint.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYSET2");
                txtRA1Reset.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYRESET1");
                txtRA2Reset.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYRESET2");
                txtRA1Delay.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYON1");
                txtRA2Delay.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYON2");
                txtRA1OffDelay.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYOFF1");
                txtRA2OffDelay.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "RELAYOFF2");

                // Output option and function type are read only for firmware 2.5 or later, and
                // display dimming only for 3 or later.
                if (Convert.ToSingle(FirmwareVersion, CultureInfo.InvariantCulture) >= 2.5)
                {
                    string outputOpt = StringExtensions.StringExtensions.GetTagValue(strLine, "OUTPUTOPTION");
                    // Only "Relays" reports the analog output as not installed; "Both" or any
                    // other text shows it as installed.
                    if (outputOpt.Equals("Both")) { txtAnalogOutput.Text = "Installed"; }
                    else if (outputOpt.Equals("Relays")) { txtAnalogOutput.Text = "Not installed"; }
                    else txtAnalogOutput.Text = "Installed";
                    string functionType = StringExtensions.StringExtensions.GetTagValue(strLine, "FUNCTIONTYPE");
                    if (functionType.Equals("Square Root"))
                    {
                        cbFunctionType.SelectedIndex = 1;
                    }
                    else { cbFunctionType.SelectedIndex = 0; }

                    if (Convert.ToSingle(FirmwareVersion, CultureInfo.InvariantCulture) >= 3)
                    {
                        string intensity = StringExtensions.StringExtensions.GetTagValue(strLine, "DISPLAYDIMMING");
                        if (intensity.Equals("Level 1")) { cbIntensity.SelectedIndex = 0; }
                        else if (intensity.Equals("Level 2")) { cbIntensity.SelectedIndex = 1; }
                        else if (intensity.Equals("Level 3")) { cbIntensity.SelectedIndex = 2; }
                        else if (intensity.Equals("Level 4")) { cbIntensity.SelectedIndex = 3; }
                        else if (intensity.Equals("Level 5")) { cbIntensity.SelectedIndex = 4; }
                        else if (intensity.Equals("Level 6")) { cbIntensity.SelectedIndex = 5; }
                        else if (intensity.Equals("Level 7")) { cbIntensity.SelectedIndex = 6; }
                        else if (intensity.Equals("Level 8")) { cbIntensity.SelectedIndex = 7; }
                        else { throw new ArgumentException("Invalid value for Display Intensity: " + intensity); }
                    }
                }

                // The DAC pairs map two display values to two analog output values, read whatever
                // the firmware version.
                txtAnalogOutDisplay1.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "DACDISPLAY1");
                txtAnalogOutOutput1.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "DACOUTPUT1");
                txtAnalogOutDisplay2.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "DACDISPLAY2");
                txtAnalogOutOutput2.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "DACOUTPUT2");

                txtSensorBreak.Text = StringExtensions.StringExtensions.GetTagValue(strLine, "SENSORBREAK");




                // Status text and the success message are reached only if every step above
                // finished without an exception.
                toolStripStatusLabel1.Text = "Source of configuration: file " + filePath;
                MessageBox.Show("Configuration imported successfully.");
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message, "Exception");
            }
            catch (Exception ex)
            {
                // Wrapped with the original message appended directly after the text, with no
                // separator.
                throw new ApplicationException("Exception caught in ImportFromHTML" + ex.Message);

            }
        }

        /// <summary>
        /// Saves the form's configuration to a file chosen by the user. If the user first chooses
        /// to read the meter, the downloaded values replace the form contents, become saved.config
        /// and are persisted for this meter id before the file dialog opens.
        /// </summary>
        private void saveConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Config config = new Config();
            if (MessageBox.Show("If saving this configuration for backup purposes, it is recommended you read the meter settings first. Would you like to read the meter settings now?",
                        "Important", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {//read settings
                // The address is tried twice before giving up; a second failure ends the save
                // before any dialog or file write.
                if (!FormParent.TelnodorComm.TestRead(saved.settings.MeterAddress))
                    if (!FormParent.TelnodorComm.TestRead(saved.settings.MeterAddress))  //try twice
                    {
                        MessageBox.Show("Communication failure! Meter not found.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                FormParent.TelnodorComm.DownloadMeterConfig(saved.settings.MeterAddress, config);
                // Downloaded values are shown in the controls so the form matches what is written
                // to disk.
                SyncFormControlsToConfigSettings(config);
                toolStripStatusLabel1.Text = "Source of configuration: Download from meter";
                saved.config = config;
                // Persists the snapshot under meterId, separate from the file the user picks next.
                saved.Save(meterId);
            }
            else
            {
                //sync before save
                SyncConfigSettingsToFormControls(config);
            }
            DateTime now = DateTime.Now;
            // The default name is cfg followed by a 12-digit year-month-day-hour-minute stamp,
            // with the .telnodor extension.
            saveFileDialog1.FileName = "cfg" + now.ToString("yyyyMMddHHmm") + ".telnodor";
            saveFileDialog1.Filter = MeterView.Properties.Settings.Default.CompanyModelName + " Config File (*.telnodor)|*.telnodor";
            string filePath = saveFileDialog1.InitialDirectory + openFileDialog1.FileName;
            // Config.SaveFile runs only on OK; cancelling leaves no file, though a Yes answer
            // above has already updated saved.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                config.SaveFile(saveFileDialog1.FileName);
            }
        }

        /// <summary>
        /// Loads a saved configuration file into the form controls. Only the display changes: saved
        /// and the meter are left alone until a later save or write.
        /// </summary>
        private void loadConfigurationCtrlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string filePath = "";
            openFileDialog1.Filter = MeterView.Properties.Settings.Default.CompanyModelName + " Config File (*.telnodor)|*.telnodor";
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.Multiselect = false;
            openFileDialog1.FileName = "";
            filePath = openFileDialog1.InitialDirectory + filePath;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Config loadedConfig = Config.LoadFile(openFileDialog1.FileName);
                SyncFormControlsToConfigSettings(loadedConfig);
                toolStripStatusLabel1.Text = "Source of configuration: Loaded from file" + openFileDialog1.FileName;
            }
        }
        /// <summary>
        /// Wraps ExportToHTML so any exception is logged and shown instead of leaving the handler.
        /// </summary>
        private void exportToHTMLCtrlEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportToHTML();
            }
            catch (Exception ex)
            {
                string logMessage = "Exception in ExportToHTML: " + ex.Message.ToString();
                MVLogWriter.LogEvent(logMessage, false);
                MessageBox.Show(logMessage, "MeterView 3", MessageBoxButtons.OK);
            }

        }

        /// <summary>
        /// Catches the ApplicationException that ImportFromHTML raises for unexpected errors. Its
        /// ArgumentException cases are already shown inside that method.
        /// </summary>
        private void importFromHTMLCtrlIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ImportFromHTML();
            }
            catch (Exception ex)
            {
                string logMessage = "Exception in ImportToHTML: " + ex.Message.ToString();
                MVLogWriter.LogEvent(logMessage, false);
                MessageBox.Show(logMessage, "MeterView 3", MessageBoxButtons.OK);
            }
        }
        /// <summary>
        /// Prints by writing the form's settings to a fixed temporary HTML file and loading it into
        /// an off-screen WebBrowser. Printing happens in PrintDocument once loading completes. A
        /// second print before the first completes writes to the same file name.
        /// </summary>
        private void printConfigurationCtrlPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Config cs = new Config();
                SyncConfigSettingsToFormControls(cs);
                string tempPath = Path.GetTempPath() + "tmpMeterConfig.html";
                cs.PrintSettingsToFile(tempPath, this.meterId, saved.settings.MeterAddress);
                WebBrowser WBdoc = new WebBrowser();
                // The handler is attached before Url is assigned so the completion event cannot
                // fire before anyone is listening.
                WBdoc.DocumentCompleted += PrintDocument;
                WBdoc.Url = new Uri(tempPath);
            }
            catch (Exception ex)
            {
                // Unlike export and import, failures here are wrapped and rethrown out of the
                // click handler rather than logged and shown.
                throw new ApplicationException("Exception caught in Print Configuration: " + ex.Message);
            }
        }
        // Print WebBrowser.Document to Printer
        private void PrintDocument(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowser WBdocSend = sender as WebBrowser;
            if (WBdocSend.ReadyState.Equals(WebBrowserReadyState.Complete))
                WBdocSend.ShowPrintDialog();
            WBdocSend.Dispose();
            File.Delete(Path.GetTempPath() + "tmpMeterConfig.html");

        }
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Puts the default Config from a fresh ConfigSettings into the controls and restores the
        /// current-input layout. Current decimals and current scaling are enabled, while voltage
        /// and temperature controls are disabled or hidden.
        /// </summary>
        private void loadDefaults()
        {
            ConfigSettings cs = new ConfigSettings();
            SyncFormControlsToConfigSettings(cs.config);
            toolStripStatusLabel1.Text = "Source of configuration: Default settings";
            // Removing tab pages 2 through 5 and adding them back restores any hidden pages and
            // puts them after the remaining tabs in the fixed order 2, 3, 4, 5. Removing a page
            // that is not present does nothing.
            tabControl1.Controls.Remove(this.tabPage2);
            tabControl1.Controls.Remove(this.tabPage3);
            tabControl1.Controls.Remove(this.tabPage4);
            tabControl1.Controls.Remove(this.tabPage5);
            tabControl1.Controls.Add(this.tabPage2);
            tabControl1.Controls.Add(this.tabPage3);
            tabControl1.Controls.Add(this.tabPage4);
            tabControl1.Controls.Add(this.tabPage5);
            cbDecimalRT.Visible = false;
            labelDecimalRT.Visible = false;
            cbDecimalRT.Enabled = false;
            cbDecimalI.Enabled = true;
            labelDecimalI.Enabled = true;
            cbDecimalV.Enabled = false;
            labelDecimalV.Enabled = false;
            cbTemperature.Enabled = cbTempSensor.Enabled = false; ;
            txtCutoff.Enabled = true;
            txtAdjust.Enabled = false;
            grpVoltageScaling.Enabled = false;
            grpCurrentScaling.Enabled = true;
            // Both temperature combos are reset to their first entry even though they are
            // disabled, so a later switch to a temperature input starts from a known choice.
            cbTemperature.SelectedIndex = 0;
            cbTempSensor.SelectedIndex = 0;
        }
        /// <summary>
        /// Sets the form to the default config settings.
        /// </summary>
        private void loadDefaultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MVLogWriter.LogEvent("Loading default values", false);
            loadDefaults();
        }


        /// <summary>
        /// Lock and unlock share one path: both forward to the lock picture's click handler.
        /// </summary>
        private void lockMeterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            picImageLock_Click(sender, e);
        }

        private void unlockMeterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            picImageLock_Click(sender, e);
        }

        private void changePasswordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // "0000" is the starting value passed by ref. GetLockoutPassword may replace it, and
            // the password dialog opens only when it returns true.
            string pwd = "0000";
            if (GetLockoutPassword(saved.settings.MeterAddress, ref pwd))
            {
                frmChangePwd pwdFrm = new frmChangePwd(saved.settings.MeterAddress, pwd);
                pwdFrm.ShowDialog();
                if (pwdFrm.DialogResult == DialogResult.OK)
                {
                    // The meter is locked again with the new password only when the dialog closes
                    // with OK. Cancelling leaves the meter's password as it was.
                    LockMeter(saved.settings.MeterAddress, pwdFrm.NewPwd);
                }
            }
        }
        /// <summary>
        /// Exits the form.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnExit_Click(object sender, EventArgs e)
        {
            // Same effect as the File menu's Exit item: both close the form.
            Close();
        }
    }
}
