/*
 * Copies one meter's display options from a Settings object into the controls when the form is
 * built, and copies every control back into that object in btnOK_Click. The two show flags are
 * kept as the strings "True" and "False" rather than as booleans. Colour choices are plain text,
 * so whatever name the user picks or types is stored as it is.
 */
using System;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Edits the display options of one meter: tag, units, colours and relay tags. OK writes the
    /// edits into the Settings object given; Cancel leaves it unchanged.
    /// </summary>
    public partial class frmCustomize : Form
    {
        private Settings settings;

        public frmCustomize(Settings settings)
        {
            InitializeComponent();
            this.settings = settings;
            // All five colour boxes get the same ten names, but the boxes use DropDown style, so a
            // typed name outside this list is still accepted and saved.
            string[] colors = { "Red", "Lime", "Green", "Yellow", "Orange", "Blue", "Cyan", "Magenta", "White", "Black" };
            foreach (ComboBox cb in new ComboBox[] { cbForeColor, cbRelay1OnColor, cbRelay1OffColor, cbRelay2OnColor, cbRelay2OffColor })
            {
                cb.Items.AddRange(colors);
            }
            txtTag.Text = settings.Tag;
            // Any value other than "True" in any letter case, including an empty or null string,
            // leaves the box unchecked.
            chkShowTag.Checked = string.Equals(settings.ShowTag, "True", StringComparison.CurrentCultureIgnoreCase);
            txtDisplayUnits.Text = settings.DisplayUnits;
            chkShowDisplayUnits.Checked = string.Equals(settings.ShowDisplayUnits, "True", StringComparison.CurrentCultureIgnoreCase);
            cbForeColor.Text = settings.ForeColor;
            txtRelay1OnTag.Text = settings.Relay1OnTag;
            cbRelay1OnColor.Text = settings.Relay1OnColor;
            txtRelay1OffTag.Text = settings.Relay1OffTag;
            cbRelay1OffColor.Text = settings.Relay1OffColor;
            txtRelay2OnTag.Text = settings.Relay2OnTag;
            cbRelay2OnColor.Text = settings.Relay2OnColor;
            txtRelay2OffTag.Text = settings.Relay2OffTag;
            cbRelay2OffColor.Text = settings.Relay2OffColor;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            settings.Tag = txtTag.Text;
            // The flag is written back in the same string form the constructor parses, so
            // reopening the form shows the same state.
            settings.ShowTag = chkShowTag.Checked ? "True" : "False";
            settings.DisplayUnits = txtDisplayUnits.Text;
            settings.ShowDisplayUnits = chkShowDisplayUnits.Checked ? "True" : "False";
            settings.ForeColor = cbForeColor.Text;
            settings.Relay1OnTag = txtRelay1OnTag.Text;
            settings.Relay1OnColor = cbRelay1OnColor.Text;
            settings.Relay1OffTag = txtRelay1OffTag.Text;
            settings.Relay1OffColor = cbRelay1OffColor.Text;
            settings.Relay2OnTag = txtRelay2OnTag.Text;
            settings.Relay2OnColor = cbRelay2OnColor.Text;
            settings.Relay2OffTag = txtRelay2OffTag.Text;
            settings.Relay2OffColor = cbRelay2OffColor.Text;
        }
    }
}
