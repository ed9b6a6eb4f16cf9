/*
 * Moves meter configuration between a Config object and the form's controls, and reshapes the form
 * when the input type changes. On load the form fills in defaults. It then either reads the meter
 * through btnReadMeter_Click, or detects the firmware, fetches the lockout password and fills the
 * controls from the saved config. SyncFormControlsToConfigSettings writes Config values into the
 * controls, sets displayDP and ends with UpdateToolTips, whose ranges depend on displayDP.
 * SyncConfigSettingsToFormControls does the reverse and copies the controls back into a Config.
 * The firmware version and product id gate several controls, and the text of the Label
 * txtAnalogOutput acts as the flag for whether the analog output fields are live.
 */
#pragma warning disable IDE0028 // Simplify collection initialization
#pragma warning disable IDE0090 // Use 'new(...)'
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0059 // unnecessary value asignment
#pragma warning disable IDE0060 // Remove unused parameter
#pragma warning disable IDE0042
#pragma warning disable IDE0044 // Make the field read-only
#pragma warning disable IDE0130 // Namespace does not match folder structure
#pragma warning disable IDE0079

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MeterView
{
  public partial class frmMeterConfig : Form
  {
    /// <summary>
    /// Supplies the meter address used on load, the config shown when the user declines a live
    /// read, and the Locked value copied back into every outgoing Config.
    /// </summary>
    private ConfigSettings saved;

    /// <summary>
    /// Only read here to build the window title, formatted to two digits, so meter 7 shows as
    /// "Meter #07".
    /// </summary>
    private int meterId;

    /// <summary>
    /// Provides the TelnodorComm object that load uses to detect the firmware version before the
    /// saved settings are shown.
    /// </summary>
    public frmSingle FormParent { get; set; }

    /// <summary>
    /// Number of decimal places on the display (0 to 3). SyncFormControlsToConfigSettings sets it
    /// from config.DecimalPoint. SyncConfigSettingsToFormControls turns it back into text, and
    /// UpdateToolTips uses it to scale its range limits.
    /// </summary>
    private int displayDP { get; set; }



    public TabControl tabControl1;

    private TabPage tabPage2;

    private TabPage tabPage3;

    private TabPage tabPage4;

    private TabPage tabPage5;

    public ComboBox cbTempSensor;

    private ComboBox cbTemperature;

    public ComboBox cbInputType;

    public ToolStripStatusLabel toolStripStatusLabel1;

    private GroupBox grpVoltageScaling;
    private TextBox txtScalingVoltageDisplay2;
    private TextBox txtScalingVoltageInput2;
    private TextBox txtScalingVoltageDisplay1;
    private TextBox txtScalingVoltageInput1;
    private GroupBox grpCurrentScaling;
    private TextBox txtScalingCurrentDisplay2;
    private TextBox txtScalingCurrentInput2;
    private TextBox txtScalingCurrentDisplay1;
    private TextBox txtScalingCurrentInput1;
    private TextBox txtRA1OffDelay;
    private TextBox txtRA1Reset;
    private TextBox txtRA1Delay;
    private TextBox txtRA1SetPoint;
    private ComboBox cbRA1Mode;
    private CheckBox cbFailSafe1;
    private TextBox txtRA2OffDelay;
    private TextBox txtRA2Reset;
    private TextBox txtRA2Delay;
    private TextBox txtRA2SetPoint;
    private ComboBox cbRA2Mode;
    private CheckBox cbFailSafe2;
    private ComboBox cbFunctionType;
    private ComboBox cbIntensity;
    private CheckBox cbRS422;
    private TextBox txtCutoff;
    private TextBox txtTransDelay;
    private TextBox txtBypass;
    private TextBox txtFilter;
    private TextBox txtAdjust;
    private TextBox txtAnalogOutOutput2;
    private TextBox txtAnalogOutDisplay2;
    private TextBox txtAnalogOutOutput1;
    private TextBox txtAnalogOutDisplay1;
    private TextBox txtSensorBreak;
    private ToolTip toolTip1;
    private TextBox txtFirmwareRev;
    private TextBox txtProductId;
    /// <summary>
    /// Despite the prefix, this is a Label whose text is compared with "Installed" or "Not
    /// installed" to decide whether the analog output fields get defaults, values or "n/a".
    /// </summary>
    private Label txtAnalogOutput;
    private Label labelDecimalRT;
    public ComboBox cbDecimalRT;
    private Label labelDecimalV;
    public ComboBox cbDecimalV;
    private Label labelDecimalI;
    public ComboBox cbDecimalI;

    /// <summary>
    /// Rebuilds the tabs, decimal-point combos, sensor list and enabled fields for the chosen input
    /// type: 0 and 1 are the current and voltage inputs, 2 is thermocouple, 3 is RTD. Any other
    /// index, such as -1 when nothing is selected, changes nothing.
    /// </summary>
    private void cbInputType_SelectedIndexChanged(object sender, EventArgs e)
    {
      switch (cbInputType.SelectedIndex)
      {
        case 0:
          // Removing all four pages and adding them back puts them at the end of the tab strip in
          // a fixed 2, 3, 4, 5 order, whichever pages an earlier temperature selection had taken
          // out.
          tabControl1.Controls.Remove(tabPage2);
          tabControl1.Controls.Remove(tabPage3);
          tabControl1.Controls.Remove(tabPage4);
          tabControl1.Controls.Remove(tabPage5);
          tabControl1.Controls.Add(tabPage2);
          tabControl1.Controls.Add(tabPage3);
          tabControl1.Controls.Add(tabPage4);
          tabControl1.Controls.Add(tabPage5);
          // For the current input only the current decimal combo and the current scaling group are
          // live; the temperature combos are disabled and reset to their first entries.
          cbDecimalRT.Visible = false;
          labelDecimalRT.Visible = false;
          cbDecimalRT.Enabled = false;
          cbDecimalI.Enabled = true;
          labelDecimalI.Enabled = true;
          cbDecimalV.Enabled = false;
          labelDecimalV.Enabled = false;
          cbTemperature.Enabled = cbTempSensor.Enabled = false;
          txtCutoff.Enabled = true;
          txtAdjust.Enabled = false;
          grpVoltageScaling.Enabled = false;
          grpCurrentScaling.Enabled = true;
          cbTemperature.SelectedIndex = 0;
          cbTempSensor.SelectedIndex = 0;
          // Analog output defaults are written only when the output option is present, so a meter
          // without it keeps its "n/a" placeholders. Here the 4–20 mA input maps one to one onto
          // the 4–20 mA output.
          if (txtAnalogOutput.Text == "Installed")
          {
            txtAnalogOutDisplay1.Text = "4.00";
            txtAnalogOutOutput1.Text = "4.00";
            txtAnalogOutDisplay2.Text = "20.00";
            txtAnalogOutOutput2.Text = "20.00";
          }
          // Passes on to the current decimal handler, so the decimal setting is applied after the
          // controls above are in their new state.
          cbDecimalI_SelectedIndexChanged(sender, e);
          break;
        case 1:
          tabControl1.Controls.Remove(tabPage2);
          tabControl1.Controls.Remove(tabPage3);
          tabControl1.Controls.Remove(tabPage4);
          tabControl1.Controls.Remove(tabPage5);
          tabControl1.Controls.Add(tabPage2);
          tabControl1.Controls.Add(tabPage3);
          tabControl1.Controls.Add(tabPage4);
          tabControl1.Controls.Add(tabPage5);
          cbDecimalRT.Visible = false;
          labelDecimalRT.Visible = false;
          cbDecimalRT.Enabled = false;
          cbDecimalI.Enabled = false;
          labelDecimalI.Enabled = false;
          cbDecimalV.Enabled = true;
          labelDecimalV.Enabled = true;
          cbTemperature.Enabled = cbTempSensor.Enabled = false;
          txtCutoff.Enabled = true;
          txtAdjust.Enabled = false;
          grpVoltageScaling.Enabled = true;
          grpCurrentScaling.Enabled = false;
          cbTemperature.SelectedIndex = 0;
          cbTempSensor.SelectedIndex = 0;
          if (txtAnalogOutput.Text == "Installed")
          {
            // The voltage input maps a display range of 0 to 10 onto a 4 to 20 output.
            txtAnalogOutDisplay1.Text = "0.00";
            txtAnalogOutOutput1.Text = "4.00";
            txtAnalogOutDisplay2.Text = "10.00";
            txtAnalogOutOutput2.Text = "20.00";
          }
          // Same hand-off as the current case, this time to the voltage decimal handler.
          cbDecimalV_SelectedIndexChanged(sender, e);
          break;
        case 2:
          // Temperature inputs drop only tabPage2 and leave the other pages where they are.
          tabControl1.Controls.Remove(tabPage2);
          cbDecimalRT.Visible = true;
          labelDecimalRT.Visible = true;
          cbDecimalRT.Enabled = false;
          cbDecimalI.Enabled = false;
          labelDecimalI.Enabled = false;
          cbDecimalV.Enabled = false;
          labelDecimalV.Enabled = false;
          // The sensor list is refilled for each temperature input type, so a sensor index saved
          // for thermocouples means something else once RTD is chosen.
          cbTempSensor.Items.Clear();
          cbTempSensor.Items.Add("Type J");
          cbTempSensor.Items.Add("Type K");
          cbTempSensor.Items.Add("Type T");
          cbTempSensor.Items.Add("Type T (0.1°)");
          cbTempSensor.Items.Add("Type E");
          cbTemperature.SelectedItem = "Degrees F";
          cbTempSensor.SelectedItem = "Type J";
          cbTemperature.Enabled = true;
          cbTempSensor.Enabled = true;
          // Type J has just been selected at index 0, so this test is false right after the list
          // is filled, and the else branch sets cbDecimalRT to index 1.
          if (cbTempSensor.SelectedIndex == 3)
          {
            cbDecimalRT.SelectedIndex = 0;
          }
          else
          {
            cbDecimalRT.SelectedIndex = 1;
          }
          txtCutoff.Enabled = false;
          txtAdjust.Enabled = true;
          grpVoltageScaling.Enabled = false;
          grpCurrentScaling.Enabled = false;
          if (txtAnalogOutput.Text == "Installed")
          {
            // Temperature inputs map a display range of 0 to 1000 onto the 4 to 20 output. These
            // display values have no decimals, unlike the current and voltage defaults.
            txtAnalogOutDisplay1.Text = "0";
            txtAnalogOutOutput1.Text = "4.00";
            txtAnalogOutDisplay2.Text = "1000";
            txtAnalogOutOutput2.Text = "20.00";
          }
          // Both temperature cases finish through the RT decimal handler, because cbDecimalRT is
          // the decimal combo shown for them.
          cbDecimalRT_SelectedIndexChanged(sender, e);
          break;
        case 3:
          tabControl1.Controls.Remove(tabPage2);
          // A FirmwareVersion that does not parse as a number throws here, and the exception
          // reaches the caller.
          if (Convert.ToDouble(FirmwareVersion, CultureInfo.InvariantCulture) >= 3.3 && (ProductId == "SFT031" || ProductId == "SFT077"))
          {
            // The RTD decimal choice can be edited only when both conditions hold. For example,
            // firmware "3.3" on SFT031 enables it, while "3.25" on the same product leaves it
            // fixed at index 1.
            cbDecimalRT.Enabled = true;
          }
          else
          {
            cbDecimalRT.Enabled = false;
          }
          cbDecimalRT.SelectedIndex = 1;
          cbDecimalRT.Visible = true;
          labelDecimalRT.Visible = true;
          cbDecimalI.Enabled = false;
          labelDecimalI.Enabled = false;
          cbDecimalV.Enabled = false;
          labelDecimalV.Enabled = false;
          // The RTD list always starts on the 385 curve, and the 392 curve is the only other
          // choice.
          cbTempSensor.Items.Clear();
          cbTempSensor.Items.Add("100 Ohm Pt RTD (385)");
          cbTempSensor.Items.Add("100 Ohm Pt RTD (392)");
          cbTempSensor.SelectedItem = "100 Ohm Pt RTD (385)";
          cbTemperature.Enabled = true;
          cbTempSensor.Enabled = true;
          txtCutoff.Enabled = false;
          txtAdjust.Enabled = true;
          grpVoltageScaling.Enabled = false;
          grpCurrentScaling.Enabled = false;
          if (txtAnalogOutput.Text == "Installed")
          {
            txtAnalogOutDisplay1.Text = "0";
            txtAnalogOutOutput1.Text = "4.00";
            txtAnalogOutDisplay2.Text = "1000";
            txtAnalogOutOutput2.Text = "20.00";
          }
          cbDecimalRT_SelectedIndexChanged(sender, e);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Loads the defaults first so that every control holds a value whichever path follows. Then
    /// either a full meter read runs, or firmware detection, the password fetch and the saved
    /// settings run.
    /// </summary>
    private void frmMeterConfig_Load(object sender, EventArgs e)
    {
      Text = "MeterView Configuration - Meter #" + meterId.ToString("00");
      loadDefaults();
      try
      {
        if (MessageBox.Show("Would you like to read the meter settings now?", "MeterView 3.3", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
          // Calls the read-button handler directly with null arguments, so that handler must not
          // depend on sender or e.
          btnReadMeter_Click(null, null);
        }
        else
        {
          // The wait cursor covers the blocking meter calls. The catch below resets it too,
          // because a failure would otherwise leave it showing.
          Cursor.Current = Cursors.WaitCursor;
          FormParent.TelnodorComm.DetectFirmwareVersion(saved.settings.MeterAddress);
          string registerResponse = string.Empty;
          // The lockout password is fetched before the controls are filled, ahead of
          // SyncFormControlsToConfigSettings, which sets the locked or unlocked state at its end.
          GetLockoutPassword(saved.settings.MeterAddress, ref registerResponse);
          SyncFormControlsToConfigSettings(saved.config);
          toolStripStatusLabel1.Text = "Source of configuration: Saved settings";
          Cursor.Current = Cursors.Default;
        }
      }
      catch
      {
        Cursor.Current = Cursors.Default;
        if (MessageBox.Show("Meter not found.\r\nWould you like to continue with default settings?", "MeterView 3.3", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
          // The defaults are loaded again because the failed path may already have overwritten
          // some controls with saved or partly read values.
          loadDefaults();
        }
        else
        {
          // Declining closes the form with Cancel, so the caller can tell that no configuration
          // was shown.
          base.DialogResult = DialogResult.Cancel;
          Close();
        }
      }
    }

    /// <summary>
    /// Despite the name, this copies the form's controls into the given config. It is the reverse
    /// of SyncFormControlsToConfigSettings. A switch that meets an index it does not list, such as
    /// -1, leaves that config field unchanged, not cleared.
    /// </summary>
    public void SyncConfigSettingsToFormControls(Config config)
    {
      try
      {
        switch (cbInputType.SelectedIndex)
        {
          case 0:
            config.InputType = "4 to 20 mA";
            break;
          case 1:
            config.InputType = "0 to 10 V";
            break;
          // The sensor is written only for the thermocouple and RTD inputs, so for current or
          // voltage the config keeps whatever TemperatureSensor it already had.
          case 2:
            config.InputType = "Thermocouple";
            switch (cbTempSensor.SelectedIndex)
            {
              case 0:
                config.TemperatureSensor = "Type J";
                break;
              case 1:
                config.TemperatureSensor = "Type K";
                break;
              case 2:
                config.TemperatureSensor = "Type T";
                break;
              case 3:
                config.TemperatureSensor = "Type T (0.1°)";
                break;
              case 4:
                config.TemperatureSensor = "Type E";
                break;
            }
            break;
          case 3:
            config.InputType = "RTD";
            switch (cbTempSensor.SelectedIndex)
            {
              case 0:
                config.TemperatureSensor = "100 Ohm Pt RTD (385)";
                break;
              case 1:
                config.TemperatureSensor = "100 Ohm Pt RTD (392)";
                break;
            }
            break;
        }
        switch (cbTemperature.SelectedIndex)
        {
          case 0:
            config.TemperatureUnit = "Degrees F";
            break;
          case 1:
            config.TemperatureUnit = "Degrees C";
            break;
        }
        // The display decimal text comes from displayDP, not from any combo, so it reflects the
        // value last loaded into displayDP. For example, displayDP 1 becomes "1 Decimal".
        switch (displayDP)
        {
          case 3:
            config.DecimalPoint = "3 Decimal";
            break;
          case 2:
            config.DecimalPoint = "2 Decimal";
            break;
          case 1:
            config.DecimalPoint = "1 Decimal";
            break;
          case 0:
            config.DecimalPoint = "None";
            break;
        }
        // SelectedItem is null when nothing is selected, and ToString then throws. The catch below
        // rethrows that exception.
        config.DecimalPointI = cbDecimalI.SelectedItem.ToString();
        config.DecimalPointV = cbDecimalV.SelectedItem.ToString();
        config.CurrentInput1 = txtScalingCurrentInput1.Text;
        config.CurrentDisplay1 = txtScalingCurrentDisplay1.Text;
        config.CurrentInput2 = txtScalingCurrentInput2.Text;
        config.CurrentDisplay2 = txtScalingCurrentDisplay2.Text;
        config.VoltageInput1 = txtScalingVoltageInput1.Text;
        config.VoltageDisplay1 = txtScalingVoltageDisplay1.Text;
        config.VoltageInput2 = txtScalingVoltageInput2.Text;
        config.VoltageDisplay2 = txtScalingVoltageDisplay2.Text;
        // Boolean options are stored as "True" or "False" from bool.ToString. The reading side
        // accepts either in any case.
        config.Relay1FailSafe = cbFailSafe1.Checked.ToString();
        switch (cbRA1Mode.SelectedIndex)
        {
          case 0:
            config.Relay1Mode = "Automatic Reset";
            break;
          case 1:
            config.Relay1Mode = "Automatic and Manual Reset";
            break;
          case 2:
            config.Relay1Mode = "Latched Operation";
            break;
          case 3:
            config.Relay1Mode = "Latched Operation with Clear";
            break;
          case 4:
            config.Relay1Mode = "Alternating Operation";
            break;
          case 5:
            config.Relay1Mode = "Relay Off (Disabled)";
            break;
        }
        config.Relay1SetPoint = txtRA1SetPoint.Text;
        config.Relay1ResetPoint = txtRA1Reset.Text;
        config.Relay1OnDelay = txtRA1Delay.Text;
        config.Relay1OffDelay = txtRA1OffDelay.Text;
        config.Relay2FailSafe = cbFailSafe2.Checked.ToString();
        switch (cbRA2Mode.SelectedIndex)
        {
          case 0:
            config.Relay2Mode = "Automatic Reset";
            break;
          case 1:
            config.Relay2Mode = "Automatic and Manual Reset";
            break;
          case 2:
            config.Relay2Mode = "Latched Operation";
            break;
          case 3:
            config.Relay2Mode = "Latched Operation with Clear";
            break;
          case 4:
            config.Relay2Mode = "Alternating Operation";
            break;
          case 5:
            config.Relay2Mode = "Relay Off (Disabled)";
            break;
        }
        config.Relay2SetPoint = txtRA2SetPoint.Text;
        config.Relay2ResetPoint = txtRA2Reset.Text;
        config.Relay2OnDelay = txtRA2Delay.Text;
        config.Relay2OffDelay = txtRA2OffDelay.Text;
        config.Adjust = txtAdjust.Text;
        config.Filter = txtFilter.Text;
        config.Bypass = txtBypass.Text;
        config.TransmitDelay = txtTransDelay.Text;
        config.RS422 = cbRS422.Checked.ToString();
        config.Cutoff = txtCutoff.Text;
        // Dimming is stored as a 1-based level, so index 0 becomes "1" and index 7 becomes "8".
        // SyncFormControlsToConfigSettings subtracts one to get back to the index.
        switch (cbIntensity.SelectedIndex)
        {
          case 0:
            config.DisplayDimming = "1";
            break;
          case 1:
            config.DisplayDimming = "2";
            break;
          case 2:
            config.DisplayDimming = "3";
            break;
          case 3:
            config.DisplayDimming = "4";
            break;
          case 4:
            config.DisplayDimming = "5";
            break;
          case 5:
            config.DisplayDimming = "6";
            break;
          case 6:
            config.DisplayDimming = "7";
            break;
          case 7:
            config.DisplayDimming = "8";
            break;
        }
        switch (cbFunctionType.SelectedIndex)
        {
          case 0:
            config.FunctionType = "Linear";
            break;
          case 1:
            config.FunctionType = "Square Root";
            break;
        }
        // Any label text other than "Not installed" is stored as "Installed".
        if (txtAnalogOutput.Text == "Not installed")
        {
          config.OutputOption = "Not installed";
        }
        else
        {
          config.OutputOption = "Installed";
        }
        config.AnalogOutOutput1 = txtAnalogOutOutput1.Text;
        config.AnalogOutDisplay1 = txtAnalogOutDisplay1.Text;
        config.AnalogOutOutput2 = txtAnalogOutOutput2.Text;
        config.AnalogOutDisplay2 = txtAnalogOutDisplay2.Text;
        config.AnalogOutSensorBreak = txtSensorBreak.Text;
        // Locked is not taken from any control. It is always copied from the saved config, so this
        // round trip never changes the lock state.
        config.Locked = saved.config.Locked;
      }
      catch (Exception e)
      {
        string.Concat("Exception caught in SyncConfigSettingsToFormControls: ", e.InnerException);
        // The bare throw rethrows the original exception with its stack trace, so the caller sees
        // where the failure happened.
        throw;
      }
    }

    /// <summary>
    /// Rounds a numeric string to a number of decimals chosen by where its first "." is. With the
    /// point at index 0 or 1 it keeps 3 decimals ("1.23456" gives 1.235), at index 2 it keeps 2
    /// ("12.345" gives 12.35), at index 3 it keeps 1 ("123.45" gives 123.5), and further right it
    /// keeps 0 ("1234.5" gives 1235).
    /// </summary>
    public void FormatDisplayValue(string value, out string formattedValue)
    {
      if (value.Contains("."))
      {
        if (value.IndexOf(".") <= 1)
        {
          // AwayFromZero makes exact halves round outward. A leading minus sign also counts as a
          // character, so "-1.2345" has its point at index 2 and keeps 2 decimals, giving -1.23.
          formattedValue = Decimal.Round(Convert.ToDecimal(value), 3, MidpointRounding.AwayFromZero).ToString();
        }
        else if (value.IndexOf(".") == 2)
        {
          formattedValue = Decimal.Round(Convert.ToDecimal(value), 2, MidpointRounding.AwayFromZero).ToString();
        }
        else if (value.IndexOf(".") == 3)
        {
          formattedValue = Decimal.Round(Convert.ToDecimal(value), 1, MidpointRounding.AwayFromZero).ToString();
        }
        else
        {
          formattedValue = Decimal.Round(Convert.ToDecimal(value), 0, MidpointRounding.AwayFromZero).ToString();
        }
      }
      else
      {
        // Text without a point must be a whole number. Text such as "12e3" or "" makes
        // Convert.ToInt32 throw to the caller.
        formattedValue = $"{Convert.ToInt32(value):0}";
      }
    }

    /// <summary>
    /// Sets the allowed-range hints on the entry fields. Fields shown in display units build their
    /// limits from the raw -1999 and 9999 through MVHelper.MoveDecimalPoint with displayDP, so this
    /// must run again whenever displayDP changes. Fields in fixed units such as mA, volts or
    /// seconds use literal ranges.
    /// </summary>
    public void UpdateToolTips()
    {
      toolTip1.SetToolTip(txtCutoff, "Allowed values: 0 to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtAdjust, "Allowed values: -19.9 to 19.9");
      toolTip1.SetToolTip(txtAnalogOutDisplay1, "Allowed values: " + MVHelper.MoveDecimalPoint("-1999", displayDP) + " to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtAnalogOutDisplay2, "Allowed values: " + MVHelper.MoveDecimalPoint("-1999", displayDP) + " to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtAnalogOutOutput1, "Allowed values: 0.00 to 23.99");
      toolTip1.SetToolTip(txtAnalogOutOutput2, "Allowed values: 0.00 to 23.99");
      toolTip1.SetToolTip(txtBypass, "Allowed values: 0.2 to 99.9");
      toolTip1.SetToolTip(txtFilter, "Allowed values: 0, 2 to 199");
      toolTip1.SetToolTip(txtRA1Reset, "Allowed values: " + MVHelper.MoveDecimalPoint("-1999", displayDP) + " to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtRA1SetPoint, "Allowed values: " + MVHelper.MoveDecimalPoint("-1999", displayDP) + " to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtRA2Reset, "Allowed values: " + MVHelper.MoveDecimalPoint("-1999", displayDP) + " to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtRA2SetPoint, "Allowed values: " + MVHelper.MoveDecimalPoint("-1999", displayDP) + " to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtRA1Delay, "Allowed values: 0 to 199");
      toolTip1.SetToolTip(txtRA1OffDelay, "Allowed values: 0 to 199");
      toolTip1.SetToolTip(txtRA2Delay, "Allowed values: 0 to 199");
      toolTip1.SetToolTip(txtRA2OffDelay, "Allowed values: 0 to 199");
      toolTip1.SetToolTip(txtScalingCurrentDisplay1, "Allowed values: " + MVHelper.MoveDecimalPoint("-1999", displayDP) + " to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtScalingCurrentDisplay2, "Allowed values: " + MVHelper.MoveDecimalPoint("-1999", displayDP) + " to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtScalingCurrentInput1, "Allowed values: 00.00 to 20.00");
      toolTip1.SetToolTip(txtScalingCurrentInput2, "Allowed values: 00.00 to 20.00");
      toolTip1.SetToolTip(txtScalingVoltageDisplay1, "Allowed values: " + MVHelper.MoveDecimalPoint("-1999", displayDP) + " to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtScalingVoltageDisplay2, "Allowed values: " + MVHelper.MoveDecimalPoint("-1999", displayDP) + " to " + MVHelper.MoveDecimalPoint("9999", displayDP));
      toolTip1.SetToolTip(txtScalingVoltageInput1, "Allowed values: -10.00 to 10.00");
      toolTip1.SetToolTip(txtScalingVoltageInput2, "Allowed values: -10.00 to 10.00");
      toolTip1.SetToolTip(txtSensorBreak, "Allowed values: 0.00 to 23.99");
      toolTip1.SetToolTip(txtTransDelay, "Allowed values: 0 to 199");
    }

    /// <summary>
    /// Loads a config into the controls. The input type is set before the sensor because, when
    /// cbInputType_SelectedIndexChanged is wired to that combo, it refills the sensor list and
    /// writes defaults, and the sensor name can only be found once the matching list exists.
    /// </summary>
    public void SyncFormControlsToConfigSettings(Config config)
    {
      txtProductId.Text = ProductId;
      txtFirmwareRev.Text = FirmwareVersion;
      cbInputType.SelectedItem = config.InputType;
      cbTemperature.SelectedItem = config.TemperatureUnit;
      // Any unit text other than "Degrees F" selects index 1. A null TemperatureUnit throws here.
      if (config.TemperatureUnit.Equals("Degrees F"))
      {
        cbTemperature.SelectedIndex = 0;
      }
      else
      {
        cbTemperature.SelectedIndex = 1;
      }
      cbTempSensor.SelectedItem = config.TemperatureSensor;
      cbDecimalI.SelectedItem = config.DecimalPointI;
      cbDecimalV.SelectedItem = config.DecimalPointV;
      // Only the temperature inputs (index 2 and up) take their decimal setting from
      // config.DecimalPoint into cbDecimalRT.
      if (cbInputType.SelectedIndex >= 2)
      {
        cbDecimalRT.SelectedItem = config.DecimalPoint;
      }
      else
      {
        cbDecimalRT.SelectedItem = 1;
      }
      // "1 Decimal" maps to 1, "3 Decimal" to 3 and "None" to 0. Anything else, "2 Decimal"
      // included, gives 2. A null DecimalPoint throws.
      if (config.DecimalPoint.Equals("1 Decimal"))
      {
        displayDP = 1;
      }
      else if (config.DecimalPoint.Equals("3 Decimal"))
      {
        displayDP = 3;
      }
      else if (config.DecimalPoint.Equals("None"))
      {
        displayDP = 0;
      }
      else
      {
        displayDP = 2;
      }
      txtScalingCurrentInput1.Text = config.CurrentInput1;
      txtScalingCurrentInput2.Text = config.CurrentInput2;
      txtScalingVoltageInput1.Text = config.VoltageInput1;
      txtScalingVoltageInput2.Text = config.VoltageInput2;
      txtScalingCurrentDisplay1.Text = config.CurrentDisplay1;
      txtScalingCurrentDisplay2.Text = config.CurrentDisplay2;
      txtScalingVoltageDisplay1.Text = config.VoltageDisplay1;
      txtScalingVoltageDisplay2.Text = config.VoltageDisplay2;
      // The static string.Equals treats null as a non-match, so a missing value leaves the box
      // unchecked. "true" and "TRUE" both check it.
      if (string.Equals(config.Relay1FailSafe, "True", StringComparison.CurrentCultureIgnoreCase))
      {
        cbFailSafe1.Checked = true;
      }
      else
      {
        cbFailSafe1.Checked = false;
      }
      cbRA1Mode.SelectedItem = config.Relay1Mode;
      txtRA1SetPoint.Text = config.Relay1SetPoint;
      txtRA1Reset.Text = config.Relay1ResetPoint;
      txtRA1Delay.Text = config.Relay1OnDelay;
      txtRA1OffDelay.Text = config.Relay1OffDelay;
      if (string.Equals(config.Relay2FailSafe, "True", StringComparison.CurrentCultureIgnoreCase))
      {
        cbFailSafe2.Checked = true;
      }
      else
      {
        cbFailSafe2.Checked = false;
      }
      cbRA2Mode.SelectedItem = config.Relay2Mode;
      txtRA2SetPoint.Text = config.Relay2SetPoint;
      txtRA2Reset.Text = config.Relay2ResetPoint;
      txtRA2Delay.Text = config.Relay2OnDelay;
      txtRA2OffDelay.Text = config.Relay2OffDelay;
      txtAdjust.Text = $"{config.Adjust:0.0}";
      txtFilter.Text = config.Filter;
      txtBypass.Text = $"{config.Bypass:0.0}";
      txtTransDelay.Text = config.TransmitDelay;
      if (string.Equals(config.RS422, "True", StringComparison.CurrentCultureIgnoreCase))
      {
        cbRS422.Checked = true;
      }
      else
      {
        cbRS422.Checked = false;
      }
      // RS-422 stays visible on firmware below 3.3, or whenever the saved config already has it
      // on. For example, version "3.4" with it off hides the box.
      if (cbRS422.Checked || Convert.ToDouble(FirmwareVersion, CultureInfo.InvariantCulture) < 3.3)
      {
        cbRS422.Visible = true;
      }
      else
      {
        cbRS422.Visible = false;
      }
      // Cutoff exists only from firmware 2.5 on. The comparison uses InvariantCulture, so "2.5"
      // parses the same in every locale.
      if (Convert.ToSingle(FirmwareVersion, CultureInfo.InvariantCulture) >= 2.5)
      {
        txtCutoff.Text = config.Cutoff;
      }
      else
      {
        txtCutoff.Enabled = false;
        txtCutoff.Text = "n\a";
      }
      // Old firmware forces dimming level "2" into the passed config itself, so the caller's
      // object changes too, not just the display.
      if (Convert.ToSingle(FirmwareVersion, CultureInfo.InvariantCulture) < 2.5)
      {
        config.DisplayDimming = "2";
      }
      // The stored level is 1-based, so "2" selects index 1. Text that is not a number throws
      // FormatException.
      cbIntensity.SelectedIndex = Convert.ToInt32(config.DisplayDimming) - 1;
      // Any function text other than "Linear" selects index 1.
      if (config.FunctionType.Equals("Linear"))
      {
        cbFunctionType.SelectedIndex = 0;
      }
      else
      {
        cbFunctionType.SelectedIndex = 1;
      }
      txtAnalogOutput.Text = config.OutputOption;
      // With the output installed, the mA values are rounded to 2 decimals with Decimal.Round's
      // default to-even rule, so "4.005" shows 4.00 and "4.015" shows 4.02. The display values are
      // copied unchanged.
      if (txtAnalogOutput.Text == "Installed")
      {
        txtAnalogOutOutput1.Enabled = true;
        txtAnalogOutOutput2.Enabled = true;
        txtAnalogOutDisplay1.Enabled = true;
        txtAnalogOutDisplay2.Enabled = true;
        txtSensorBreak.Enabled = true;
        txtAnalogOutOutput1.Text = Decimal.Round(Convert.ToDecimal(config.AnalogOutOutput1), 2).ToString();
        txtAnalogOutOutput2.Text = Decimal.Round(Convert.ToDecimal(config.AnalogOutOutput2), 2).ToString();
        txtSensorBreak.Text = Decimal.Round(Convert.ToDecimal(config.AnalogOutSensorBreak), 2).ToString();
        txtAnalogOutDisplay1.Text = config.AnalogOutDisplay1;
        txtAnalogOutDisplay2.Text = config.AnalogOutDisplay2;
      }
      else
      {
        txtAnalogOutOutput1.Text = "n/a";
        txtAnalogOutOutput2.Text = "n/a";
        txtAnalogOutDisplay1.Text = "n/a";
        txtAnalogOutDisplay2.Text = "n/a";
        txtSensorBreak.Text = "n/a";
        txtAnalogOutOutput1.Enabled = false;
        txtAnalogOutOutput2.Enabled = false;
        txtAnalogOutDisplay1.Enabled = false;
        txtAnalogOutDisplay2.Enabled = false;
        txtSensorBreak.Enabled = false;
      }
      // This runs after the output branch above and overrides it. Firmware below 2.5 always shows
      // the output as not installed, with every output field and the cutoff disabled, whatever the
      // config says.
      if (!(Convert.ToSingle(FirmwareVersion, CultureInfo.InvariantCulture) >= 2.5))
      {
        txtAnalogOutput.Text = "Not installed";
        txtAnalogOutOutput1.Text = "n/a";
        txtAnalogOutDisplay1.Text = "n/a";
        txtAnalogOutOutput2.Text = "n/a";
        txtAnalogOutDisplay2.Text = "n/a";
        txtSensorBreak.Text = "n/a";
        txtCutoff.Text = "n/a";
        txtAnalogOutOutput1.Enabled = false;
        txtAnalogOutDisplay1.Enabled = false;
        txtAnalogOutOutput2.Enabled = false;
        txtAnalogOutDisplay2.Enabled = false;
        txtSensorBreak.Enabled = false;
        txtCutoff.Enabled = false;
      }
      // Any text other than "True" in any case, null included, leaves the form unlocked.
      if (string.Equals(config.Locked, "True", StringComparison.CurrentCultureIgnoreCase))
      {
        SetLocked();
      }
      else
      {
        SetUnlocked();
      }
      // Runs last so the tooltip ranges use the displayDP that was just derived from
      // config.DecimalPoint.
      UpdateToolTips();
    }
  }
}
