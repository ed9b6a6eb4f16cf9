using System;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Modeless window telling the user that a relay/alarm changed state. OK closes (and
    /// disposes) it; frmSingle makes a new one when the last was disposed.
    /// </summary>
    public partial class frmAlert : Form
    {
        public frmAlert(frmSingle parent)
        {
            InitializeComponent();
            Owner = parent;
        }

        public void setDisplayMessage(string message)
        {
            lblMessage.Text = message;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
