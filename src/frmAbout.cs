/*
 * Fills the About dialog's labels from application settings and the running assembly's version,
 * after InitializeComponent has created them.
 */
using System.Reflection;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Shows the program name, version and build.
    /// </summary>
    public partial class frmAbout : Form
    {
        public frmAbout()
        {
            InitializeComponent();
            lblProgram.Text = Properties.Settings.Default.CompanyProgramName;
            lblVersion.Text = Properties.Settings.Default.BuildVersion + " (" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + ")";
            lblBuild.Text = "Build " + Properties.Settings.Default.BuildNumber;
        }
    }
}
