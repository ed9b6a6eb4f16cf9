using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Asks for a new two-digit meter address ("00" to "99") for the current meter.
    /// </summary>
    public partial class frmAddress : Form
    {
        /// <summary>
        /// The address chosen, two digits.
        /// </summary>
        public string Address
        {
            get { return (string)cbAddress.SelectedItem; }
        }

        /// <summary>
        /// Lists the addresses and selects the current meter's address.
        /// </summary>
        public frmAddress(frmSingle parent)
        {
            InitializeComponent();
            for (int i = 0; i < 100; i++)
            {
                cbAddress.Items.Add(i.ToString("00"));
            }
            string current = parent.configArray[parent.GetCurrentMeterId()].settings.MeterAddress;
            cbAddress.SelectedIndex = System.Math.Max(0, cbAddress.Items.IndexOf(current));
        }
    }
}
