using System.IO.Ports;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Chooses the serial port and baud rate.
    /// </summary>
    public partial class frmSerialSetup : Form
    {
        public string PortName
        {
            get { return (string)cbPortName.SelectedItem; }
        }

        public string BaudRate
        {
            get { return (string)cbBaudRate.SelectedItem; }
        }

        /// <summary>
        /// Lists the ports found and the common baud rates, and selects the given ones (added to
        /// the lists when missing).
        /// </summary>
        public frmSerialSetup(string portName, string baudRate)
        {
            InitializeComponent();
            cbPortName.Items.AddRange(SerialPort.GetPortNames());
            if (!cbPortName.Items.Contains(portName))
            {
                cbPortName.Items.Add(portName);
            }
            cbPortName.SelectedItem = portName;
            if (!cbBaudRate.Items.Contains(baudRate))
            {
                cbBaudRate.Items.Add(baudRate);
            }
            cbBaudRate.SelectedItem = baudRate;
        }
    }
}
