using System;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Changes the lockout password of the meter at address. The current password (pwd, "0000"
    /// when unlocked) must be entered before the new one is accepted.
    /// </summary>
    public partial class frmChangePwd : Form
    {
        private string pwd;

        /// <summary>
        /// The new password, set when OK is pressed with the right current password.
        /// </summary>
        public string NewPwd { get; private set; }

        public frmChangePwd(string address, string pwd)
        {
            InitializeComponent();
            this.pwd = pwd;
            Text = "Change Password - Meter Address " + address;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtOldPwd.Text != pwd)
            {
                MessageBox.Show("Incorrect password.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                DialogResult = DialogResult.None;
                return;
            }
            NewPwd = txtNewPwd.Text;
        }
    }
}
