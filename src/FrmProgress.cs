using System;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Shown (modeless) while settings are read from or written to a meter. The caller keeps the
    /// UI thread busy, so each call repaints at once.
    /// </summary>
    public partial class FrmProgress : Form
    {
        public FrmProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds steps to the total; each upload or download part adds its own.
        /// </summary>
        public void AddSteps(int steps)
        {
            progressBar1.Maximum += steps;
            Refresh();
        }

        public void CompleteStep(int steps)
        {
            progressBar1.Value = Math.Min(progressBar1.Value + steps, progressBar1.Maximum);
            Refresh();
        }

        public void Complete()
        {
            progressBar1.Value = progressBar1.Maximum;
            lblStatus.Text = "Complete.";
            Refresh();
        }
    }
}
