using System;
using System.IO;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Shows the event log file that MVLogger writes.
    /// </summary>
    public partial class frmLogViewer : Form
    {
        public frmLogViewer(frmSingle parent)
        {
            InitializeComponent();
            // Built the same way as MVLogger's logDir and logFileName.
            string logDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + Properties.Settings.Default.CompanyName + @"\" + @"Logs";
            string logFileName = Path.Combine(logDir, "eventlog.dat");
            if (File.Exists(logFileName))
            {
                txtLog.Text = File.ReadAllText(logFileName);
                txtLog.SelectionStart = txtLog.TextLength;
            }
        }
    }
}
