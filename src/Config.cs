/*
 * Holds one meter's configuration as text properties, each with a default set in the constructor,
 * and moves it between memory, JSON files and a printable HTML report. LoadFile and SaveFile read
 * and write the JSON form with the data-contract serializer. They tell the user about expected
 * outcomes through message boxes and pass unexpected errors to the caller as ApplicationException.
 * PrintSettingsToFile combines the properties with application settings, such as build and
 * firmware version, to lay out a two-column HTML page. Equals_Needed compares two instances
 * property by property, and GetHashCode mixes two of the properties.
 */
using StringExtensions;
using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.UI;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Only members marked DataMember take part in JSON load and save, so a property added without
    /// the attribute would be neither written to nor read from a file.
    /// </summary>
    [DataContract]
    public class Config
    {
        [DataMember]
        public string Adjust { get; set; }
        [DataMember]
        public string AnalogOutDisplay1 { get; set; }
        [DataMember]
        public string AnalogOutDisplay2 { get; set; }
        [DataMember]
        public string AnalogOutOutput1 { get; set; }
        [DataMember]
        public string AnalogOutOutput2 { get; set; }
        [DataMember]
        public string AnalogOutSensorBreak { get; set; }
        [DataMember]
        public string Bypass { get; set; }
        [DataMember]
        public string CurrentDisplay1 { get; set; }
        [DataMember]
        public string CurrentDisplay2 { get; set; }
        [DataMember]
        public string CurrentInput1 { get; set; }
        [DataMember]
        public string CurrentInput2 { get; set; }
        [DataMember]
        public string Cutoff { get; set; }
        [DataMember]
        public string DecimalPoint { get; set; }
        [DataMember]
        public string DecimalPointI { get; set; }
        [DataMember]
        public string DecimalPointV { get; set; }
        [DataMember]
        public string DisplayDimming { get; set; }
        [DataMember]
        public string Filter { get; set; }
        [DataMember]
        public string FunctionType { get; set; }
        [DataMember]
        public string InputType { get; set; }
        [DataMember]
        public string Locked { get; set; }
        [DataMember]
        public string OutputOption { get; set; }
        [DataMember]
        public string Relay1FailSafe { get; set; }
        [DataMember]
        public string Relay1Mode { get; set; }
        [DataMember]
        public string Relay1OffDelay { get; set; }
        [DataMember]
        public string Relay1OnDelay { get; set; }
        [DataMember]
        public string Relay1ResetPoint { get; set; }
        [DataMember]
        public string Relay1SetPoint { get; set; }
        [DataMember]
        public string Relay2FailSafe { get; set; }
        [DataMember]
        public string Relay2Mode { get; set; }
        [DataMember]
        public string Relay2OffDelay { get; set; }
        [DataMember]
        public string Relay2OnDelay { get; set; }
        [DataMember]
        public string Relay2ResetPoint { get; set; }
        [DataMember]
        public string Relay2SetPoint { get; set; }
        [DataMember]
        public string RS422 { get; set; }
        [DataMember]
        public string TemperatureSensor { get; set; }
        [DataMember]
        public string TemperatureUnit { get; set; }
        [DataMember]
        public string TransmitDelay { get; set; }
        [DataMember]
        public string VoltageDisplay1 { get; set; }
        [DataMember]
        public string VoltageDisplay2 { get; set; }
        [DataMember]
        public string VoltageOutput1 { get; set; }
        [DataMember]
        public string VoltageOutput2 { get; set; }
        [DataMember]
        public string VoltageInput1 { get; set; }
        [DataMember]
        public string VoltageInput2 { get; set; }

        /// <summary>
        /// The deserializer skips this constructor, so a field missing from a loaded JSON file
        /// stays null. PrintSettingsToFile prints such a field empty, and a null fail-safe as Off.
        /// </summary>
        public Config()
        {
            // Every value is stored as display text rather than as a number or flag. Booleans are
            // the strings "True" and "False", and choices are the words shown to the user, so the
            // other methods compare and print them as text.
            Adjust = "0.0";
            AnalogOutDisplay1 = "0.00";
            AnalogOutDisplay2 = "99.99";
            AnalogOutOutput1 = "4.00";
            AnalogOutOutput2 = "20.00";
            AnalogOutSensorBreak = "3.00";
            Bypass = "0.2";
            CurrentDisplay1 = "4.00";
            CurrentDisplay2 = "20.00";
            CurrentInput1 = "4.00";
            CurrentInput2 = "20.00";
            Cutoff = "0.00";
            DecimalPoint = "2 Decimal";
            DecimalPointI = "2 Decimal";
            DecimalPointV = "2 Decimal";
            DisplayDimming = "8";
            Filter = "10";
            FunctionType = "Linear";
            InputType = "4 to 20 mA";
            Locked = "False";
            OutputOption = "Installed";
            Relay1FailSafe = "False";
            Relay1Mode = "Automatic Reset";
            // The default set point, 7.00, lies above the reset point, 6.00. Relay 2 repeats the
            // same pattern with 10.00 and 9.00.
            Relay1SetPoint = "7.00";
            Relay1OnDelay = "0";
            Relay1ResetPoint = "6.00";
            Relay1OffDelay = "0";
            Relay2FailSafe = "False";
            Relay2Mode = "Automatic Reset";
            Relay2SetPoint = "10.00";
            Relay2OnDelay = "0";
            Relay2ResetPoint = "9.00";
            Relay2OffDelay = "0";
            RS422 = "False";
            TemperatureUnit = "Degrees F";
            TemperatureSensor = "Type J";
            TransmitDelay = "10";
            VoltageDisplay1 = "0.00";
            VoltageInput1 = "0.00";
            VoltageDisplay2 = "10.00";
            VoltageInput2 = "10.00";
            VoltageOutput1 = "0.00";
            VoltageOutput2 = "0.00";
        }

        /// <summary>
        /// Returns true when each property listed below is equal in both objects under the string
        /// == operator. That comparison is ordinal and case-sensitive, so "true" and "True" differ,
        /// while two nulls count as equal.
        /// </summary>
        public bool Equals_Needed(Config c)
        {
            // A null argument yields false instead of a NullReferenceException from the first
            // property access.
            if (c == null)
            {
                return false;
            }

            if (this.Adjust == c.Adjust
                && this.AnalogOutDisplay1 == c.AnalogOutDisplay1
                && this.AnalogOutDisplay2 == c.AnalogOutDisplay2
                && this.AnalogOutOutput1 == c.AnalogOutOutput1
                && this.AnalogOutOutput2 == c.AnalogOutOutput2
                && this.AnalogOutSensorBreak == c.AnalogOutSensorBreak
                && this.Bypass == c.Bypass
                && this.CurrentDisplay1 == c.CurrentDisplay1
                && this.CurrentDisplay2 == c.CurrentDisplay2
                && this.CurrentInput1 == c.CurrentInput1
                && this.CurrentInput2 == c.CurrentInput2
                && this.Cutoff == c.Cutoff
                && this.DecimalPoint == c.DecimalPoint
                && this.DecimalPointI == c.DecimalPointI
                && this.DecimalPointV == c.DecimalPointV
                && this.DisplayDimming == c.DisplayDimming
                && this.Filter == c.Filter
                && this.FunctionType == c.FunctionType
                && this.Locked == c.Locked
                && this.OutputOption == c.OutputOption
                && this.Relay1FailSafe == c.Relay1FailSafe
                && this.Relay1Mode == c.Relay1Mode
                && this.Relay1OffDelay == c.Relay1OffDelay
                && this.Relay1OnDelay == c.Relay1OnDelay
                && this.Relay1ResetPoint == c.Relay1ResetPoint
                && this.Relay1SetPoint == c.Relay1SetPoint
                && this.Relay2FailSafe == c.Relay2FailSafe
                && this.Relay2Mode == c.Relay2Mode
                && this.Relay2OffDelay == c.Relay2OffDelay
                && this.Relay2OnDelay == c.Relay2OnDelay
                && this.Relay2ResetPoint == c.Relay2ResetPoint
                && this.Relay2SetPoint == c.Relay2SetPoint
                && this.RS422 == c.RS422
                && this.TemperatureSensor == c.TemperatureSensor
                && this.TemperatureUnit == c.TemperatureUnit
                && this.TransmitDelay == c.TransmitDelay
                && this.VoltageDisplay1 == c.VoltageDisplay1
                && this.VoltageDisplay2 == c.VoltageDisplay2
                && this.VoltageInput1 == c.VoltageInput1
                && this.VoltageInput2 == c.VoltageInput2
                && this.VoltageOutput1 == c.VoltageOutput1
                && this.VoltageOutput2 == c.VoltageOutput2)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Prints the configuration to an html file.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="meterId"></param>
        /// <param name="address"></param>
        public void PrintSettingsToFile(string filename, int meterId, string address)
        {
            // Passing a path to StreamWriter creates the file or overwrites an existing one. The
            // using block disposes the HtmlTextWriter together with the stream it wraps.
            using (HtmlTextWriter writer = new HtmlTextWriter(new StreamWriter(filename)))
            {
                writer.WriteLine("<!DOCTYPE html><html><body>");
                writer.WriteLine("<table width=\"100%\" border=\"0px\">");
                // The format overload fills {0} and {1} with the build version and build number
                // from application settings.
                writer.WriteLine("<tr><td align=\"left\">Printed by MeterView {0} - Build {1}</td>",
                                 MeterView.Properties.Settings.Default.BuildVersion,
                                 MeterView.Properties.Settings.Default.BuildNumber);
                // Now is read once, so the printed date and time come from the same moment.
                DateTime dt = DateTime.Now;
                writer.WriteLine("<td align=\"right\">Printed on {0} {1}</td></tr>", dt.ToShortDateString(), dt.ToShortTimeString());
                // The "00" format pads the meter id to two digits: 7 prints as "07", while 12 and
                // 123 print unchanged.
                string sTitle = string.Format("<tr><td colspan=2><h1><center>" + MeterView.Properties.Settings.Default.CompanyModelName + " Configuration File - Meter #{0}</center></h1></td></tr>", meterId.ToString("00"));
                writer.WriteLine(sTitle);
                // This left cell holds the input, function, scaling, relay and response sections.
                // The right cell opened further down holds firmware, address and analog-output
                // sections.
                writer.WriteLine("<td width=\"50%\">");
                writer.WriteLine("<ul style=\"list-style:none\"><h3>Input Configuration</h3>");
                writer.Write("<li>Input selected: ");
                writer.WriteLine(this.InputType);
                writer.WriteLine("</li>");
                writer.Write("<li>Decimal point: ");
                writer.WriteLine(this.DecimalPoint);
                writer.WriteLine("</li>");
                writer.Write("<li>Temperature units: ");
                writer.WriteLine(this.TemperatureUnit);
                writer.WriteLine("</li>");
                writer.Write("<li>Temperature sensor: ");
                // A null sensor prints as empty text instead of throwing. Every degree sign is
                // removed, so a sensor value of the form "100°" would print as "100".
                string sSensor = (this.TemperatureSensor ?? "").Replace("°", "");
                writer.WriteLine(sSensor);
                writer.WriteLine("</li>");
                writer.WriteLine("</ul>");

                writer.WriteLine("<ul style=\"list-style:none;\">");
                writer.WriteLine("<li>");
                writer.WriteLine("<h3>Function Type</h3>");
                writer.Write("Function type: ");
                // Only the exact, case-sensitive text "Linear" prints as Linear. Any other value,
                // including null or "linear", prints as Square Root.
                if (this.FunctionType == "Linear") writer.WriteLine("Linear");
                else writer.WriteLine("Square Root");
                writer.WriteLine("</li>");
                writer.WriteLine("</ul>");

                writer.WriteLine("<ul style=\"list-style:none;\">");
                writer.WriteLine("<h3>Current Scaling (4-20 mA)</h3>");
                writer.Write("<li>Input 1: ");
                // Scaling values are written as stored, with no number formatting, so the report
                // shows whatever text the configuration holds.
                writer.Write(this.CurrentInput1);
                writer.WriteLine("</li>");
                writer.Write("<li>Display 1: ");
                writer.Write(this.CurrentDisplay1);
                writer.WriteLine("</li>");
                writer.Write("<li>Input 2: ");
                writer.Write(this.CurrentInput2);
                writer.WriteLine("</li>");
                writer.Write("<li>Display 2: ");
                writer.Write(this.CurrentDisplay2);
                writer.WriteLine("</li>");
                writer.WriteLine("</ul>");
                writer.WriteLine("<ul style=\"list-style:none\">");
                writer.WriteLine("<h3>Voltage Scaling (0-10 V)</h3>");
                writer.Write("<li>Input 1: ");
                writer.Write(this.VoltageInput1);
                writer.WriteLine("</li>");
                writer.Write("<li>Display 1: ");
                writer.Write(this.VoltageDisplay1);
                writer.WriteLine("</li>");
                writer.Write("<li>Input 2: ");
                writer.Write(this.VoltageInput2);
                writer.WriteLine("</li>");
                writer.Write("<li>Display 2: ");
                writer.Write(this.VoltageDisplay2);
                writer.WriteLine("</li>");
                writer.WriteLine("</ul>");

                writer.WriteLine("<ul style=\"list-style:none\">");
                writer.WriteLine("<h3>Relay/Alarm 1 Settings</h3>");
                writer.Write("<li>Action : ");
                writer.Write(this.Relay1Mode);
                writer.WriteLine("</li>");
                writer.Write("<li>Fail-safe : ");
                // This comparison ignores case, so "true" and "TRUE" both print On, and null or
                // "False" print Off.
                if ("True".Equals(this.Relay1FailSafe, StringComparison.CurrentCultureIgnoreCase)) writer.Write("On");
                else writer.Write("Off");
                writer.WriteLine("</li>");
                writer.Write("<li>Set point : ");
                writer.Write(this.Relay1SetPoint);
                writer.WriteLine("</li>");
                writer.Write("<li>On Delay : ");
                writer.Write(this.Relay1OnDelay);
                writer.WriteLine("</li>");
                writer.Write("<li>Reset point : ");
                writer.Write(this.Relay1ResetPoint);
                writer.WriteLine("</li>");
                writer.Write("<li>Off Delay : ");
                writer.Write(this.Relay1OffDelay);
                writer.WriteLine("</li>");
                writer.WriteLine("</ul>");

                writer.WriteLine("<ul style=\"list-style:none\">");
                writer.WriteLine("<h3>Relay/Alarm 2 Settings</h3>");
                writer.Write("<li>Action : ");
                writer.Write(this.Relay2Mode);
                writer.WriteLine("</li>");
                writer.Write("<li>Fail-safe : ");
                // Relay 2 uses the same case-insensitive test as relay 1.
                if ("True".Equals(this.Relay2FailSafe, StringComparison.CurrentCultureIgnoreCase)) writer.Write("On");
                else writer.Write("Off");
                writer.WriteLine("</li>");
                writer.Write("<li>Set point : ");
                writer.Write(this.Relay2SetPoint);
                writer.WriteLine("</li>");
                writer.Write("<li>On Delay : ");
                writer.Write(this.Relay2OnDelay);
                writer.WriteLine("</li>");
                writer.Write("<li>Reset point : ");
                writer.Write(this.Relay2ResetPoint);
                writer.WriteLine("</li>");
                writer.Write("<li>Off Delay : ");
                writer.Write(this.Relay2OffDelay);
                writer.WriteLine("</li>");
                writer.WriteLine("</ul>");

                writer.WriteLine("<ul style=\"list-style:none\">");
                writer.WriteLine("<h3>Delay Response Variables</h3>");
                writer.Write("<li>Adjustment: ");
                // The response values are written unchanged, so a property left null after loading
                // prints as an empty item.
                writer.Write(this.Adjust);
                writer.WriteLine("</li>");
                writer.Write("<li>Filter: ");
                writer.Write(this.Filter);
                writer.WriteLine("</li>");
                writer.Write("<li>Bypass: ");
                writer.Write(this.Bypass);
                writer.WriteLine("</li>");
                writer.Write("<li>Transmit Delay: ");
                writer.Write(this.TransmitDelay);
                writer.WriteLine("</li>");
                writer.Write("<li>Cutoff: ");
                writer.Write(this.Cutoff);
                writer.WriteLine("</li></ul></td>");

               
                writer.WriteLine("<td valign=\"top\" width=\"50%\">");
                writer.WriteLine("<ul style=\"list-style:none\">");
                writer.WriteLine("<h3>Miscellaneous</h3>");
                writer.Write("<li>Firmware: ");
                writer.Write(MeterView.Properties.Settings.Default.FirmwareSFT);
                writer.WriteLine("</li>");
                writer.Write("<li>Firmware Version: ");
                writer.Write(MeterView.Properties.Settings.Default.FirmwareVersion);
                writer.WriteLine("</li>");
                writer.Write("<li>Password: ");
                // The report never prints a stored password: it prints a fixed mask when locked
                // and 0000 otherwise. This test is case-sensitive, unlike the fail-safe test, so
                // only "True" counts as locked and "true" prints 0000.
                if (this.Locked == "True") writer.Write("xxxx"); else writer.Write("0000");
                writer.WriteLine("</li>");
                writer.Write("<li>Meter address: ");
                // The address comes from the caller's argument, not from a property of this
                // object.
                writer.Write(address);
                writer.WriteLine("</li>");
                writer.WriteLine("</ul>");

                writer.WriteLine("<ul style=\"list-style:none\">");
                writer.WriteLine("<h3>Analog Output Option</h3>");
                writer.Write("<li>Option: ");
                // The version is read with the invariant culture, so "2.5" is 2.5 whatever the
                // decimal separator; text that is not a number throws FormatException here.
                if (Convert.ToSingle(MeterView.Properties.Settings.Default.FirmwareVersion, CultureInfo.InvariantCulture) >= 2.5)
                {
                    // This branch runs only for a firmware version of 2.5 or higher; for example,
                    // "2.4" prints n/a whatever OutputOption holds. Here, only the exact text
                    // "Installed" prints Installed.
                    if (this.OutputOption == "Installed") writer.Write("Installed");
                    else writer.Write("Not installed");
                }
                else
                    writer.Write("n/a");
                writer.WriteLine("</li>");
                writer.WriteLine("</ul>");

                writer.WriteLine("<ul style=\"list-style:none\">");
                writer.WriteLine("<h3>Analog Output Settings</h3>");
                writer.Write("<li>Display 1: ");
                // These four values print even when the option line above reads n/a or Not
                // installed.
                writer.Write(this.AnalogOutDisplay1);
                writer.WriteLine("</li>");
                writer.Write("<li>Output 1: ");
                writer.Write(this.AnalogOutOutput1);
                writer.WriteLine("</li>");
                writer.Write("<li>Display 2: ");
                writer.Write(this.AnalogOutDisplay2);
                writer.WriteLine("</li>");
                writer.Write("<li>Output 2: ");
                writer.Write(this.AnalogOutOutput2);
                writer.WriteLine("</li>");
                writer.WriteLine("</ul>");

                writer.WriteLine("</li></ul></td>");
                writer.WriteLine("</body></html>");
                // Close releases the file before the end of the using block, so the later dispose
                // has nothing left to do.
                writer.Close();
            }
        }

        /// <summary>
        /// Returns null after showing a message when the file is missing or lacks the
        /// AnalogOutDisplay1 name. Otherwise it returns the object read from the JSON, and failures
        /// reach the caller as ApplicationException.
        /// </summary>
        public static Config LoadFile(string filename)
        {
            try
            {
                if (!System.IO.File.Exists(filename))
                {
                    // A missing file returns null and does not throw, so callers must check the
                    // result before using it.
                    MessageBox.Show(string.Format("The file {0} does not exist.", filename), "MeterView 3", MessageBoxButtons.OK);
                    return null;
                }
                Config c2;
                using (StreamReader sr = new StreamReader(filename))
                {
                    string s = sr.ReadToEnd();
                    // This is a plain substring test on the raw text. A file that mentions the
                    // name anywhere passes it, and malformed JSON then fails later, in ReadObject.
                    if (!s.Contains("AnalogOutDisplay1"))
                    {
                        MessageBox.Show("File type not supported. File must be in Json format for this version of MeterView",
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return null;
                    }
                    // The text already read is turned back into UTF-8 bytes because the serializer
                    // reads from a stream, not from a string.
                    MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(s));
                    DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(Config));
                    // A JSON value whose type does not fit the contract, or text that is not valid
                    // JSON, throws here and is wrapped below.
                    c2 = (Config)js.ReadObject(ms);
                }
                return c2;
            }
            catch (Exception ex)
            {
                // Every failure in the try block becomes an ApplicationException that carries only
                // the original message text. Callers therefore have to handle both this exception
                // and the null returns above.
                throw new ApplicationException("Exception caught in LoadConfigFromFile: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes this object as JSON to the file, then confirms with a message box. It returns
        /// quietly after a message for I/O errors and throws ApplicationException for any other
        /// failure.
        /// </summary>
        public void SaveFile(string filename)
        {
            try
            {
                //Dispose of the write operation
                using (StreamWriter writer = new StreamWriter(filename))
                {
                    // The file is already opened, and so created or emptied, before the JSON text
                    // is built.
                    string sConfig = MVHelper.ToJSON<Config>(this);
                    writer.Write(sConfig); //write the JSON string
                }
            }
            catch (IOException)
            {
                // Every IOException lands here, including its subclasses, such as a missing
                // directory. The user sees this message, and the method returns without the
                // success box and without throwing.
                MessageBox.Show("File is currently in use. Please select a different filename.", "MeterView 3", MessageBoxButtons.OKCancel);
                return;
            }
            catch (Exception ex)
            {
                // Errors that are not I/O errors, such as a denied access or a bad path format,
                // reach the caller wrapped, with only the message text kept.
                throw new ApplicationException("File access exception: " + ex.Message);
            }
            // Reached only after the using block has closed the file, so the message follows a
            // completed write.
            MessageBox.Show("Configuration successfully written.", "MeterView 3", MessageBoxButtons.OK);
        }

        /// <summary>
        /// The hash uses only Adjust and AnalogOutDisplay1, so objects that differ elsewhere can
        /// share a value. Both properties must be non-null, or this call throws
        /// NullReferenceException.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Adjust.GetHashCode() + this.AnalogOutDisplay1.GetHashCode();
        }
    }
}
