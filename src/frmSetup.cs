using System;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Asks for the number of meters to monitor (1, 10 or 100). OK stores it and marks the
    /// program configured.
    /// </summary>
    public partial class frmSetup : Form
    {
        public frmSetup()
        {
            InitializeComponent();
            cbMeters.SelectedItem = Properties.Settings.Default.TotalMeters.ToString();
            if (cbMeters.SelectedIndex < 0)
            {
                cbMeters.SelectedIndex = 0;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.TotalMeters = Convert.ToInt32(cbMeters.SelectedItem);
            Properties.Settings.Default.Configured = true;
            Properties.Settings.Default.Save();
        }
    }
}
