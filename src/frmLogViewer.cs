/*
 * Reads the whole log file into the read-only text box once, when the form is built; if the file
 * does not exist, the box stays empty.
 */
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
            string logFileName = MVLogger.LogFileName;
            if (File.Exists(logFileName))
            {
                txtLog.Text = File.ReadAllText(logFileName);
                txtLog.SelectionStart = txtLog.TextLength;
            }
        }
    }
}
