using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Shown while the main window loads; shows the loading progress.
    /// </summary>
    public partial class frmSplash : Form
    {
        public frmSplash()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the progress bar to percent (0-100) and repaints at once, as the caller keeps
        /// the UI thread busy while loading.
        /// </summary>
        public void UpdateProgressBar(int percent)
        {
            progressBar1.Value = percent;
            Refresh();
        }
    }
}
