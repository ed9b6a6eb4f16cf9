using System;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Asks for the meter's lockout password: the new one that locks the meter (newPwd true) or
    /// the current one that unlocks it.
    /// </summary>
    public partial class frmPwd : Form
    {
        /// <summary>
        /// The password entered, set when OK is pressed.
        /// </summary>
        public string pwd;

        public frmPwd(bool newPwd)
        {
            InitializeComponent();
            if (newPwd)
            {
                Text = "Lock Meter";
                lblPwd.Text = "Enter the new password that locks the meter:";
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            pwd = txtPwd.Text;
        }
    }
}
