/*
 * Checks numeric text boxes on the meter configuration form, maps Ctrl-key shortcuts to menu
 * handlers, and rewrites displayed values when a decimal-point combo changes. Each Validating
 * handler sets e.Cancel until the text parses and lies in range, and the analog and sensor-break
 * handlers also reformat accepted text to two decimals. The three decimal handlers act only when
 * cbInputType matches them. They then store the digit count in the shared displayDP field, update
 * the affected boxes, and finish with UpdateToolTips. The form's components are released on
 * disposal, and two getters expose the fail-safe checkboxes.
 */
using System;
using System.Windows.Forms;

namespace MeterView
{
    public partial class frmMeterConfig : System.Windows.Forms.Form
    {
        /// <summary>
        /// Accepts 0 to 23.99 with both ends inclusive, so 23.99 passes and 24 is refused. The same
        /// rules are repeated for output 2 and the sensor-break box below.
        /// </summary>
        private void txtAnalogOutOutput1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // double.Parse without a format provider uses the current culture, so the decimal
                // separator the user types must match the system setting.
                double d = double.Parse(this.txtAnalogOutOutput1.Text);
                if ((d < 0) || (d > 23.99))
                {
                    // Setting Cancel keeps focus in this box, so the user cannot move on until the
                    // value is accepted.
                    e.Cancel = true;
                    MessageBox.Show("Please enter a decimal value between 0.00 and 23.99");
                }
                else
                {
                    // Rewrites the accepted text in a fixed two-decimal form, for example "4"
                    // becomes "4.00" and "7.1" becomes "7.10".
                    this.txtAnalogOutOutput1.Text = d.ToString("0.00");
                }
            }
            catch (FormatException)
            {
                // Reached for empty text or text that is not a number, and handled the same way as
                // an out-of-range value.
                e.Cancel = true;
                MessageBox.Show("Please enter a decimal value between 0.00 and 23.99");
            }
        }

        /// <summary>
        /// Same range and reformatting as output 1, applied to the second analog output box.
        /// </summary>
        private void txtAnalogOutOutput2_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                double d = double.Parse(this.txtAnalogOutOutput2.Text);
                if ((d < 0) || (d > 23.99))
                {
                    e.Cancel = true;
                    MessageBox.Show("Please enter a decimal value between 0.00 and 23.99");
                }
                else
                {
                    this.txtAnalogOutOutput2.Text = d.ToString("0.00");
                }
            }
            catch (FormatException)
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a decimal value between 0.00 and 23.99");
            }
        }

        /// <summary>
        /// Same 0 to 23.99 range and two-decimal reformatting as the analog output boxes.
        /// </summary>
        private void txtSensorBreak_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                double d = double.Parse(this.txtSensorBreak.Text);
                if ((d < 0) || (d > 23.99))
                {
                    e.Cancel = true;
                    MessageBox.Show("Please enter a decimal value between 0.00 and 23.99");
                }
                else
                {
                    this.txtSensorBreak.Text = d.ToString("0.00");
                }
            }
            catch (FormatException)
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a decimal value between 0.00 and 23.99");
            }
        }

        /// <summary>
        /// Range is -19.9 to 19.9, and unlike the handlers above, the accepted text is left exactly
        /// as typed.
        /// </summary>
        private void txtAdjust_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                float d = float.Parse(this.txtAdjust.Text);
                // The float is widened to double for this comparison. Typed "19.9" parses to a
                // float slightly below the double 19.9, so it passes, and "-19.9" passes for the
                // same reason.
                if ((d < -19.9) || (d > 19.9))
                {
                    e.Cancel = true;
                    MessageBox.Show("Please enter a decimal value between -19.9 and 19.9");
                }
            }
            catch (FormatException)
            {
                e.Cancel = true;
                MessageBox.Show("Please enter a decimal value between -19.9 and 19.9");
            }
        }

        /// <summary>
        /// Only the first matching Ctrl shortcut runs. Shift or Alt held together with Ctrl does
        /// not stop a match, because only e.Control is tested.
        /// </summary>
        private void frmMeterConfig_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.S)
            {
                // Each menu handler is called with a new plain object as sender and an empty
                // EventArgs, so those handlers must not depend on either argument.
                this.saveConfigurationToolStripMenuItem_Click(new object(), new EventArgs());
            }
            else if (e.Control && e.KeyCode == System.Windows.Forms.Keys.L)
            {
                this.loadConfigurationCtrlToolStripMenuItem_Click(new object(), new EventArgs());
            }
            else if (e.Control && e.KeyCode == System.Windows.Forms.Keys.E)
            {
                this.exportToHTMLCtrlEToolStripMenuItem_Click(new object(), new EventArgs());
            }
            else if (e.Control && e.KeyCode == System.Windows.Forms.Keys.I)
            {
                this.importFromHTMLCtrlIToolStripMenuItem_Click(new object(), new EventArgs());
            }
            else if (e.Control && e.KeyCode == System.Windows.Forms.Keys.P)
            {
                this.printConfigurationCtrlPToolStripMenuItem_Click(new object(), new EventArgs());
            }
            else if (e.Control && e.KeyCode == System.Windows.Forms.Keys.X)
            {
                this.exitToolStripMenuItem_Click(new object(), new EventArgs());
            }
            else if (e.Control && e.KeyCode == System.Windows.Forms.Keys.K)
            {
                this.lockMeterToolStripMenuItem_Click(new object(), new EventArgs());
            }
            else if (e.Control && e.KeyCode == System.Windows.Forms.Keys.U)
            {
                this.unlockMeterToolStripMenuItem_Click(new object(), new EventArgs());
            }
            else if (e.Control && e.KeyCode == System.Windows.Forms.Keys.H)
            {
                this.changePasswordToolStripMenuItem_Click(new object(), new EventArgs());
            }
        }

        /// <summary>
        /// Works only while cbInputType is at index 0. Otherwise it returns before displayDP or any
        /// text is touched.
        /// </summary>
        private void cbDecimalI_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cbInputType.SelectedIndex != 0)
            {
                return;
            }
            // Combo index i gives 3 - i decimal places. Index 0 gives 3, and index 3 gives 0.
            this.displayDP = 3 - this.cbDecimalI.SelectedIndex;
            // Each box is rewritten only if MVHelper.IsNumeric accepts its text. Blank or
            // non-numeric entries are left as they are.
            if (MVHelper.IsNumeric(this.txtScalingCurrentDisplay1.Text, false))
            {
                this.txtScalingCurrentDisplay1.Text = MVHelper.MoveDecimalPoint(this.txtScalingCurrentDisplay1.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtScalingCurrentDisplay2.Text, false))
            {
                this.txtScalingCurrentDisplay2.Text = MVHelper.MoveDecimalPoint(this.txtScalingCurrentDisplay2.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtCutoff.Text, false))
            {
                this.txtCutoff.Text = MVHelper.MoveDecimalPoint(this.txtCutoff.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtAnalogOutDisplay1.Text, false))
            {
                this.txtAnalogOutDisplay1.Text = MVHelper.MoveDecimalPoint(this.txtAnalogOutDisplay1.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtAnalogOutDisplay2.Text, false))
            {
                this.txtAnalogOutDisplay2.Text = MVHelper.MoveDecimalPoint(this.txtAnalogOutDisplay2.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtRA1SetPoint.Text, false))
            {
                this.txtRA1SetPoint.Text = MVHelper.MoveDecimalPoint(this.txtRA1SetPoint.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtRA1Reset.Text, false))
            {
                this.txtRA1Reset.Text = MVHelper.MoveDecimalPoint(this.txtRA1Reset.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtRA2SetPoint.Text, false))
            {
                this.txtRA2SetPoint.Text = MVHelper.MoveDecimalPoint(this.txtRA2SetPoint.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtRA2Reset.Text, false))
            {
                this.txtRA2Reset.Text = MVHelper.MoveDecimalPoint(this.txtRA2Reset.Text, this.displayDP);
            }
            // Runs after every box is updated, so the tooltips reflect the new decimal setting.
            this.UpdateToolTips();
        }

        /// <summary>
        /// Mirrors the handler above for cbInputType index 1. It rewrites the voltage scaling boxes
        /// instead of the current scaling boxes, along with the shared cutoff, analog output and
        /// relay boxes.
        /// </summary>
        private void cbDecimalV_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cbInputType.SelectedIndex != 1)
            {
                return;
            }
            // Uses the same 3 - index mapping, for example index 1 gives 2 decimal places.
            this.displayDP = 3 - this.cbDecimalV.SelectedIndex;
            if (MVHelper.IsNumeric(this.txtCutoff.Text, false))
            {
                this.txtCutoff.Text = MVHelper.MoveDecimalPoint(this.txtCutoff.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtScalingVoltageDisplay1.Text, false))
            {
                this.txtScalingVoltageDisplay1.Text = MVHelper.MoveDecimalPoint(this.txtScalingVoltageDisplay1.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtScalingVoltageDisplay2.Text, false))
            {
                this.txtScalingVoltageDisplay2.Text = MVHelper.MoveDecimalPoint(this.txtScalingVoltageDisplay2.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtAnalogOutDisplay1.Text, false))
            {
                this.txtAnalogOutDisplay1.Text = MVHelper.MoveDecimalPoint(this.txtAnalogOutDisplay1.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtAnalogOutDisplay2.Text, false))
            {
                this.txtAnalogOutDisplay2.Text = MVHelper.MoveDecimalPoint(this.txtAnalogOutDisplay2.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtRA1SetPoint.Text, false))
            {
                this.txtRA1SetPoint.Text = MVHelper.MoveDecimalPoint(this.txtRA1SetPoint.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtRA1Reset.Text, false))
            {
                this.txtRA1Reset.Text = MVHelper.MoveDecimalPoint(this.txtRA1Reset.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtRA2SetPoint.Text, false))
            {
                this.txtRA2SetPoint.Text = MVHelper.MoveDecimalPoint(this.txtRA2SetPoint.Text, this.displayDP);
            }
            if (MVHelper.IsNumeric(this.txtRA2Reset.Text, false))
            {
                this.txtRA2Reset.Text = MVHelper.MoveDecimalPoint(this.txtRA2Reset.Text, this.displayDP);
            }
            this.UpdateToolTips();
        }

        /// <summary>
        /// Handles every cbInputType index of 2 or above. Unlike the other two decimal handlers, it
        /// leaves the scaling and cutoff boxes alone.
        /// </summary>
        private void cbDecimalRT_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cbInputType.SelectedIndex < 2)
            {
                return;
            }
            // Uses a different base from the other decimal combos. Index 0 gives 1 decimal place
            // and index 1 gives 0.
            this.displayDP = 1 - this.cbDecimalRT.SelectedIndex;
            // Instead of calling MoveDecimalPoint directly, this handler calls each field's own
            // _Validate method once displayDP is set, and only for boxes whose text is numeric.
            if (MVHelper.IsNumeric(this.txtAnalogOutDisplay1.Text, false))
            {
                this.txtAnalogOutDisplay1_Validate();
            }
            if (MVHelper.IsNumeric(this.txtAnalogOutDisplay2.Text, false))
            {
                this.txtAnalogOutDisplay2_Validate();
            }
            if (MVHelper.IsNumeric(this.txtRA1SetPoint.Text, false))
            {
                this.txtRA1SetPoint_Validate();
            }
            if (MVHelper.IsNumeric(this.txtRA1Reset.Text, false))
            {
                this.txtRA1Reset_Validate();
            }
            if (MVHelper.IsNumeric(this.txtRA2SetPoint.Text, false))
            {
                this.txtRA2SetPoint_Validate();
            }
            if (MVHelper.IsNumeric(this.txtRA2Reset.Text, false))
            {
                this.txtRA2Reset_Validate();
            }
            // The tooltips are refreshed after all the field validations above have run.
            this.UpdateToolTips();
        }

        /// <summary>
        /// Follows the standard dispose pattern. The designer components are released only on an
        /// explicit dispose and when the container exists, while the base class is always disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the live Checked state of the first fail-safe checkbox, read at the moment of
        /// the call.
        /// </summary>
        public bool getFailSafe1()
        {
            return this.cbFailSafe1.Checked;
        }

        /// <summary>
        /// Returns the live Checked state of the second fail-safe checkbox, in the same way as the
        /// getter above.
        /// </summary>
        public bool getFailSafe2()
        {
            return this.cbFailSafe2.Checked;
        }
    }
}
