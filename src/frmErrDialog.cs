using System;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// The one modeless window that reports a communication error. frmSingle keeps the instance
    /// and shows it again without checking IsDisposed, so closing it by the user only hides it.
    /// </summary>
    public partial class frmErrDialog : Form
    {
        private static frmErrDialog instance;

        private frmErrDialog(frmSingle parent)
        {
            InitializeComponent();
            Owner = parent;
        }

        /// <summary>
        /// Returns the single instance, making a new one when there is none or it was disposed.
        /// </summary>
        public static frmErrDialog GetInstance(frmSingle parent)
        {
            if (instance == null || instance.IsDisposed)
            {
                instance = new frmErrDialog(parent);
            }
            return instance;
        }

        public void setDisplayMessage(string message)
        {
            lblMessage.Text = message;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void frmErrDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
