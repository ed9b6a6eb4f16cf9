/*
 * Talks to a meter over a serial port with a framed text protocol. Each request is \x01, address,
 * function code, data, checksum and \x03. Each reply is collected as spaced hex text running from
 * a 0x02 byte to a 0x03 byte. One shared instance, made through Instance, first probes for a port
 * that answers a test request and then owns comPort. Its DataReceived handler builds replies into
 * receivedDataString and receivedPacket, and _eventReceived, set from OnPacketRecieved, releases
 * the sender that is waiting. QueryMeter is the blocking request and reply call; the firmware
 * probes and the Download_*_Settings routines chain it to fill a Config, and GetMeterReading is
 * the polling path that feeds a BlockingCollection. Requests must not overlap, because every
 * sender shares the same packet object, hex buffer and wait handle.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using System.Collections.Generic;

using StringExtensions;

namespace MeterView
{
    /// <summary>
    /// Fixes the type's COM GUID, so the identifier stays the same from build to build when the
    /// class is exposed to COM.
    /// </summary>
    [GuidAttribute("E73C671D-460A-4AAB-A2DB-5434E841B69C")]
    public class TelnodorComm : IDisposable
    {

        /// <summary>
        /// The one shared object that Instance creates on its first call and returns afterwards.
        /// Every caller works with the same port, buffer and wait handle.
        /// </summary>
        private static TelnodorComm _instance;
        /// <summary>
        /// The port used for all meter traffic after construction. DetectAvailablePort uses its own
        /// temporary port and closes it before this one is set up.
        /// </summary>
        private SerialPort comPort;
        /// <summary>
        /// Hex text of the bytes received so far for the reply being assembled, such as "02 31 30
        /// ". Each byte is two digits followed by a space, so a search for "02" or "03" can only
        /// match a whole 0x02 or 0x03 byte, never digits from two neighbouring bytes. Both receive
        /// handlers share this buffer, and OnPacketRecieved empties it.
        /// </summary>
        private StringBuilder receivedDataString = new StringBuilder();

        public Queue<string> GetQueue()
        {
            return queuedData;
        }

        /// <summary>
        /// Hands out the same BlockingCollection that GetMeterReading adds to. The consumer
        /// therefore takes packets from this object's collection itself.
        /// </summary>
        public BlockingCollection<TelnodorRxPacket> GetBCQueue()
        {
            return bcQueue;
        }

        /// <summary>
        /// Auto-reset wait handle linking the receive side to the senders. OnPacketRecieved and
        /// serialPort_Rx set it; QueryMeter, TestRead, GetMeterReading, the relay acknowledgements
        /// and DetectAvailablePort wait on it. Each Set releases one wait and then resets by
        /// itself. A Set made while nobody is waiting stays pending and lets the next WaitOne
        /// return at once.
        /// </summary>
        private AutoResetEvent _eventReceived;
        /// <summary>
        /// The packet object that the comPort receive handler writes DataReceived and address into,
        /// and that QueryMeter returns from. ResetPacket replaces it with a new object, so code
        /// that keeps a reference must read this field again after that call.
        /// </summary>
        private TelnodorRxPacket receivedPacket = new TelnodorRxPacket();
        private Queue<string> queuedData = new Queue<string>();

        /// <summary>
        /// Readings produced by GetMeterReading, one packet per poll, including "Err" packets for
        /// polls that timed out.
        /// </summary>
        private BlockingCollection<TelnodorRxPacket> bcQueue = new BlockingCollection<TelnodorRxPacket>();

        /// <summary>
        /// Set from PacketCounter after each poll in GetMeterReading, so it holds the running count
        /// of packets put into bcQueue.
        /// </summary>
        public int PacketsEnqueued
        {
            get; set;
        }

        /// <summary>
        /// Float-table values: indices 0 to 24 come from function 35 and indices 25 and 26 from
        /// function 45. The input-value formulas read entries 19, 20, 22 and 23, so the table loop
        /// must run before the inputs are read. An entry whose query fails keeps the value from an
        /// earlier download, or zero on the first.
        /// </summary>
        private float[] floatParams = new float[28];
        /// <summary>
        /// Twenty-five two-hex-digit strings that DownloadMeterConfig writes before it chooses a
        /// settings routine.
        /// </summary>
        string[] floatTableParams = new string[25];
        /// <summary>
        /// Text form of floatParams. Table entries get seven decimals; entries 25 and 26 get two.
        /// </summary>
        string[] strFloatParams = new string[27];
        public MVLogger MVLogWriter = MVLogger.Instance;

        private DataMode DataMode
        {
            get; set;
        }

        /// <summary>
        /// The owning form. Its CommStarted flag gates packet validation and polling, QueryMeter
        /// calls its stop handler, and GetMeterReading calls its Consume method after each poll.
        /// </summary>
        public frmSingle ParentMeter
        {
            get; set;
        }

        public string getPortName()
        {
            return comPort.PortName;
        }

        public string getBaudRate()
        {
            return comPort.BaudRate.ToString();
        }

        /// <summary>
        /// Changes the baud rate only when it differs from the current one. If the port is open, it
        /// is closed around the change and opened again, so the caller finds the same open or
        /// closed state afterwards. A rate that is not a whole number makes Convert.ToInt32 throw
        /// before anything changes.
        /// </summary>
        public void setBaudRate(string rate)
        {
            bool needReopen = false;

            if (comPort.BaudRate != Convert.ToInt32(rate))
            {
                if (this.IsOpen())
                {
                    needReopen = true;
                    this.Close();
                }

                comPort.BaudRate = Convert.ToInt32(rate);

                if (needReopen) this.Open();
            }
        }

        /// <summary>
        /// Changes the port name the same way setBaudRate changes the rate. Closing first is
        /// required here, because SerialPort refuses a new PortName while the port is open. If the
        /// new name cannot be opened, Open throws and the port stays closed.
        /// </summary>
        public void setPortName(string value)
        {
            bool needReopen = false;

            if (comPort.PortName != value)
            {
                if (this.IsOpen())
                {
                    needReopen = true;
                    this.Close();
                }

                comPort.PortName = value;

                if (needReopen) this.Open();
            }
        }

        public double UpdateRate
        {
            get; set;
        }
        /// <summary>
        /// Drops received bytes that have not been read yet. Nothing happens on a closed port,
        /// because DiscardInBuffer throws when the port is not open.
        /// </summary>
        public void FlushInputBuffer()
        {
            if (comPort.IsOpen)
                comPort.DiscardInBuffer();
        }
        public void FlushOutputBuffer()
        {
            if (comPort.IsOpen)
                comPort.DiscardOutBuffer();
        }
        public bool IsOpen()
        {
            return comPort.IsOpen;
        }
        /// <summary>
        /// Opens the port if it is closed. An absent or busy port makes SerialPort.Open throw to
        /// the caller.
        /// </summary>
        public void Open()
        {
                if (!comPort.IsOpen)
                    comPort.Open();
        }
        /// <summary>
        /// Closes the port if it is open. Any exception is logged and swallowed, so callers such as
        /// setBaudRate always go on to their next step.
        /// </summary>
        public void Close()
        {
            try
            {
                if (comPort.IsOpen)
                    comPort.Close();
            }
            catch (Exception e)
            {
                string hi = "Exception in Close: " + e.Message;
                MVLogWriter.LogEvent(hi, false);
            }
        }
        public event System.EventHandler ReceiveCompleted;

        public bool Enabled
        {
            get; set;
        }

        public bool Configure
        {
            get; set;
        }

        public string SoftwareVersion
        {
            get; set;
        }

        public string FirmwareRevision
        {
            get; set;
        }

        /// <summary>
        /// Lock-status text decoded from the last function EF reply by the 2.0 and 2.5 routines.
        /// Those routines compare it with "0000".
        /// </summary>
        public string Lockout
        {
            get; set;
        }

        /// <summary>
        /// Filter value parsed from the last function 22 reply by the 2.0 and 3.0 routines. The 2.5
        /// routine copies the reply text to the Config without setting this property.
        /// </summary>
        public int Filter
        {
            get; set;
        }

        private int QueryTimeout
        {
            get; set;
        }

        /// <summary>
        /// Running count of enqueued packets. GetMeterReading increments it with ++ and converts it
        /// to int for PacketsEnqueued.
        /// </summary>
        private Counter PacketCounter
        {
            get; set;
        }


        /// <summary>
        /// Creates the shared object on the first call and returns it on every call. Only the first
        /// call's arguments take effect; later calls get the existing object whatever they pass.
        /// </summary>
        public static TelnodorComm Instance(frmSingle parentMeter, int baud = 2400, string inPort = "COM1")
        {
            if (_instance == null)
                _instance = new TelnodorComm(parentMeter, baud, inPort);

            return _instance;
        }

        /// <summary>
        /// Builds the object in an order the probe depends on: the wait handle must exist before
        /// DetectAvailablePort runs, because the probe's receive handler sets it. The probe's
        /// answer becomes comPort's name; when the probe returns null, the saved name is used. The
        /// baud rate comes from settings, the 8-N-1 framing is set here, and the port is left
        /// closed. The chosen name is written back to the settings, so the next start probes it
        /// first.
        /// </summary>
        private TelnodorComm(frmSingle parentMeter, int baud = 2400, string inPort = "COM1")
        {
            ParentMeter = parentMeter;
            _eventReceived = new AutoResetEvent(false);

            // Runs before comPort exists and uses a temporary port that it always closes, so
            // comPort can open the same device afterwards.
            string port = DetectAvailablePort();

            comPort = new SerialPort();
            comPort.BaudRate = Properties.Settings.Default.BaudRate.ToInteger();
            comPort.PortName =  port ?? Properties.Settings.Default.PortName;
            comPort.DataBits = 8;
            comPort.Parity = Parity.None;
            comPort.StopBits = StopBits.One;
            comPort.RtsEnable = false;
            comPort.ReadTimeout = 5000;  // 5 second timeout 
            comPort.WriteTimeout = 5000;
            // Replies are assembled by serialPort_GMR_DataReceived, which SerialPort calls on a
            // worker thread, not on the UI thread.
            comPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_GMR_DataReceived);
            // Any line error empties the driver's input buffer; see comPort_ErrorReceived.
            comPort.ErrorReceived += comPort_ErrorReceived;
            ReceiveCompleted += TelnodorComm_ReceiveCompleted;
            // Ties the first packet object to OnPacketRecieved. ResetPacket repeats this for every
            // replacement packet, because a new object starts with no handlers.
            receivedPacket.PacketReceived += OnPacketRecieved;

            // Set the comport to the default DataMode.Text
            DataMode = DataMode.Text;

            Array.Clear(strFloatParams, 0, strFloatParams.Length);
            Array.Clear(floatParams, 0, floatParams.Length);

            // Save to app config
            Properties.Settings.Default.PortName = comPort.PortName;
            Properties.Settings.Default.Save();

            PacketCounter = new Counter();

        }

        /// <summary>
        /// Finds a port with a meter by sending a test request and waiting for any reply that holds
        /// a 0x02 byte. The saved port gets 2 s. If it fails, each port from
        /// SerialPort.GetPortNames gets 1 s in turn, and the first one that answers is saved and
        /// returned. The result is null when no port answers or an exception stops the search, and
        /// the finally block closes the temporary port in every case.
        /// </summary>
        public string DetectAvailablePort()
        {
            string[] ports = SerialPort.GetPortNames();

            DataMode = DataMode.Text;

            SerialPort _serialPort = new SerialPort();
            _serialPort.BaudRate = Properties.Settings.Default.BaudRate.ToInteger();
            _serialPort.DataBits = 8;
            _serialPort.Parity = Parity.None;
            _serialPort.StopBits = StopBits.One;
            _serialPort.RtsEnable = false;
            _serialPort.ReadTimeout = -1;  // blocking infinite timeout
            _serialPort.ReceivedBytesThreshold = 8;  // response packets are 19 bytes, but test packet is 8 bytes
            // The probe's receive side is serialPort_Rx. It only looks for a 0x02 byte and sets
            // _eventReceived; it never writes receivedPacket.
            _serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_Rx);

            try
            {
                StringBuilder functionCode = new StringBuilder();
                string testPacket = "";

                // test the configured port first
                _serialPort.PortName = Properties.Settings.Default.PortName;

                if (!_serialPort.IsOpen)
                {
                    // A port that cannot be opened is only logged. The IsOpen checks below then
                    // skip the write and send the search on to the full scan.
                    try
                    {
                        _serialPort.Open();
                    }
                    catch (Exception ex)
                    {
                        MVLogWriter.LogEvent("Port " + _serialPort.PortName + " not available: " + ex.Message, false);
                    }
                    _serialPort.DtrEnable = true;
                }
                // The probe request is \x01, "00109F" and \x03. It has the same shape as the
                // request TestRead sends, with "00" where TestRead puts the address.
                functionCode.Append((char) 0x01).Append("00109F").Append((char) 0x03);
                string tempString = functionCode.ToString();
                // Turns each character of the request into two uppercase hex digits: \x01 becomes
                // "01", '0' becomes "30" and 'F' becomes "46". MVHelper.StringToByteArray receives
                // that hex text and produces the bytes to write.
                for (int i = 0; i < tempString.Length; i++)
                    testPacket += string.Format("{0:X2}", Convert.ToInt32(tempString[i]));

                byte[] btSend = MVHelper.StringToByteArray(testPacket);

                // Writes only when the open succeeded. A write to a closed port would throw and
                // end the whole search in the catch block.
                if (_serialPort.IsOpen)
                {
                    _serialPort.Write(btSend, 0, btSend.Length);
                }

                // A port that did not open, or no answer within 2 s, closes the port and falls
                // through to the full scan. The scan reaches the saved port again if it is listed.
                if (!_serialPort.IsOpen || !_eventReceived.WaitOne(2000, false))
                {
                    // Closing the port also makes it possible to assign a new PortName in the loop
                    // below, because SerialPort rejects a name change on an open port.
                    _serialPort.Close();
                }
                else
                {

                    MVLogWriter.LogEvent("Port "+_serialPort.PortName+" connection detected", false);

                    receivedPacket.Clear();

                    // return the port name
                    return _serialPort.PortName;
                }

                // iterate through all of the available ports, searching for a meter
                foreach (string portItem in ports)
                {
                    // PortName can be assigned here because every earlier path that leaves an
                    // iteration without returning has closed the port: either Open failed, or the
                    // port was closed after a timeout.
                    _serialPort.PortName = portItem;
                    // The hex text is built by appending, so it is reset to empty for each port.
                    testPacket = "";

                    if (!_serialPort.IsOpen)
                    {
                        try
                        {
                            _serialPort.Open();
                        }
                        catch (Exception)
                        {
                            // A port that will not open, such as one held open elsewhere, is
                            // skipped without logging.
                            continue;
                        }
                        _serialPort.DtrEnable = true;
                    }

                    // The builder is cleared first; otherwise Append would add a second request
                    // after the first one.
                    functionCode.Clear();
                    functionCode.Append((char)0x01).Append("00109F").Append((char)0x03);

                    string tempString1 = functionCode.ToString();
                    for (int i = 0; i < tempString1.Length; i++)
                        testPacket += string.Format("{0:X2}", Convert.ToInt32(tempString1[i]));

                    btSend = MVHelper.StringToByteArray(testPacket);
                    // A write error here leaves the loop through the catch block, so the remaining
                    // ports are not tried and the method returns null.
                    _serialPort.Write(btSend, 0, btSend.Length);

                    // Scanned ports get 1 s each, half the saved port's 2 s. Five listed ports
                    // that never answer therefore cost about 5 s plus the time spent opening them.
                    if (!_eventReceived.WaitOne(1000, false))
                    {
                        _serialPort.Close();
                        continue;
                    }

                    MVLogWriter.LogEvent("Port " + portItem + " connection detected", false);
                    
                    receivedPacket.Clear();

                    // Only a port found by the scan is saved here. When the saved port answered,
                    // it is already the stored value.
                    Properties.Settings.Default.PortName = portItem;
                    Properties.Settings.Default.Save();

                    return portItem;
                }
            }           
            catch (Exception ex)
            {
                // Any unexpected exception ends the search. The finally block still closes the
                // port, and the method returns null.
                string errMsg = "Exception caught in DetectAvailablePort: " + ex.Message;
                MVLogWriter.LogEvent(errMsg, false);
            }
            finally
            {
                // Also runs on the return paths, so the port name handed back refers to a closed
                // port that comPort is free to open.
                _serialPort.Close();
            }

            // Null tells the constructor to fall back to the saved port name.
            return null;
       }

        private void RemoveClickEvents(SerialPort sp)
        {
            object objMouseDown = typeof(Control)
             .GetField("EventClick", BindingFlags.NonPublic | BindingFlags.Static)
             .GetValue(sp);
            EventHandlerList list = (EventHandlerList)sp.GetType().GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(sp, null);
            list.RemoveHandler(objMouseDown, list[objMouseDown]);
        }

        /// <summary>
        /// Runs when the current packet raises PacketReceived. It first releases the thread waiting
        /// on _eventReceived. It then empties the hex buffer and discards the port's input buffer,
        /// so bytes that follow a reply are not taken as the start of the next one. If comPort was
        /// closed, it is opened again first, because DiscardInBuffer throws on a closed port.
        /// </summary>
        private string OnPacketRecieved()
        {
            _eventReceived.Set();

            // Clear the received string for the next packet
            receivedDataString.Clear();

            // present re-enable the receive event
            if (!comPort.IsOpen)
                comPort.Open();

            // discard any data left in the input buffer
            comPort.DiscardInBuffer();

            return receivedPacket.DataReceived;
        }

        // Raise the ReceiveCompleted event
        private void OnReceiveCompleted(EventArgs e)
        {
            if (ReceiveCompleted != null)
                ReceiveCompleted(this, e);
        }

        //  Here's the event handler for byte receive events.
        //  It runs in the secondary thread, but delegates the
        //  handling of a received byte to the main thread.
        private void serialPort_Rx(object s, SerialDataReceivedEventArgs e)
        {
            // Serves only the temporary port in DetectAvailablePort. It reads whatever has arrived
            // and converts it to spaced hex. As soon as the new chunk or the buffer holds a 0x02
            // byte, it sets _eventReceived and empties the buffer. Length, end byte and content
            // are not checked, so any reply carrying a 0x02 counts as a meter.
            try
            {
                SerialPort sp = (SerialPort)s;

                // BytesToRead is sampled once. Bytes that arrive after this line stay in the
                // driver buffer for the next DataReceived call.
                byte[] buf = new byte[sp.BytesToRead];
                sp.Read(buf, 0, buf.Length);

                string strbuf = ByteToHex(buf);
                if (((!receivedDataString.ToString().Contains("02") && strbuf.Contains("02"))) || receivedDataString.ToString().Contains("02"))
                {
                    if (receivedDataString.ToString().Contains("02"))
                    {
                        receivedDataString.Remove(0, receivedDataString.ToString().IndexOf("02"));
                    }
                    if (strbuf.Contains("03"))
                    {
                        // we have the end of the packet. remove the rest
                        strbuf.Remove(strbuf.IndexOf("03") + 2, strbuf.Length - strbuf.IndexOf("03") - 2);
                    }
                    _eventReceived.Set();
                    receivedDataString.Clear();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, because this handler runs on the port's
                // worker thread, where nothing else would catch them.
                MVLogWriter.LogEvent("Exception caught in serialPort_Rx: " + ex.Message, false);
            }
        }

        /// <summary>
        /// Any line error, such as framing, parity or overrun, discards the driver's input buffer.
        /// The bytes around the error are therefore not read into the reply being assembled;
        /// receivedDataString itself is kept.
        /// </summary>
        private void comPort_ErrorReceived(object s, SerialErrorReceivedEventArgs e)
        {
            comPort.DiscardInBuffer();
        }

        /// <summary>
        /// Checks the assembled hex text of a reply. Each byte takes three characters, so byte k
        /// starts at index 3k. Substring(0,2) is byte 0, Substring(3,5) is bytes 1 and 2,
        /// Substring(6,2) is byte 2 and Substring(12,2) is byte 4. While communication is stopped
        /// every packet passes, and only packets whose bytes 1 and 2 are 31 30 reach the detailed
        /// checks. A packet too short for one of the substrings throws; the exception is logged and
        /// the packet counts as invalid.
        /// </summary>
        private bool validatePacket(String packet)
        {
            if (!ParentMeter.CommStarted) 
                return true;

            try 
            {
                // just test modbus from EventCapture packets
                if (packet.Substring(3, 5) != "31 30")
                    return true;                

                if (packet.Substring(0, 2) != "02") // Start of Text
                    return false;
                if (packet.Substring(6, 2) != "30" && // Summary
                    packet.Substring(6, 2) != "31" && // Input processing values
                    packet.Substring(6, 2) != "32" && // Input scaling values
                    packet.Substring(6, 2) != "33" && // Other parameters
                    packet.Substring(12, 2) != "55" && packet.Substring(12, 2) != "4F" &&
                    packet.Substring(12, 2) != "50" && packet.Substring(12, 2) != "2B" &&
                    packet.Substring(12, 2) != "2D")     // Unit Type
                    return false;
            }
            catch (Exception ex)
            {
                MVLogWriter.LogEvent("Exception in validate packet: "+ex.Message, false);
                return false;
            }

            return true;
        }

        //  Here's the event handler for byte receive events.
        //  It runs in the secondary thread, but delegates the
        //  handling of a received byte to the main thread.
        private void serialPort_GMR_DataReceived(object s, SerialDataReceivedEventArgs e)
        {
            // Assembles comPort replies. A chunk is kept only if it, or the buffer, holds a 0x02
            // byte, so noise before a start byte is dropped. Once a 0x03 byte follows a 0x02 byte,
            // the text is checked. Text shorter than 18 characters (six bytes), or text rejected
            // by validatePacket, is stored in DataReceived as "Err"; otherwise the hex text itself
            // is stored. Either way the address being acquired is attached. The buffer is not
            // emptied here; OnPacketRecieved does that.
            try
            {
                // Read before the bytes, so the address stored with the reply is the one the form
                // reports when this chunk arrives.
                string acqAddr = ParentMeter.GetAcquiringMeterAddress();
                SerialPort sp = (SerialPort)s;
                
                if (!sp.IsOpen) return; // don't allow false events to be handled

                byte[] buf = new byte[sp.BytesToRead];

                // Checked again because another thread can close the port between the two checks,
                // and Read on a closed port throws.
                if (!sp.IsOpen) return;

                sp.Read(buf, 0, buf.Length);

                string strbuf = ByteToHex(buf);
                // Taken together, the test is true when the buffer or the new chunk holds a 0x02
                // byte. When neither does, the chunk is dropped.
                if (((!receivedDataString.ToString().Contains("02") && strbuf.Contains("02"))) || receivedDataString.ToString().Contains("02"))
                {
                    // we've been in packet mode, then discard everything up to the start of packet
                    if (receivedDataString.ToString().Contains("02"))
                    {
                        receivedDataString.Remove(0, receivedDataString.ToString().IndexOf("02"));

                        // remove all previous 02 bytes
                        receivedDataString.Remove(0, receivedDataString.ToString().LastIndexOf("02"));
                        
                        if (strbuf.Contains("03"))
                        {
                            // Cuts only when text follows the 03. For "41 03 ", IndexOf gives 3
                            // and the length 6 is greater than 5, so Remove(5, 1) leaves "41 03"
                            // without its trailing space.
                            if (strbuf.Length > strbuf.IndexOf("03")+2)
                            {
                                // we have the end of the packet. remove the rest
                                strbuf = strbuf.Remove(strbuf.IndexOf("03") + 2, strbuf.Length - strbuf.IndexOf("03") - 2);
                            }
                        }
                        // Example: "02 30 31 " arrived first and was stored by the else branch
                        // below. Then "32 33 34 03 " arrives, is cut to "32 33 34 03" and
                        // appended. The buffer becomes "02 30 31 32 33 34 03", 20 characters,
                        // which is long enough to go on to validatePacket.
                        receivedDataString.Append(strbuf);

                        // complete packet so clear the packet data
                        if (receivedDataString.ToString().Contains("03") && receivedDataString.ToString().IndexOf("02") < receivedDataString.ToString().IndexOf("03"))
                        {
                             // we've also received a 03 in the packet, so remove all 02's except the last one, if more than one.
                             receivedDataString.Remove(0, receivedDataString.ToString().LastIndexOf("02"));

                             // validate packet for proper format
                             if (receivedDataString.ToString().Length < 18 || !validatePacket(receivedDataString.ToString()))
                             {
                                // A rejected reply is still published as "Err" together with the
                                // address, so the reader sees a failed read for that meter. The
                                // early return skips the normal assignment below.
                                string errLog = "Invalid data detected in serialPort_GMR_DataReceived: " + receivedDataString.ToString();
                                MVLogWriter.LogEvent(errLog, false);
                                receivedPacket.DataReceived = "Err";
                                receivedPacket.address = acqAddr;
                                return;
                             }

                             // The stored reply is the hex text from its 0x02 byte to its 0x03
                             // byte, such as "02 30 31 32 33 34 03". extractMsg later takes the
                             // payload between those two bytes.
                             receivedPacket.DataReceived = receivedDataString.ToString();
                             receivedPacket.address = acqAddr;
                        }
                    }
                    else
                    {
                        // First chunk of a reply. It is stored whole, including any bytes before
                        // the 0x02, and the completion step below trims them.
                        receivedDataString.Append(strbuf);
                        // complete packet so clear the packet data
                        if (receivedDataString.ToString().Contains("03") && receivedDataString.ToString().IndexOf("02") < receivedDataString.ToString().IndexOf("03"))
                        {
                            // Trims to the first 0x02, whereas the branch above keeps the text
                            // from the last one. The two differ only when a single chunk carries
                            // two start bytes.
                            receivedDataString.Remove(0, receivedDataString.ToString().IndexOf("02"));

                            // validate packet for proper format
                            if (receivedDataString.ToString().Length < 18 || !validatePacket(receivedDataString.ToString()))
                            {
                                string errLog ="Invalid data detected in serialPort_GMR_DataReceived: " + receivedDataString.ToString();
                                MVLogWriter.LogEvent(errLog, false);
                                receivedPacket.DataReceived = "Err";
                                receivedPacket.address = acqAddr;
                                return;
                            } 

                            receivedPacket.DataReceived = receivedDataString.ToString();
                            receivedPacket.address = acqAddr;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string errMsg = "Exception caught in serialPort_GMR_DataReceived: " + ex.Message;
                MVLogWriter.LogEvent(errMsg, true);
            }
        }

        private void serialPort_QM_DataReceived(object s, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (comPort.BytesToRead > 0)
                {
                    byte[] buf = new byte[comPort.BytesToRead];
                    comPort.Read(buf, 0, buf.Length);
                    receivedDataString.Append(ByteToHex(buf));

                    receivedPacket.DataReceived = ByteToHex(buf);
                }
            }
            catch (Exception ex)
            {
                string errMsg = "Exception caught in serialPort_QM_DataReceived: " + ex.Message;
                MVLogWriter.LogEvent(errMsg, false);
            }
        }

        private void TelnodorComm_ReceiveCompleted(object sender, EventArgs e)
        {
            OnReceiveCompleted(e);

            // clean up stray event from EOL response packet
            receivedDataString.Clear();
        }

        //  TelnodorComm implements IDisposable, so provide a Dispose() function
        //  to discard the component that we encapsulate.
        public void Dispose()
        {
            // Disposing the port also closes it if it is open.
            if (comPort != null)
            {
                comPort.Dispose();
            }
        }

        //  This routine converts the hex string to a byte array.
        //  Process it two hex digits at a time, until string is consumed.

        private byte[] HexStringToByteArray(string s)
        {
            // Spaces are removed first, so both "02 41" and "0241" give {0x02, 0x41}. An odd
            // number of digits makes the last Substring throw, and a pair that is not hex makes
            // Convert.ToByte throw FormatException.
            s = s.Replace(" ", "");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }

        /// <summary>
        /// Sends the text through SerialPort.Write(string). The port's Encoding, ASCII unless
        /// changed, encodes it, and the call throws TimeoutException if it is still blocked after
        /// WriteTimeout, here 5 s.
        /// </summary>
        public void WriteData(String msg)
        {
            comPort.Write(msg);
        }

        /// <summary>
        /// Turns each byte into two hex digits and a space, then upper-cases the whole text: {0x02,
        /// 0x0A} gives "02 0A ". The capacity of three characters per byte fits exactly. This fixed
        /// width is what lets the other methods find byte k at index 3k and search for "02" and
        /// "03" as whole bytes.
        /// </summary>
        private string ByteToHex(byte[] comByte)
        {
            StringBuilder builder = new StringBuilder(comByte.Length * 3);
            foreach (byte data in comByte)
                builder.Append(Convert.ToString(data, 16).PadLeft(2, '0').PadRight(3, ' '));

            return builder.ToString().ToUpper();
        }

        /// <summary>
        /// Does the same conversion as HexStringToByteArray. msg.Length &gt;&gt; 1 is the byte
        /// count, so six digits give three bytes.
        /// </summary>
        private byte[] HexToByte(string msg)
        {
            msg = msg.Replace(" ", "");
            byte[] comBuffer = new byte[msg.Length >> 1];
            for (int i = 0; i < msg.Length; i += 2)
                comBuffer[i / 2] = Convert.ToByte(msg.Substring(i, 2), 16);
            return comBuffer;
        }

        //  This method is the one that is called by the Host to get/set data.
        //  It's a "modal dialog".  It will halt until completed successfully or 
        //  until it times-out.
        public string QueryMeter(string functionCode, string address, string data, bool stopComm = true)
        {
            // Sends one request and blocks the calling thread until a reply arrives or three
            // attempts have timed out. When polling is running and stopComm is true, the form's
            // stop handler is called first, so poll replies do not land in this exchange.
            // RelayAllAcknowledge passes false to keep polling running.
            if (ParentMeter.CommStarted & stopComm)
            {
                ParentMeter.stopToolStripMenuItem_Click(new object(), new EventArgs());
            }

            // Opening the port here lets a query work even when polling never opened it.
            if (!comPort.IsOpen)
                comPort.Open();

            // assemble the packet
            string sendPacket = "\x01" + address + functionCode + data + MVHelper.CheckSum(functionCode + data) + "\x03";

            // Example: function "20", address "01" and empty data give \x01, "01", "20", the
            // checksum and \x03. The checksum comes from MVHelper.CheckSum over function code and
            // data only, so the address is not part of it.
            try
            {
                // wait for the response...
                int n = 0;
                // The loop test n++ < 2 passes for n = 0 and n = 1, so the request is sent up to
                // three times. A silent meter costs 3 × 2.5 s = 7.5 s before the error box
                // appears.
                bool responded = false;
                do
                {
                    // clear the communications buffer
                    comPort.DiscardInBuffer();

                    // Each attempt starts with a discarded driver buffer and a new packet, so
                    // bytes and results left over from a previous attempt are not taken as this
                    // attempt's answer.
                    ResetPacket();

                    WriteData(sendPacket);

                    // Released when OnPacketRecieved sets the event. After a release, the method
                    // returns receivedPacket.DataReceived as it then stands.
                    if (_eventReceived.WaitOne(2500, false))
                    {
                        responded = true;
                        break;
                    }
                } while (n++ < 2);

                if (!responded)
                {
                    // A timeout is shown in a modal box on the calling thread, which holds up a
                    // download loop until the user dismisses it. The caller then gets null; the
                    // callers here either check for null or empty, or ignore the result.
                    MessageBox.Show("Meter Timeout waiting on event signal...", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
            }
            catch (Exception  ex)
            {
                // Port errors such as a write timeout or a closed port end up here. They are
                // logged, shown and returned as null, so one failed query does not end a download.
                MVLogWriter.LogEvent(ex.Message, false);

                MessageBox.Show("Exception: "+ex.Message, "MeterView 3",MessageBoxButtons.OK, MessageBoxIcon.Error);

                return null;
            }

            return receivedPacket.DataReceived;
        }

        /// <summary>
        /// Stores the firmware version and SFT strings in settings. Each is the six characters
        /// after the first quote in the decoded reply, or, when the raw reply (the decoded one for
        /// the SFT) contains 'x', the text from the first 'x' up to but not including the last one. Throws an
        /// ApplicationException if no firmware version can be read.
        /// </summary>
        public void DetectFirmwareVersion(string address)
        {

                // Detect firmware version of meter
                string fwVersion = "";
                string fwSFT = "";
                // Counts failed attempts. A failed F1 query adds one, and a failed fallback 32
                // query adds another, so the loop makes at most two passes and ends after one pass
                // when both fail.
                int timesTried = 0;

                try
                 {
                     string functionStatus = string.Empty;
                     string strStatus = string.Empty;

                     while (timesTried < 2)
                     {
                         try
                         {
                             // F1 is asked first. The function 32 reply only decides whether the
                             // count grows again; its text is not parsed, and the next pass asks
                             // F1 again.
                             functionStatus = QueryMeter("F1", address, "", true);
                             if (string.IsNullOrEmpty(functionStatus))
                             {
                                 timesTried++;
                                 // Low firmware 1.xx or very old firmware 2.xx
                                 functionStatus = QueryMeter("32", address, "", true);

                                 if (string.IsNullOrEmpty(functionStatus))
                                 {
                                     timesTried++;
                                 }
                                 continue;
                             }
                             // extractMsg gives the decoded text between the 0x02 and 0x03 bytes.
                             // A reply without a double quote counts as a failed attempt, just
                             // like an empty one.
                             strStatus = extractMsg(functionStatus);

                             if (!strStatus.Contains("\""))
                             {
                                 timesTried++;
                                 // Low firmware 1.xx or very old firmware 2.xx
                                 functionStatus = QueryMeter("32", address, "", true);
                                 if (string.IsNullOrEmpty(functionStatus))
                                 {
                                     timesTried++;
                                 }
                                 continue;
                             }
                             else
                             {
                                 // Throws when fewer than six characters follow the quote, and the
                                 // catch below turns that into the firmware error.
                                 strStatus = strStatus.Substring(strStatus.IndexOf("\"") + 1, 6);
                             }

                             fwVersion = strStatus;
                             Properties.Settings.Default.FirmwareVersion = fwVersion;
                             if (!string.IsNullOrEmpty(strStatus))
                             {
                                 int indxStart;
                                 indxStart = functionStatus.IndexOf('x');
                                 if (indxStart != -1)
                                 {
                                     int indxEnd;
                                     indxEnd = functionStatus.LastIndexOf('x');
                                     fwVersion = functionStatus.Substring(indxStart, indxEnd - indxStart);
                                 }
                                 else
                                 {
                                     fwVersion = strStatus;
                                 }

                                 Properties.Settings.Default.FirmwareVersion = fwVersion;
                                 break;
                             }
                             else
                             {
                                 timesTried++;
                             }
                         }
                         catch (Exception)
                         {
                             // Any failure inside an attempt, parse errors included, ends
                             // detection at once without another try. The outer catch wraps this
                             // message again, so the caller sees "Exception caught in
                             // DetectFirmwareVersion:Error downloading firmware version."
                             throw new ApplicationException("Error downloading firmware version.") ;
                         }
                     }

                     // The version is still empty here only when both attempts failed, because
                     // every successful pass sets it and breaks out of the loop.
                     if (fwVersion == "")
                     {
                         throw new ApplicationException("Error downloading firmware version.");
                     }

                     // Detect SFT version
                     functionStatus = QueryMeter("F0", address, "", true);
                     // The SFT query runs once, with no retries. On an empty reply extractMsg
                     // returns an empty string, the Substring below throws, and the outer catch
                     // reports it.
                     strStatus = extractMsg(functionStatus);
                     strStatus = strStatus.Substring(strStatus.IndexOf("\"") + 1, 6);

                     fwSFT = strStatus;
                     Properties.Settings.Default.FirmwareSFT = fwSFT;
                     if (!string.IsNullOrEmpty(strStatus))
                     {
                         int indxStart;
                         // Here the 'x' search runs on the six decoded characters, so "ax12xb"
                         // gives "x12": IndexOf is 1, LastIndexOf is 4, and Substring(1, 3) is
                         // taken.
                         indxStart = strStatus.IndexOf('x');
                         if (indxStart != -1)
                         {
                             int indxEnd;
                             indxEnd = strStatus.LastIndexOf('x');
                             fwSFT = strStatus.Substring(indxStart, indxEnd-indxStart);
                         }
                         else
                         {
                             fwSFT = strStatus;
                         }

                         Properties.Settings.Default.FirmwareSFT = fwSFT;
                     }
                 }
                 catch (Exception e)
                 {
                     throw new ApplicationException("Exception caught in DetectFirmwareVersion:"+ e.Message);
                 }
        }

        /// <summary>
        /// Takes the payload of a stored reply: it starts three characters after the 0x02, skipping
        /// "02 ", and ends at the space before the first 0x03. For "02 41 42 03", IndexOf("03") is
        /// 9, so Substring(3, 9 - 0 - 4) gives "41 42" for MVHelper.Hex2DecString, and callers
        /// treat the result as text. A null reply is logged and becomes an empty string, so one
        /// IsNullOrEmpty test skips it. An "Err" reply has neither marker, so the Substring
        /// arguments turn negative and ArgumentOutOfRangeException is thrown.
        /// </summary>
        private string extractMsg(string strStatus)
        {
            if (strStatus == null)
            {
                MVLogWriter.LogEvent("NULL value passed to extractMsg", false);
                return string.Empty;
            }

            return MVHelper.Hex2DecString(strStatus.Substring(strStatus.IndexOf("02") + 3, strStatus.IndexOf("03") - strStatus.IndexOf("02") - 4));
        }

        void DisplayQueryMeterResult(string result, string messageType = "MeterView Error")
        {
            MessageBox.Show(result, messageType);
        }

        /// <summary>
        /// The decimal point lists' item for a count of decimals read from the meter: "1 Decimal"
        /// to "3 Decimal", any other count "None".
        /// </summary>
        private static string DecimalPointItem(string decimals)
        {
            return decimals == "1" || decimals == "2" || decimals == "3" ? decimals + " Decimal" : "None";
        }

        /// <summary>
        /// Clears the current packet, then replaces it with a new object and subscribes
        /// OnPacketRecieved to that object, because the new packet has no handlers of its own.
        /// </summary>
        public void ResetPacket()
        {
            receivedPacket.Clear();
            receivedPacket = new TelnodorRxPacket();
            receivedPacket.PacketReceived += OnPacketRecieved;
        }

        /// <summary>
        /// Reads the meter's whole configuration into config while a progress form is shown. It
        /// first reads the SFT text with F0, then the firmware version with F1. It parses the
        /// version as a number and hands off to one of three settings routines, and firmware above
        /// 3.0 also gets the display-dimming value through function 19. If the meter cannot be
        /// reached, a box is shown, the progress form closes and the method returns. Exceptions
        /// close the form and come back as ApplicationException. Settings change only in memory;
        /// this method does not call Save.
        /// </summary>
        public void DownloadMeterConfig(string address, Config config)
        {
            // Get the Meter Software Version number
            double fwVersion = 2.0;
            // Created before the try, so the catch can close it whatever fails.
            FrmProgress fProgress = new FrmProgress();

            try
            {

                    // Determine firmware version of meter
                    int timesTried = 0;
                    string functionStatus = string.Empty;
                    string strStatus = string.Empty;

                    // Open progress form
                    fProgress.Show();

                    // Detect meter firmware revision

                    while(string.IsNullOrEmpty(functionStatus) && timesTried < 3)
                    {
                        // Sends up to three F0 queries and stops at the first one that returns
                        // text.
                        functionStatus = QueryMeter("F0", address, "", true);
                        if (string.IsNullOrEmpty(functionStatus))
                        {
                            if (timesTried++ >= 3)
                            {
                                //if no response. Abort all operations
                                MessageBox.Show("Error obtaining meter result. Please verify that the port, address, and Baud rate are correct.");
                                fProgress.Close();
                                return;
                            }
                        }
                    }

                    // Three empty F0 replies end here: the box is shown, the progress form stays
                    // up 2 s longer, and then it closes.
                    if(string.IsNullOrEmpty(functionStatus))
                    {
                        MessageBox.Show("Error reading meter result. Please verify that the port, address, and Baud rate are correct.");
                        Thread.Sleep(2000);
                        fProgress.Close();
                        return;
                    }

                    // timesTried carries over from the F0 loop, and no new query is sent in this
                    // loop. A reply whose decoded text has no double quote is therefore checked
                    // again until the count reaches 3, and then the download aborts.
                    while (timesTried < 3)
                    {
                        // check for no response version
                        strStatus = extractMsg(functionStatus);
                        if (strStatus.IndexOf("\"") == -1)
                        {
                            // check for no response meter
                            if (++timesTried >= 3)
                            {
                                //if no response. Abort all operations
                                MessageBox.Show("Error obtaining meter result. Please verify that the port, address, and Baud rate are correct.");
                                fProgress.Close();
                                return;
                            }
                        }
                        else
                        {
                            // The six characters after the first quote become the stored SFT text.
                            strStatus = strStatus.Substring(strStatus.IndexOf("\"")+1, 6);
                            Properties.Settings.Default.FirmwareSFT = strStatus;
                            break;
                        }
                    }

                    // A new packet and a 500 ms pause separate the F0 exchange from the F1
                    // queries.
                    ResetPacket();

                    Thread.Sleep(500);

                    timesTried = 0;
                    functionStatus = string.Empty;
                    strStatus = string.Empty;

                    // Determine firmware version of meter
					
					do
					{
						// The do/while with timesTried++ < 2 sends F1 at most three times and
						// stops at the first reply that is not empty.
						functionStatus = QueryMeter("F1", address, "", true);
					} while (string.IsNullOrEmpty(functionStatus) && timesTried++ < 2);

					if (string.IsNullOrEmpty(functionStatus))
					{
						// result was empty, so try again, and bail out if it is empty again.
						MessageBox.Show("Failure communicating with meter. Please retry again later.", "MeterView 3",MessageBoxButtons.OK, MessageBoxIcon.Error);
						fProgress.Close();
						return;
					}

                    strStatus = extractMsg(functionStatus);

                    // Parsed with the invariant culture, so "2.50 " parses as 2.5 on every system.
                    // The value alone selects the layout below: 2.3 gives 2.5, 2.7 gives 3.0, and
                    // 3.1 gives 3.0 plus dimming.
                    fwVersion = Convert.ToDouble(strStatus.Substring(strStatus.IndexOf("\"")+1, 6), CultureInfo.InvariantCulture);

                    // Stored with two decimals, so 2.5 becomes "2.50", whatever text the meter
                    // sent.
                    Properties.Settings.Default.FirmwareVersion = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", fwVersion);

                    // Clear the receive buffer of this response
                    receivedPacket.Clear();

                    functionStatus = "";

                    // Filled with the same 25 entries on every download.
                    floatTableParams[0] = "60";
                    floatTableParams[1] = "6C";
                    floatTableParams[2] = "78";
                    floatTableParams[3] = "78";
                    floatTableParams[4] = "84";
                    floatTableParams[5] = "90";
                    floatTableParams[6] = "98";
                    floatTableParams[7] = "64";
                    floatTableParams[8] = "70";
                    floatTableParams[9] = "7C";
                    floatTableParams[10] = "7C";
                    floatTableParams[11] = "88";
                    floatTableParams[12] = "94";
                    floatTableParams[13] = "9C";
                    floatTableParams[14] = "68";
                    floatTableParams[15] = "74";
                    floatTableParams[16] = "80";
                    floatTableParams[17] = "80";
                    floatTableParams[18] = "8C";
                    floatTableParams[19] = "10";
                    floatTableParams[20] = "18";
                    floatTableParams[21] = "20";
                    floatTableParams[22] = "14";
                    floatTableParams[23] = "1C";
                    floatTableParams[24] = "24";

                    // Stays true when no branch below applies. Otherwise it takes the chosen
                    // routine's result, which is false when the routine stopped early.
                    bool downloaded = true;
                    // At the boundaries, exactly 2.0 takes the 2.0 routine, while exactly 2.5 and
                    // exactly 3.0 take the 3.0 routine. The >= 2.0 test in the third branch only
                    // sees values the first two branches did not take, which are 2.5 to 3.0.
                    if (fwVersion >= 1 && fwVersion <= 2.0)
                    {
                        downloaded = Download_2_0_Settings(address, config, fProgress);
                    }
                    else if (fwVersion > 2.0 && fwVersion < 2.5)
                    {
                        downloaded = Download_2_5_Settings(address, config, fProgress);
                    }
                    else if (fwVersion >= 2.0 && fwVersion <= 3.0)
                    {
                        downloaded = Download_3_0_Settings(address, config, fProgress);
                    }
                    else if (fwVersion > 3.0)
                    {
                        downloaded = Download_3_0_Settings(address, config, fProgress);

                        // Display Dimming
                        functionStatus = "";
                        functionStatus = QueryMeter("19", address, "", true);
                        functionStatus = extractMsg(functionStatus);
                        if (!string.IsNullOrEmpty(functionStatus))
                        {
                            // The dimming level is the third character of the decoded reply.
                            // Convert.ToInt32 turns a digit such as "4" into 4; a character that
                            // is not a digit throws into the catch below.
                            functionStatus = functionStatus.Substring(2, 1);
                            config.DisplayDimming = Convert.ToInt32(functionStatus).ToString();
                        }
                    }

                    // Marks the progress form as complete before the result box, so the bar is
                    // full while the user reads the message.
                    fProgress.Complete();

                    // Kill Progress Form
                    MessageBox.Show(downloaded ? "Settings download complete." : "Settings download incomplete.", "MeterView 3", MessageBoxButtons.OK, downloaded ? MessageBoxIcon.Asterisk : MessageBoxIcon.Error);

                    // Keeps the progress form open for 2 s after the box is dismissed.
                    System.Threading.Thread.Sleep(2000);
                    fProgress.Close();
            }
            catch (Exception  ex)
            {
                // Any exception, including those from the settings routines, closes the progress
                // form and is thrown again with the message prefixed.
                fProgress.Close();
                throw new ApplicationException("Exception caught in DownloadSettings: " + ex.Message);
            }

        }

        /// <summary>
        /// Reads the configuration for firmware 1.0 to 2.0, one function at a time, completing one
        /// of 26 progress steps per query; the float-table loop counts as one step. Only an empty
        /// sensor reply or an unknown relay mode stops it with false. Any other empty reply leaves
        /// that Config field as it was. A malformed reply throws out of the method, and the caller
        /// wraps it. The float table must be read before the input values, because those scale by
        /// its entries.
        /// </summary>
        private bool Download_2_0_Settings(string address, Config config, FrmProgress frmProgress)
        {
            frmProgress.AddSteps(26);

            // Get Sensor Configuration
            string rawPacket = QueryMeter("20", address, "", true);

            if(string.IsNullOrEmpty(rawPacket))
            {
                return false;
            }

            // Characters 2 to 5 of the decoded reply are four hex digits. The code reads 16
            // characters of their Hex2Bin text: characters 0 to 7 give the input type, 8 the
            // temperature unit, 9 to 11 the decimal places and 12 to 15 the sensor type.
            string strTemp = extractMsg(rawPacket);

            // Decimal Places
            string decimalPlaces = MVHelper.Hex2Bin(strTemp.Substring(2, 4)).Substring(9, 3);

            // Temperature
            string temperatureStatus = MVHelper.Hex2Bin(strTemp.Substring(2, 4)).Substring(8, 1);

            // Temperature Sensor
            string temperatureSensor = MVHelper.Hex2Bin(strTemp.Substring(2, 4)).Substring(12, 4);

            strTemp = MVHelper.Hex2Bin(strTemp.Substring(2, 4));

            strTemp = strTemp.Substring(0, 8);

            // All eight input-type bits must match: 00000000 is voltage, 00010001 current and
            // 00100010 RTD. Any other pattern is taken as a thermocouple.
            if (strTemp.Equals("00000000"))
            {
                config.InputType = "0 to 10 V";

            }
            else if (strTemp.Equals("00010001"))
            {
                config.InputType = "4 to 20 mA";

            }
            else if (strTemp.Equals("00100010"))
            {
                config.InputType = "RTD";

            }
            else
            {
                config.InputType = "Thermocouple";

            }

            if (temperatureStatus.Equals("0"))
            {
                config.TemperatureUnit = "Degrees C";
            }
            else
            {
                config.TemperatureUnit = "Degrees F";
            }

            // set index
            if (decimalPlaces == "110")
            {
                // Code 110 means no decimals, and 001 to 011 mean one to three. Any other code
                // leaves config.DecimalPoint at its previous value, and that value then also
                // chooses the set-point formatting below.
                config.DecimalPoint = "None";
            }
            else if (decimalPlaces == "001")
            {
                config.DecimalPoint = "1 Decimal";
            }
            else if (decimalPlaces == "010")
            {
                config.DecimalPoint = "2 Decimal";
            }
            else if (decimalPlaces == "011")
            {
                config.DecimalPoint = "3 Decimal";
            }

            // The sensor type is read only for RTD and thermocouple inputs. For voltage and
            // current inputs, and for an unknown four-bit code, it is left as it was.
            if (config.InputType != "0 to 10 V" && config.InputType != "4 to 20 mA")
            {

                switch (temperatureSensor)
                {
                    case "0000":
                        config.TemperatureSensor = "Type J";
                        break;
                    case "0001":
                        config.TemperatureSensor = "Type K";
                        break;

                    case "0010":
                        config.TemperatureSensor = "Type T";
                        break;

                    case "0011":
                        config.TemperatureSensor = "Type T (0.1°)";
                        break;

                    case "0100":
                        config.TemperatureSensor = "Type E";
                        break;

                    case "0101":
                        config.TemperatureSensor = "100 Ohm Pt RTD (385)";
                        break;

                    case "0110":
                        config.TemperatureSensor = "100 Ohm Pt RTD (392)";
                        break;
                }
            }

            frmProgress.CompleteStep(1);

            // Get Lock Status
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("EF", address, "02", true);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                // The lock status comes from the raw hex text, not through extractMsg. With byte k
                // at index 3k, Substring(15,5) is bytes 5 and 6 and Substring(9,5) is bytes 3 and
                // 4, so the decoded text starts with the later pair. Anything other than "0000"
                // marks the meter as locked.
                Lockout = MVHelper.Hex2DecString(rawPacket.Substring(15, 5) + " " + rawPacket.Substring(9, 5));
                if (Lockout != "0000")
                {
                    config.Locked = "True";
                }
                else
                {
                    config.Locked = "False";
                }
            }

            frmProgress.CompleteStep(1);

            //Get Filter data
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("22", address, "", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                // Characters 6 to 8 of the decoded reply hold the three-digit filter value, so
                // "012" gives 12. The value is also kept in the Filter property.
                rawPacket = rawPacket.Substring(6, 3);
                Filter = Convert.ToInt32(rawPacket);
                config.Filter = Filter.ToString();
            }
            frmProgress.CompleteStep(1);

            //Get By-Pass data
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("23", address, "", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(6, 3);
                // The three digits are tenths, so "025" becomes 2.5.
                config.Bypass = (Convert.ToSingle(rawPacket) / 10.0f).ToString();
            }
            frmProgress.CompleteStep(1);


            //Get Meter Input Adjust data
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("24", address, "", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(6, 3);
                // Also tenths, but always written with one decimal, so "120" becomes "12.0".
                config.Adjust = (Convert.ToSingle(rawPacket) / 10.0f).ToString("0.0");
            }
            frmProgress.CompleteStep(1);

            // Get Relay 1 (Coarse) Configuration
            receivedPacket.Clear();
            rawPacket = "";

            // Relay 1 = 0
            rawPacket = QueryMeter("27", address, "0", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                // Character 2 is the fail-safe flag: 0 means off and any other digit on. Character
                // 3 is the relay mode. Only modes 0 to 4 and 7 are known; any other digit shows a
                // box and returns false, so the remaining fields are not read.
                int failSafe = Convert.ToInt32(rawPacket.Substring(2, 1));
                config.Relay1FailSafe = failSafe == 0 ? "False" : "True";
                // Relay 1
                int relayMode = Convert.ToInt32(rawPacket.Substring(3, 1));
                switch (relayMode)
                {
                    case 0:
                        config.Relay1Mode = "Automatic Reset";
                        break;
                    case 1:
                        config.Relay1Mode = "Automatic and Manual Reset";
                        break;
                    case 2:
                        config.Relay1Mode = "Latched Operation";
                        break;
                    case 3:
                        config.Relay1Mode = "Latched Operation with Clear";
                        break;
                    case 4:
                        config.Relay1Mode = "Alternating Operation";
                        break;
                    case 7:
                        config.Relay1Mode = "Relay Off (Disabled)";
                        break;
                    default:
                        MessageBox.Show("Invalid Relay Mode", "MeterView 3",MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                }
            }
            frmProgress.CompleteStep(1);

            // Get Relay 2 (Fine) Configuration
            receivedPacket.Clear();
            rawPacket = "";
            // Relay Status: Relay 2, fail safe operation
            rawPacket = QueryMeter("27", address, "1", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                // Decoded the same way as relay 1, with data "1" selecting the second relay.
                int failSafe = Convert.ToInt32(rawPacket.Substring(2, 1));
                config.Relay2FailSafe = failSafe == 0 ? "False" : "True";
                // Relay Mode Type
                int relayMode = Convert.ToInt32(rawPacket.Substring(3, 1));
                switch (relayMode)
                {
                    case 0:
                        config.Relay2Mode = "Automatic Reset";
                        break;
                    case 1:
                        config.Relay2Mode = "Automatic and Manual Reset";
                        break;
                    case 2:
                        config.Relay2Mode = "Latched Operation";
                        break;
                    case 3:
                        config.Relay2Mode = "Latched Operation with Clear";
                        break;
                    case 4:
                        config.Relay2Mode = "Alternating Operation";
                        break;
                    case 7:
                        config.Relay2Mode = "Relay Off (Disabled)";
                        break;
                    default:
                        MessageBox.Show("Invalid Relay Mode", "MeterView 3",MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                }
            }
            frmProgress.CompleteStep(1);

            // Get Relay 1 (Coarse) SP
            receivedPacket.Clear();
            rawPacket = "";
            // S0 asks for relay 1's set point. Characters 3 to 9 of the decoded reply are parsed
            // as a number and formatted to the decimal places read earlier. With 12.5, "0.000"
            // gives "12.500", "#0.00" gives "12.50", and both "##0.0" and "0.#" give "12.5". When
            // DecimalPoint matches none of the four texts, the set point is left unchanged.
            rawPacket = QueryMeter("26", address, "S0", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                if (config.DecimalPoint == "3 Decimal")
                {
                    config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                }
                else if (config.DecimalPoint == "2 Decimal")
                {
                    config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                }
                else if (config.DecimalPoint == "1 Decimal")
                {
                    config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                }
                else if (config.DecimalPoint == "None")
                {
                    config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                }
            }
            frmProgress.CompleteStep(1);

            // Get Relay 2 (Fine) SP
            receivedPacket.Clear();
            rawPacket = "";
            // S1 reads relay 2's set point, formatted the same way.
            rawPacket = QueryMeter("26", address, "S1", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                if (config.DecimalPoint == "3 Decimal")
                {
                    config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                }
                else if (config.DecimalPoint == "2 Decimal")
                {
                    config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                }
                else if (config.DecimalPoint == "1 Decimal")
                {
                    config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                }
                else if (config.DecimalPoint == "None")
                {
                    config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                }
            }
            frmProgress.CompleteStep(1);

            // Get Relay 1 (Coarse) On Delay
            receivedPacket.Clear();
            rawPacket = "";
            // Data "10" reads relay 1's on delay. Characters 5 to 8 are parsed as an integer, so
            // "0030" becomes "30". The off delays further down use "00" and "01".
            rawPacket = QueryMeter("28", address, "10", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                int onDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                config.Relay1OnDelay = onDelay.ToString();
            }
            frmProgress.CompleteStep(1);

            // Get Relay 2 (Fine) On Delay
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("28", address, "11", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                int onDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                config.Relay2OnDelay = onDelay.ToString();
            }
            frmProgress.CompleteStep(1);

            // Get Relay 1 (Coarse) Reset Point
            receivedPacket.Clear();
            rawPacket = "";
            // R0 and R1 read the reset points, which are parsed and formatted like the set points.
            rawPacket = QueryMeter("26", address, "R0", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                if (config.DecimalPoint == "3 Decimal")
                {
                    config.Relay1ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                }
                else if (config.DecimalPoint == "2 Decimal")
                {
                    config.Relay1ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                }
                else if (config.DecimalPoint == "1 Decimal")
                {
                    config.Relay1ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                }
                else if (config.DecimalPoint == "None")
                {
                    config.Relay1ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                }
            }
            frmProgress.CompleteStep(1);

            // Get Relay 2 (Fine) Reset Point
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("26", address, "R1", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                if (config.DecimalPoint == "3 Decimal")
                {
                    config.Relay2ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                }
                else if (config.DecimalPoint == "2 Decimal")
                {
                    config.Relay2ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                }
                else if (config.DecimalPoint == "1 Decimal")
                {
                    config.Relay2ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                }
                else if (config.DecimalPoint == "None")
                {
                    config.Relay2ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                }
            }
            frmProgress.CompleteStep(1);

            // Get Relay 1 (Coarse) Off Delay 
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("28", address, "00", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                int offDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                config.Relay1OffDelay = offDelay.ToString();
            }
            frmProgress.CompleteStep(1);

            // Get Relay 2 (Fine) Off Delay
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("28", address, "01", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                int offDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                config.Relay2OffDelay = offDelay.ToString();
            }
            frmProgress.CompleteStep(1);

            //Get Transmit Delay
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("29", address, "", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                // Characters 6 to 8 hold the transmit delay. Leading zeros are lost because the
                // value is written back as an integer.
                int transDelay = Convert.ToInt32(rawPacket.Substring(6, 3));
                config.TransmitDelay = transDelay.ToString();
            }
            frmProgress.CompleteStep(1);

            // Get Float Table Length and Decimal Place
            receivedPacket.Clear();
            rawPacket = "";
            // Function 37 is read from the raw hex text. Substring(9,2) is byte 3 and
            // Substring(12,2) is byte 4; each is decoded and mapped by DecimalPointItem to the
            // current or voltage decimal setting.
            rawPacket = QueryMeter("37", address, "", true);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                string currDecimalPoints = "";
                string voltDecimalPoints = "";

                currDecimalPoints = MVHelper.Hex2DecString(rawPacket.Substring(9, 2));
                voltDecimalPoints = MVHelper.Hex2DecString(rawPacket.Substring(12, 2));

                config.DecimalPointI = DecimalPointItem(currDecimalPoints);
                config.DecimalPointV = DecimalPointItem(voltDecimalPoints);
            }
            frmProgress.CompleteStep(1);

            // Get Float Table data
            receivedPacket.Clear();
            rawPacket = "";
            string floatTable = string.Empty;
            // Entries 0 to 24 are read with one query each. The index is sent as two uppercase hex
            // digits, so 10 becomes "0A", 16 becomes "10" and 24 becomes "18". Characters 2 to 9
            // of each decoded reply are the eight hex digits passed to MVHelper.HexToFloat. An
            // entry whose query fails keeps its earlier value.
            for (int i = 0; i < 25; i++)
            {
                if (i < 16)
                {
                    rawPacket = QueryMeter("35", address, "0" + i.ToString("X"), true);
                }
                else
                {
                    rawPacket = QueryMeter("35", address, i.ToString("X"), true);
                }

                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    floatTable = rawPacket.Substring(2, 8);
                    floatParams[i] = MVHelper.HexToFloat(floatTable);
                    strFloatParams[i] = string.Format("{0:0.0000000}", MVHelper.HexToFloat(floatTable));
                }
            }
            frmProgress.CompleteStep(1);

            // Get Meter Process Variable Current
            rawPacket = QueryMeter("2A", address, "0", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);
                // This reading is characters 2 to 9 parsed as a decimal number, not hex digits as
                // in the float table.
                float procCurrent = Convert.ToSingle(rawPacket);
                // The format depends on size: a magnitude of 1000 or more keeps full round-trip
                // precision with "R", 100 or more gets one decimal, and smaller values get two. So
                // 150.4 gives "150.4" and 12.3 gives "12.30".
                if (procCurrent >= 1000f || procCurrent <= -1000f)
                {
                    config.CurrentDisplay1 = procCurrent.ToString("R");
                }
                else if (procCurrent >= 100f || procCurrent <= -100f)
                {
                    config.CurrentDisplay1 = procCurrent.ToString("0.0");
                }
                else
                {
                    config.CurrentDisplay1 = procCurrent.ToString("0.00");
                }
            }
            frmProgress.CompleteStep(1);

            // Get Meter Process Variable Current 2
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("2A", address, "1", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);
                float procCurrent = Convert.ToSingle(rawPacket);

                if (procCurrent >= 1000f || procCurrent <= -1000f)
                {
                    config.CurrentDisplay2 = procCurrent.ToString("R");
                }
                else if (procCurrent >= 100f || procCurrent <= -100f)
                {
                    config.CurrentDisplay2 = procCurrent.ToString("0.0");
                }
                else
                {
                    config.CurrentDisplay2 = procCurrent.ToString("0.00");
                }
            }
            frmProgress.CompleteStep(1);

            // Get Meter Process Variable Voltage
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("2A", address, "2", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                // Voltage readings take characters 3 to 9, one character fewer than the current
                // readings, which start at character 2.
                rawPacket = rawPacket.Substring(3, 7);
                float procVoltage = Convert.ToSingle(rawPacket);

                if (procVoltage >= 1000f || procVoltage <= -1000f)
                {
                    config.VoltageDisplay1 = procVoltage.ToString("R");
                }
                else if (procVoltage >= 100f || procVoltage <= -100f)
                {
                    config.VoltageDisplay1 = procVoltage.ToString("0.0");
                }
                else
                {
                    config.VoltageDisplay1 = procVoltage.ToString("0.00");
                }
            }
            frmProgress.CompleteStep(1);

            // Get Meter Process Variable Voltage 2
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("2A", address, "3", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(3, 7);
                float procVoltage = Convert.ToSingle(rawPacket);
                

                if (procVoltage >= 1000f || procVoltage <= -1000f)
                {
                    config.VoltageDisplay2 = procVoltage.ToString("R");
                }
                else if (procVoltage >= 100f || procVoltage <= -100f)
                {
                    config.VoltageDisplay2 = procVoltage.ToString("0.0");
                }
                else
                {
                    config.VoltageDisplay2 = procVoltage.ToString("0.00");
                }
            }
            frmProgress.CompleteStep(1);

            // Get Meter Input Current
            receivedPacket.Clear();
            rawPacket = "";
            // Data "19" is hex for 25, one past the table loop's last entry. The raw value is
            // scaled with table entries 20 and 23 as (raw × entry 20 + entry 23) / 100. With raw
            // 2, entry 20 = 50 and entry 23 = 0, the result is "1.00". Before any table has been
            // read, both entries are 0 and the result is "0.00".
            rawPacket = QueryMeter("35", address, "19", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);

                float iMeterCurrent = (MVHelper.HexToFloat(rawPacket) * floatParams[20] + floatParams[23]) / 100f;
                config.CurrentInput1 = string.Format("{0:0.00}", iMeterCurrent);
            }
            frmProgress.CompleteStep(1);

            // Get Meter Input Current 2
            receivedPacket.Clear();
            rawPacket = "";
            // Data "1A" (26) is the second current input, scaled the same way.
            rawPacket = QueryMeter("35", address, "1A", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);

                float iMeterCurrent = (MVHelper.HexToFloat(rawPacket) * floatParams[20] + floatParams[23]) / 100f;
                config.CurrentInput2 = string.Format("{0:0.00}", iMeterCurrent);
            }
            frmProgress.CompleteStep(1);

            // Get Meter Input Voltage
            receivedPacket.Clear();
            rawPacket = "";
            // The voltage inputs "1B" (27) and "1C" (28) use entries 19 and 22 instead: (raw ×
            // entry 19 + entry 22) / 100.
            rawPacket = QueryMeter("35", address, "1B", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);

                float iMeterVoltage = (MVHelper.HexToFloat(rawPacket) * floatParams[19] + floatParams[22]) / 100f;
                config.VoltageInput1 = string.Format("{0:0.00}", iMeterVoltage);
            }
            frmProgress.CompleteStep(1);

            // Get Meter Input Voltage 2
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("35", address, "1C", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);

                float iMeterVoltage = (MVHelper.HexToFloat(rawPacket) * floatParams[19] + floatParams[22]) / 100f;
                config.VoltageInput2 = string.Format("{0:0.00}", iMeterVoltage);
            }
            frmProgress.CompleteStep(1);

            // clear the receive buffer
            receivedPacket.Clear();
            rawPacket = "";

            // Reaching the end returns true even when some queries timed out; those fields keep
            // their previous values.
            return true;
        }

        /// <summary>
        /// Reads the configuration for firmware above 2.0 and below 2.5, and adds 28 progress
        /// steps. Compared with Download_2_0_Settings, it reads the decimal settings right after
        /// the sensor, adds the flow cutoff through function 47 and reorders the input and reading
        /// queries. An empty sensor reply does not stop it, but an empty flow-cutoff reply returns
        /// false at once.
        /// </summary>
        private bool Download_2_5_Settings(string address, Config config, FrmProgress frmProgress)
        {
            int indx = 0;

            frmProgress.AddSteps(28);

            // Get Sensor Configuration
            string rawPacket = QueryMeter("20", address, "", true);
            string strTemp;
            // An empty sensor reply only skips the decoding block; the download goes on with the
            // other queries.
            if (string.IsNullOrEmpty(rawPacket))
            {
                indx += 1;
            }
            else
            {
                strTemp = extractMsg(rawPacket);

                // Decimal Places
                string decimalPlaces = MVHelper.Hex2Bin(strTemp.Substring(2, 4)).Substring(9, 3);

                // Temperature
                string temperatureStatus = MVHelper.Hex2Bin(strTemp.Substring(2, 4)).Substring(8, 1);

                // Temperature Sensor
                string temperatureSensor = MVHelper.Hex2Bin(strTemp.Substring(2, 4)).Substring(12, 4);
                // As in Download_2_0_Settings, the reused variable first holds the decoded reply
                // and then the 16-character bit text, and only its first eight characters decide
                // the input type.
                strTemp = MVHelper.Hex2Bin(strTemp.Substring(2, 4));
                strTemp = strTemp.Substring(0, 8);

                if (strTemp.Equals("00000000"))
                {
                    config.InputType = "0 to 10 V";
                }
                else if (strTemp.Equals("00010001"))
                {
                    config.InputType = "4 to 20 mA";
                }
                else if (strTemp.Equals("00100010"))
                {
                    config.InputType = "RTD";
                }
                else
                {
                    config.InputType = "Thermocouple";
                }

                if (temperatureStatus.Equals("0"))
                {
                    config.TemperatureUnit = "Degrees C";
                }
                else
                {
                    config.TemperatureUnit = "Degrees F";
                }

                // set index
                if (decimalPlaces == "110")
                {
                    config.DecimalPoint = "None";
                }
                else if (decimalPlaces == "001")
                {
                    config.DecimalPoint = "1 Decimal";
                }
                else if (decimalPlaces == "010")
                {
                    config.DecimalPoint = "2 Decimal";
                }
                else if (decimalPlaces == "011")
                {
                    config.DecimalPoint = "3 Decimal";
                }

                // Same rule as before: the sensor type is read only for RTD and thermocouple
                // inputs.
                if (config.InputType != "0 to 10 V" && config.InputType != "4 to 20 mA")
                {

                    switch (temperatureSensor)
                    {
                        case "0000":
                            config.TemperatureSensor = "Type J";
                            break;
                        case "0001":
                            config.TemperatureSensor = "Type K";
                            break;

                        case "0010":
                            config.TemperatureSensor = "Type T";
                            break;

                        case "0011":
                            config.TemperatureSensor = "Type T (0.1°)";
                            break;

                        case "0100":
                            config.TemperatureSensor = "Type E";
                            break;

                        case "0101":
                            config.TemperatureSensor = "100 Ohm Pt RTD (385)";
                            break;

                        case "0110":
                            config.TemperatureSensor = "100 Ohm Pt RTD (392)";
                            break;
                    }
                }
            }

            frmProgress.CompleteStep(1);

            // Get Float Table Length and Decimal Place
            receivedPacket.Clear();
            rawPacket = "";
            // The current and voltage decimal settings are read second here, right after the
            // sensor, using the same byte positions as the 2.0 routine.
            rawPacket = QueryMeter("37", address, "", true);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                string currDecimalPoints = "";
                string voltDecimalPoints = "";

                currDecimalPoints = MVHelper.Hex2DecString(rawPacket.Substring(9, 2));
                voltDecimalPoints = MVHelper.Hex2DecString(rawPacket.Substring(12, 2));

                config.DecimalPointI = DecimalPointItem(currDecimalPoints);
                config.DecimalPointV = DecimalPointItem(voltDecimalPoints);
            }
            frmProgress.CompleteStep(1);

            // Get Lock Status
            receivedPacket.Clear();
            rawPacket = "";
            // The lock status is read from the raw hex text, bytes 5 and 6 followed by bytes 3 and
            // 4, as in the 2.0 routine.
            rawPacket = QueryMeter("EF", address, "02", true);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                Lockout = MVHelper.Hex2DecString(rawPacket.Substring(15, 5) + " " + rawPacket.Substring(9, 5));
                if (Lockout != "0000")
                {
                    config.Locked = "True";
                }
                else
                {
                    config.Locked = "False";
                }
            }

            frmProgress.CompleteStep(1);

            //Get Filter data
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("22", address, "", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(6, 3);
                // Here the three-digit text goes to the Config as read, so "012" stays "012", and
                // the Filter property is not updated.
                config.Filter = rawPacket;
            }

            frmProgress.CompleteStep(1);

            //Get By-Pass data
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("23", address, "", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(6, 3);
                // Tenths, as in the 2.0 routine, so "025" gives 2.5.
                config.Bypass = (Convert.ToSingle(rawPacket) / 10.0f).ToString();
            }

            frmProgress.CompleteStep(1);


            //Get Meter Input Adjust data
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("24", address, "", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(6, 3);
                config.Adjust = (Convert.ToSingle(rawPacket) / 10.0f).ToString("0.0");
            }

            frmProgress.CompleteStep(1);

            // Get Relay 1 (Coarse) Configuration
            receivedPacket.Clear();
            rawPacket = "";

            // Relay 1 = 0
            rawPacket = QueryMeter("27", address, "0", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                // Character 2 is the fail-safe flag and character 3 the mode; an unknown mode
                // stops the routine with false.
                int failSafe = Convert.ToInt32(rawPacket.Substring(2, 1));
                config.Relay1FailSafe = failSafe == 0 ? "False" : "True";
                // Relay 1
                int relayMode = Convert.ToInt32(rawPacket.Substring(3, 1));
                switch (relayMode)
                {
                    case 0:
                        config.Relay1Mode = "Automatic Reset";
                        break;
                    case 1:
                        config.Relay1Mode = "Automatic and Manual Reset";
                        break;
                    case 2:
                        config.Relay1Mode = "Latched Operation";
                        break;
                    case 3:
                        config.Relay1Mode = "Latched Operation with Clear";
                        break;
                    case 4:
                        config.Relay1Mode = "Alternating Operation";
                        break;
                    case 7:
                        config.Relay1Mode = "Relay Off (Disabled)";
                        break;
                    default:
                        MessageBox.Show("Invalid Relay Mode", "MeterView 3",MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                }

            }

            frmProgress.CompleteStep(1);

            // Get Relay 2 (Fine) Configuration
            receivedPacket.Clear();
            rawPacket = "";

            // Relay Status: Relay 2, fail safe operation
            rawPacket = QueryMeter("27", address, "1", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                int failSafe = Convert.ToInt32(rawPacket.Substring(2, 1));
                config.Relay2FailSafe = failSafe == 0 ? "False" : "True";
                // Relay Mode Type
                int relayMode = Convert.ToInt32(rawPacket.Substring(3, 1));
                switch (relayMode)
                {
                    case 0:
                        config.Relay2Mode = "Automatic Reset";
                        break;
                    case 1:
                        config.Relay2Mode = "Automatic and Manual Reset";
                        break;
                    case 2:
                        config.Relay2Mode = "Latched Operation";
                        break;
                    case 3:
                        config.Relay2Mode = "Latched Operation with Clear";
                        break;
                    case 4:
                        config.Relay2Mode = "Alternating Operation";
                        break;
                    case 7:
                        config.Relay2Mode = "Relay Off (Disabled)";
                        break;
                    default:
                        MessageBox.Show("Invalid Relay Mode", "MeterView 3",MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                }

            }

            frmProgress.CompleteStep(1);

            // Get Relay 1 (Coarse) SP
            receivedPacket.Clear();
            rawPacket = "";
            // Set points use the decimal places from the sensor reply. When that reply was empty,
            // DecimalPoint keeps the Config's earlier value, and if that matches none of the four
            // texts, the set points stay unchanged.
            rawPacket = QueryMeter("26", address, "S0", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                if (config.DecimalPoint == "3 Decimal")
                {
                    config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                }
                else if (config.DecimalPoint == "2 Decimal")
                {
                    config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                }
                else if (config.DecimalPoint == "1 Decimal")
                {
                    config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                }
                else if (config.DecimalPoint == "None")
                {
                    config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                }

            }

            frmProgress.CompleteStep(1);

            // Get Relay 2 (Fine) SP
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("26", address, "S1", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                if (config.DecimalPoint == "3 Decimal")
                {
                    config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                }
                else if (config.DecimalPoint == "2 Decimal")
                {
                    config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                }
                else if (config.DecimalPoint == "1 Decimal")
                {
                    config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                }
                else if (config.DecimalPoint == "None")
                {
                    config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                }
            }
            frmProgress.CompleteStep(1);

            // Get Relay 1 (Coarse) On Delay
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("28", address, "10", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                // On delay: characters 5 to 8 are read as an integer, so "0030" becomes 30.
                int onDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                config.Relay1OnDelay = onDelay.ToString();
            }

            frmProgress.CompleteStep(1);

            // Get Relay 2 (Fine) On Delay
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("28", address, "11", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                int onDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                config.Relay2OnDelay = onDelay.ToString();
            }
            frmProgress.CompleteStep(1);

            // The reset points take the set points' decimals, so the decimal lists leave them as read.
            string resetFormat = config.DecimalPoint == "3 Decimal" ? "0.000" : config.DecimalPoint == "2 Decimal" ? "#0.00" : config.DecimalPoint == "1 Decimal" ? "##0.0" : "0.#";

            // Get Relay 1 (Coarse) Reset Point
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("26", address, "R0", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                // With DecimalPoint "2 Decimal", resetFormat is "#0.00", so 7.5 becomes "7.50".
                // Unlike the set points, a DecimalPoint that matches none of the four texts falls
                // back to "0.#" instead of leaving the value unchanged.
                float procCurrent = Convert.ToSingle(rawPacket.Substring(3, 7));
                config.Relay1ResetPoint = procCurrent.ToString(resetFormat);
            }

            frmProgress.CompleteStep(1);

            // Get Relay 2 (Fine) Reset Point
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("26", address, "R1", true);
            rawPacket = extractMsg(rawPacket);

            if (!string.IsNullOrEmpty(rawPacket))
            {
                float procCurrent = Convert.ToSingle(rawPacket.Substring(3, 7));
                config.Relay2ResetPoint = procCurrent.ToString(resetFormat);
            }

            frmProgress.CompleteStep(1);

            // Get Relay 1 (Coarse) Off Delay 
            receivedPacket.Clear();
            rawPacket = "";
            // Data "00" and "01" read the off delays, decoded like the on delays.
            rawPacket = QueryMeter("28", address, "00", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                int offDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                config.Relay1OffDelay = offDelay.ToString();
            }

            frmProgress.CompleteStep(1);

            // Get Relay 2 (Fine) Off Delay
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("28", address, "01", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                int offDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                config.Relay2OffDelay = offDelay.ToString();
            }

            frmProgress.CompleteStep(1);

            //Get Transmit Delay
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("29", address, "", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                // Transmit delay from characters 6 to 8, as in the 2.0 routine.
                int transDelay = Convert.ToInt32(rawPacket.Substring(6, 3));
                config.TransmitDelay = transDelay.ToString();
            }

            frmProgress.CompleteStep(1);

            //Get Flow Cutoff
            receivedPacket.Clear();
            rawPacket = "";
            // Function 47 is the only query here whose empty reply ends the routine. Values read
            // so far stay in config.
            rawPacket = QueryMeter("47", address, "", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                // The flow cutoff uses the same decimal-place formatting as the set points.
                if (config.DecimalPoint == "3 Decimal")
                {
                    config.Cutoff = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                }
                else if (config.DecimalPoint == "2 Decimal")
                {
                    config.Cutoff = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                }
                else if (config.DecimalPoint == "1 Decimal")
                {
                    config.Cutoff = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                }
                else if (config.DecimalPoint == "None")
                {
                    config.Cutoff = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                }
            }
            else
            {
                // Returns before the float table, so none of the input values or readings below
                // are read on this path.
                return false;
            }

            frmProgress.CompleteStep(1);

            // Get Float Table data
            receivedPacket.Clear();
            rawPacket = "";
            string floatTable = string.Empty;
            for (int i = 0; i < 25; i++)
            {
                if (i < 16)
                {
                    // Same 25-entry table loop as in the 2.0 routine, counted as a single progress
                    // step.
                    rawPacket = QueryMeter("35", address, "0" + i.ToString("X"), true);
                }
                else
                {
                    rawPacket = QueryMeter("35", address, i.ToString("X"), true);
                }

                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    floatTable = rawPacket.Substring(2, 8);
                    floatParams[i] = MVHelper.HexToFloat(floatTable);
                    strFloatParams[i] = string.Format("{0:0.0000000}", MVHelper.HexToFloat(floatTable));
                }
            }

            frmProgress.CompleteStep(1);

            //Calibrated Output Values
            receivedPacket.Clear();
            rawPacket = "";
            // Read before the current reading. The scaled value is written with default float
            // formatting, so 4 shows as "4", while the second current input below uses "0.00".
            rawPacket = QueryMeter("35", address, "19", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);
                float iMeterCurrent = (MVHelper.HexToFloat(rawPacket) * floatParams[20] + floatParams[23]) / 100f;
                config.CurrentInput1 = iMeterCurrent.ToString();
            }

            frmProgress.CompleteStep(1);

            // Get Meter Process Variable Current
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("2A", address, "0", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);
                // Current readings take characters 2 to 9; the voltage readings below take
                // characters 3 to 9.
                float procCurrent = Convert.ToSingle(rawPacket);

                if (procCurrent >= 1000f || procCurrent <= -1000f)
                {
                    config.CurrentDisplay1 = procCurrent.ToString("R");
                }
                else if (procCurrent >= 100f || procCurrent <= -100f)
                {
                    config.CurrentDisplay1 = procCurrent.ToString("0.0");
                }
                else
                {
                    config.CurrentDisplay1 = procCurrent.ToString("0.00");
                }
            }

            frmProgress.CompleteStep(1);

            //Calibrated Output Values
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("35", address, "1A", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);
                // The second current input, data "1A", is scaled with entries 20 and 23 and
                // written with two decimals.
                float iMeterCurrent = (MVHelper.HexToFloat(rawPacket) * floatParams[20] + floatParams[23]) / 100f;
                config.CurrentInput2 = string.Format("{0:0.00}", iMeterCurrent);
            }

            frmProgress.CompleteStep(1);

            // Get Meter Process Variable Current 2
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("2A", address, "1", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);
                float procCurrent = Convert.ToSingle(rawPacket);

                if (procCurrent >= 1000f || procCurrent <= -1000f)
                {
                    config.CurrentDisplay2 = procCurrent.ToString("R");
                }
                else if (procCurrent >= 100f || procCurrent <= -100f)
                {
                    config.CurrentDisplay2 = procCurrent.ToString("0.0");
                }
                else
                {
                    config.CurrentDisplay2 = procCurrent.ToString("0.00");
                }

            }

            frmProgress.CompleteStep(1);

            //Calibrated Output Values
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("2A", address, "2", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(3, 7);
                float procVoltage = Convert.ToSingle(rawPacket);

                if (procVoltage >= 1000f || procVoltage <= -1000f)
                {
                    config.VoltageDisplay1 = procVoltage.ToString("R");
                }
                else if (procVoltage >= 100f || procVoltage <= -100f)
                {
                    config.VoltageDisplay1 = procVoltage.ToString("0.0");
                }
                else
                {
                    config.VoltageDisplay1 = procVoltage.ToString("0.00");
                }
            }

            frmProgress.CompleteStep(1);

            // Get Meter Input Voltage
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("35", address, "1B", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);
                float iMeterVoltage = (MVHelper.HexToFloat(rawPacket) * floatParams[19] + floatParams[22]) / 100f;
                // Written with default float formatting, whereas the 2.0 routine uses "0.00" here.
                config.VoltageInput1 = iMeterVoltage.ToString();
            }

            frmProgress.CompleteStep(1);

            // Get Meter Input Voltage 2
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("35", address, "1C", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(2, 8);
                float iMeterVoltage = (MVHelper.HexToFloat(rawPacket) * floatParams[19] + floatParams[22]) / 100f;
                config.VoltageInput2 = iMeterVoltage.ToString();

            }

            frmProgress.CompleteStep(1);

            // Get Meter Process Variable Voltage
            receivedPacket.Clear();
            rawPacket = "";
            rawPacket = QueryMeter("2A", address, "3", true);
            rawPacket = extractMsg(rawPacket);
            if (!string.IsNullOrEmpty(rawPacket))
            {
                rawPacket = rawPacket.Substring(3, 7);
                float procVoltage = Convert.ToSingle(rawPacket);
                // The size rule is the same as for the other readings, written with Math.Abs: a
                // magnitude of 1000 or more uses "R", 100 or more "0.0", and anything smaller
                // "0.00".
                config.VoltageDisplay2 = procVoltage.ToString(Math.Abs(procVoltage) >= 1000f ? "R" : Math.Abs(procVoltage) >= 100f ? "0.0" : "0.00");
            }

            frmProgress.CompleteStep(1);

            // True at the end even when some readings failed. Only an empty flow-cutoff reply or
            // an unknown relay mode returns false.
            return true;
        }

        /// <summary>
        /// Reads the configuration for firmware 2.5 and above. On top of the 2.5 fields, it reads
        /// the function type (48), installed options (41), analog output values (44), the
        /// sensor-break output (43) and float entries 25 and 26 (45). Current and voltage readings
        /// are formatted with the decimal settings from function 37 instead of by size. An empty
        /// model or sensor reply returns false. Any exception is wrapped with the same prefix
        /// DownloadMeterConfig adds, so the caller's message carries that prefix twice.
        /// </summary>
        private bool Download_3_0_Settings(string address, Config config, FrmProgress frmProgress)
        {
            try
            {
                // Adds 60 steps. The float-table loop here completes one step per entry instead of
                // one in total.
                frmProgress.AddSteps(6 * 10);

                // Detect Meter Model
                receivedPacket.Clear();
                // For function 32, only whether the reply is empty matters; its text is not
                // parsed.
                string rawPacket = QueryMeter("32", address, "", true);
                
                if(string.IsNullOrEmpty(rawPacket))
                {
                    return false;
                }

                // Throws on a reply without both markers, such as "Err", which ends the routine
                // through the catch.
                extractMsg(rawPacket);

                frmProgress.CompleteStep(1);

                // Get Sensor Configuration
                rawPacket = QueryMeter("20", address, "", true);
                if(string.IsNullOrEmpty(rawPacket))
                {
                    return false;
                }

                rawPacket = extractMsg(rawPacket);

                //Get decimal places
                string decimalPlaces = MVHelper.Hex2Bin(rawPacket.Substring(2, 4)).Substring(9, 3);

                //Get temperature
                string temperatureStatus = MVHelper.Hex2Bin(rawPacket.Substring(2, 4)).Substring(8, 1);

                //Get temperature sensor
                string temperatureSensor = MVHelper.Hex2Bin(rawPacket.Substring(2, 4)).Substring(12, 4);

                // Same bit layout as in Download_2_0_Settings; rawPacket is reused to hold the bit
                // text.
                rawPacket = MVHelper.Hex2Bin(rawPacket.Substring(2, 4));

                rawPacket = rawPacket.Substring(0, 8);

                if (rawPacket.Equals("00000000"))
                {
                    config.InputType = "0 to 10 V";

                }
                else if (rawPacket.Equals("00010001"))
                {
                    config.InputType = "4 to 20 mA";

                }
                else if (rawPacket.Equals("00100010"))
                {
                    config.InputType = "RTD";

                }
                else
                {
                    config.InputType = "Thermocouple";

                }

                if (temperatureStatus.Equals("0"))
                {
                    config.TemperatureUnit = "Degrees C";
                }
                else
                {
                    config.TemperatureUnit = "Degrees F";
                }

                // set index
                if (decimalPlaces == "110")
                {
                    config.DecimalPoint = "None";
                }
                else if (decimalPlaces == "001")
                {
                    config.DecimalPoint = "1 Decimal";
                }
                else if (decimalPlaces == "010")
                {
                    config.DecimalPoint = "2 Decimal";
                }
                else if (decimalPlaces == "011")
                {
                    config.DecimalPoint = "3 Decimal";
                }

                // As in the older routines, the sensor type is read only for inputs other than
                // voltage and current.
                if (config.InputType != "0 to 10 V" && config.InputType != "4 to 20 mA")
                {

                    switch (temperatureSensor)
                    {
                        case "0000":
                            config.TemperatureSensor = "Type J";
                            break;
                        case "0001":
                            config.TemperatureSensor = "Type K";
                            break;

                        case "0010":
                            config.TemperatureSensor = "Type T";
                            break;

                        case "0011":
                            config.TemperatureSensor = "Type T (0.1°)";
                            break;

                        case "0100":
                            config.TemperatureSensor = "Type E";
                            break;

                        case "0101":
                            config.TemperatureSensor = "100 Ohm Pt RTD (385)";
                            break;

                        case "0110":
                            config.TemperatureSensor = "100 Ohm Pt RTD (392)";
                            break;
                    }

                }

                frmProgress.CompleteStep(1);

                // Float Table Length and Decimal Place
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("37", address, "", true);

                // Read before the readings at the end, which format with DecimalPointI and
                // DecimalPointV. If this reply is empty, those two keep their earlier values.
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    string currDecimalPoints = "";
                    string voltDecimalPoints = "";

                    currDecimalPoints = MVHelper.Hex2DecString(rawPacket.Substring(9, 2));
                    voltDecimalPoints = MVHelper.Hex2DecString(rawPacket.Substring(12, 2));

                    config.DecimalPointI = DecimalPointItem(currDecimalPoints);
                    config.DecimalPointV = DecimalPointItem(voltDecimalPoints);
                }

                frmProgress.CompleteStep(1);

                // Get Lock Status
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("EF", address, "02", true);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    // Same byte positions as the older lock checks, but the decoded text is only
                    // compared and is not stored in Lockout.
                    rawPacket = MVHelper.Hex2DecString(rawPacket.Substring(15, 5) + " " + rawPacket.Substring(9, 5));
                    if (rawPacket != "0000")
                    {
                        config.Locked = "True";
                    }
                    else
                    {
                        config.Locked = "False";
                    }
                }

                frmProgress.CompleteStep(1);

                //Get Filter data
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("22", address, "", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(6, 3);
                    // Kept in the Filter property, as in the 2.0 routine.
                    Filter = Convert.ToInt32(rawPacket);
                    config.Filter = Filter.ToString();
                }

                frmProgress.CompleteStep(1);

                //Get By-Pass data
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("23", address, "", true);
                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(6, 3);
                    config.Bypass = (Convert.ToSingle(rawPacket) / 10.0f).ToString();
                }
                frmProgress.CompleteStep(1);


                //Get Meter Input Adjust data
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("24", address, "", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(6, 3);
                    config.Adjust = (Convert.ToSingle(rawPacket) / 10.0f).ToString("0.0");
                }

                frmProgress.CompleteStep(1);


                // Get Relay 1 (Coarse) Configuration
                receivedPacket.Clear();
                rawPacket = "";

                // Relay 1 = 0
                rawPacket = QueryMeter("27", address, "0", true);

                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    // Fail-safe flag and relay mode are decoded as in the older routines, and an
                    // unknown mode again stops with false.
                    int failSafe = Convert.ToInt32(rawPacket.Substring(2, 1));
                    config.Relay1FailSafe = failSafe == 0 ? "False" : "True";
                    // Relay 1
                    int relayMode = Convert.ToInt32(rawPacket.Substring(3, 1));
                    switch (relayMode)
                    {
                        case 0:
                            config.Relay1Mode = "Automatic Reset";
                            break;
                        case 1:
                            config.Relay1Mode = "Automatic and Manual Reset";
                            break;
                        case 2:
                            config.Relay1Mode = "Latched Operation";
                            break;
                        case 3:
                            config.Relay1Mode = "Latched Operation with Clear";
                            break;
                        case 4:
                            config.Relay1Mode = "Alternating Operation";
                            break;
                        case 7:
                            config.Relay1Mode = "Relay Off (Disabled)";
                            break;
                        default:
                            MessageBox.Show("Invalid Relay Mode", "MeterView 3",MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                    }
                }

                frmProgress.CompleteStep(1);

                // Get Relay 2 (Fine) Configuration
                receivedPacket.Clear();
                rawPacket = "";

                // Relay Status: Relay 2, fail safe operation
                rawPacket = QueryMeter("27", address, "1", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    int failSafe = Convert.ToInt32(rawPacket.Substring(2, 1));
                    config.Relay2FailSafe = failSafe == 0 ? "False" : "True";
                    // Relay Mode Type
                    int relayMode = Convert.ToInt32(rawPacket.Substring(3, 1));
                    switch (relayMode)
                    {
                        case 0:
                            config.Relay2Mode = "Automatic Reset";
                            break;
                        case 1:
                            config.Relay2Mode = "Automatic and Manual Reset";
                            break;
                        case 2:
                            config.Relay2Mode = "Latched Operation";
                            break;
                        case 3:
                            config.Relay2Mode = "Latched Operation with Clear";
                            break;
                        case 4:
                            config.Relay2Mode = "Alternating Operation";
                            break;
                        case 7:
                            config.Relay2Mode = "Relay Off (Disabled)";
                            break;
                        default:
                            MessageBox.Show("Invalid Relay Mode", "MeterView 3",MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                    }
                }

                frmProgress.CompleteStep(1);

                // Get Relay 1 (Coarse) SP
                receivedPacket.Clear();
                rawPacket = "";
                // Set points are formatted by DecimalPoint exactly as in the older routines.
                rawPacket = QueryMeter("26", address, "S0", true);
                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    if (config.DecimalPoint == "3 Decimal")
                    {
                        config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                    }
                    else if (config.DecimalPoint == "2 Decimal")
                    {
                        config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                    }
                    else if (config.DecimalPoint == "1 Decimal")
                    {
                        config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                    }
                    else if (config.DecimalPoint == "None")
                    {
                        config.Relay1SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                    }
                }
                frmProgress.CompleteStep(1);

                // Get Relay 2 (Fine) SP
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("26", address, "S1", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    if (config.DecimalPoint == "3 Decimal")
                    {
                        config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                    }
                    else if (config.DecimalPoint == "2 Decimal")
                    {
                        config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                    }
                    else if (config.DecimalPoint == "1 Decimal")
                    {
                        config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                    }
                    else if (config.DecimalPoint == "None")
                    {
                        config.Relay2SetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                    }
                }

                frmProgress.CompleteStep(1);

                // Get Relay 1 (Coarse) On Delay
                receivedPacket.Clear();
                rawPacket = "";
                // On and off delays are read with data "10", "11", "00" and "01", as before.
                rawPacket = QueryMeter("28", address, "10", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    int onDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                    config.Relay1OnDelay = onDelay.ToString();
                }

                frmProgress.CompleteStep(1);

                // Get Relay 2 (Fine) On Delay
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("28", address, "11", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    int onDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                    config.Relay2OnDelay = onDelay.ToString();
                }

                frmProgress.CompleteStep(1);

                // Get Relay 1 (Coarse) Reset Point
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("26", address, "R0", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    if (config.DecimalPoint == "3 Decimal")
                    {
                        config.Relay1ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                    }
                    else if (config.DecimalPoint == "2 Decimal")
                    {
                        config.Relay1ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                    }
                    else if (config.DecimalPoint == "1 Decimal")
                    {
                        config.Relay1ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                    }
                    else if (config.DecimalPoint == "None")
                    {
                        config.Relay1ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                    }
                }

                frmProgress.CompleteStep(1);

                // Get Relay 2 (Fine) Reset Point
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("26", address, "R1", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    if (config.DecimalPoint == "3 Decimal")
                    {
                        config.Relay2ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                    }
                    else if (config.DecimalPoint == "2 Decimal")
                    {
                        config.Relay2ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                    }
                    else if (config.DecimalPoint == "1 Decimal")
                    {
                        config.Relay2ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                    }
                    else if (config.DecimalPoint == "None")
                    {
                        config.Relay2ResetPoint = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                    }
                }

                frmProgress.CompleteStep(1);

                // Get Relay 1 (Coarse) Off Delay 
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("28", address, "00", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    int offDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                    config.Relay1OffDelay = offDelay.ToString();
                }

                frmProgress.CompleteStep(1);

                // Get Relay 2 (Fine) Off Delay
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("28", address, "01", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    int offDelay = Convert.ToInt32(rawPacket.Substring(5, 4));
                    config.Relay2OffDelay = offDelay.ToString();
                }

                frmProgress.CompleteStep(1);

                //Get Transmit Delay
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("29", address, "", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    int transDelay = Convert.ToInt32(rawPacket.Substring(6, 3));
                    config.TransmitDelay = transDelay.ToString();
                }

                frmProgress.CompleteStep(1);

                //Get Flow Cutoff
                receivedPacket.Clear();
                rawPacket = "";
                // Unlike the 2.5 routine, an empty cutoff reply here only leaves Cutoff unchanged
                // and the routine goes on.
                rawPacket = QueryMeter("47", address, "", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    if (config.DecimalPoint == "3 Decimal")
                    {
                        config.Cutoff = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                    }
                    else if (config.DecimalPoint == "2 Decimal")
                    {
                        config.Cutoff = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                    }
                    else if (config.DecimalPoint == "1 Decimal")
                    {
                        config.Cutoff = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                    }
                    else if (config.DecimalPoint == "None")
                    {
                        config.Cutoff = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                    }
                }

                frmProgress.CompleteStep(1);

                //Get Function Type
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("48", address, "", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    // Only the third character matters: "L" means linear, and anything else means
                    // square root.
                    rawPacket = rawPacket.Substring(2, 1);
                    string strFunct = string.Empty;

                if (rawPacket == "L")
                {
                    strFunct = "Linear";

                }
                else
                {
                    strFunct = "Square Root";
                    }

                    config.FunctionType = strFunct.ToString();
                }

                frmProgress.CompleteStep(1);

                // Get Device's optional equipment
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("41", address, "", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(2, 2);
                    string strOptions = string.Empty;

                // An "8" as the first of the two option characters counts as installed; any other
                // first character counts as not installed.
                if (rawPacket.Substring(0, 1) == "8")
                {
                    strOptions = "Installed";
                }
                else
                {
                    strOptions = "Not installed";
                    }

                    config.OutputOption = strOptions.ToString();


                }

                frmProgress.CompleteStep(1);

                // Get analog output data
                receivedPacket.Clear();
                rawPacket = "";
                // Data "0" and "1" read display values, which are formatted by DecimalPoint. Data
                // "2" and "3" read output values, which always get two decimals. The queries run
                // in the order 0, 2, 1, 3.
                rawPacket = QueryMeter("44", address, "0", true);
                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    if (config.DecimalPoint == "3 Decimal")
                    {
                        config.AnalogOutDisplay1 = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                    }
                    else if (config.DecimalPoint == "2 Decimal")
                    {
                        config.AnalogOutDisplay1 = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                    }
                    else if (config.DecimalPoint == "1 Decimal")
                    {
                        config.AnalogOutDisplay1 = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                    }
                    else if (config.DecimalPoint == "None")
                    {
                        config.AnalogOutDisplay1 = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                    }
                }

                frmProgress.CompleteStep(1);

                // Get analog output data
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("44", address, "2", true);
                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    config.AnalogOutOutput1 = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.00");
                }
                frmProgress.CompleteStep(1);

                // Get analog output data
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("44", address, "1", true);
                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    if (config.DecimalPoint == "3 Decimal")
                    {
                        config.AnalogOutDisplay2 = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.000");
                    }
                    else if (config.DecimalPoint == "2 Decimal")
                    {
                        config.AnalogOutDisplay2 = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("#0.00");
                    }
                    else if (config.DecimalPoint == "1 Decimal")
                    {
                        config.AnalogOutDisplay2 = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("##0.0");
                    }
                    else if (config.DecimalPoint == "None")
                    {
                        config.AnalogOutDisplay2 = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.#");
                    }
                }

                frmProgress.CompleteStep(1);

                // Get analog output data
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("44", address, "3", true);
                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    config.AnalogOutOutput2 = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.00");
                }

                frmProgress.CompleteStep(1);

                // Get analog output sensor break
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("43", address, "0", true);
                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    // Data "0" of function 43 gives the sensor-break output value, written with
                    // two decimals.
                    config.AnalogOutSensorBreak = Convert.ToSingle(rawPacket.Substring(3, 7)).ToString("0.00");
                }

                frmProgress.CompleteStep(1);

                // Get Float Table data
                receivedPacket.Clear();
                rawPacket = "";
                string floatTable = string.Empty;
                // The same 25 entries as in the older routines, but each entry completes its own
                // progress step, and stopComm is left at its default of true.
                for (int i = 0; i < 25; i++)
                {
                    if (i < 16)
                    {
                        rawPacket = QueryMeter("35", address, "0" + i.ToString("X"));
                    }
                    else
                    {
                        rawPacket = QueryMeter("35", address, i.ToString("X"));
                    }

                    rawPacket = extractMsg(rawPacket);
                    if (!string.IsNullOrEmpty(rawPacket))
                    {
                        floatTable = rawPacket.Substring(2, 8);
                        floatParams[i] = MVHelper.HexToFloat(floatTable);
                        strFloatParams[i] = string.Format("{0:0.0000000}", MVHelper.HexToFloat(floatTable));
                    }

                    frmProgress.CompleteStep(1);
                }

                //Get Float Table data 25
                receivedPacket.Clear();
                rawPacket = "";
                // Function 45 with data "0" and "1" fills indices 25 and 26, beyond the 25-entry
                // table, and their text keeps two decimals.
                rawPacket = QueryMeter("45", address, "0", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(2, 8);
                    floatParams[25] = MVHelper.Hex2Float(rawPacket);
                    strFloatParams[25] = MVHelper.Hex2Float(rawPacket).ToString("0.00");
                }

                frmProgress.CompleteStep(1);

                //Get Float Table data 26
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("45", address, "1", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(2, 8);
                    floatParams[26] = MVHelper.HexToFloat(rawPacket);
                    strFloatParams[26] = MVHelper.HexToFloat(rawPacket).ToString("0.00");
                }

                frmProgress.CompleteStep(1);

                // Get Meter Input Current
                receivedPacket.Clear();
                rawPacket = "";
                // Same scaling with entries 20 and 23 as in the older routines. The float-table
                // loop just above must run first.
                rawPacket = QueryMeter("35", address, "19", true);
                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(2, 8);

                    float iMeterCurrent = (MVHelper.HexToFloat(rawPacket) * floatParams[20] + floatParams[23]) / 100f;
                    config.CurrentInput1 = string.Format("{0:0.00}", iMeterCurrent);
                }

                frmProgress.CompleteStep(1);

                // Get Meter Process Variable Current
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("2A", address, "0", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(2, 8);
                    float procCurrent = Convert.ToSingle(rawPacket);
                    // Formatted by the current-input decimal setting from function 37, so "2
                    // Decimal" turns 4.5 into "4.50". If DecimalPointI matches none of the four
                    // texts, CurrentDisplay1 keeps its old value, while CurrentDisplay2 below
                    // falls back to "0.#".
                    if (config.DecimalPointI == "3 Decimal")
                    {
                        config.CurrentDisplay1 = procCurrent.ToString("0.000");
                    }
                    else if (config.DecimalPointI == "2 Decimal")
                    {
                        config.CurrentDisplay1 = procCurrent.ToString("#0.00");
                    }
                    else if (config.DecimalPointI == "1 Decimal")
                    {
                        config.CurrentDisplay1 = procCurrent.ToString("##0.0");
                    }
                    else if (config.DecimalPointI == "None")
                    {
                        config.CurrentDisplay1 = procCurrent.ToString("0.#");
                    }
                }

                frmProgress.CompleteStep(1);

                // Get Meter Input Current
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("35", address, "1A", true);
                rawPacket = extractMsg(rawPacket);

                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(2, 8);

                    float iMeterCurrent = (MVHelper.HexToFloat(rawPacket) * floatParams[20] + floatParams[23]) / 100f;
                    config.CurrentInput2 = string.Format("{0:0.00}", iMeterCurrent);
                }

                frmProgress.CompleteStep(1);

                // Get Meter Process Variable Current
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("2A", address, "1", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(2, 8);
                    float procCurrent = Convert.ToSingle(rawPacket);
                    if (config.DecimalPointI == "3 Decimal")
                    {
                        config.CurrentDisplay2 = procCurrent.ToString("0.000");
                    }
                    else if (config.DecimalPointI == "2 Decimal")
                    {
                        config.CurrentDisplay2 = procCurrent.ToString("#0.00");
                    }
                    else if (config.DecimalPointI == "1 Decimal")
                    {
                        config.CurrentDisplay2 = procCurrent.ToString("##0.0");
                    }
                    else
                    {
                        config.CurrentDisplay2 = procCurrent.ToString("0.#");
                    }
                }

                frmProgress.CompleteStep(1);

                // Get Meter Input Voltage
                receivedPacket.Clear();
                rawPacket = "";
                // Voltage input 1 (data "1B") uses entries 19 and 22: (raw × entry 19 + entry 22)
                // / 100.
                rawPacket = QueryMeter("35", address, "1B", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(2, 8);
                    float iMeterVoltage = (MVHelper.HexToFloat(rawPacket) * floatParams[19] + floatParams[22]) / 100f;
                    config.VoltageInput1 = string.Format("{0:0.00}", iMeterVoltage);
                }

                frmProgress.CompleteStep(1);

                // Get Meter Process Variable Voltage
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("2A", address, "2", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(3, 7);
                    float procVoltage = Convert.ToSingle(rawPacket);
                    // Voltage readings follow DecimalPointV the same way, and both fall back to
                    // "0.#".
                    if (config.DecimalPointV == "3 Decimal")
                    {
                        config.VoltageDisplay1 = procVoltage.ToString("0.000");
                    }
                    else if (config.DecimalPointV == "2 Decimal")
                    {
                        config.VoltageDisplay1 = procVoltage.ToString("#0.00");
                    }
                    else if (config.DecimalPointV == "1 Decimal")
                    {
                        config.VoltageDisplay1 = procVoltage.ToString("##0.0");
                    }
                    else
                    {
                        config.VoltageDisplay1 = procVoltage.ToString("0.#");
                    }
                }

                frmProgress.CompleteStep(1);

                // Get Meter Input Voltage
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("35", address, "1C", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(2, 8);
                    float iMeterVoltage = (MVHelper.HexToFloat(rawPacket) * floatParams[19] + floatParams[22]) / 100f;
                    config.VoltageInput2 = string.Format("{0:0.00}", iMeterVoltage);
                }

                frmProgress.CompleteStep(1);

                // Get Meter Process Variable Voltage
                receivedPacket.Clear();
                rawPacket = "";
                rawPacket = QueryMeter("2A", address, "3", true);
                rawPacket = extractMsg(rawPacket);
                if (!string.IsNullOrEmpty(rawPacket))
                {
                    rawPacket = rawPacket.Substring(3, 7);
                    float procVoltage = Convert.ToSingle(rawPacket);
                    if (config.DecimalPointV == "3 Decimal")
                    {
                        config.VoltageDisplay2 = procVoltage.ToString("0.000");
                    }
                    else if (config.DecimalPointV == "2 Decimal")
                    {
                        config.VoltageDisplay2 = procVoltage.ToString("#0.00");
                    }
                    else if (config.DecimalPointV == "1 Decimal")
                    {
                        config.VoltageDisplay2 = procVoltage.ToString("##0.0");
                    }
                    else
                    {
                        config.VoltageDisplay2 = procVoltage.ToString("0.#");
                    }
                }

                frmProgress.CompleteStep(1);
                // clear the receive buffer
                receivedPacket.Clear();
                rawPacket = "";

                return true;
            }
            catch (Exception ex)
            {
                // Wraps every failure, including parse errors from malformed replies. The false
                // returns above are not exceptions and do not pass through here.
                throw new ApplicationException("Exception caught in DownloadSettings: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends function 390 with its checksum straight to the port, without QueryMeter's retries,
        /// polling stop or open check. If no reply comes within 2.5 s, the method returns silently.
        /// After a reply, the packet is replaced and the thread pauses 150 ms before returning.
        /// </summary>
        public void Relay1Acknowledge(string address)
        {
            string result = string.Empty;

            // Suppress Relay 1 Alarm
            string sendPacket = "\x01" + address + "390" + MVHelper.CheckSum("390") + "\x03";

            // clear the communications buffer
            comPort.DiscardInBuffer();

            receivedPacket.Clear();

            // send request to meter
            WriteData(sendPacket);

            if (!_eventReceived.WaitOne(2500, false))
            {
                return;
            }

            ResetPacket();
            Thread.Sleep(150);
        }

        /// <summary>
        /// Same exchange as Relay1Acknowledge, using function 391.
        /// </summary>
        public void Relay2Acknowledge(string address)
        {
            string result = string.Empty;

            // Suppress Relay 2 Alarm
            string sendPacket = "\x01" + address + "391" + MVHelper.CheckSum("391") + "\x03";

            // clear the communications buffer
            comPort.DiscardInBuffer();

            receivedPacket.Clear();

            // send request to meter
            WriteData(sendPacket);

            if (!_eventReceived.WaitOne(2500, false))
            {
                return;
            }

            ResetPacket();

            Thread.Sleep(150);
        }

        /// <summary>
        /// Goes through QueryMeter with function 39 and data "L", passing false so a running poll
        /// is not stopped. The reply is ignored.
        /// </summary>
        public void RelayAllAcknowledge(string address)
        {
            QueryMeter("39", address, "L", false);
        }

        private bool CheckResponse(string functionCode, string response)
        {
            if (response == "" || response.Substring(0, 2).ToString() != "02" || response.Substring(response.Length - 3, 2) != "03")
                return false;
            if (MVHelper.Hex2DecString(response.Substring(3, 5).ToString()) != functionCode)
                return false;

            if (MVHelper.CheckSum(response.Substring(2, response.Length - 4).ToString()) != functionCode || response.Substring(response.Length - 1, 1).ToString() == "Z")
                return false;

            return true;
        }

        /// <summary>
        /// Checks whether the meter at address answers the same read request that GetMeterReading
        /// sends, which carries no checksum part, unlike QueryMeter's requests. It returns false
        /// after 2.5 s without a reply, with no retry. After a reply, the packet is replaced and it
        /// returns true.
        /// </summary>
        public bool TestRead(string address)
        {
            if (!comPort.IsOpen)
                comPort.Open();
            // clear the communications buffer
            comPort.DiscardInBuffer();

            string testPacket = "\x01" + address + "109F\x03";

            receivedPacket.Clear();

            // send request to meter
            WriteData(testPacket);

            if (!_eventReceived.WaitOne(2500, false))
            {
                return false;
            }

            ResetPacket();
            return true;
        }

        /// <summary>
        /// One polling step for the meter at address. Nothing happens unless polling has started.
        /// Otherwise it sends the read request, waits up to 2.5 s, adds one packet to bcQueue and
        /// then calls ParentMeter.Consume on this same thread. A timeout adds a new packet holding
        /// "Err" and the polled address. A reply adds the receivedPacket object, whose address is
        /// the one the form reported when the reply arrived.
        /// </summary>
        public void GetMeterReading(string address)
        {
            if (!ParentMeter.CommStarted)
                return;

            // send request to port
            if (!comPort.IsOpen)
                comPort.Open();

            // clear the communications buffer
            comPort.DiscardInBuffer();

            string testPacket = "\x01" + address + "109F\x03";

            WriteData(testPacket);

            // wait for response 
            if (!_eventReceived.WaitOne(2500, false))
            {
                // On this path the count is raised before the add, and on the other path after it.
                // Either way it has grown by one by the time Consume runs.
                PacketsEnqueued = (int)(++PacketCounter);

                TelnodorRxPacket rxPkt = new TelnodorRxPacket();

                rxPkt.DataReceived = "Err";
                rxPkt.address = address;

                bcQueue.Add(rxPkt);
                ParentMeter.Consume();
            }
            else
            {
                // Breaks into an attached debugger when the wait was released but the packet holds
                // no text. Without a debugger attached, this does nothing.
                if (receivedPacket.DataReceived.Length == 0 && Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                // The packet is queued by reference, so bcQueue and receivedPacket point to the
                // same object.
                bcQueue.Add(receivedPacket);
                PacketsEnqueued = (int)(++PacketCounter);
                Thread.Sleep(150);
                ParentMeter.Consume();
            }
        }
    }
}
