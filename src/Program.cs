using System;
using System.Linq;
using System.Windows.Forms;

namespace MeterView
{
    static class Program
    {
        /// <summary>
        /// The main entry point. "/debug" or "-debug" selects the tab-separated text log.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool debugMode = args.Any(a => a.Equals("/debug", StringComparison.OrdinalIgnoreCase) || a.Equals("-debug", StringComparison.OrdinalIgnoreCase));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmSingle(debugMode));
        }
    }
}
