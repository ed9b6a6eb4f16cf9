/*
 * Checks and tidies the numeric entries on the meter configuration form from WinForms Validating
 * events, where setting e.Cancel keeps focus in the text box until its content passes. Relay set
 * points, reset values and the two analog-output display values share one range rule tied to the
 * displayDP field. Each value is parsed as decimal and rewritten to displayDP decimals; text that
 * is too long or below the negative limit is replaced by the nearest limit. Each _Validate method
 * returns the verdict, and its _Validating wrapper cancels the focus change and shows the allowed
 * range. Scaling display entries are clamped instead of rejected, using displayDP for voltage and
 * cbDecimalI for current; scaling inputs are only rewritten to two decimals, and delay, filter and
 * bypass entries get plain range checks.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace MeterView
{
    public partial class frmMeterConfig : Form
    {
        /// <summary>
        /// Picks a resolution index for cbDecimalRT when a temperature sensor is chosen, but only
        /// while cbInputType has index 2; with any other input type, a sensor change leaves
        /// cbDecimalRT as it is.
        /// </summary>
        private void cbTempSensor_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The if has no braces, so the whole inner if/else-if is its body. Sensor index 3
            // selects resolution index 0, and every other sensor index, including -1 when nothing
            // is selected, selects index 1.
            if (cbInputType.SelectedIndex == 2)
                //a temp sensor was selected. set decimal point position
                if (cbTempSensor.SelectedIndex == 3)
                {
                    //special case for ice point
                    cbDecimalRT.SelectedIndex = 0;
                }
                else if(cbTempSensor.SelectedIndex!= 3)
                {
                    //identify display resolution
                    cbDecimalRT.SelectedIndex = 1;
                }
        }

        /// <summary>
        /// Accepts any text that double.TryParse reads under the current culture and rewrites it
        /// with exactly two decimals, so "4" becomes "4.00" and "12.3456" becomes "12.35"; no range
        /// limit is applied to this entry.
        /// </summary>
        private void txtScalingCurrentInput1_Validating(object sender, CancelEventArgs e)
        {
            double output;
            // The default number styles allow an exponent, so "1e3" parses and is shown as
            // "1000.00"; the decimal separator follows the user's regional settings.
            if (!double.TryParse(txtScalingCurrentInput1.Text, out output))
            {
                // Cancelling keeps focus in the box until the text parses, and the text is left
                // exactly as typed so the user can correct it.
                e.Cancel = true;
                // The dialog offers OK and Cancel, but its result is not read, so either button
                // leaves the validation cancelled.
                MessageBox.Show("Please enter a numeric value.", "MeterView 3.3", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Error);
            }
            else
                txtScalingCurrentInput1.Text = output.ToString("F2");
        }

        /// <summary>
        /// Returns whether txtRA1Reset holds a value the display can show at displayDP decimals,
        /// and normalises the text on the way. An accepted value is rewritten rounded to displayDP
        /// places, and an out-of-range value is replaced by the nearest limit before false is
        /// returned. Unparsable text returns false and is left untouched. A displayDP outside 0 to
        /// 3 matches no case and returns true with the typed text unchanged.
        /// </summary>
        private bool txtRA1Reset_Validate()
        {
            // decimal keeps the typed digits exactly, so the rounded string made by ToString
            // reflects the input without binary floating-point error.
            decimal output;
            //Float.TryParse not currently used as it also parses "+inf" and "NaN" into valid double values.

            if (!decimal.TryParse(txtRA1Reset.Text, out output))
                return false;

            //range check depends on sign and decimal point
            if (output >= 0.0M)
                switch (displayDP)
                {
                    // Whole-number display: the rounded text may be no longer than the four
                    // characters of the limit 9999, so 12345 is refused. Rounding happens before
                    // the length test, so 9999.6 rounds up to 10000 and is refused as well.
                    case 0:
                        txtRA1Reset.Text = output.ToString("0.");
                        if (txtRA1Reset.Text.Length>4 )
                        {
                            txtRA1Reset.Text = "9999";
                            // The limit replaces the user's text before returning, so when the
                            // error message appears, the box already holds the largest value the
                            // display can show.
                            return false;
                        }
                        break;
                    // One decimal place: the limit "999.9" has five characters, so 1234.5
                    // (formatted "1234.5", six characters) is refused. 999.96 rounds to "1000.0"
                    // and is refused too.
                    case 1:
                        txtRA1Reset.Text = output.ToString("0.0");
                        if (txtRA1Reset.Text.Length>5)
                        {
                            txtRA1Reset.Text = "999.9";
                            return false;
                        }
                        break;
                    // Two decimal places with limit "99.99": 100 formats as "100.00", which is six
                    // characters, and is replaced by the limit.
                    case 2:
                        txtRA1Reset.Text = output.ToString("0.00");
                        if (txtRA1Reset.Text.Length > 5)
                        {
                            txtRA1Reset.Text = "99.99";
                            return false;
                        }
                        break;
                    // Three decimal places with limit "9.999": 10 formats as "10.000" and fails
                    // the five-character test.
                    case 3:
                        txtRA1Reset.Text = output.ToString("0.000");
                        if (txtRA1Reset.Text.Length > 5)
                        {
                            txtRA1Reset.Text = "9.999";
                            return false;
                        }
                        break;
                }
            else
                switch (displayDP)
                {
                    // Negatives get one more character for the minus sign, but the length test
                    // alone would admit values such as -2000, so each case also compares against
                    // the limit. -1999.6 rounds to "-2000", passes the length test and is still
                    // rejected by the comparison. On success, the break skips the two lines that
                    // write the limit and return false.
                    case 0:
                        txtRA1Reset.Text = output.ToString("0.");
                        if (txtRA1Reset.Text.Length <= 5 && output >= -1999.0M)
                            break;
                        txtRA1Reset.Text = "-1999";
                        return false;
                    // -199.9 gives "-199.9" and passes, while -200 gives "-200.0", also six
                    // characters, and only the bound comparison rejects it.
                    case 1:
                        txtRA1Reset.Text = output.ToString("0.0");
                        if (txtRA1Reset.Text.Length <= 6 && output >= -199.9M)
                            break;
                        txtRA1Reset.Text = "-199.9";
                        return false;
                    // Limit -19.99: -25 formats as "-25.00", fits in six characters, and fails
                    // only the bound check.
                    case 2:
                        txtRA1Reset.Text = output.ToString("0.00");
                        if (txtRA1Reset.Text.Length <= 6 && output >= -19.99M)
                            break;
                        txtRA1Reset.Text = "-19.99";
                        return false;
                    // Limit -1.999: -2 formats as "-2.000" and the text becomes "-1.999".
                    case 3:
                        txtRA1Reset.Text = output.ToString("0.000");
                        if (txtRA1Reset.Text.Length <= 6 && output >= -1.999M)
                            break;
                        txtRA1Reset.Text = "-1.999";
                        return false;
                }
            // Reached when the value fitted its case, and also when displayDP matched no case,
            // since neither switch has a default.
            return true;        //validated
        }

        /// <summary>
        /// Runs when focus leaves txtRA1Reset. On failure, cancelling keeps the user in the box,
        /// which now shows either the unparsable text as typed or the nearest limit written by the
        /// check.
        /// </summary>
        private void txtRA1Reset_Validating(object sender, CancelEventArgs e)
        {
            if (txtRA1Reset_Validate() == false)
            {
                e.Cancel = true;
                // Both bounds in the message come from the same digit strings passed with
                // displayDP to MVHelper.MoveDecimalPoint, so the wording follows the current
                // resolution.
                string sMin = MVHelper.MoveDecimalPoint("-1999", displayDP);
                string sMax = MVHelper.MoveDecimalPoint("9999", displayDP);
                MessageBox.Show("Value must be between " + sMin + " and " + sMax + ".", "Error");
            }
        }

        /// <summary>
        /// Uses the same parse, round and range rules as txtRA1Reset_Validate, applied to
        /// txtRA2Reset. The limits are written out separately in each copy, so a change to one copy
        /// does not reach the others.
        /// </summary>
        private bool txtRA2Reset_Validate()
        {
            decimal output;
            //Float.TryParse not currently used as it also parses "+inf" and "NaN" into valid double values.

            if (!decimal.TryParse(txtRA2Reset.Text, out output))
                return false;

            //range check depends on sign and decimal point
            if (output >= 0.0M)
                switch (displayDP)
                {
                    // Positive limits are 9999, 999.9, 99.99 and 9.999 for displayDP 0 to 3,
                    // enforced through the length of the rounded text.
                    case 0:
                        txtRA2Reset.Text = output.ToString("0.");
                        if (txtRA2Reset.Text.Length > 4)
                        {
                            txtRA2Reset.Text = "9999";
                            return false;
                        }
                        break;
                    case 1:
                        txtRA2Reset.Text = output.ToString("0.0");
                        if (txtRA2Reset.Text.Length > 5)
                        {
                            txtRA2Reset.Text = "999.9";
                            return false;
                        }
                        break;
                    case 2:
                        txtRA2Reset.Text = output.ToString("0.00");
                        if (txtRA2Reset.Text.Length > 5)
                        {
                            txtRA2Reset.Text = "99.99";
                            return false;
                        }
                        break;
                    case 3:
                        txtRA2Reset.Text = output.ToString("0.000");
                        if (txtRA2Reset.Text.Length > 5)
                        {
                            txtRA2Reset.Text = "9.999";
                            return false;
                        }
                        break;
                }
            else
                switch (displayDP)
                {
                    // Negative limits are -1999, -199.9, -19.99 and -1.999, and each is checked by
                    // both text length and value.
                    case 0:
                        txtRA2Reset.Text = output.ToString("0.");
                        if (txtRA2Reset.Text.Length <= 5 && output >= -1999.0M)
                            break;
                        txtRA2Reset.Text = "-1999";
                        return false;
                    case 1:
                        txtRA2Reset.Text = output.ToString("0.0");
                        if (txtRA2Reset.Text.Length <= 6 && output >= -199.9M)
                            break;
                        txtRA2Reset.Text = "-199.9";
                        return false;
                    case 2:
                        txtRA2Reset.Text = output.ToString("0.00");
                        if (txtRA2Reset.Text.Length <= 6 && output >= -19.99M)
                            break;
                        txtRA2Reset.Text = "-19.99";
                        return false;
                    case 3:
                        txtRA2Reset.Text = output.ToString("0.000");
                        if (txtRA2Reset.Text.Length <= 6 && output >= -1.999M)
                            break;
                        txtRA2Reset.Text = "-1.999";
                        return false;
                }
            // Also returned when displayDP lies outside 0 to 3.
            return true;        //validated
        }

        /// <summary>
        /// Cancels the focus change for txtRA2Reset and reports the displayDP-based range whenever
        /// txtRA2Reset_Validate refuses the value.
        /// </summary>
        private void txtRA2Reset_Validating(object sender, CancelEventArgs e)
        {
            if (txtRA2Reset_Validate() == false)
            {
                e.Cancel = true;
                string sMin = MVHelper.MoveDecimalPoint("-1999", displayDP);
                string sMax = MVHelper.MoveDecimalPoint("9999", displayDP);
                MessageBox.Show("Value must be between " + sMin + " and " + sMax + ".", "Error");
            }
        }

        /// <summary>
        /// Applies the rules of txtRA1Reset_Validate to txtRA1SetPoint: unparsable text is refused
        /// unchanged, accepted values are rewritten rounded to displayDP places, and values beyond
        /// a limit are replaced by that limit.
        /// </summary>
        private bool txtRA1SetPoint_Validate()
        {
            decimal output;
            //Float.TryParse not currently used as it also parses "+inf" and "NaN" into valid double values.

            if (!decimal.TryParse(txtRA1SetPoint.Text, out output))
                return false;

            //range check depends on sign and decimal point
            if (output >= 0.0M)
                switch (displayDP)
                {
                    // With whole numbers, 9999 is the largest accepted value; anything that rounds
                    // to five or more digits is replaced by it.
                    case 0:
                        txtRA1SetPoint.Text = output.ToString("0.");
                        if (txtRA1SetPoint.Text.Length > 4)
                        {
                            txtRA1SetPoint.Text = "9999";
                            return false;
                        }
                        break;
                    case 1:
                        txtRA1SetPoint.Text = output.ToString("0.0");
                        if (txtRA1SetPoint.Text.Length > 5)
                        {
                            txtRA1SetPoint.Text = "999.9";
                            return false;
                        }
                        break;
                    case 2:
                        txtRA1SetPoint.Text = output.ToString("0.00");
                        if (txtRA1SetPoint.Text.Length > 5)
                        {
                            txtRA1SetPoint.Text = "99.99";
                            return false;
                        }
                        break;
                    case 3:
                        txtRA1SetPoint.Text = output.ToString("0.000");
                        if (txtRA1SetPoint.Text.Length > 5)
                        {
                            txtRA1SetPoint.Text = "9.999";
                            return false;
                        }
                        break;
                }
            else
                switch (displayDP)
                {
                    // For displayDP 0, -1999.4 rounds to "-1999" and is accepted, while -1999.6
                    // rounds to "-2000" and is replaced.
                    case 0:
                        txtRA1SetPoint.Text = output.ToString("0.");
                        if (txtRA1SetPoint.Text.Length <= 5 && output >= -1999.0M)
                            break;
                        txtRA1SetPoint.Text = "-1999";
                        return false;
                    case 1:
                        txtRA1SetPoint.Text = output.ToString("0.0");
                        if (txtRA1SetPoint.Text.Length <= 6 && output >= -199.9M)
                            break;
                        txtRA1SetPoint.Text = "-199.9";
                        return false;
                    case 2:
                        txtRA1SetPoint.Text = output.ToString("0.00");
                        if (txtRA1SetPoint.Text.Length <= 6 && output >= -19.99M)
                            break;
                        txtRA1SetPoint.Text = "-19.99";
                        return false;
                    case 3:
                        txtRA1SetPoint.Text = output.ToString("0.000");
                        if (txtRA1SetPoint.Text.Length <= 6 && output >= -1.999M)
                            break;
                        txtRA1SetPoint.Text = "-1.999";
                        return false;
                }
            // Also returned when displayDP lies outside 0 to 3, with the typed text left as it
            // was.
            return true;        //validated
        }

        /// <summary>
        /// Keeps focus in txtRA1SetPoint and shows the range for the current displayDP when the set
        /// point is refused.
        /// </summary>
        private void txtRA1SetPoint_Validating(object sender, CancelEventArgs e)
        {
            if (txtRA1SetPoint_Validate() == false)
            {
                e.Cancel = true;
                string sMin = MVHelper.MoveDecimalPoint("-1999", displayDP);
                string sMax = MVHelper.MoveDecimalPoint("9999", displayDP);
                MessageBox.Show("Value must be between " + sMin + " and " + sMax + ".", "Error");
            }
        }

        /// <summary>
        /// Applies the rules of txtRA1Reset_Validate to txtRA2SetPoint, including the replacement
        /// of out-of-range text by the nearest limit.
        /// </summary>
        private bool txtRA2SetPoint_Validate()
        {
            decimal output;
            //Float.TryParse not currently used as it also parses "+inf" and "NaN" into valid double values.

            if (!decimal.TryParse(txtRA2SetPoint.Text, out output))
                return false;

            //range check depends on sign and decimal point
            if (output >= 0.0M)
                switch (displayDP)
                {
                    case 0:
                        txtRA2SetPoint.Text = output.ToString("0.");
                        if (txtRA2SetPoint.Text.Length > 4)
                        {
                            txtRA2SetPoint.Text = "9999";
                            return false;
                        }
                        break;
                    case 1:
                        txtRA2SetPoint.Text = output.ToString("0.0");
                        if (txtRA2SetPoint.Text.Length > 5)
                        {
                            txtRA2SetPoint.Text = "999.9";
                            return false;
                        }
                        break;
                    case 2:
                        txtRA2SetPoint.Text = output.ToString("0.00");
                        if (txtRA2SetPoint.Text.Length > 5)
                        {
                            txtRA2SetPoint.Text = "99.99";
                            return false;
                        }
                        break;
                    case 3:
                        txtRA2SetPoint.Text = output.ToString("0.000");
                        if (txtRA2SetPoint.Text.Length > 5)
                        {
                            txtRA2SetPoint.Text = "9.999";
                            return false;
                        }
                        break;
                }
            else
                switch (displayDP)
                {
                    // The negative branch needs both the length test and the bound comparison,
                    // because "-2000" has the same length as "-1999".
                    case 0:
                        txtRA2SetPoint.Text = output.ToString("0.");
                        if (txtRA2SetPoint.Text.Length <= 5 && output >= -1999.0M)
                            break;
                        txtRA2SetPoint.Text = "-1999";
                        return false;
                    case 1:
                        txtRA2SetPoint.Text = output.ToString("0.0");
                        if (txtRA2SetPoint.Text.Length <= 6 && output >= -199.9M)
                            break;
                        txtRA2SetPoint.Text = "-199.9";
                        return false;
                    case 2:
                        txtRA2SetPoint.Text = output.ToString("0.00");
                        if (txtRA2SetPoint.Text.Length <= 6 && output >= -19.99M)
                            break;
                        txtRA2SetPoint.Text = "-19.99";
                        return false;
                    case 3:
                        txtRA2SetPoint.Text = output.ToString("0.000");
                        if (txtRA2SetPoint.Text.Length <= 6 && output >= -1.999M)
                            break;
                        txtRA2SetPoint.Text = "-1.999";
                        return false;
                }
            return true;        //validated
        }

        /// <summary>
        /// Keeps focus in txtRA2SetPoint and shows the displayDP range when txtRA2SetPoint_Validate
        /// refuses the value.
        /// </summary>
        private void txtRA2SetPoint_Validating(object sender, CancelEventArgs e)
        {
            if (txtRA2SetPoint_Validate() == false)
            {
                e.Cancel = true;
                string sMin = MVHelper.MoveDecimalPoint("-1999", displayDP);
                string sMax = MVHelper.MoveDecimalPoint("9999", displayDP);
                MessageBox.Show("Value must be between " + sMin + " and " + sMax + ".", "Error");
            }
        }

        /// <summary>
        /// Builds a fixed-width signed text for number. The value is first written with 50 decimals
        /// in the invariant culture, so the separator is always '.', and a '+' is added for zero
        /// and positive values so that each finite result starts with a sign. The string is then
        /// cut, not rounded, to x+2 characters: the sign, the point and x digits. With x = 4,
        /// 3.14159 gives "+3.141" and -12.5 gives "-12.50".
        /// </summary>
        public string FormatNumDigits(double number, int x)
        {
            string output;

            // NaN compares false with 0, so it gets no '+'. Non-finite values format without a
            // '.', which is what sends them to the second branch.
            if (number >= 0)
                output = "+" + number.ToString("F50", CultureInfo.InvariantCulture);
            else
                output = number.ToString("F50", CultureInfo.InvariantCulture);
            // if string already contains '.' then ensure x+2 sigificant digits
            if (output.Contains('.') == true)
            {
                // Padding happens only when the text is no longer than x+2, which with 50 decimals
                // needs a large x; zeros are then added at the end. An x below -2 gives Substring
                // a negative length, which throws ArgumentOutOfRangeException.
                if (output.Length > (x + 2))
                    return output.Substring(0, (x + 2));
                else
                    return output.Insert(output.Length, new string('0', ((x + 2) - output.Length)));
            }
            else
            {
                // ensure x+1 sigificant digits
                if (output.Length > (x + 1))
                    return output.Substring(0, (x + 1));
                else
                    return output.Insert(1, new string('0', ((x + 1) - output.Length)));
            }
        }

        /// <summary>
        /// Rewrites the second current scaling input to two decimals like the first, but its error
        /// dialog shows only an OK button.
        /// </summary>
        private void txtScalingCurrentInput2_Validating(object sender, CancelEventArgs e)
        {
            double output;
            if (!double.TryParse(txtScalingCurrentInput2.Text, out output))
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a numeric value.", "MeterView 3.3", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            else
                txtScalingCurrentInput2.Text = output.ToString("F2");

        }

        /// <summary>
        /// Unlike the relay entries, an out-of-range value here is clamped to the nearest limit and
        /// accepted rather than refused. The resolution comes from cbDecimalI, whose index runs the
        /// opposite way to displayDP: index 0 means three decimals and index 3 means none.
        /// </summary>
        private void txtScalingCurrentDisplay1_Validating(object sender, CancelEventArgs e)
        {
            double output;
            if (!double.TryParse(txtScalingCurrentDisplay1.Text, out output))
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a numeric value.", "MeterView 3.3", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // Each case replaces any value at or beyond a limit with that limit and otherwise
            // formats with the matching number of decimals. With index 1, 123.4 becomes "99.99",
            // -50 becomes "-19.99" and 12.3 becomes "12.30". A value equal to a limit takes the
            // limit string, which is the same number.
            switch (cbDecimalI.SelectedIndex)
            {
                case 0:
                    if (output <= -1.999)
                        txtScalingCurrentDisplay1.Text = "-1.999";
                    else if (output >= 9.999)
                        txtScalingCurrentDisplay1.Text = "9.999";
                    else
                        txtScalingCurrentDisplay1.Text = output.ToString("F3");
                    break;
                case 1:
                    if (output <= -19.99)
                        txtScalingCurrentDisplay1.Text = "-19.99";
                    else if (output >= 99.99)
                        txtScalingCurrentDisplay1.Text = "99.99";
                    else
                        txtScalingCurrentDisplay1.Text = output.ToString("F2");
                    break;
                case 2:
                    if (output <= -199.9)
                        txtScalingCurrentDisplay1.Text = "-199.9";
                    else if (output >= 999.9)
                        txtScalingCurrentDisplay1.Text = "999.9";
                    else
                        txtScalingCurrentDisplay1.Text = output.ToString("F1");
                    break;
                case 3:
                    if (output <= -1999)
                        txtScalingCurrentDisplay1.Text = "-1999";
                    else if (output >= 9999)
                        txtScalingCurrentDisplay1.Text = "9999";
                    else
                        txtScalingCurrentDisplay1.Text = output.ToString("F0");
                    break;
                // With no selection (index -1), the text stays as typed and is accepted because it
                // parsed.
                default:
                    break;
            }

        }

        /// <summary>
        /// Uses the same clamping rule as txtScalingCurrentDisplay1, also keyed on cbDecimalI, so
        /// both current display points always share one resolution.
        /// </summary>
        private void txtScalingCurrentDisplay2_Validating(object sender, CancelEventArgs e)
        {
            double output;
            if (!double.TryParse(txtScalingCurrentDisplay2.Text, out output))
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a numeric value.", "MeterView 3.3", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // Index 0 allows -1.999 to 9.999 and index 3 allows -1999 to 9999; for example, 5 with
            // index 2 becomes "5.0".
            switch (cbDecimalI.SelectedIndex)
            {
                case 0:
                    if (output <= -1.999)
                        txtScalingCurrentDisplay2.Text = "-1.999";
                    else if (output >= 9.999)
                        txtScalingCurrentDisplay2.Text = "9.999";
                    else
                        txtScalingCurrentDisplay2.Text = output.ToString("F3");
                    break;
                case 1:
                    if (output <= -19.99)
                        txtScalingCurrentDisplay2.Text = "-19.99";
                    else if (output >= 99.99)
                        txtScalingCurrentDisplay2.Text = "99.99";
                    else
                        txtScalingCurrentDisplay2.Text = output.ToString("F2");
                    break;
                case 2:
                    if (output <= -199.9)
                        txtScalingCurrentDisplay2.Text = "-199.9";
                    else if (output >= 999.9)
                        txtScalingCurrentDisplay2.Text = "999.9";
                    else
                        txtScalingCurrentDisplay2.Text = output.ToString("F1");
                    break;
                case 3:
                    if (output <= -1999)
                        txtScalingCurrentDisplay2.Text = "-1999";
                    else if (output >= 9999)
                        txtScalingCurrentDisplay2.Text = "9999";
                    else
                        txtScalingCurrentDisplay2.Text = output.ToString("F0");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rewrites the first voltage scaling input to two decimals after a successful
        /// current-culture parse; no range is enforced.
        /// </summary>
        private void txtScalingVoltageInput1_Validating(object sender, CancelEventArgs e)
        {
            double output;
            if (!double.TryParse(txtScalingVoltageInput1.Text, out output))
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a numeric value.", "MeterView 3.3", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Error);
            }
            else
                txtScalingVoltageInput1.Text = output.ToString("F2");
        }

        /// <summary>
        /// Rewrites the second voltage scaling input to two decimals, with the same parse rule and
        /// error handling as the first.
        /// </summary>
        private void txtScalingVoltageInput2_Validating(object sender, CancelEventArgs e)
        {
            double output;
            if (!double.TryParse(txtScalingVoltageInput2.Text, out output))
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a numeric value.", "MeterView 3.3", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Error);
            }
            else
                txtScalingVoltageInput2.Text = output.ToString("F2");
        }

        /// <summary>
        /// Clamps like the current display handlers, but is keyed on displayDP, whose value is the
        /// number of decimals: 3 gives limits -1.999 and 9.999, and 0 gives -1999 and 9999.
        /// </summary>
        private void txtScalingVoltageDisplay1_Validating(object sender, CancelEventArgs e)
        {
            double output;
            if (!double.TryParse(txtScalingVoltageDisplay1.Text, out output))
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a numeric value.", "MeterView 3.3", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // With displayDP 2, 250 becomes "99.99" and 1.5 becomes "1.50". A displayDP outside 0
            // to 3 leaves the parsed text as typed.
            switch (displayDP)
            {
                case 3:
                    if (output <= -1.999)
                        txtScalingVoltageDisplay1.Text = "-1.999";
                    else if (output >= 9.999)
                        txtScalingVoltageDisplay1.Text = "9.999";
                    else
                        txtScalingVoltageDisplay1.Text = output.ToString("F3");
                    break;
                case 2:
                    if (output <= -19.99)
                        txtScalingVoltageDisplay1.Text = "-19.99";
                    else if (output >= 99.99)
                        txtScalingVoltageDisplay1.Text = "99.99";
                    else
                        txtScalingVoltageDisplay1.Text = output.ToString("F2");
                    break;
                case 1:
                    if (output <= -199.9)
                        txtScalingVoltageDisplay1.Text = "-199.9";
                    else if (output >= 999.9)
                        txtScalingVoltageDisplay1.Text = "999.9";
                    else
                        txtScalingVoltageDisplay1.Text = output.ToString("F1");
                    break;
                case 0:
                    if (output <= -1999)
                        txtScalingVoltageDisplay1.Text = "-1999";
                    else if (output >= 9999)
                        txtScalingVoltageDisplay1.Text = "9999";
                    else
                        txtScalingVoltageDisplay1.Text = output.ToString("F0");
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Uses the same displayDP-keyed clamping as txtScalingVoltageDisplay1, so both voltage
        /// display points use the resolution the relay checks use.
        /// </summary>
        private void txtScalingVoltageDisplay2_Validating(object sender, CancelEventArgs e)
        {
            double output;
            if (!double.TryParse(txtScalingVoltageDisplay2.Text, out output))
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a numeric value.", "MeterView 3.3", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // With displayDP 0, 12000 becomes "9999" and -3.6 rounds to "-4".
            switch (displayDP)
            {
                case 3:
                    if (output <= -1.999)
                        txtScalingVoltageDisplay2.Text = "-1.999";
                    else if (output >= 9.999)
                        txtScalingVoltageDisplay2.Text = "9.999";
                    else
                        txtScalingVoltageDisplay2.Text = output.ToString("F3");
                    break;
                case 2:
                    if (output <= -19.99)
                        txtScalingVoltageDisplay2.Text = "-19.99";
                    else if (output >= 99.99)
                        txtScalingVoltageDisplay2.Text = "99.99";
                    else
                        txtScalingVoltageDisplay2.Text = output.ToString("F2");
                    break;
                case 1:
                    if (output <= -199.9)
                        txtScalingVoltageDisplay2.Text = "-199.9";
                    else if (output >= 999.9)
                        txtScalingVoltageDisplay2.Text = "999.9";
                    else
                        txtScalingVoltageDisplay2.Text = output.ToString("F1");
                    break;
                case 0:
                    if (output <= -1999)
                        txtScalingVoltageDisplay2.Text = "-1999";
                    else if (output >= 9999)
                        txtScalingVoltageDisplay2.Text = "9999";
                    else
                        txtScalingVoltageDisplay2.Text = output.ToString("F0");
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Accepts whole numbers from 0 to 199 inclusive and never rewrites the text. int.Parse
        /// with default styles allows surrounding white space and a leading sign but no decimal
        /// point. So "1.5" and an empty box throw FormatException, and digits beyond the int range
        /// throw OverflowException.
        /// </summary>
        private void txtRA1Delay_Validating(object sender, CancelEventArgs e)
        {
            // The when filter catches only those two parse failures and treats them like an
            // out-of-range value; any other exception type leaves the handler uncaught.
            try
            {
                int output = int.Parse(txtRA1Delay.Text);
                if (output < 0 || output > 199)
                {
                    e.Cancel = true;
                    MessageBox.Show("Please enter an integer value between 0 and 199");
                }

            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                e.Cancel = true;
                MessageBox.Show("Please enter an integer value between 0 and 199");
            }

        }

        /// <summary>
        /// Applies the 0 to 199 whole-number rule of txtRA1Delay to txtRA1OffDelay, with the same
        /// caught parse failures.
        /// </summary>
        private void txtRA1OffDelay_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                int output = int.Parse(txtRA1OffDelay.Text);
                if (output < 0 || output > 199)
                {
                    e.Cancel = true;
                    MessageBox.Show("Please enter an integer value between 0 and 199");
                }

            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                e.Cancel = true;
                MessageBox.Show("Please enter an integer value between 0 and 199");
            }
        }

        /// <summary>
        /// Applies the 0 to 199 whole-number rule to txtRA2Delay; for example, 200 and -1 are
        /// refused while 0 and 199 pass.
        /// </summary>
        private void txtRA2Delay_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                int output = int.Parse(txtRA2Delay.Text);
                if (output < 0 || output > 199)
                {
                    e.Cancel = true;
                    MessageBox.Show("Please enter an integer value between 0 and 199");
                }

            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                e.Cancel = true;
                MessageBox.Show("Please enter an integer value between 0 and 199");
            }
        }

        /// <summary>
        /// Applies the 0 to 199 whole-number rule to txtRA2OffDelay.
        /// </summary>
        private void txtRA2OffDelay_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                int output = int.Parse(txtRA2OffDelay.Text);
                if (output < 0 || output > 199)
                {
                    e.Cancel = true;
                    MessageBox.Show("Please enter an integer value between 0 and 199");
                }

            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                e.Cancel = true;
                MessageBox.Show("Please enter an integer value between 0 and 199");
            }
        }

        /// <summary>
        /// The filter value must be 0 or between 2 and 199; exactly 1 is refused along with
        /// negatives and values above 199.
        /// </summary>
        private void txtFilter_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                int output = int.Parse(txtFilter.Text);
                if (output < 0 || output == 1 || output > 199)
                {
                    e.Cancel = true;
                    MessageBox.Show("Please enter an integer value of 0, or 2 to 199");
                }

            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                e.Cancel = true;
                MessageBox.Show("Please enter an integer value of 0, or 2 to 199");
            }
        }

        /// <summary>
        /// Parses as double with the current culture's decimal separator, so 99.9 itself is within
        /// the bounds.
        /// </summary>
        private void txtBypass_Validating(object sender, CancelEventArgs e)
        {
            // Both bounds are inclusive. The default double.Parse styles accept an exponent, so
            // "1e1" is read as 10 and passes, while text that is not a number is caught as
            // FormatException.
            try
            {
                double output = double.Parse(txtBypass.Text);
                if (output < 0.2 || output > 99.9)
                {
                    e.Cancel = true;
                    MessageBox.Show("Please enter a decimal value between 0.2 and 99.9");
                }

            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a decimal value between 0.2 and 99.9");
            }
        }

        /// <summary>
        /// Accepts whole numbers from 0 to 199 inclusive, with the same caught parse failures as
        /// the relay delays.
        /// </summary>
        private void txtTransDelay_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                int output = int.Parse(txtTransDelay.Text);
                if (output < 0 || output > 199)
                {
                    e.Cancel = true;
                    MessageBox.Show("Please enter an integer between 0 and 199");
                }

            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                e.Cancel = true;
                MessageBox.Show("Please enter an integer between 0 and 199");
            }
        }

        /// <summary>
        /// Applies the range rules of the relay entries to txtAnalogOutDisplay1, with an extra
        /// first gate: MVHelper.IsNumeric must accept the text before decimal.TryParse runs. Text
        /// refused by either check returns false unchanged.
        /// </summary>
        private bool txtAnalogOutDisplay1_Validate()
        {
            if (MVHelper.IsNumeric(txtAnalogOutDisplay1.Text, false) == false)
                return false;

            decimal output;
            if (decimal.TryParse(txtAnalogOutDisplay1.Text, out output))
            {
                // Positive values must round to at most 9999, 999.9, 99.99 or 9.999 for displayDP
                // 0 to 3, and negative values must stay at or above -1999, -199.9, -19.99 or
                // -1.999.
                if (output >= 0.0M)
                    switch (displayDP)
                    {
                        case 0:
                            txtAnalogOutDisplay1.Text = output.ToString("0.");
                            if (txtAnalogOutDisplay1.Text.Length > 4)
                            {
                                txtAnalogOutDisplay1.Text = "9999";
                                return false;
                            }
                            break;
                        case 1:
                            txtAnalogOutDisplay1.Text = output.ToString("0.0");
                            if (txtAnalogOutDisplay1.Text.Length > 5)
                            {
                                txtAnalogOutDisplay1.Text = "999.9";
                                return false;
                            }
                            break;
                        case 2:
                            txtAnalogOutDisplay1.Text = output.ToString("0.00");
                            if (txtAnalogOutDisplay1.Text.Length > 5)
                            {
                                txtAnalogOutDisplay1.Text = "99.99";
                                return false;
                            }
                            break;
                        case 3:
                            txtAnalogOutDisplay1.Text = output.ToString("0.000");
                            if (txtAnalogOutDisplay1.Text.Length > 5)
                            {
                                txtAnalogOutDisplay1.Text = "9.999";
                                return false;
                            }
                            break;
                    }
                else
                    switch (displayDP)
                    {
                        case 0:
                            txtAnalogOutDisplay1.Text = output.ToString("0.");
                            if (txtAnalogOutDisplay1.Text.Length <= 5 && output >= -1999.0M)
                                break;
                            txtAnalogOutDisplay1.Text = "-1999";
                            return false;
                        case 1:
                            txtAnalogOutDisplay1.Text = output.ToString("0.0");
                            if (txtAnalogOutDisplay1.Text.Length <= 6 && output >= -199.9M)
                                break;
                            txtAnalogOutDisplay1.Text = "-199.9";
                            return false;
                        case 2:
                            txtAnalogOutDisplay1.Text = output.ToString("0.00");
                            if (txtAnalogOutDisplay1.Text.Length <= 6 && output >= -19.99M)
                                break;
                            txtAnalogOutDisplay1.Text = "-19.99";
                            return false;
                        case 3:
                            txtAnalogOutDisplay1.Text = output.ToString("0.000");
                            if (txtAnalogOutDisplay1.Text.Length <= 6 && output >= -1.999M)
                                break;
                            txtAnalogOutDisplay1.Text = "-1.999";
                            return false;
                    }
                // Also returned when displayDP matches no case, leaving the text as typed.
                return true;        //validated
            }
            // Reached only when MVHelper.IsNumeric accepted the text but decimal.TryParse did not.
            return false;
        }

        /// <summary>
        /// Cancels the focus change for txtAnalogOutDisplay1 and shows the same displayDP-based
        /// range message used by the relay entries.
        /// </summary>
        private void txtAnalogOutDisplay1_Validating(object sender, CancelEventArgs e)
        {
            if (txtAnalogOutDisplay1_Validate() == false)
            {
                e.Cancel = true;
                string sMin = MVHelper.MoveDecimalPoint("-1999", displayDP);
                string sMax = MVHelper.MoveDecimalPoint("9999", displayDP);
                MessageBox.Show("Value must be between " + sMin + " and " + sMax + ".", "Error");
            }
        }

        //RetransmitDisplay2 validation
        private bool txtAnalogOutDisplay2_Validate()
        {
            // Uses the same two-stage check as txtAnalogOutDisplay1_Validate: MVHelper.IsNumeric
            // first, then decimal.TryParse, then the displayDP range rules.
            if (MVHelper.IsNumeric(txtAnalogOutDisplay2.Text, false) == false)
                return false;

            decimal output;
            if (decimal.TryParse(txtAnalogOutDisplay2.Text, out output))
            {
                if (output >= 0.0M)
                    switch (displayDP)
                    {
                        case 0:
                            txtAnalogOutDisplay2.Text = output.ToString("0.");
                            if (txtAnalogOutDisplay2.Text.Length > 4)
                            {
                                txtAnalogOutDisplay2.Text = "9999";
                                return false;
                            }
                            break;
                        case 1:
                            txtAnalogOutDisplay2.Text = output.ToString("0.0");
                            if (txtAnalogOutDisplay2.Text.Length > 5)
                            {
                                txtAnalogOutDisplay2.Text = "999.9";
                                return false;
                            }
                            break;
                        case 2:
                            txtAnalogOutDisplay2.Text = output.ToString("0.00");
                            if (txtAnalogOutDisplay2.Text.Length > 5)
                            {
                                txtAnalogOutDisplay2.Text = "99.99";
                                return false;
                            }
                            break;
                        case 3:
                            txtAnalogOutDisplay2.Text = output.ToString("0.000");
                            if (txtAnalogOutDisplay2.Text.Length > 5)
                            {
                                txtAnalogOutDisplay2.Text = "9.999";
                                return false;
                            }
                            break;
                    }
                else
                    switch (displayDP)
                    {
                        // With displayDP 0, -2500 formats as "-2500", passes the length test,
                        // fails the bound comparison and becomes "-1999".
                        case 0:
                            txtAnalogOutDisplay2.Text = output.ToString("0.");
                            if (txtAnalogOutDisplay2.Text.Length <= 5 && output >= -1999.0M)
                                break;
                            txtAnalogOutDisplay2.Text = "-1999";
                            return false;
                        case 1:
                            txtAnalogOutDisplay2.Text = output.ToString("0.0");
                            if (txtAnalogOutDisplay2.Text.Length <= 6 && output >= -199.9M)
                                break;
                            txtAnalogOutDisplay2.Text = "-199.9";
                            return false;
                        case 2:
                            txtAnalogOutDisplay2.Text = output.ToString("0.00");
                            if (txtAnalogOutDisplay2.Text.Length <= 6 && output >= -19.99M)
                                break;
                            txtAnalogOutDisplay2.Text = "-19.99";
                            return false;
                        case 3:
                            txtAnalogOutDisplay2.Text = output.ToString("0.000");
                            if (txtAnalogOutDisplay2.Text.Length <= 6 && output >= -1.999M)
                                break;
                            txtAnalogOutDisplay2.Text = "-1.999";
                            return false;
                    }
                return true;        //validated
            }
            // Reached when MVHelper.IsNumeric accepted the text but decimal.TryParse could not
            // read it.
            return false;
        }

        /// <summary>
        /// Keeps focus in txtAnalogOutDisplay2 and reports the displayDP range whenever
        /// txtAnalogOutDisplay2_Validate refuses the value.
        /// </summary>
        private void txtAnalogOutDisplay2_Validating(object sender, CancelEventArgs e)
        {
            if (txtAnalogOutDisplay2_Validate() == false)
            {
                e.Cancel = true;
                string sMin = MVHelper.MoveDecimalPoint("-1999", displayDP);
                string sMax = MVHelper.MoveDecimalPoint("9999", displayDP);
                MessageBox.Show("Value must be between " + sMin + " and " + sMax + ".", "Error");
            }
        }
    }
}
