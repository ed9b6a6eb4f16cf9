/*
 * Runs the main monitoring window: it polls addressed meters over the serial link in TelnodorComm,
 * shows each reading and two relay buttons per meter, and logs snapshots as HTML, or as
 * tab-separated text in debug mode. The constructor sizes the per-meter arrays from TotalMeters
 * and draws one of three layouts, and Load reads each meter's ConfigSettings, fills meterList and
 * starts polling. Consume runs one cycle on a pool task: GetNextMeter picks a meter, and decoded
 * packets go to UpdateMeterDisplay, which draws on the UI thread and feeds UpdateRelays.
 * configArray, meterList and every control array share one meter index.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Media;
using System.Timers;
using System.Text;
using Microsoft.VisualBasic.Devices;
using MeterView.Properties;

namespace MeterView
{
    public partial class frmSingle : Form
    {
        /// <summary>
        /// Tracks where the log buttons have left file logging; contextMenuStrip1_Opening reads it
        /// to refuse the per-meter menu while a log is started or paused.
        /// </summary>
        private enum eLoggingState
        {
            eLoggingStopped,
            eLoggingStarted,
            eLoggingPaused,
            eLoggingResumed,
            /// <summary>
            /// Set when the Log button writes one snapshot on demand instead of waiting for
            /// loggingTimer.
            /// </summary>
            eLoggingManual
        }

        /// <summary>
        /// One entry per meter slot, indexed like meterList and the control arrays; Load fills it
        /// from each slot's stored file or from defaults, and the configure and customize handlers
        /// replace single entries after their dialogs.
        /// </summary>
        public ConfigSettings[] configArray { get; set; }//store the configuration data

        private bool IsLoadComplete { get; set; }

        /// <summary>
        /// Meter the user is working with, chosen by clicking or right-clicking its group box or by
        /// the start handler; the poll order is kept separately in Counter.
        /// </summary>
        private int currentMeter;

        /// <summary>
        /// Thread-safe property used in Consume().
        /// current meter being monitored, not counter;
        /// </summary>
        private int CurrentMeter
        {
            get { return currentMeter; }
            // Writes take _locker, the same lock Consume holds while it picks the next meter, so a
            // selection change waits for a pick in progress; reads are not locked. _locker is
            // created in the constructor, so this setter must not run before that point.
            set { lock (_locker) { currentMeter = value; } }
        }

        /// <summary>
        /// Built in Load with one TelnodorMeter for every slot, enabled or not; the poll task, the
        /// UI handlers and the logging handlers all read and write its IsAlive, CurrentValue, relay
        /// status strings and acknowledge flags through this shared list.
        /// </summary>
        public volatile List<TelnodorMeter> meterList;

        /// <summary>
        /// Used to determine which meter to monitor next for UI updates.
        /// </summary>
        private int meterId_Acquiring { get; set; }
        /// <summary>
        /// Returns the address of the meter for which data is being acquired.
        /// </summary>
        /// <returns></returns>
        public string GetAcquiringMeterAddress()
        {
            // meterId_Acquiring is written by Consume under _locker just before it sends a
            // request, so this reports the address of the meter last chosen for polling, which can
            // differ from CurrentMeter.
            return configArray[meterId_Acquiring].settings.MeterAddress;
        }
       
        /// <summary>
        /// total number of meters.
        /// </summary>
        public int TotalMeters { get; set; }
        /// <summary>
        /// total number of enabled meters.
        /// </summary>
        public int TotalEnabledMeters { get; set; }

        /// <summary>
        /// Gets the metereId of the meter being monitored.
        /// </summary>
        /// <returns></returns>
        public TelnodorMeter GetCurrentMeter()
        {
            // meterList is empty until Load adds its entries, so an index out of range here, or
            // any other failure, yields null instead of an exception.
            try
            {
                return meterList[CurrentMeter];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the current MeterId value.
        /// </summary>
        /// <returns></returns>
        public int GetCurrentMeterId()
        {
            // Plain read of the field, without taking _locker.
            return CurrentMeter;
        }

        public event EventHandler RelaySwitchEvent_Click;

        /// <summary>
        /// is telnodor communication started.
        /// </summary>
        public bool CommStarted
        {
            // Set true at the end of the start handler and false in the stop handler;
            // UpdateMeterDisplay's UI delegate returns early while it is false, and UpdateRelays
            // applies fail-safe inversion only while it is true.
            get;
            set;
        }

        /// <summary>
        /// Serial communication.
        /// </summary>
        public TelnodorComm TelnodorComm
        {
            // Assigned once in the constructor from TelnodorComm.Instance with 2400 baud and COM1;
            // the serial settings handler later changes port and baud on the same object.
            get;
            set;
        }

        /// <summary>
        /// State of the logging.
        /// </summary>
        private eLoggingState loggingState { get; set; }       
        /// <summary>
        /// the logging intervals. are we writing to log files...
        /// </summary>
        private int timerInterval { get; set; }
        /// <summary>
        /// The logging period in secods, minutes, hours.
        /// </summary>
        private string timerPeriod { get; set; }
        /// <summary>
        /// The logging interval in mseconds.
        /// </summary>
        private long LogTimerInterval { get; set; }
        /// <summary>
        /// Is logging active.
        /// </summary>
        private bool LoggingActive { get; set; }
        /// <summary>
        /// Logfile being written to.
        /// </summary>
        private string LogFileName { get; set; }
        /// <summary>
        /// Filename of the text data file.
        /// </summary>
        private string TxtLogFileName { get; set; }
        /// <summary>
        /// Filename of the html data file
        /// </summary>
        private string HtmlLogFileName { get; set; }
        /// <summary>
        /// Stream to write logging data.
        /// </summary>
        private StreamWriter logFileWriter { get; set; }
        /// <summary>
        /// File stream for the writing logging data.
        /// </summary>
        private FileStream logFileStream { get; set; }

        /// <summary>
        /// home postion of the display.
        /// </summary>
        private Point[] DisplayHome { get; set; }
        /// <summary>
        /// home position of the eng units.
        /// </summary>
        private Point[] EngUnitsHome { get; set; }
       
        /// <summary>
        /// Associated array containg the Relay status, bits 5,4 (0x3) of F floats
        /// Each relays gets a bit: 0x3, 0x2, 0x1, 0x0 - makes up the key to the array
        /// </summary>
        private string[] RelaysStatus { get; set; }

        /// <summary>
        /// Error counter, increments when the value returned by a meter cannot be parsed.
        /// </summary>
        public int ErrorCount { get; set; }

        /// <summary>
        /// Event log writer used by nearly every handler here; the constructor assigns
        /// MVLogger.Instance only when the form is not in design mode.
        /// </summary>
        public MVLogger MVLogWriter;

        /// <summary>
        ///  Elapsed time since start of telnodor data request and receipt.
        /// </summary>
        private double elapsedMS;

        /// <summary>
        /// Current time in minutes.
        /// </summary>
        private int currentTimeStamp;
        /// <summary>
        /// Minutes since local midnight, recomputed on every read, so a value stored through the
        /// setter is replaced by the next get; at 14:35 the getter returns 14 * 60 + 35 = 875.
        /// </summary>
        public int CurrentTimeStamp
        {
            get
            {
                DateTime currDateTime = System.DateTime.Now;
                currentTimeStamp = currDateTime.Hour * 60 + currDateTime.Minute;
                return currentTimeStamp;
            }
            set
            {
                currentTimeStamp = value;
            }
        }
        /// <summary>
        /// Thread-safe global meter counter.
        /// </summary>
        private Counter Counter { get; set; }
        /// <summary>
        /// Thread-safe packet counter - this is the same as the loop count.
        /// </summary>
        public Counter PacketCounter { get; set; }

        /// <summary>
        /// log animation offset.
        /// </summary>
        private int logImageOffset;
        /// <summary>
        /// log animation images.
        /// </summary>
        private Icon[] logImages; 

        /// <summary>
        /// Gate checked at the top of each Consume task; the stop handler clears it first, so a
        /// cycle that starts afterwards does nothing.
        /// </summary>
        private bool IsPollingThreadRunning { get; set; }
        /// <summary>
        /// All three System.Timers timers get SynchronizingObject = this in the constructor, so
        /// their Elapsed handlers run on the UI thread and may touch controls directly.
        /// </summary>
        private System.Timers.Timer uiUpdateTimer; //Marshal the UiUpdateTimer to the main thread.
        private System.Timers.Timer loggingTimer; //file logging timer
        private System.Timers.Timer logAnimationTimer; //animation for logging
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread; the start and stop handlers both
        /// enable it and nothing here disables it again.
        /// </summary>
        private System.Windows.Forms.Timer flashTimer; //timer to flash the displays on communication errors.

        /// <summary>
        /// Lock object shared by CurrentMeter's setter, the meter pick in Consume and the HTML log
        /// row and footer writes.
        /// </summary>
        private object _locker;
        /// <summary>
        /// Per-meter control arrays, sized TotalMeters in the constructor and filled by the Draw
        /// methods; index i in each refers to the same meter as configArray[i] and meterList[i].
        /// </summary>
        private GroupBox[] groupBox;
        private Label[] lblDisplay;
        private Label[] lblEngUnits;
        private Button[] btnRelay1;
        private Button[] btnRelay2;
        /// <summary>
        /// Holds the IAsyncResult of the most recent relay BeginInvoke on the off path or relay 2's
        /// on path; the stop handler passes it to EndInvoke.
        /// </summary>
        private IAsyncResult AsyncResult;

        /// <summary>
        /// Task.
        /// </summary>
        public Task Consumer { get; set; }

		#region controls
		/// <summary>
		/// These controls are created in InitializeComponent; the per-meter group boxes, labels and
		/// relay buttons are not among them and are built at run time by the Draw methods.
		/// </summary>
		protected GroupBox grpLogging;
        protected Label label1;
        protected Button btnPauseLog;
        protected Button btnStartLog;
        protected ComboBox cbIntervalUnits;
        protected ComboBox cbInterval;
        protected PictureBox pictureBox1;
        protected MenuStrip menuStrip1;
        protected ToolStripMenuItem fileToolStripMenuItem;
        protected ToolStripMenuItem exitToolStripMenuItem;
        protected ToolStripMenuItem editToolStripMenuItem;
        protected ToolStripMenuItem serialSettingsToolStripMenuItem;
        protected ToolStripMenuItem viewToolStripMenuItem;
        protected ToolStripMenuItem eventLogToolStripMenuItem;
        public ToolStripMenuItem showRelayAlertsToolStripMenuItem;
        protected ToolStripMenuItem commToolStripMenuItem;
        protected ToolStripMenuItem stopToolStripMenuItem;
        protected ToolStripMenuItem startToolStripMenuItem;
        protected ToolStripMenuItem helpToolStripMenuItem;
        protected ToolStripMenuItem registerMeterViewToolStripMenuItem;
        protected ToolStripMenuItem aboutMeterView4ToolStripMenuItem;
        protected StatusStrip statusStrip1;
        protected ToolStripStatusLabel tsStatusComPort;
        protected ToolStripStatusLabel tsStatusAddr;
        protected ToolStripStatusLabel tsStatusUpdateRate;
        protected ToolStripStatusLabel tsStatusLogging;
        protected ToolStripStatusLabel tsStatusClock;
        /// <summary>
        /// One context menu is shared by every meter group box; its SourceControl tells the
        /// handlers which meter was right-clicked.
        /// </summary>
        protected ContextMenuStrip contextMenuStrip1;
        protected ToolStripMenuItem enabledToolStripMenuItem;
		protected ToolStripMenuItem changeAddressToolStripMenuItem; //change address
		protected ToolStripMenuItem modeToolStripMenuItem; //switch between global and user settings
		protected ToolStripMenuItem relaysToolStripMenuItem;
		protected ToolStripMenuItem noRelaysToolStripMenuItem; //menu item to switch relays off, run without relays
		protected ToolStripMenuItem configureToolStripMenuItem; //change meterconfiguration
		protected ToolStripMenuItem customizeToolStripMenuItem; //customize display colors and alerts
		protected ToolStripStatusLabel tsStatusCal;
        protected BindingSource globalConfigSettingsBindingSource;
        protected BindingSource configSettingsBindingSource;
        protected BindingSource appConfigBindingSource;
        protected ToolTip toolTip1;
        protected System.Windows.Forms.Timer dialogTimer;
        protected SaveFileDialog saveLogFileDialog; 
        #endregion


		/// <summary>
		/// Gets the display label string for the meter indicated by the index.
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		public string GetLabelDisplay(int idx)
        {
            // Returns the display colour's Name rather than the label text, so a label coloured by
            // SetLabelDisplay(i, "Red") returns "Red"; FormClosing saves this value back into the
            // meter's ForeColor setting.
            return lblDisplay[idx].ForeColor.Name;
        }

        /// <summary>
        /// gets the display label position for the meter indicated by the index.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public Point GetLabelDisplayPosition(int idx)
        {
            // Current location, which ShowRelays and the relays handler move up from the home
            // point when relay buttons are shown.
            return lblDisplay[idx].Location;
        }

        /// <summary>
        /// gets the index's display label home position.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public Point GetLabelDisplayPositionHome(int idx)
        {
            // Location recorded right after the label was added in the Draw methods; the labels
            // return to it when relays are hidden.
            return DisplayHome[idx];
        }

        /// <summary>
        /// gets the relay visble state.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public bool GetRelayVisibleStatus(int idx)
        {
            // Relay 1's visibility stands for relay mode throughout this form; ShowRelays,
            // UpdateMeterUI and the relay menu handlers change both buttons together.
            return btnRelay1[idx].Visible;
        }

        /// <summary>
        /// sets the display label string for the meter indexed.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="value"></param>
        public void SetLabelDisplay(int idx, string value)
        {
            // Color.FromName accepts known colour names such as "Red"; an unrecognised name gives
            // a colour whose ARGB components are all zero.
            lblDisplay[idx].ForeColor = Color.FromName(value);
        }

        /// <summary>
        /// indexer into the engunits array returns the engineering displayed units.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetEngUnits(int idx)
        {
            // The label text, which ShowDisplayUnits and UpdateMeterUI set to the configured
            // units.
            return lblEngUnits[idx].Text;
        }

        /// <summary>
        /// indexer into the engunits array sets the string the value of the meter.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="value"></param>
        public void SetEngUnits(int idx, string value)
        {
            lblEngUnits[idx].Text = value;
        }

        /// <summary>
        /// indexer into the array turn on/off the engineering units.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="enable"></param>
        /// <param name="units"></param>
        public void ShowDisplayUnits(int idx, bool enable, string units)
        {
            lblEngUnits[idx].Text = units;
            lblEngUnits[idx].Visible = enable;
            lblEngUnits[idx].Invalidate(); //forcing a repaint as the windows from a tabpage ..
        }

        /// <summary>
        /// gets the status display unit flag for the display at idx.
        /// Do we display the engineeering units.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public bool GetShowDisplayUnits(int idx)
        {
            // Visibility is read back as the show-units flag; FormClosing saves it, so a disabled
            // meter whose units UpdateMeterUI hid is saved with ShowDisplayUnits "False".
            return lblEngUnits[idx].Visible;
        }

        /// <summary>
        /// indexer into the array containg the meter tags and text to be displayed.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="enable"></param>
        /// <param name="tag"></param>
        public void ShowTag(int idx, bool enable, string tag)
        {
            // A hidden tag blanks the group box title rather than hiding a control, which is why
            // GetTag returns "" for such a meter.
            if (!enable)
            {
                groupBox[idx].Text = "";
                return;
            }
            groupBox[idx].Text = tag;
        }

        /// <summary>
        /// gets the tags 
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetTag(int idx)
        {
            // Returns the title as shown, including any "Meter#" prefix added by
            // UpdateGroupBoxTag.
            return groupBox[idx].Text;
        }

        /// <summary>
        /// Get the on color from the relay1 display for the indexed display.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetRelay1OnColor(int idx)
        {
            // Color.ToString gives "Color [Red]" for a named colour, so stripping the wrapper
            // leaves "Red"; an unnamed colour comes out as its component list, such as "A=255,
            // R=10, G=20, B=30".
            return btnRelay1[idx].BackColor.ToString().Replace("Color [","").Replace("]","");
        }

        /// <summary>
        /// set the relay on color for the relay1 for the indexed display.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="value"></param>
        public void SetRelay1OnColor(int idx, string value)
        {
            // Same conversion as SetLabelDisplay: the name goes through Color.FromName straight
            // onto the button's BackColor.
            btnRelay1[idx].BackColor = Color.FromName(value);
        }

        /// <summary>
        /// get the on color for the line 2 display.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetRelay2OnColor(int idx)
        {
            return btnRelay2[idx].BackColor.ToString().Replace("Color [", "").Replace("]", "");
        }

        /// <summary>
        /// set the on color for the indexed display.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="value"></param>
        public void SetRelay2OnColor(int idx, string value)
        {
            btnRelay2[idx].BackColor = Color.FromName(value);
        }

        /// <summary>
        /// get the relay off color for the indexed dispay.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetRelay1OffColor(int idx)
        {
            // Reads the button's current BackColor, the same value GetRelay1OnColor reads, so the
            // result depends on which state the relay last showed.
            return btnRelay1[idx].BackColor.ToString().Replace("Color [", "").Replace("]", "");
        }

        /// <summary>
        /// Writes the same BackColor property as SetRelay1OnColor; the on and off colours share the
        /// one button.
        /// </summary>
        public void SetRelay1OffColor(int idx, string value)
        {
            btnRelay1[idx].BackColor = Color.FromName(value);
        }

        /// <summary>
        /// gets the relay2 off color.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetRelay2OffColor(int idx)
        {
            return btnRelay2[idx].BackColor.ToString().Replace("Color [", "").Replace("]", "");
        }

        /// <summary>
        /// set the relay off color.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="value"></param>
        public void SetRelay2OffColor(int idx, string value)
        {
            btnRelay2[idx].BackColor = Color.FromName(value);
        }

        /// <summary>
        /// get the relay on tag.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetRelay1OnTag(int idx)
        {
            // Current caption of the button; the on and off tags share it, so the result reflects
            // the last state drawn.
            return btnRelay1[idx].Text.ToString();
        }

        /// <summary>
        /// set the relay on tag, ie Alarm
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="value"></param>
        public void SetRelay1OnTag(int idx, string value)
        {
            btnRelay1[idx].Text = value;
        }

        /// <summary>
        /// get the relay2 on tag.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetRelay2OnTag(int idx)
        {
            return btnRelay2[idx].Text.ToString();
        }

        /// <summary>
        /// set the relay one tag.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="value"></param>
        public void SetRelay2OnTag(int idx, string value)
        {
            btnRelay2[idx].Text = value;
        }

        /// <summary>
        /// get the relay 1 off tag.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetRelay1OffTag(int idx)
        {
            return btnRelay1[idx].Text.ToString();
        }

        /// <summary>
        /// set the relay 1 off tag.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="value"></param>
        public void SetRelay1OffTag(int idx, string value)
        {
            btnRelay1[idx].Text = value;
        }

        /// <summary>
        /// get the relay 2 off tag.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetRelay2OffTag(int idx)
        {
            return btnRelay2[idx].Text.ToString();
        }

        /// <summary>
        /// set the relay 2 off tag.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="value"></param>
        public void SetRelay2OffTag(int idx, string value)
        {
            btnRelay2[idx].Text = value;
        }

        /// <summary>
        /// gets the meter index's current relay mode.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public bool GetRelayMode(int idx)
        {
            // Relay mode is inferred from relay 1's visibility; FormClosing saves this as the
            // meter's RelayMode in the one- and ten-meter layouts.
            return btnRelay1[idx].Visible;
        }

        /// <summary>
        /// Updates the toolstrip address info.
        /// </summary>
        /// <param name="addr"></param>
        public void UpdateStatusStripAddress(string addr)
        {
            // addr is used as the format string with "00" as its only argument, so an address
            // without braces such as "07" comes back unchanged.
            tsStatusAddr.Text = string.Format(addr,"00");
        }

        /// <summary>
        /// Updates the toolstrip serial port info.
        /// </summary>
        /// <param name="name"></param>
        public void UpdateSerialPortNameStatus(string name)
        {
            tsStatusComPort.Text = name;
        }

        /// <summary>
        /// Updates the toolstip's updaterate.
        /// </summary>
        public void UpdateUpdateRate()
        {
            if (CommStarted)
            {
                // Estimated time for a full scan: elapsedMS from the latest poll cycle in seconds
                // times the enabled meter count, e.g. 350 ms with 4 enabled meters gives 0.35 * 4
                // = 1.4.
                double freq = this.elapsedMS / 1000.0 * this.TotalEnabledMeters;
                // Under one second the fixed text is shown; otherwise Math.Round makes a whole
                // number before formatting, so 1.4 shows "1.00 sec" and 2.5 rounds to even,
                // showing "2.00 sec".
                if (freq < 1)
                {
                    tsStatusUpdateRate.Text = "Update rate: < 1 sec.";
                }
                else
                    tsStatusUpdateRate.Text = "Update rate: " + Math.Round(freq).ToString("0.00") + " sec";
            }
            else
            {
                // Shown whenever CommStarted is false, whatever elapsedMS holds.
                tsStatusUpdateRate.Text = "Update rate: stopped";
            }
        }

        /// <summary>
        /// Updates the group box tag.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="tag"></param>
        public void UpdateGroupBoxTag(int idx, string tag)
        {
            // Prefixes the tag with "Meter#"; GetTag then returns the prefixed text.
            this.groupBox[idx].Text = "Meter#"+tag;
        }

        /// <summary>
        /// Set the relay1 color.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="color"></param>
        public void SetRelay1Color(int idx, Color color)
        {
            this.btnRelay1[idx].BackColor = color;
        }

        /// <summary>
        /// sets the relay1 caption.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="caption"></param>
        public void SetRelay1Caption(int idx, string caption)
        {
            this.btnRelay1[idx].Text = caption;
        }

        /// <summary>
        /// Set the relay 1 tool tip.
        /// </summary>
        /// <param name="idx"></param>
        public void SetRelay1Tooltip(int idx, string tip)
        {
            // ToolTip.Show pops the text up immediately beside the button rather than registering
            // a hover tip.
            this.toolTip1.Show(tip, this.btnRelay1[idx]);
        }

        /// <summary>
        /// set the relay2 color.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="color"></param>
        public void SetRelay2Color(int idx, Color color)
        {
            this.btnRelay2[idx].BackColor = color;
        }

        /// <summary>
        /// set the relay 2 caption.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="caption"></param>
        public void SetRelay2Caption(int idx, string caption)
        {
            this.btnRelay2[idx].Text = caption;
        }

        /// <summary>
        /// set the relay 2 tool tip.
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="tip"></param>
        public void SetRelay2Tooltip(int idx, string tip)
        {
            // Same immediate pop-up as relay 1, anchored to relay 2's button.
            this.toolTip1.Show(tip, this.btnRelay2[idx]);
        }

        /// <summary>
        /// is the debug mode active.
        /// </summary>
        private bool DebugMode { get; set; }

        /// <summary>
        /// Static per-meter flag set once a communication error dialog has been shown for that
        /// meter; Consume clears it after a good packet and the start handler clears all entries.
        /// </summary>
        private  static bool[] hasCommErr{get;set;}

        /// <summary>
        /// Static per-meter count of "Err" packets; Consume raises the dialog once the count passes
        /// 2, and the dialog delegate resets it to zero.
        /// </summary>
        private static int[] commErrCount { get; set; }

        /// <summary>
        /// debugMode selects tab-separated text logging instead of HTML for both the timer handler
        /// and the log buttons.
        /// </summary>
        public frmSingle(bool debugMode)
        {
            // Must run first: it creates the controls, timers and binding sources that everything
            // below configures.
            InitializeComponent();
            DebugMode = debugMode;
            if (!DesignMode)
            {
                MVLogWriter = MVLogger.Instance;
            }

            // Any exception during setup is shown in a message box and not rethrown, so
            // construction ends with whatever arrays and controls were built before the failure.
            try
            {                
                //check the application version
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                String newVersion = version.ToString();
                // When the running assembly version differs from the stored one, Upgrade copies
                // user settings from the previous version's store and the new version string is
                // recorded, so this runs once per version change; the settings reach disk when
                // they are next saved.
                if (Properties.Settings.Default.ApplicationVersion != version.ToString())
                {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.ApplicationVersion = newVersion;
                }

                #region firstTimeCongiguration
                //Is this first time we have been run
                //Do the settings require configuring
                if (Properties.Settings.Default.Configured == false)
                {
                  // First run: the setup dialog repeats until it returns OK; answering No to the
                  // warning ends the process with exit code 0, so the return after
                  // Environment.Exit is never reached.
                  frmSetup cfg = new frmSetup();
                  while(cfg.ShowDialog(this) !=  DialogResult.OK)
                    {
                       if(MessageBox.Show("MeterView must be configured before proceeding. Please try again.","MeterView 3",MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation) ==
                            DialogResult.No)
                       {
                            Environment.Exit(0);
                            return;
                       }
                    }
                    // Only the path where setup returned OK reaches this dispose.
                    cfg.Dispose();
                }
                #endregion
                //create the serial port class.
                TelnodorComm = TelnodorComm.Instance(this, 2400, "COM1");

                //How many meters will be monitored.
                TotalMeters = Properties.Settings.Default.TotalMeters;
                #region AddingMeters
                
                // Only sets capacity; Count stays 0 until Load adds an entry per slot, so indexing
                // meterList before Load throws.
                meterList = new List<TelnodorMeter>(TotalMeters);
                TotalEnabledMeters = 0;
                #endregion

                //Timer to run the loggin routines.
                loggingTimer = new System.Timers.Timer();
                loggingTimer.Enabled = false;
                // Debug mode writes tab-separated rows; otherwise rows go into the HTML table.
                if (DebugMode)
                {
                    loggingTimer.Elapsed += new ElapsedEventHandler(loggingTimerText_Elapsed);
                }
                else
                    loggingTimer.Elapsed += new ElapsedEventHandler(loggingTimer_Elapsed);

                // Placeholder; Load recomputes the interval from the interval combo boxes before
                // logging can start.
                loggingTimer.Interval = 2000;
                // Makes Elapsed run on the UI thread, which the handler relies on because it may
                // open saveLogFileDialog and reads meterList and configArray.
                loggingTimer.SynchronizingObject = this;
                
                logAnimationTimer = new System.Timers.Timer();
                // Each 500 ms tick shows the next logging icon frame.
                logAnimationTimer.Interval = 500;
                logAnimationTimer.Elapsed += new ElapsedEventHandler(logAnimationTimer_Elapsed);
                logAnimationTimer.SynchronizingObject = this;

                uiUpdateTimer = new System.Timers.Timer();
                uiUpdateTimer.Interval = 1000; //by design make the interval equal 1 second or 1000ms.
                uiUpdateTimer.Elapsed += new ElapsedEventHandler(uiUpdateTimer_Elapsed);
                uiUpdateTimer.SynchronizingObject = this;

                flashTimer = new System.Windows.Forms.Timer();
                // 250 ms per visibility toggle makes a blinking display complete one on-off cycle
                // every 500 ms.
                flashTimer.Interval = 250;
                flashTimer.Tick += flashTimer_Tick;
                flashTimer.Enabled = false;

                //lock for the using,
                _locker = new Object();

                MVHelper.CreateEventLogFile();
                #region createArrays


                // Every array below is sized TotalMeters and indexed by meter id, so the Draw
                // methods and Load work with the same count.
                groupBox = new GroupBox[TotalMeters];
                lblDisplay = new Label[TotalMeters];
                lblEngUnits = new Label[TotalMeters];
                btnRelay1 = new Button[TotalMeters];
                btnRelay2 = new Button[TotalMeters];

                DisplayHome = new Point[TotalMeters];
                EngUnitsHome = new Point[TotalMeters];
                
                // Entries start null; the Draw methods set each to "", which UpdateRelays treats
                // as a meter's first relay reading.
                RelaysStatus = new string[TotalMeters];
                                

                configArray = new ConfigSettings[TotalMeters];
                // hasCommErr and commErrCount are static, so they are shared by every instance of
                // this form; each construction replaces both arrays.
                hasCommErr = new bool[TotalMeters];
                commErrCount = new int[TotalMeters];
                // Counter is the poll position that GetNextMeter reads and writes through explicit
                // conversions to and from int.
                Counter = new Counter();
                PacketCounter = new Counter();

                #endregion


                #region drawui
                //draw the meter pannels for the number of meters. Default is 1

                if (TotalMeters == 1)
                {
                    // Only totals of 1, 10 and 100 have a layout; any other value draws no meter
                    // controls.
                    DrawOneMeterPage();
                }
                else if (TotalMeters == 10)
                {
                    // Ten meters directly on the form, resizing the window once.
                    DrawTenMeterPage(true, 0, 0, null);
                }
                else if (TotalMeters == 100)
                {
                    // Tabbed layout of ten pages; the 45 is a vertical offset, so DrawTenMeterPage
                    // moves the logging group to y = 186 + 45 = 231 and places each page's first
                    // row at 26 + 5 - (45 - 20) = 6.
                    DrawTenPageForm(45);
                }
                
                #endregion

                //initialize the dialog for communication errors.
                errDialog = frmErrDialog.GetInstance(this);
            }
            catch(Exception err)
            {
                MessageBox.Show("Exception caught in frmSingle(): " + err.Message, "MeterView 3");
            }
        }

        /// <summary>
        /// Flashes the display to show that communicaton has stopped.
        /// the grupBox.Tag holds the groupBox name.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        void flashTimer_Tick(object s, EventArgs e)
        {
            // Runs every 250 ms once communication has been started or stopped; an enabled meter
            // showing "Err" that is not alive has its display toggled, giving the blink.
            for (int i=0; i<meterList.Count; i++)
            {
                if (configArray[i].settings.Enabled && lblDisplay[i].Text == "Err" && !meterList[i].IsAlive)
                {
                    lblDisplay[i].Visible = !lblDisplay[i].Visible;
                    continue;
                }
                // Any other display with text is forced visible, which ends a blink once good data
                // arrives and brings back displays that ShowRelays hid.
                if (!string.IsNullOrEmpty(lblDisplay[i].Text))
                {
                    lblDisplay[i].Visible = true;
                }
            }
        }

        /// <summary>
        /// Load the data from the configuration files. Turn on the UI for the groupboxes
        /// with meters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmSingle_Load(object sender, EventArgs e)
        {
            try
            {
                // Wait cursor for the length of Load; set back to Default near the end.
                Cursor.Current = Cursors.WaitCursor;

                //load and show the splash form - shows the progress.
                frmSplash splash = new frmSplash();
                // The splash bar is advanced while meter configs are read and the splash closes
                // after the UI is updated.
                splash.Show();
                
                //How many meters will be monitored?
                TotalMeters = Properties.Settings.Default.TotalMeters;

                #region LoggingControls

                // Interval list: "Manual" at index 0 followed by "2" through "60", 60 items in
                // all.
                cbInterval.Items.Add("Manual");  //gets selected index 0.
                for (int i = 2; i < 61; i++)
                {
                    cbInterval.Items.Add((i).ToString());
                }

                // Selecting "2" fires cbInterval_SelectedIndexChanged, which returns at once
                // because cbIntervalUnits has no items yet; the units handler is detached around
                // this step and reattached before the units list is filled.
                cbIntervalUnits.SelectedIndexChanged -= cbIntervalUnits_SelectedIndexChanged; //remove the handler. to avoid firing the event.

                cbInterval.SelectedItem = "2"; //selects the default interval.

                cbIntervalUnits.SelectedIndexChanged += cbIntervalUnits_SelectedIndexChanged;//add the handler back.

                cbIntervalUnits.Items.Add("seconds");
                cbIntervalUnits.Items.Add("minutes");
                cbIntervalUnits.Items.Add("hours");
                // Selecting "seconds" fires cbIntervalUnits_SelectedIndexChanged, which already
                // sets the interval to 2 * 1000 = 2000 ms; the block below computes the same value
                // again.
                cbIntervalUnits.SelectedItem = "seconds";

                string selUnit = cbIntervalUnits.SelectedItem.ToString();
                if (selUnit == "seconds")
                {
                    // e.g. "2" seconds gives 2 * 1000 = 2000 ms, while "2" hours would give 2 *
                    // 3,600,000 = 7,200,000 ms.
                    LogTimerInterval = Convert.ToInt32(cbInterval.SelectedItem) * 1000;
                }
                else if (selUnit == "minutes")
                {
                    LogTimerInterval = Convert.ToInt32(cbInterval.SelectedItem) * 60000;
                }
                else if (selUnit == "hours")
                {
                    LogTimerInterval = Convert.ToInt32(cbInterval.SelectedItem) * 3600000;
                }
                loggingTimer.Interval = LogTimerInterval;
                #endregion
                // Clock and date are refreshed every second afterwards by uiUpdateTimer.
                tsStatusClock.Text = DateTime.Now.ToString("HH:mm:ss");
                tsStatusCal.Text = DateTime.Now.Date.ToShortDateString();
                tsStatusLogging.Text = "Logging stopped";
       
                // Goes through the locked setter; _locker exists by now because the constructor
                // created it.
                CurrentMeter = 0;//start with  the first meter.

                for (int i = 0; i < TotalMeters; i++)
                {
                    // One TelnodorMeter per slot, enabled or not, so meterList indexes line up
                    // with configArray and the control arrays.
                    meterList.Add(new TelnodorMeter(this));
                }

                //Check the config for each meter.
               
                for (int i=0; i<TotalMeters; i++)
                {
                    // A null result means no usable stored config for slot i, and the slot gets
                    // defaults.
                    ConfigSettings cs = ConfigSettings.ReadConfigSettingsFile(i);

                    if (cs == null)
                    {
                        cs = new ConfigSettings();
                        // Defaults: slot 7 gets address "07" and tag "Meter #07"; only slot 0
                        // starts enabled, and the defaults are saved at once so the next start
                        // reads them from file.
                        cs.settings.MeterAddress = i.ToString("00");
                        cs.settings.Tag = "Meter #"+ cs.settings.MeterAddress;
                        if (i == 0)
                        {
                            cs.settings.Enabled = true;
                        }
                        cs.Save(i);
                    }
                    configArray[i] = cs;

                    // Ten meters advance the bar by 10 per meter (0 to 90) and a hundred by 1 (0
                    // to 99); 100 is set after the UI update.
                    if (TotalMeters == 10)
                    {
                        splash.UpdateProgressBar(i * 10);
                    }
                    else if (TotalMeters == 100)
                    {
                        splash.UpdateProgressBar(i);
                    }
                }

                #region UpdateUI
                // The count is rebuilt from the configs read above; EnableMeter keeps it current
                // afterwards.
                TotalEnabledMeters = 0; //Reset to zero to start counting the enabled meters.
                for (int i = 0; i < TotalMeters; i++)
                {
                    ConfigSettings cs = configArray[i];
                    if (cs.settings.Enabled)
                    {
                        TotalEnabledMeters += 1;
                        // UpdateMeterUI already calls ShowRelays for the meter's relay mode, so
                        // the ShowRelays call below repeats that step.
                        UpdateMeterUI(true, i);//enable displays
                        if (string.Equals(cs.settings.RelayMode, "True", StringComparison.CurrentCultureIgnoreCase))
                        {
                            ShowRelays(i, true);
                        }
                    }
                    else
                    {
                        // A disabled meter's display text is cleared, and ShowRelays then hides
                        // the display label and both relay buttons.
                        UpdateMeterUI(false, i);//disable the display
                        ShowRelays(i, false);
                    }

                    //the display label
                    SetLabelDisplay(i, cs.settings.ForeColor);
                    //set the engineering units
                    ShowDisplayUnits(i, string.Equals(cs.settings.ShowDisplayUnits, "True", StringComparison.CurrentCultureIgnoreCase), cs.settings.DisplayUnits);
                    //the meter tag
                    ShowTag(i, string.Equals(cs.settings.ShowTag, "True", StringComparison.CurrentCultureIgnoreCase) , cs.settings.Tag);

                }                
                #endregion

                // With no enabled meter the interval controls stay disabled, and the start handler
                // called at the end of Load returns without opening the port.
                if (TotalEnabledMeters > 0) //are there any meters enabled
                {
                    cbInterval.Enabled = true;
                    cbIntervalUnits.Enabled = true;
                }
                else
                {
                    cbInterval.Enabled = false;
                    cbIntervalUnits.Enabled = false;
                }
                // These check marks are shared by all meters; modeToolStripMenuItem_MouseHover
                // later sets them from the meter under the menu.
                noRelaysToolStripMenuItem.Checked = false;
                relaysToolStripMenuItem.Checked = true;

                // Alerts are forced on at every start regardless of the saved choice; the value
                // reaches disk only when settings are next saved.
                Properties.Settings.Default.ShowRelayAlerts = true; //force relay alerts on at startup.
                showRelayAlertsToolStripMenuItem.Checked = true;

                //control logging
                splash.UpdateProgressBar(100);
                // Keeps the full bar on screen for a quarter second before the splash closes.
                Thread.Sleep(250);
                splash.Close();

                //load the logging animation images
                logImages = new Icon[5];
                Assembly currentAssembly = Assembly.GetExecutingAssembly();

                // Resource names combine the default namespace, folder and file name; a missing
                // name leaves imgStream null and the Icon constructor then throws into the catch
                // below.
                Stream imgStream = currentAssembly.GetManifestResourceStream("MeterView.Resources.logging1.ico");
                logImages[0] = new Icon(imgStream);

                imgStream = currentAssembly.GetManifestResourceStream("MeterView.Resources.logging2.ico");
                logImages[1] = new Icon(imgStream);

                imgStream = currentAssembly.GetManifestResourceStream("MeterView.Resources.logging3.ico");
                logImages[2] = new Icon(imgStream);

                imgStream = currentAssembly.GetManifestResourceStream("MeterView.Resources.log.ico");
                logImages[3] = new Icon(imgStream);

                imgStream = currentAssembly.GetManifestResourceStream("MeterView.Resources.logstop.ico");
                logImages[4] = new Icon(imgStream);

                //Start the timer to update the UI toolstrip items.                
                uiUpdateTimer.Enabled = true;
                Show();

                Cursor.Current = Cursors.Default;

                MVLogWriter.LogEvent("Start program", false);
                this.IsLoadComplete = true;
                // Starts polling by calling the Start menu handler directly with a dummy sender
                // and empty args; it returns early when no meter is enabled.
                startToolStripMenuItem_Click(new object(), new EventArgs());
            }
            catch (Exception err)
            {
                // Line number of the frame that threw; GetFileLineNumber gives 0 when no debug
                // symbols are available.
                int errLine = new StackTrace(err, true).GetFrame(0).GetFileLineNumber();
                MessageBox.Show("Exception caught in frmSingle_Load: " + err.Message + " at line: "+errLine, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// This routine performs miscellanious operation that typically involve updating the ui.
        /// </summary>
        private void UpdateToolstripItems()
        {
            // Runs every second on the UI thread through uiUpdateTimer.
            tsStatusClock.Text = DateTime.Now.ToString("HH:mm:ss");
            tsStatusCal.Text = DateTime.Now.Date.ToShortDateString();
            tsStatusComPort.Text = TelnodorComm.getPortName().Trim();
            // Shows CurrentMeter's configured address, so each tick overwrites the polled address
            // that Consume posts to the same label.
            tsStatusAddr.Text = configArray[CurrentMeter].settings.MeterAddress;

            //update the update rate.
            UpdateUpdateRate();
            
		}

		/// <summary>
		/// Sets the current meter to be displayed in the info text.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void GroupBox_Click(object sender, EventArgs e)
        {
            // Only the meter group boxes subscribe this handler, so the cast gets a group box.
            GroupBox gb = sender as GroupBox;
            // Meter index from characters 8 and 9 of the name, which relies on the eight-letter
            // "groupbox" prefix: "groupbox07" gives "07" and so 7.
            CurrentMeter = Convert.ToInt32(gb.Name.Substring(8, 2));
            UpdateStatusStripAddress(CurrentMeter.ToString("00"));
        }

        /// <summary>
        /// Update the UI to reflect meter config: enable-disable switch.
        /// </summary>
        /// <param name="enable">flag to indicate if the should be active.</param>
        /// <param name="meterId"></param>
        private void UpdateMeterUI(bool enable, int meterId)
        {
            
            // The context menu items are shared by all meters, so each call leaves them matching
            // the meter passed in; during Load the last slot wins, and the Opening handler sets
            // them per meter anyway.
            enabledToolStripMenuItem.Enabled = true;

            ConfigSettings cs = configArray[meterId];

            //turn off this groupbox
            if (enable == false)
            {
                enabledToolStripMenuItem.Checked = false;
                changeAddressToolStripMenuItem.Enabled = false;
                modeToolStripMenuItem.Enabled = false;
                configureToolStripMenuItem.Enabled = false;
                
                // Blank text keeps flashTimer from forcing the display visible again, and the box
                // title turns grey.
                lblDisplay[meterId].Text = "";
                btnRelay1[meterId].Visible = false;
                btnRelay2[meterId].Visible = false;
                lblEngUnits[meterId].Visible = false;
                groupBox[meterId].ForeColor = Color.LightGray;
               
                return;
            }

            enabledToolStripMenuItem.Checked = true;
            changeAddressToolStripMenuItem.Enabled = true;
            modeToolStripMenuItem.Enabled = true;
            configureToolStripMenuItem.Enabled = true;
            
            //enable display engineering units.
            if (string.Equals(cs.settings.ShowDisplayUnits, "True", StringComparison.CurrentCultureIgnoreCase))
            {
                lblEngUnits[meterId].Text = cs.settings.DisplayUnits;
                lblEngUnits[meterId].Visible = true;                
            }
            else
            {
                lblEngUnits[meterId].Visible = false;
            }

            // Placeholder until the first reading arrives.
            lblDisplay[meterId].Text = "----";    
                
            RelaySwitchEventArgs rse = new RelaySwitchEventArgs(); //not used
            rse.meterIndex = meterId;

            // RelayMode is a string setting compared with "True" ignoring case.
            if(string.Equals(cs.settings.RelayMode,"True",StringComparison.CurrentCultureIgnoreCase))
            {
                ShowRelays(meterId, true);
            }
            else
            {
                ShowRelays(meterId, false);
            }
            groupBox[meterId].ForeColor = Color.Blue;
            // Tag holds the configured tag text; GroupBox_Click parses the Name, not the Tag.
            groupBox[meterId].Tag =  cs.settings.Tag;
        }

        /// <summary>
        /// Joins the key/value pairs into a comma separated line.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        private string GetLine(Dictionary<string, string> values)
        {
            // Each pair becomes key:value and pairs are comma-joined, e.g. {addr: 03, val: 12.5}
            // gives "addr:03,val:12.5"; TrimEnd drops the final comma, an empty dictionary gives
            // "", and order follows the dictionary's enumeration.
            StringBuilder line = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in values)
            {
                line.Append(pair.Key).Append(":").Append(pair.Value).Append(',');
            }
            return line.ToString().TrimEnd(',');
        }

        /// <summary>
        /// Turns on the meter characteristics
        /// </summary>
        /// <param name="groupBoxName"></param>
        /// <param name="enable"></param>
        private void EnableMeter(string groupBoxName, bool enable)
        {
            // Captured before anything changes so the end of the method knows whether polling was
            // running on entry.
            bool bRestartComm = CommStarted;
            // Expects the eight-letter prefix: "groupBox07" gives index 7.
            int meterId = Convert.ToInt32(groupBoxName.Substring(8, 2));
            ConfigSettings cs = configArray[meterId];
            
            // Only real state changes count; enabling an enabled meter or disabling a disabled one
            // changes neither the flag nor TotalEnabledMeters, though the UI refresh below still
            // runs.
            if (enable == true && cs.settings.Enabled == false)
            {
                cs.settings.Enabled = true; //enable the connection
                // Caps the count at TotalMeters.
                if (TotalEnabledMeters < TotalMeters)
                {
                    TotalEnabledMeters++;
                }
                MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " enabled at address " + configArray[meterId].settings.MeterAddress, false);
            }
            else if (enable == false && cs.settings.Enabled)
            {
                // Changes the in-memory config only; FormClosing saves it to file.
                cs.settings.Enabled = false; //disable the connection
                TotalEnabledMeters--;
                // With the flag already false, UpdateMeterDisplay returns on the empty message
                // without logging or touching the display.
                UpdateMeterDisplay(meterId, "");
                MVLogWriter.LogEvent("Meter" + meterId.ToString("00") + " disabled at address " + configArray[meterId].settings.MeterAddress, false);
            }

            // Redraws the box and the shared menu items for the new state.
            this.UpdateMeterUI(enable, meterId);

            if (TotalEnabledMeters > 0)
            {
                cbInterval.Enabled = true;
                cbIntervalUnits.Enabled = true;
                //if the communications were running start them again by simulating a 
                //click on the start menu item.
                if (bRestartComm && CommStarted == false)
                {
                    // Restarts polling only when it was running when the method began and has
                    // since stopped.
                    startToolStripMenuItem_Click(new object(), new EventArgs());
                }
                
            }
            else
            {
                cbInterval.Enabled = false;
                cbIntervalUnits.Enabled = false;
                // With no enabled meter left, running communication is stopped.
                if (CommStarted == true)
                {
                    stopToolStripMenuItem_Click(new object(), new EventArgs());
                }
            }
        }

        /// <summary>
        /// returns the base control whos focus triggered the event.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static System.Windows.Forms.Control FindFocusedControl(System.Windows.Forms.Control control)
        {
            // Walks down ActiveControl through nested ContainerControls and returns the innermost
            // one; a control that is not a ContainerControl comes back unchanged, and a container
            // with no active control yields null.
            ContainerControl container = control as ContainerControl;
            while (container != null)
            {
                control = container.ActiveControl;
                container = control as ContainerControl;
            }

            return control;
        }

		/// <summary>
		/// Update the display label with the corrected position and the units.
		/// </summary>
		/// <param name="displayString"></param>
		/// <param name="meterId"></param>
		public void UpdateDisplay(string displayString, int meterId)
        {          
            lblDisplay[meterId].Text = displayString;
            // Logging rows and the text log write this value, so it stays in step with what the
            // display shows.
            meterList[meterId].CurrentValue = displayString; //needed for logging

        }

		/// <summary>
		/// This function does the actual setting of the status of the relay.
		/// </summary>
		/// <param name="idx"></param>
		/// <param name="strStatus"></param>
		/// <param name="relayOff"></param>
		/// <param name="firstUpdate"></param>
		/// <returns></returns>
		public string SetRelay1Status(int idx, string strStatus, bool relayOff, bool firstUpdate)
        {
            // Called from UpdateRelays, which runs on the poll task or on the UI thread depending
            // on its caller; InvokeRequired chooses between queueing the update and doing it
            // directly.
            string strInfo = "";
            #region updateUI
            
            // A new ToolTip is created for each call; SetToolTip with "" clears any tip on the
            // button.
            ToolTip tooltip = new ToolTip();

            if (relayOff)
            {
                // Only the queued branch also records "OFF" in meterList and writes an event; the
                // direct branch changes colour and caption only.
                if (btnRelay1[idx].InvokeRequired)
                {
                    // Kept so stopToolStripMenuItem_Click can EndInvoke it.
                    AsyncResult = btnRelay1[idx].BeginInvoke(new MethodInvoker(() => {
                        btnRelay1[idx].BackColor = Color.FromName(configArray[idx].settings.Relay1OffColor);
                        btnRelay1[idx].Text = configArray[idx].settings.Relay1OffTag;
                        tooltip.SetToolTip(btnRelay1[idx], "");

                        meterList[idx].Relay1Status = "OFF";
                        MVLogWriter.LogEvent("Relay1 status set to OFF", false);
                    }));
                }
                else
                {
                    btnRelay1[idx].BackColor = Color.FromName(configArray[idx].settings.Relay1OffColor);
                    btnRelay1[idx].Text = configArray[idx].settings.Relay1OffTag;
                    tooltip.SetToolTip(btnRelay1[idx], "");
                }
            }
            else
            {
                // Queued form of the on update; it also records "ON" in meterList, which the
                // direct branch below does not.
                MethodInvoker doit = new MethodInvoker(delegate{
                                    btnRelay1[idx].BackColor = Color.FromName(configArray[idx].settings.Relay1OnColor);
                                    btnRelay1[idx].Text = configArray[idx].settings.Relay1OnTag;
                                    meterList[idx].Relay1Status = "ON";
                                });
                                
                if (btnRelay1[idx].InvokeRequired)
                {
                    btnRelay1[idx].BeginInvoke(doit);
                }
                else
                {
                    btnRelay1[idx].BackColor = Color.FromName(configArray[idx].settings.Relay1OnColor);
                    btnRelay1[idx].Text = configArray[idx].settings.Relay1OnTag;
                }
            } //end Not Relay Off.
            #endregion
            //Send alert message.
            if (string.Equals(configArray[idx].settings.RelayMode,"True",StringComparison.CurrentCultureIgnoreCase))
            {
                // Alert text is built only for meters in relay mode; the event is logged even when
                // popups are off.
                bool bAlert = Properties.Settings.Default.ShowRelayAlerts;
                if (!string.IsNullOrEmpty(configArray[idx].settings.Tag))
                {
                    // e.g. tag "Tank" at address "03" turning off gives "Tank at address 03
                    // relay/alarm 1 off."
                    strInfo = configArray[idx].settings.Tag + " at address " + configArray[idx].settings.MeterAddress  + " relay/alarm 1" + (relayOff ? " off." : " on.");
                }
                else
                {
                    strInfo = "Meter at address " + configArray[idx].settings.MeterAddress + " relay/alarm 1" + (relayOff ? " off." : " on.");
                }
                
                MVLogWriter.LogEvent(strInfo, false);
                // No popup on a meter's first relay reading, so the initial state does not raise
                // an alert.
                if (bAlert && firstUpdate == false)
                {
                    MethodInvoker doAlert = new MethodInvoker(delegate
                    {
                        // frm is reused while it exists; a visible alert keeps its current
                        // message, and a closed, disposed one is replaced before showing.
                        if (frm == null)
                        {
                            frm = new frmAlert(this);
                        }
                        if (!frm.Visible)
                        {
                            if (frm.IsDisposed)
                            {
                                //The controls on the last frm shown destroyed their handles and were freed. Using 
                                //the last frm shown would throw up a "Error - Cannot show the requested dialog"...hence this code.
                                frm = new frmAlert(this);
                            }
                            frm.setDisplayMessage(strInfo);
                            frm.Show();
                        }
                    });
                    // BeginInvoke on the form builds and shows the popup on the UI thread
                    // whichever thread called.
                    BeginInvoke(doAlert);
                }
            }
            // The status comes back unchanged; UpdateRelays stores it as the relay's bit.
            return strStatus;
        }

        /// <summary>
        /// Sets the relay status for the on and off diplays. 
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="strStatus"></param>
        /// <param name="relayOff"></param>
        /// <param name="firstUpdate"></param>
        /// <returns></returns>
        public string SetRelay2Status(int idx,string strStatus, bool relayOff, bool firstUpdate)
        {
            string strInfo = "";
            #region updateUI
            ToolTip tooltip = new ToolTip();

            // Relay 2's buttons change only for an enabled meter; relay 1 has no such check.
            if (configArray[idx].settings.Enabled)
            {
                if (relayOff)
                {
                    if (btnRelay2[idx].InvokeRequired)
                    {
                        AsyncResult = btnRelay2[idx].BeginInvoke(new MethodInvoker(() => {
                            btnRelay2[idx].BackColor = Color.FromName(configArray[idx].settings.Relay2OffColor);
                            btnRelay2[idx].Text = configArray[idx].settings.Relay2OffTag;
                            tooltip.SetToolTip(btnRelay2[idx], "");
                            // Relay 2's status is kept as "1" for off and "0" for on, the encoding
                            // the HTML log reads ("1" prints OFF).
                            meterList[idx].Relay2Status = "1";
                        }));
                    }
                    else
                    {
                        btnRelay2[idx].BackColor = Color.FromName(configArray[idx].settings.Relay2OffColor);
                        btnRelay2[idx].Text = configArray[idx].settings.Relay2OffTag;
                        tooltip.SetToolTip(btnRelay2[idx], "");
                    }                    
                }
                else
                {
                    if (btnRelay2[idx].InvokeRequired)
                    {
                        AsyncResult = btnRelay2[idx].BeginInvoke(new MethodInvoker(() => {
                            btnRelay2[idx].BackColor = Color.FromName(configArray[idx].settings.Relay2OnColor);
                            btnRelay2[idx].Text = configArray[idx].settings.Relay2OnTag;
                            meterList[idx].Relay2Status = "0";
                        }));
                    }
                    else
                    {
                        btnRelay2[idx].BackColor = Color.FromName(configArray[idx].settings.Relay2OnColor);
                        btnRelay2[idx].Text = configArray[idx].settings.Relay2OnTag;
                    }                    
                }
            }
            #endregion
            //send alert message
            if (string.Equals(configArray[idx].settings.RelayMode.ToString(), "True", StringComparison.CurrentCultureIgnoreCase) )
            {
                // Same alert path as relay 1, with relay 2 in the text.
                bool bAlert = Properties.Settings.Default.ShowRelayAlerts;
                if (!string.IsNullOrEmpty(configArray[idx].settings.Tag))
                {
                    strInfo = configArray[idx].settings.Tag + " at address " + configArray[idx].settings.MeterAddress + " relay/alarm 2" + (relayOff ? " off." : " on.");
                }
                else
                {
                    strInfo = "Meter at address " + configArray[idx].settings.MeterAddress + " relay/alarm 2" + (relayOff ? " off." : " on.");
                }
                MVLogWriter.LogEvent(strInfo, false);
                if (bAlert && firstUpdate == false)
                {
                    MethodInvoker doAlert = new MethodInvoker(delegate
                    {
                        if (frm == null)
                        {
                            frm = new frmAlert(this);
                        }
                        if (!frm.Visible)
                        {
                            if (frm.IsDisposed)
                            {
                                //The controls on the last frm shown destroyed their handles and were freed. Using 
                                //the last frm shown would throw up a "Error - Cannot show the requested dialog"...hence this code.
                                frm = new frmAlert(this);
                            }
                            frm.setDisplayMessage(strInfo);
                            frm.Show();
                        }
                    });
                    BeginInvoke(doAlert);                    
                }
                
            }
            return strStatus;
        }       

        /// <summary>
        /// Updates the relay status display. +, - , F on the display and F floating point type. Checks the 
        /// configuration for the relay logic SPDT or SPST and the the logic True or Fail safe.
		/// Last character of the F floats.
        /// </summary>
        /// <param name="meterId">the id of the meter in the meter array.</param>
        /// <param name="currentStatus">the new relay status.</param>
        /// <param name="error">set true if the data packet received was an error packet.</param>
        /// <returns>true if an alert message has been typed.</returns>        
        private bool UpdateRelays(int meterId, string currentStatus, bool error = false)
        {
            // Relay bits come from one hex character: the converted string is treated as four
            // characters, position 3 for relay 1 and position 2 for relay 2, so a conversion of
            // "0110" gives bit3 "0" and bit2 "1".
            bool showAlert = false;
            bool update = false;//do we update the status;
            bool firstUpdate=false;
            try
            {
                //get the current status
                string status = MVHelper.Hex2Bin(currentStatus);
                //get bit3 and bit2 (0) value from the extracted status.
                string bit3 = status.Substring(3, 1);
                string bit2 = status.Substring(2, 1);

                #region check for the first time

                // RelaysStatus starts as "" from the Draw methods, so a meter's first reading is
                // marked firstUpdate, which suppresses alert popups.
                if (RelaysStatus[meterId] == "")
                {
                    firstUpdate = true;
                }
                else
                {
                    firstUpdate = false;
                }
            
                #endregion

                if (string.Equals(this.configArray[meterId].config.Relay1FailSafe, "True", StringComparison.CurrentCultureIgnoreCase)
                    && CommStarted)
                {
                    // Fail-safe relay 1, only while communication runs: the last character is
                    // inverted with |x - 1|, so "0110" becomes "0111" and bit3 becomes "1".
                    status = status.Substring(0, status.Length - 1) + Math.Abs(Convert.ToInt32(status.Substring(status.Length - 1, 1)) - 1);
                    bit3 = status.Substring(3, 1);
                }
                
                #region check first time

                // Relay 1 is redrawn only when its bit differs from the stored one; error calls
                // never redraw, and a meter with no stored status always redraws.
                if (!string.IsNullOrEmpty(RelaysStatus[meterId]) && error == false)
                {
                    if (bit3 != RelaysStatus[meterId].Substring(3, 1))
                    {
                        update = true;
                    }
                    else
                    {
                        update = false;
                    }
                }
                else if (string.IsNullOrEmpty(RelaysStatus[meterId]) && error == false)
                {
                    update = true;
                }
             
                #endregion

                //call has to be one at a time.
                if (update == true)
                {
                    // Bit "1" is drawn as relay off and "0" as on.
                    bit3 = SetRelay1Status(meterId, bit3, bit3 == "1" ? true : false, firstUpdate);//does the updating for the relay on green on red off.
                }

                // Fail-safe relay 2 inverts position 2 and keeps position 3: "0110" becomes "01" +
                // |1 - 1| + "0" = "0100", so bit2 becomes "0".
                if (string.Equals(this.configArray[meterId].config.Relay2FailSafe, "True", StringComparison.CurrentCultureIgnoreCase)
                  && CommStarted)
                {
                    //flip the value
                    status = status.Substring(0, status.Length - 2) + Math.Abs(Convert.ToInt32(status.Substring(status.Length - 2, 1)) - 1) + status.Substring(3, 1);
                    bit2 = status.Substring(2, 1);
                }
                
                #region first time

                // Unlike relay 1, this comparison also needs CommStarted; when communication is
                // stopped and a status is stored neither branch runs, and update keeps the value
                // left by the relay 1 check.
                if (!string.IsNullOrEmpty(RelaysStatus[meterId])  &&  CommStarted  &&  error == false)
                {
                    if (bit2 != RelaysStatus[meterId].Substring(2, 1))
                    {
                        update = true;
                    }
                    else
                    {
                        update = false;
                    }
                }
                else if (string.IsNullOrEmpty(RelaysStatus[meterId]) && error == false)
                {
                    update = true;
                }
                
                #endregion
                
                if (update == true)
                {
                    // Same rule as relay 1: "1" draws off, "0" draws on.
                    bit2 = SetRelay2Status(meterId, bit2, bit2 == "1" ? true : false, firstUpdate); //does the updating for the relay in red on green off mode
                }

                // Stored in the positions the comparisons read: bit2 "1" and bit3 "0" store
                // "0010". Error calls also overwrite the stored bits here.
                RelaysStatus[meterId] = "00" + bit2 + bit3;
            }
            catch (Exception e)
            {
                // Any failure, such as a conversion shorter than four characters, is only logged,
                // and the stored status keeps its previous value.
                string msg = "Exception caught in UpdateRelays: " + e.Message;
                MVLogWriter.LogEvent(msg, true);
            }
            return showAlert;
        }
        /// <summary>
        /// Updates the meter display with new information. Called when new information has been received from  the telnodor.
        /// </summary>
        /// <param name="meterId"></param>
        /// <param name="msg"></param>

        private void UpdateMeterDisplay(int meterId, string msg)
        {
            // Called from the poll task with decoded packets and from EnableMeter on the UI thread
            // with ""; "Err" skips the relay step and goes straight to the UI update.
            if (msg == "Err")
            {
                this.MVLogWriter.LogEvent("Error packet recieved for display update.", false);
            }
           

            //process if  not an err message
            if (msg != "Err")
            {                
                /*makes sure msg.Length > 0 */
                if (msg.Length == 0 || msg == "EOF")
                {
                    // Empty and "EOF" messages end here without touching the display; they are
                    // logged only for enabled meters.
                    if (configArray[meterId].settings.Enabled)
                    {
                        MVLogWriter.LogEvent("Meter " + meterId + ": Empty or error message found.", false);
                    }
                    return;
                }
            //update the Relays
                msg.Substring(1, 8);
                // When only one sign is present the other's IndexOf is -1, so the sum is 2 exactly
                // when that sign sits at index 3, the first character of the value field read
                // below; the relay character is the one at index 2.
                if (msg.IndexOf("+") + msg.IndexOf("-") == 2)
                {
                    UpdateRelays(meterId, msg.Substring(2, 1));
                }
            }
            #region updateUI

            ConfigSettings cs = configArray[meterId];//abstraction for easier handling.

            //UI updates have to be on the main thread.
            this.Invoke((EventHandler)(delegate
            {

                // Invoke blocks the calling thread until this delegate runs on the UI thread; a
                // stop that happened meanwhile makes it return without drawing.
                if (!CommStarted) //bail out if need be
                    return;
                double value;

                string displayString = string.Empty;
                if (msg.Length != 0 && msg != "Err")
                {
                    // The value field is the eight characters from index 3; a shorter message
                    // throws here, and Invoke passes that exception back to the calling thread.
                    displayString = msg.Substring(3, 8);
                }
                else if(msg.Length == 0)
                {
                    MVLogWriter.LogEvent("Empty message found.", false);
                    Trace.WriteLine("Empty message found.");
                    return;
                }

                           
                string status = string.Empty; //the current relay status, single bit hex value.
                string statusString = string.Empty; //the formatted display
                NumberStyles style;
                // Accepts signs on either side, a decimal point, thousands separators and an
                // exponent, parsed with the invariant culture, so "+0012.50" gives 12.5.
                style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
                if (Double.TryParse(displayString, style, CultureInfo.InvariantCulture, out value))
                {
                    // ErrorCount is one field for all meters, so a good reading from any meter
                    // clears the run of failures.
                    this.ErrorCount = 0; //reset the error count since a reading came in.
                    // Only these two input types get the sign- and decimal-aware formatting below;
                    // every other type uses the simpler switch further down.
                    if (cs.config.InputType == "4 to 20 mA" || cs.config.InputType == "0 to 10 V")
                    {
                        #region twoRelayMeters

                        // Positive readings; "{0,4:...}" right-aligns the result to at least four
                        // characters.
                        if (displayString.IndexOf("+") > -1) //positive
                        {
                            string sign = displayString.Substring(0, 1);                            
                            if (displayString.IndexOf(".") > -1) //decimal values in the display.
                            {
                                // Below 100 the configured decimals apply, e.g. 12.5 with "2
                                // Decimal" gives "12.50" and 3.14159 with "1 Decimal" gives "
                                // 3.1"; from 100 up one decimal is forced, so 123.456 gives
                                // "123.5". A DecimalPoint value outside the four cases leaves
                                // statusString empty.
                                if (value < 100)
                                {                                    
                                    switch (cs.config.DecimalPoint)
                                    {
                                        case "1 Decimal":
                                            statusString = string.Format("{0,4:0.0}", value);
                                            break;
                                        case "2 Decimal":
                                            statusString = string.Format("{0,4:0.00}", value);
                                            break;
                                        case "3 Decimal":
                                            statusString = string.Format("{0,4:0.000}", value); ;
                                            break;
                                        case "None":
                                            statusString = string.Format("{0,4:0.#}", value);
                                            break;
                                    }
                                }
                                else
                                    statusString = string.Format("{0,4:0.0}", value);
                            }
                            else
                            {
                                // A reading without a decimal point: "0.#" drops a zero fraction,
                                // so 12 shows as "  12".
                                statusString = string.Format("{0,4:0.#}", value);
                            }
                            UpdateDisplay(statusString, meterId);

                        }
                        else if (displayString.IndexOf("-") > -1) //negative
                        {
                            if (displayString.IndexOf(".") > -1) //decimal values in the display.
                            {
                                // Negative readings mirror the positive ones, with -100 as the
                                // limit for configured decimals.
                                if (value > -100)
                                {                                    
                                    switch (cs.config.DecimalPoint)
                                    {
                                        case "1 Decimal":
                                            statusString = string.Format("{0,4:0.0}", value);
                                            break;
                                        case "2 Decimal":
                                            statusString = string.Format("{0,4:0.00}", value);
                                            break;
                                        case "3 Decimal":
                                            statusString = string.Format("{0,4:0.000}", value); ;
                                            break;
                                        case "None":
                                            statusString = string.Format("{0,4:0.#}", value);
                                            break;
                                    }
                                }
                                else
                                    statusString = string.Format("{0,4:0.0}", value);
                            }
                            else
                            {
                                statusString = string.Format("{0,4:0.#}", value);
                            }                            
                            UpdateDisplay(statusString, meterId);
                        }
                        else // no
                        {
                            // Readings with no sign character follow the same rules as positive
                            // ones.
                            if (displayString.IndexOf(".") > -1)  //decimal values in the display.
                            {
                                if (value < 100)
                                {                                    
                                    switch (cs.config.DecimalPoint)
                                    {
                                        case "1 Decimal":
                                            statusString = string.Format("{0,4:0.0}", value);
                                            break;
                                        case "2 Decimal":
                                            statusString = string.Format("{0,4:0.00}", value);
                                            break;
                                        case "3 Decimal":
                                            statusString = string.Format("{0,4:0.000}", value);
                                            break;
                                        case "None":
                                            statusString = string.Format("{0,4:0.#}", value);
                                            break;
                                    }
                                  
                                }
                                else
                                    statusString = string.Format("{0,4:0.0}", value);
                            }
                            else
                            {
                                statusString = string.Format("{0,4:0.#}", value);
                            }
                            UpdateDisplay(statusString, meterId);
                        }

                        // Relay bits are taken again from the character at index 2 and stored in
                        // meterList as "0" or "1" strings, the form the HTML log reads.
                        status = MVHelper.Hex2Bin(msg.Substring(2, 1));
                        if (status.Length == 4)
                        {
                            meterList[meterId].Relay1Status = status.Substring(3,1);
                            meterList[meterId].Relay2Status = status.Substring(2, 1);
                        }
                        else
                        {
                            MVLogWriter.LogEvent("Relay status appears invalid: " + status, false);
                        }
                        #endregion
                    }
                    else
                    {
                        // Other input types honour only "1 Decimal"; every other setting formats
                        // with "0.#".
                        switch (cs.config.DecimalPoint)
                        {
                            case "1 Decimal":
                                statusString = string.Format("{0,4:0.0}", value);
                                break;
                            default:
                                statusString = string.Format("{0,4:0.#}", value);
                                break;
                        }                        
                        UpdateDisplay(statusString, meterId);
                    }
                }
                else
                {
                    // Unparsed input: "Err" is shown at once without counting; other text goes to
                    // the checks below.
                    if (msg == "----")
                    {
                        UpdateRelays(meterId, "F", true);
                        return;
                    }
                    else if (msg == "Err")
                    {
                        UpdateDisplay("Err", meterId);
                        return;
                    }
                    else if (displayString.Substring(0,1) == "U")
                    {
                        UpdateDisplay("under", meterId);
                        ErrorCount = 0;
                    }
                    else if (displayString.Substring(0, 1) == "O")
                    {
                        UpdateDisplay("over", meterId);
                        ErrorCount = 0;
                    }
                    else if (displayString.Substring(0, 1) == "P")
                    {
                        UpdateDisplay("open", meterId);
                        ErrorCount = 0;
                    }
                    // Relay state is passed as an error call, which overwrites the stored bits but
                    // redraws no relay.
                    UpdateRelays(meterId, "0", true);
                    // Three unparsed readings in a row, counted across all meters, show "Err" and
                    // raise the error dialog with the meter's tag or address.
                    if (++ErrorCount > 2)
                    {
                        UpdateDisplay("Err", meterId);
                        string strInfo;
                        if (!string.IsNullOrEmpty(cs.settings.Tag))
                        {
                            strInfo = cs.settings.Tag + " at address " + configArray[meterId].settings.MeterAddress + " communication error.";
                        }
                        else
                        {
                            strInfo = "Meter at address " + configArray[meterId].settings.MeterAddress + " communication error.";
                        }
                        MVLogWriter.LogEvent(strInfo, false);
                        // The dialog's message is replaced even while it is visible; Show is
                        // called only when it is hidden.
                        errDialog.setDisplayMessage(strInfo);
                        if (!errDialog.Visible)
                        {
                            errDialog.Show();
                        }                        
                    }
                }                                    
            }));
            #endregion
        }

        /// <summary>
        /// Returns the next meter to monitor, based on it's enabled  and disabled state.
        /// </summary>
        /// <returns></returns>
        public int GetNextMeter()
        {
            #region UseCounter
            //getting the meter from a counter. this is thread safe.
			int ctr = (int)Counter;
            // Round-robin over enabled meters: step one past the last polled meter, wrapping to 0,
            // and skip disabled ones until the walk returns to the start. With 10 meters, only 2
            // and 5 enabled and the counter at 9, the walk goes 0, 1, 2 and stops at 2.
            int startPosition = ctr;

            if (++ctr >= TotalMeters)
            {
                ctr = 0;
            }

            // If no other meter is enabled the walk stops back at the start; with none enabled at
            // all, the returned meter is a disabled one.
            while (!configArray[ctr].settings.Enabled && ctr != startPosition) //find the next enabled meter.
            {
                if (++ctr >= TotalMeters)
                {
                    ctr = 0;
                }
            }

            startPosition = ctr;
            // Second pass: from the chosen meter, look for an enabled meter with a pending relay
            // acknowledge and poll it instead; in the example above, a pending ack on meter 5
            // moves the pick on to 5. A full lap without one ends at the first pass's meter.
            while (!configArray[ctr].settings.Enabled || (meterList[ctr].Relay1Ack == false && meterList[ctr].Relay2Ack == false))
            {
                if (++ctr >= TotalMeters)
                {
                    ctr = 0;
                }
                if (ctr == startPosition)
                {
                    break; //no meter waiting for a relay acknowledge.
                }
            }
            // Stored back so the next call continues from this meter.
            Counter = (Counter)ctr; //thread safe.           
            return ctr;
            #endregion
		}
        
        /// <summary>
        /// Communicates with the TELNODOR via TelnodorComm, Port handling.
        /// </summary>
        public void Consume()
        {   
            // Starts one poll cycle on a pool task and returns at once; Consumer receives the
            // fault-only continuation rather than the poll task itself.
            Consumer = Task.Factory.StartNew(() =>
            {                
                // Nothing happens once the stop handler has cleared the flag.
                if (IsPollingThreadRunning)
                {
                    string addr = string.Empty;
                    int meterId = -1;
                    //lock was added to do quick polling on startup.
                    lock (_locker) //maintian syncronicity.
                    {
                        // Picking the meter and recording it under _locker keeps the pick in step
                        // with CurrentMeter writes.
                        meterId = GetNextMeter();
                        addr = configArray[meterId].settings.MeterAddress;
                        meterId_Acquiring = meterId;
                    }

                    // Start time for elapsedMS, which UpdateUpdateRate turns into the update-rate
                    // estimate.
                    DateTime start = DateTime.UtcNow;
                    try
                    {
                        //did the user send a relay ack?
                        if (meterList[meterId].Relay1Ack == true)
                        {
                            meterList[meterId].Relay1Ack = false;
                            TelnodorComm.Relay1Acknowledge(addr);
                        }
                        if (meterList[meterId].Relay2Ack == true)
                        {
                            meterList[meterId].Relay2Ack = false;
                            TelnodorComm.Relay2Acknowledge(addr);
                        }
                        // The reading request goes out before the receive queue is read.
                        TelnodorComm.GetMeterReading(addr);//send the telnodor a command to get the meter data - serial resource is single instance
                        BlockingCollection<TelnodorRxPacket> bc = TelnodorComm.GetBCQueue();
                        // The form may have been closed while the request was going out.
                        if (IsDisposed)
                        {
                            return;
                        }
                        string dataReceived = string.Empty;
                        TelnodorRxPacket rxPacket = new TelnodorRxPacket();
                        // Only packets already queued are handled; an empty queue ends the cycle
                        // without touching any display.
                        while (bc.Count > 0) //process all the packets
                        {
                            // TryTake does not wait; a failed take just checks Count again.
                            if (bc.TryTake(out rxPacket)) //pull a packet off the queue.
                            {
                                if (rxPacket != null && rxPacket.DataReceived != null && rxPacket.DataReceived != "")
                                {
                                    dataReceived = rxPacket.DataReceived;
                                    // A packet for a meter that was disabled, or whose address
                                    // changed since it was requested, ends the whole cycle;
                                    // packets still queued stay for the next one.
                                    if (configArray[meterId].settings.Enabled == false || configArray[meterId].settings.MeterAddress != rxPacket.address)
                                    {
                                        MVLogWriter.LogEvent("Meter with address " + rxPacket.address + " is no longer valid. Discarding data packet.", false);
                                        return;
                                    }
                                    string address = rxPacket.address;
                                    // The address is copied into a local so the posted status-bar
                                    // update shows this packet's value.
                                    BeginInvoke((MethodInvoker)(() => UpdateStatusStripAddress(address)));
                                    if (dataReceived == "Err") //returned errpacket
                                    {
                                        // The single & evaluates both sides, so the count rises on
                                        // every "Err" even while hasCommErr is set; the third
                                        // "Err" while the flag is clear marks the meter not alive,
                                        // shows "Err" and posts the dialog.
                                        if (hasCommErr[meterId] == false & ++commErrCount[meterId] > 2)
                                        {
                                            // flashTimer blinks "Err" displays only for meters
                                            // that are not alive.
                                            meterList[meterId].IsAlive = false;
                                            UpdateMeterDisplay(meterId, "Err");
                                            ConfigSettings cs = configArray[meterId];
                                            // Uses the tag, or "Meter #07" style text when the tag
                                            // is empty.
                                            string err = (string.IsNullOrEmpty(cs.settings.Tag) ? "Meter #" + meterId.ToString("00") : cs.settings.Tag) + " at address " + rxPacket.address + " communication error.";

                                            MethodInvoker doerr = new MethodInvoker(delegate
                                            {
                                                if (errDialog == null)
                                                {
                                                    errDialog = frmErrDialog.GetInstance(this);
                                                }
                                                // The flag is set and the count reset only when the
                                                // dialog is actually shown; if it was already
                                                // visible, the next "Err" packet tries again because
                                                // the count is still above 2.
                                                if (!errDialog.Visible)
                                                {
                                                    if (errDialog.IsDisposed)
                                                    {
                                                        //last instatnce was disposed of and a new form is required.
                                                        errDialog = frmErrDialog.GetInstance(this);
                                                    }
                                                    errDialog.setDisplayMessage(err);
                                                    errDialog.Show();
                                                    hasCommErr[meterId] = true;
                                                    commErrCount[meterId] = 0;
                                                }
                                            });

                                            BeginInvoke(doerr);
                                        }
                                    }
                                    else
                                    {
                                        // Any non-"Err" packet marks the meter alive, which stops
                                        // its blink.
                                        meterList[meterId].IsAlive = true;
                                        // Packets of 45 characters or more: cut everything before
                                        // the first "02", which leaves "02" at index 0, then take
                                        // 38 characters starting at index 3. A packet with no "02"
                                        // makes Remove throw, and the catch below logs it.
                                        if (dataReceived.Length >= 45)
                                        {
                                            //strip out the extra stuff from the answer block.
                                            dataReceived = dataReceived.Remove(0, dataReceived.IndexOf("02")); //from the expandable telnodor/mt200 packet.
                                            dataReceived = dataReceived.Substring(dataReceived.IndexOf("02") + 3, 38); //from the expanded telnodor/mt200 packets.

                                            //decode and update the UI.
                                            UpdateMeterDisplay(meterId, MVHelper.Hex2DecString(dataReceived));
                                            // hasCommErr is cleared by a good packet; commErrCount
                                            // keeps its value.
                                            hasCommErr[meterId] = false;
                                        }
                                        else
                                        {
                                            //err packet update.
                                           
                                            UpdateMeterDisplay(meterId, "Err");
                                        }   
                                    }
                                }
                                else
                                {
                                    // Empty packets get the same validity check before "EOF" is
                                    // passed on and logged.
                                    if (configArray[meterId].settings.Enabled == false || configArray[meterId].settings.MeterAddress != rxPacket.address)
                                    {
                                        MVLogWriter.LogEvent("Meter with address " + rxPacket.address + " is no longer valid. Discarding data packet.", false);
                                        return;
                                    }
                                    UpdateMeterDisplay(meterId, "EOF");
                                    MVLogWriter.LogEvent("EOF returned from meter#" + meterId.ToString("00"), false);
                                }
                            }
                            // Measured from the start of the cycle to the end of each pass, so
                            // with several packets the last one sets elapsedMS.
                            DateTime end = DateTime.UtcNow;
                            elapsedMS = (end - start).TotalMilliseconds;
                        }                               
                    }
                    catch (FormatException fe)
                    {
                        // Logged only; the cycle ends and the task completes normally.
                        string msg = "Consume() FormatException: " + fe.ToString()+" meter was probably disabled and removed from the pool...";
                        MVLogWriter.LogEvent(msg, false);
                    }
                    catch(Exception ex)
                    {
                        string msg = "Consume() Exception: " + ex.ToString();
                        MVLogWriter.LogEvent(msg, false);
                    }
                }
            })
            #region TaskExceptHandler
            .ContinueWith(t => //this handler there was a problem and threw an exception.
            {
                // The body catches everything inside its try, so only failures outside it, such as
                // picking the meter or reading its address, reach here; t.Exception is an
                // AggregateException and only its first inner exception's type is logged.
                MVLogWriter.LogEvent("Task completion: " + t.Exception.InnerException.GetType().Name, false);
            }, TaskContinuationOptions.OnlyOnFaulted)            
            #endregion
            ;          
        }
    

        /// <summary>
        /// Animates the logging status image.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void logAnimationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each tick creates a new bitmap from the next icon and disposes the one it replaces.
            Image shown = tsStatusLogging.Image;
            tsStatusLogging.Image = logImages[logImageOffset++].ToBitmap();
            if (shown != null)
            {
                shown.Dispose();
            }
            tsStatusLogging.Text = "Logging started.";
            // After index 3 is shown the offset reaches 4 and wraps to 0, so frames 0 to 3 repeat
            // and the stop image at 4 is not used here. The text is rewritten every tick,
            // replacing "Logging resumed" within 500 ms.
            if (logImageOffset > 3)
            {
                logImageOffset = 0;
            }
		}

        private void uiUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on the UI thread because the timer's SynchronizingObject is the form.
            UpdateToolstripItems();
        }
        #region UserInterface
    
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Application.Exit raises FormClosing with a non-user close reason, so the exit
            // question is skipped but settings are still saved.
            Application.Exit();
        }

		public void stopToolStripMenuItem_Click(object sender, EventArgs e)
		{
            // Cleared first so any poll task starting from now does nothing.
            IsPollingThreadRunning = false;
            // With the timer running and no display showing "Err", each tick forces the "----"
            // displays visible.
            flashTimer.Enabled = true;
            btnStartLog.Enabled = false;
            btnPauseLog.Text = "&Pause";

		    // Pending serial data in both directions is discarded; the port is not closed here.
		    TelnodorComm.FlushOutputBuffer();
			TelnodorComm.FlushInputBuffer();

            //toggle menu item
            stopToolStripMenuItem.Enabled = false;      
            startToolStripMenuItem.Enabled = true;           
      
            this.Text = "MeterView 3.3 - Communication Stopped";

            //set the displays to 0
            for(int i=0; i<TotalMeters; i++)
			{
                // Disabled meters keep their blank display.
                if (configArray[i].settings.Enabled == false)
				{
					continue;
				}

                lblDisplay[i].Text = "----";
                // CurrentValue also gets "----" so log rows show the stopped state.
                meterList[i].IsAlive = false;
                meterList[i].CurrentValue = "----";
			}

            btnPauseLog.Text = "&Pause";
            this.Refresh();
            // Set after the displays are reset; a UI delegate from a late poll cycle sees it false
            // and returns without drawing.
            CommStarted = false;
            if (AsyncResult != null)
			{
                // Ends the last queued relay update stored by SetRelay1Status or SetRelay2Status.
                EndInvoke(AsyncResult);
            }
			MVLogWriter.LogEvent("Stopped serial communication.", false);

        }

		private void startToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
                // The menu items are flipped before the checks below, so they stay flipped even
                // when no meter is enabled and the method returns early.
                stopToolStripMenuItem.Enabled = true;
                startToolStripMenuItem.Enabled = false;
				//the first meter doesn't need to be the one that starts it.
				for(int i=0;i<TotalMeters;i++)
				{
                    if (configArray[i].settings.Enabled == false)
						continue;
					else
					{
                        // First enabled slot becomes CurrentMeter; with none enabled the previous
                        // value stays and the check below fails.
                        CurrentMeter = i; //set this value regardless of it determines where the metering should begin.
						break;
					}
				}//end For

                if (configArray[CurrentMeter].settings.Enabled == false)//if meter#1 not enabled get out.
                {
                    return; 
                }

                // Logging can be started only once a meter is known to be enabled.
                btnStartLog.Enabled = true;
                
                // Fresh error state for every slot, so counts left from an earlier run do not
                // trigger a dialog.
                for (int i = 0; i < TotalMeters; i++)
                {
                    hasCommErr[i] = false;
                    commErrCount[i] = 0;
                }

                for (int i = 0; i < TotalMeters; i++)
                {
                    if (configArray[i].settings.Enabled)
                    {
                        // The port is opened once, for the first enabled slot, and Counter is set
                        // to that slot; GetNextMeter then steps past it, so with slots 0 and 3
                        // enabled the first poll goes to 3.
                        this.TelnodorComm.Open();
                        this.Counter = (Counter)i; //set meter Id - this should make everything go faster
                        break;
                    }
                }

                CommStarted = true;

                this.Text = "MeterView 3.3 - Communication Started";
                MVLogWriter.LogEvent("Start serial communication.", false);
                // Set before Consume, whose task does nothing while the flag is false.
                IsPollingThreadRunning = true;
                flashTimer.Enabled = true;
                Consume();
			}
			catch(UnauthorizedAccessException ex)
			{
                // Failures to open the port are logged only; CommStarted stays false.
                string msg = "UnauthorizedAccessException caught in start: " + ex.Message;
                this.MVLogWriter.LogEvent(msg, false);
			}
			catch(ArgumentException ex)
			{
                string msg = "ArgumentException caught in start: " + ex.Message;
                this.MVLogWriter.LogEvent(msg, false);
			}
			catch(IOException ex)
			{
                string msg = "IOException caught in start: " + ex.Message;
                this.MVLogWriter.LogEvent(msg, false);
			}
			catch (Exception ex)
			{
                string msg = "Exception caught in start: " + ex.Message;
                this.MVLogWriter.LogEvent(msg, false);
			}
		}
		
		private void aboutMeterView4ToolStripMenuItem_Click(object sender, EventArgs e)
		{
            frmAbout f = new frmAbout();
            f.ShowDialog();
		}
       
        private void enabledToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu's SourceControl is the group box it was opened on, whose name ends in the
            // meter's two digits.
            ToolStripItem item = sender as ToolStripItem;
            string controlName = "";
            try
            {
                if (item != null)
                {
                    ContextMenuStrip owner = item.Owner as ContextMenuStrip;
                    if (owner != null)
                    {
                        controlName = owner.SourceControl.Name;
                    }
                }
                // The last two characters of the source control's Name rebuild the group box name:
                // a Name of "groupbox07" gives "groupBox07".
                controlName = "groupBox" +controlName.Substring(controlName.Length-2, 2);
                // The check mark is flipped first and its new state is what EnableMeter applies.
                enabledToolStripMenuItem.Checked = !enabledToolStripMenuItem.Checked;
                EnableMeter(controlName, enabledToolStripMenuItem.Checked);
            }
            catch (Exception ex)
            {
                MVLogWriter.LogEvent("Exception caught in enabledToolStripMenuItem_Click: " + ex.InnerException, false);
            }
        }

        /// <summary>
        /// change the meter address.
        /// display dialog for getting a new address and writing it to the configuration file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void changeAddressToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CurrentMeter was set by the Opening handler to the right-clicked meter.
            int meterId = GetCurrentMeterId();
            frmAddress frm = new frmAddress(this);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                string msg = "Change Meter #" + meterId.ToString("00") + " address from " + configArray[meterId].settings.MeterAddress + " to " + frm.Address;
                MVLogWriter.LogEvent(msg, false);
                UpdateStatusStripAddress(frm.Address);
                    // The new address is used from the next pick; a reply still arriving from the
                    // old address fails Consume's address check and is discarded.
                    configArray[meterId].settings.MeterAddress = frm.Address;
                    configArray[meterId].Save(meterId);
            }
        }

        private void configureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            int meterid = GetCurrentMeterId();
            // StopComm stops polling and waits half a second before the dialog opens.
            StopComm();
            ConfigSettings cs = configArray[meterid];
            // The in-memory config is saved first so the dialog starts from the current state on
            // file.
            cs.Save(meterid);
            frmMeterConfig frm = new frmMeterConfig(this, meterid, cs);
            frm.ShowDialog();
            // The config is re-read from file whatever the dialog result, and StartComm then
            // starts polling even if it was stopped before.
            configArray[meterid] = ConfigSettings.ReadConfigSettingsFile(meterid);
            StartComm();
        }

        private void customizeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int meterId = GetCurrentMeterId();
            // Reads the stored file rather than configArray, so unsaved in-memory changes for this
            // meter, such as an Enabled toggle, are replaced when the dialog returns OK.
            ConfigSettings cs = ConfigSettings.ReadConfigSettingsFile(meterId);
            frmCustomize frm = new frmCustomize(cs.settings);
            frm.Text = "Customize Meter - Meter #" + meterId.ToString("00");
            frm.ShowDialog();
            if (frm.DialogResult == DialogResult.OK)
            {
                cs.Save(meterId);           
                configArray[meterId] = cs;

                SetLabelDisplay(meterId, cs.settings.ForeColor);
                //set the engineering units
                ShowDisplayUnits(meterId, string.Equals(cs.settings.ShowDisplayUnits, "True", StringComparison.CurrentCultureIgnoreCase), cs.settings.DisplayUnits);
                //the meter tag
                ShowTag(meterId, string.Equals(cs.settings.ShowTag, "True", StringComparison.CurrentCultureIgnoreCase), cs.settings.Tag);

                // Relays are shown only for an enabled meter in relay mode.
                if (cs.settings.Enabled && string.Equals(cs.settings.RelayMode, "True", StringComparison.CurrentCultureIgnoreCase))
                {
                    ShowRelays(meterId, true);
                }
                else
                {
                    ShowRelays(meterId, false);
                }
                Refresh();
            }            
        }

        private void showRelayAltertsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //toggle checked marks.
            showRelayAlertsToolStripMenuItem.Checked = !showRelayAlertsToolStripMenuItem.Checked;
            //indicate that we want the optioncs
            Properties.Settings.Default.ShowRelayAlerts = showRelayAlertsToolStripMenuItem.Checked;
            //also save.
            Properties.Settings.Default.Save();

            // The choice is saved at once, though Load turns alerts back on at the next start.
            this.MVLogWriter.LogEvent("Show alerts status changed.", false);

        }

        private void registerMeterViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The configured web page string is handed to the shell, which opens it with its
                // default handler; any failure shows a message box only.
                Process.Start(Properties.Settings.Default.CompanyWebPage);
            }
            catch (Exception)
            {
                MessageBox.Show("Exception caught while attempting to access the " + Properties.Settings.Default.CompanyName + " " + Properties.Settings.Default.CompanyWebPage, Properties.Settings.Default.CompanyProgramName, MessageBoxButtons.OKCancel);
            }
        }

        private void btnRelay1_Click(object sender, EventArgs e)
        {
            // Tag holds the boxed int meter index set by the Draw methods; the unboxing cast needs
            // exactly that type.
            int meterId = (int)((Button)sender).Tag;
            // Only a flag is set; GetNextMeter prefers a meter with a pending acknowledge and
            // Consume sends it.
            meterList[meterId].Relay1Ack = true;           
        }

        private void btnRelay2_Click(object sender, EventArgs e)
        {
            int meterId = (int)((Button)sender).Tag;
            meterList[meterId].Relay2Ack = true;            
        }

        private void noRelaysToolStripMenuItem_Click(object sender, EventArgs e)
        {

            int meterId = -1;
            RelaySwitchEventArgs se = new RelaySwitchEventArgs();
            try
            {
                // From the menu, e is plain EventArgs and CurrentMeter is used; a
                // RelaySwitchEventArgs caller can name a meter through meterIndex.
                if (se.GetType() == e.GetType())
                {
                    se = (RelaySwitchEventArgs)e;
                }
                else
                {
                    se.meterIndex = CurrentMeter;
                }
            }
            catch
            {
                se.meterIndex = CurrentMeter;

            }
            // Controls.Find searches nested containers by name, e.g. "lblDisplay07", and [0] takes
            // the first match.
            Label disp = (Label)this.Controls.Find("lblDisplay" + CurrentMeter.ToString("00"), true)[0];
            Label eng = (Label)this.Controls.Find("lblEngUnits" + CurrentMeter.ToString("00"), true)[0];
            if (se.meterIndex == -1) //not sure when we will see this value.
            {
                meterId = CurrentMeter;
            }
            else
            {
                meterId = se.meterIndex;
            }
            btnRelay1[meterId].Visible = false;
            btnRelay2[meterId].Visible = false;
            noRelaysToolStripMenuItem.Checked = true;
            relaysToolStripMenuItem.Checked = false;
            // Labels go back to the home points recorded when the meter was drawn.
            disp.Location = DisplayHome[meterId];
            eng.Location = EngUnitsHome[meterId];

            // Persisted at once to the meter's config file.
            configArray[meterId].settings.RelayMode = "False";
            configArray[meterId].Save(meterId);
        }

        private void relaysToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int meterId = -1;
            RelaySwitchEventArgs se = new RelaySwitchEventArgs();
            try
            {
                if (se.GetType() == e.GetType())
                {
                    se = (RelaySwitchEventArgs)e;
                }
                else
                {
                    se.meterIndex = CurrentMeter;
                }
            }
            catch (Exception)
            {
                se.meterIndex = CurrentMeter;
            }
            Label disp = (Label)this.Controls.Find("lblDisplay" + (CurrentMeter).ToString("00"), true)[0];
            Label eng = (Label)this.Controls.Find("lblEngUnits" + (CurrentMeter).ToString("00"), true)[0];

            if (se.meterIndex == -1)
            {
                meterId = CurrentMeter;
            }
            else
            {
                meterId = se.meterIndex;
            }

            if (TotalMeters > 1)
            {
                // Moves up only from the home row, so repeated clicks do not keep shifting it; a
                // ten-meter display at y 29 goes to 19.
                if (disp.Location.Y == DisplayHome[meterId].Y)
                {
                    disp.Location = new Point(lblDisplay[meterId].Location.X, lblDisplay[meterId].Location.Y - 10);
                    eng.Location = new Point(lblEngUnits[meterId].Location.X, lblEngUnits[meterId].Location.Y - 10);
                }                
            }
            else
            {
                //this is a 1 meter form layout and does not have the relay labels set.
                if (disp.Location.Y == DisplayHome[0].Y)
                {
                    // The single-meter layout moves 20 px, so its display at y 39 goes to 19.
                    disp.Location = new Point(lblDisplay[0].Location.X, lblDisplay[0].Location.Y - 20);
                    eng.Location = new Point(lblEngUnits[0].Location.X, lblEngUnits[0].Location.Y - 20);
                }
            }
            btnRelay1[meterId].Visible = true;
            btnRelay2[meterId].Visible = true;

            relaysToolStripMenuItem.Checked = true;
            noRelaysToolStripMenuItem.Checked = false;

            configArray[meterId].settings.RelayMode = "True";
            configArray[meterId].Save(meterId);
            
        }

        private void cbInterval_SelectedIndexChanged(object sender, EventArgs e)
        {
            //not in response to a loading event.
            if (cbIntervalUnits.SelectedItem == null)
            {
                // The units selection is null only while Load is filling the lists.
                return;
            }

            string selUnit = cbIntervalUnits.SelectedItem.ToString();
            // "Manual" keeps the previous interval and only relabels the pause button.
            if (cbInterval.SelectedItem.ToString() != "Manual")
            {

                if (selUnit == "seconds")
                {
                    // e.g. 15 minutes gives 15 * 60000 = 900,000 ms; the largest choice, 60 hours,
                    // gives 216,000,000 ms.
                    LogTimerInterval = Convert.ToInt32(cbInterval.SelectedItem) * 1000;
                }
                else if (selUnit == "minutes")
                {
                    LogTimerInterval = Convert.ToInt32(cbInterval.SelectedItem) * 60000;
                }
                else if (selUnit == "hours")
                {
                    LogTimerInterval = Convert.ToInt32(cbInterval.SelectedItem) * 3600000;
                }
                btnPauseLog.Text = "&Pause";
            }
            else
            {
                btnPauseLog.Text = "Log";
            }
            loggingTimer.Interval = LogTimerInterval;
            // Stored as a string in settings; written to disk when settings are next saved.
            Properties.Settings.Default.LogTimerInterval = LogTimerInterval.ToString();

        }

        private void cbIntervalUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Recomputes from the current interval choice: 3 hours gives 3 * 3,600,000 =
            // 10,800,000 ms.
            string selUnit = cbIntervalUnits.SelectedItem.ToString();


            if (selUnit == "seconds")
            {
                LogTimerInterval = Convert.ToInt32(cbInterval.SelectedItem) * 1000;
            }
            else if (selUnit == "minutes")
            {
                LogTimerInterval = Convert.ToInt32(cbInterval.SelectedItem) * 60000;
            }
            else if (selUnit == "hours")
            {
                LogTimerInterval = Convert.ToInt32(cbInterval.SelectedItem) * 3600000;
            }

            loggingTimer.Interval = LogTimerInterval;
            
            Properties.Settings.Default.LogTimerInterval = LogTimerInterval.ToString();
        }


        public void StopComm()
        {
            if (CommStarted)
            {
                stopToolStripMenuItem_Click(new object(), new EventArgs());
                // Blocks the calling UI thread for half a second after stopping.
                Thread.Sleep(500);
            }
        }
        
        public void StartComm()
        {
            if (CommStarted == false)
            {
                startToolStripMenuItem_Click(new object(), new EventArgs());
            }
        }

        private void serialSettingsToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            if (CommStarted == true)
            {
                // Declining leaves communication running and the dialog unopened.
                if (MessageBox.Show("Serial Settings can not be changed while running. \r\n Do you want to stop communications.", "Change Serial Settings", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return; 
                }
            }
            // Recorded before stopping so communication can be restarted afterwards.
            bool startComm = this.CommStarted;
          
            StopComm();
           
            //load the settings                
            frmSerialSetup frmSerialConfig = new frmSerialSetup(this.TelnodorComm.getPortName(), this.TelnodorComm.getBaudRate());
            if (frmSerialConfig.ShowDialog() == DialogResult.OK)
            {
                // Only a changed port or baud rate is saved and applied, and only then is
                // communication restarted; an unchanged or cancelled dialog leaves it stopped.
                if (this.TelnodorComm.getPortName() != frmSerialConfig.PortName || this.TelnodorComm.getBaudRate() != frmSerialConfig.BaudRate)
                {
                    Properties.Settings.Default.PortName = frmSerialConfig.PortName;
                    Properties.Settings.Default.BaudRate = frmSerialConfig.BaudRate;
                    Properties.Settings.Default.Save();

                    this.TelnodorComm.setPortName(Properties.Settings.Default.PortName);
                    this.TelnodorComm.setBaudRate(Properties.Settings.Default.BaudRate);

                    UpdateSerialPortNameStatus(Properties.Settings.Default.PortName);

                    if (startComm == true)
                    {
                        StartComm();
                    }//end check start
                }//end cancel status
            }//end cancel
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Cancel keeps the menu from showing while a log is running or paused, but the rest of
            // the method still runs.
            if ( loggingState == eLoggingState.eLoggingStarted || loggingState ==  eLoggingState.eLoggingPaused)
            {
                e.Cancel = true;
            }             
            this.contextMenuStrip1.Enabled = true; // enable the context menu
            var senderMenu = sender as ContextMenuStrip;

            if (senderMenu != null)
            {
                var rightClickedControl = senderMenu.SourceControl;
                
            }

            // Right-clicking a box selects it: characters 8 and 9 of "groupbox07" give meter 7.
            CurrentMeter = Convert.ToInt32(senderMenu.SourceControl.Name.Substring(8, 2));

            // Items are enabled to match the meter; the customize item is set here and not by
            // UpdateMeterUI.
            if (configArray[CurrentMeter].settings.Enabled != false)
            {                
                this.enabledToolStripMenuItem.Enabled = true;
                this.enabledToolStripMenuItem.Checked = true;
                this.changeAddressToolStripMenuItem.Enabled = true;
                this.modeToolStripMenuItem.Enabled = true;
                this.configureToolStripMenuItem.Enabled = true;
                this.customizeToolStripMenuItem.Enabled = true;
            }
            else
            {
                this.enabledToolStripMenuItem.Checked = false;
                this.changeAddressToolStripMenuItem.Enabled = false;
                this.modeToolStripMenuItem.Enabled = false;
                this.configureToolStripMenuItem.Enabled = false;
                this.customizeToolStripMenuItem.Enabled = false;
            }

            UpdateStatusStripAddress(configArray[CurrentMeter].settings.MeterAddress);
        }

        #region logging

        private void eventLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            formLogViewer = new frmLogViewer(this);
            formLogViewer.ShowDialog();
        }

        private void dialogTimer_Tick(object sender, EventArgs e)
        {
            // Disables itself first, so each start gives a single tick, then sends Escape to the
            // active window.
            dialogTimer.Enabled = false;
            SendKeys.SendWait("{ESC}");
        }

        private frmAlert frm;
        private frmLogViewer formLogViewer;
        private frmErrDialog errDialog; //configure for logging writes errors to and alerts user communications forms.
        /// <summary>
        /// Opens the text logfile for finename.
        /// </summary>
        /// <returns></returns>
        private bool CreateDataLogTextFile()
        {
            DateTime dt = DateTime.Now;

            saveLogFileDialog.Filter = "Text Files (*.txt)|*.txt";
            // The suggested name joins month-day, an underscore and the unpadded hour and minute,
            // so 9:05 gives "_95" and 10:30 gives "_1030".
            saveLogFileDialog.FileName = "logfile" + DateTime.Now.Date.ToString("MM-dd") + "_" + dt.Hour.ToString() + dt.Minute.ToString();
            saveLogFileDialog.Title = "Save MeterView log file";
            if (saveLogFileDialog.ShowDialog() == DialogResult.OK)
            {
                TxtLogFileName = saveLogFileDialog.FileName;
                return true;
            }
            else
            {
                // Cancel leaves TxtLogFileName as it was.
                return false;
            }
        }

        /// <summary>
        /// opens the html logfile for filename.
        /// </summary>
        /// <returns></returns>
        private bool CreateDataLogFile()
        {
            DateTime dt = DateTime.Now;

            saveLogFileDialog.Filter = "HTML Log Files (*.htm)|*.htm";
            // The HTML name uses "-" before the time in place of "_".
            saveLogFileDialog.FileName = "logfile" + DateTime.Now.Date.ToString("MM-dd") + "-" + dt.Hour.ToString() + dt.Minute.ToString();
            saveLogFileDialog.Title = "Save MeterView log file";
            if (saveLogFileDialog.ShowDialog() == DialogResult.OK)
            {
                HtmlLogFileName = saveLogFileDialog.FileName;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void loggingTimerText_Elapsed(object s, ElapsedEventArgs e)
        {
            DateTime currdt = DateTime.Now;
            // The file is chosen again if none was picked or the file has gone; the dialog can
            // open here because the timer runs on the UI thread.
            if (TxtLogFileName == null || System.IO.File.Exists(TxtLogFileName) == false)
            {
                CreateDataLogTextFile();
            }

            using (TextWriter tw = File.AppendText(TxtLogFileName))
            {
                // One line per tick: time stamp, then each enabled meter's current value,
                // tab-separated, in slot order.
                tw.Write(currdt.ToString("MM/dd/yy H:mm:ss") + "\t");

                for (int i = 0; i < this.TotalMeters; i++)
                {
                    if (configArray[i].settings.Enabled == false)
                    {
                        continue;
                    }
                    tw.Write( meterList[i].CurrentValue+ "\t");
                }
                tw.WriteLine("");
            }
        }

        private void loggingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime currdt = DateTime.Now;

            try
            {
                // Same lock as the footer written on stop and the meter pick in Consume.
                lock (_locker)
                {
                    // A missing file is chosen again through the save dialog.
                    if (HtmlLogFileName == null || File.Exists(HtmlLogFileName) == false)
                    {
                        CreateDataLogFile();
                    }
                    using (HtmlTextWriter tw = new HtmlTextWriter(File.AppendText(HtmlLogFileName)))
                    {
                        for (int i = 0; i < this.TotalMeters; i++)
                        {
                            ConfigSettings cs = configArray[i];
                            if (cs.settings.Enabled == false)
                            {
                                continue;
                            }
                            // Seven cells per enabled meter, matching the header row written by
                            // the Start button: time, tag, address, value, units, relay 1, relay
                            // 2.
                            tw.WriteLine("<tr><td>" + currdt.ToString("MM/dd/yy H:mm:ss") + "</td>");
                            tw.WriteLine("<td>" + cs.settings.Tag + "</td>");//tag number.
                            tw.WriteLine("<td>" + configArray[i].settings.MeterAddress + "</td>"); //address
                            tw.WriteLine("<td>" + meterList[i].CurrentValue+ "</td>");
                            // Units pass through HtmlEncode, so a "<" in them is written as
                            // "&lt;".
                            tw.WriteLine("<td>" + HttpUtility.HtmlEncode(cs.settings.DisplayUnits) + "</td>");//dunits
                            // "1" prints OFF and anything else ON, matching the strings
                            // SetRelay2Status and UpdateMeterDisplay store.
                            if (meterList[i].Relay1Status == "1")
                            {
                                tw.WriteLine("<td>OFF</td>");
                            }
                            else
                            {
                                tw.WriteLine("<td>ON</td>");
                            }
                            if (meterList[i].Relay2Status == "1")
                            {
                                tw.WriteLine("<td>OFF</td>");
                            }
                            else
                            {
                                tw.WriteLine("<td>ON</td>");
                            }
                        }//logging section

                        tw.Close();

                    }
                }
            }
            catch (Exception ex)
            {
                
                // Logged and then rethrown as an ApplicationException.
                string err = "Exception caught in LogTimerProc: " + ex.Message;
                MVLogWriter.LogEvent(err,true);
                throw new ApplicationException(err);
                
            }
        }
		
		#endregion
		
        #region loggingControls

        /// <summary>
        /// This handler takes care of all the logging activities: animation, stopping, starting, pausing and logging. 
        /// If the logging interval is manual then the pause button becomes the logger only firing when pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStartLog_Click(object sender, EventArgs e)
        {
            Button btn = sender as Button;

            DateTime currdt = DateTime.Now;
            try
            {
                // The button's own text selects the action, so it is kept at "&Start" or "&Stop".
                if (btn.Text == "&Start")
                {
                    // Per-meter changes are blocked while the log runs.
                    contextMenuStrip1.Enabled = false; //diable the context menu
                    if (DebugMode)
                    {
                        // Cancelling the file choice returns before loggingState or the timers
                        // change.
                        if (!CreateDataLogTextFile())
                        {
                            MessageBox.Show("A valid log file name is required. Please try again.", Properties.Settings.Default.CompanyModelName, MessageBoxButtons.RetryCancel);
                            return;
                        }
                    }
                    else
                    {
                        if (!CreateDataLogFile())
                        {
                            MessageBox.Show("A valid log file name is required. Please try again.", Properties.Settings.Default.CompanyModelName, MessageBoxButtons.RetryCancel);
                            return;
                        }
                    }
                    this.loggingState = eLoggingState.eLoggingStarted;
                    //Turns the animation on.
                    logAnimationTimer.Enabled = true;
                    logAnimationTimer.Start();

                    btn.Text = "&Stop";

                    // Manual mode turns the second button into a one-shot Log button.
                    if (cbInterval.Text == "Manual")
                    {
                        btnPauseLog.Enabled = true;
                        btnPauseLog.Text = "&Log";
                    }
                    else
                    {
                        btnPauseLog.Text = "&Pause";
                        btnPauseLog.Enabled = true;
                    }

                    // Interval, units and every top-level menu are disabled so settings cannot
                    // change mid-log.
                    cbInterval.Enabled = false;
                    cbIntervalUnits.Enabled = false;
                    fileToolStripMenuItem.Enabled = false;
                    editToolStripMenuItem.Enabled = false;
                    viewToolStripMenuItem.Enabled = false;
                    commToolStripMenuItem.Enabled = false;
                    helpToolStripMenuItem.Enabled = false;

                    tsStatusLogging.Text = "Logging started";

                    this.Refresh();
                    //Write the initializers
                    if (DebugMode)
                    {
                        // The text log's first row goes through logFileWriter, which is closed
                        // after the branch.
                        TextWriter tw = logFileWriter = File.AppendText(TxtLogFileName);
                        tw.Write(currdt.ToString("MM/dd/yy H:mm:ss") + "\t");

                        for (int i = 0; i < this.TotalMeters; i++)
                        {
                            if (configArray[i].settings.Enabled == false)
                            {
                                continue;
                            }
                            tw.Write(meterList[i].CurrentValue+ "\t");
                        }
                        tw.WriteLine("");
                    }
                    else
                    {
                        // HTML header: page head, file and port details, the logging rate and the
                        // seven-column header row, then a first row per enabled meter; the table
                        // stays open until Stop appends the closing tags.
                        using (HtmlTextWriter tw = new HtmlTextWriter(File.AppendText(HtmlLogFileName)))
                        {
                            tw.WriteLine("<!DOCTYPE html><html><body>");
                            tw.WriteLine("<head><title>Meter Log File - " + (DateTime.Now).Date.ToString() + " " + (DateTime.Now).TimeOfDay.ToString() + "</title></head>");
                            tw.WriteLine("<body bgcolor=#ffffff>");
                            tw.WriteLine("<center><h1><b>Meter Log File</b></h1><hr>");

                            tw.WriteLine("<table border=0><tr><td width=500><b>Name:</b> " + HtmlLogFileName + "</td>");
                            tw.WriteLine("<td width=300><b>Created:</b> " + currdt.ToString() + "</td></tr></table>");

                            tw.WriteLine("<table border=0><tr><td width=160><b>Serial Port:</b> " + TelnodorComm.getPortName().Trim() + "</td>");//telnodor speed
                            tw.WriteLine("<td width=300><b>Connection speed:</b> " + TelnodorComm.getBaudRate() + " Baud</td>");
                            if (cbInterval.Text == "Manual")
                            {
                                tw.WriteLine("<td width=300><b>Logging rate:</b> manual logging</td></tr></table><hr>");
                            }
                            else
                            {
                                // e.g. "1 update every 5 minutes".
                                tw.WriteLine("<td width=300><b>Logging rate:</b> 1 update every " + cbInterval.Text + " " + cbIntervalUnits.Text + "</td></tr></table><hr>");
                            }
                            tw.WriteLine("<table border=1><b><tr>");
                            tw.WriteLine("<td><center><b>Date & Time</b></center></td>");
                            tw.WriteLine("<td><center><b>Tag Number</b></center></td>");
                            tw.WriteLine("<td><center><b>Address</b></center></td>");
                            tw.WriteLine("<td><center><b>Display</b></center></td>"); //orignal reading
                            tw.WriteLine("<td><center><b>Units</b></center></td>");//dunits
                            tw.WriteLine("<td><center><b>Relay 1</b></center></td>");
                            tw.WriteLine("<td><center><b>Relay 2</b></center></td>");

                            for (int i = 0; i < this.TotalMeters; i++)
                            {
                                ConfigSettings cs = configArray[i];                                
                                if (cs.settings.Enabled == false)
                                {
                                    continue;
                                }                                
                                tw.WriteLine("<tr><td>" + currdt.ToString("MM/dd/yy H:mm:ss") + "</td>");
                                tw.WriteLine("<td>" + cs.settings.Tag + "</td>");
                                tw.WriteLine("<td>" + configArray[i].settings.MeterAddress + "</td>");
                                tw.WriteLine("<td>" + meterList[i].CurrentValue+ "</td>");
                                tw.WriteLine("<td>" + HttpUtility.HtmlEncode(cs.settings.DisplayUnits) + "</td>");
                                if (meterList[i].Relay1Status == "1")
                                {
                                    tw.WriteLine("<td>OFF</td>");
                                }
                                else
                                {
                                    tw.WriteLine("<td>ON</td>");
                                }
                                if (meterList[i].Relay2Status == "1")
                                {
                                    tw.WriteLine("<td>OFF</td>");
                                }
                                else
                                {
                                    tw.WriteLine("<td>ON</td>");
                                }

                            }
                            tw.Close();
                        }
                    }

                    if (DebugMode)
                    {
                        logFileWriter.Close();
                    }
                    //Start the logging timer; in Manual mode only the Log button writes rows.
                    if (cbInterval.Text != "Manual")
                    {
                        loggingTimer.Start();
                    }
                }
                else //stop logging
                {
                    // The timer is halted before the footer, so no row follows it.
                    loggingTimer.Stop();
                    this.loggingState = eLoggingState.eLoggingStopped;
                    contextMenuStrip1.Enabled = true;//enable the context meu
                    btn.Text = "&Start";
                    btnPauseLog.Enabled = false;
                    //turn the animation off
                    logAnimationTimer.Enabled = false;
                    logAnimationTimer.Stop();
                    // Stop image, index 4 of logImages.
                    tsStatusLogging.Image = logImages[4].ToBitmap();//set to the stop image

                    cbInterval.Enabled = true;
                    cbIntervalUnits.Enabled = true;
                    fileToolStripMenuItem.Enabled = true;
                    editToolStripMenuItem.Enabled = true;
                    viewToolStripMenuItem.Enabled = true;
                    commToolStripMenuItem.Enabled = true;
                    helpToolStripMenuItem.Enabled = true;

                    tsStatusLogging.Text = "Logging stopped";

                    this.Refresh();
                    if (DebugMode)
                    {
                        // Text logs need no footer; opening and closing an append writer leaves
                        // the file content as it is.
                        File.AppendText(TxtLogFileName).Close();
                    }
                    else
                    {
                        // Footer written under the same lock as the timer's rows.
                        lock (_locker)
                        {
                            using (HtmlTextWriter tw = new HtmlTextWriter(File.AppendText(HtmlLogFileName)))
                            {
                                tw.WriteLine("</table></center></table></body></html>");
                                tw.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string err = "Exception caught in btnStartLog_Click: " + ex.Message;
                MVLogWriter.LogEvent(err, true);
            }
        }

        private void btnPauseLog_Click(object sender, EventArgs e)
        {
            // Action chosen by the button's text: "&Pause" pauses, "&Log" writes one snapshot, and
            // text such as "Resume" reaches the final resume branch when the units are not
            // "Manual".
            if (btnPauseLog.Text == "&Pause")
            {
                loggingTimer.Enabled = false;
                loggingTimer.Stop();

                logAnimationTimer.Enabled = false;//turn the logging animation off.
                logAnimationTimer.Stop();
                // The next click on "Resume" restarts the timer and animation in the last branch.
                btnPauseLog.Text = "Resume";
                tsStatusLogging.Text = "Logging paused";
                this.Refresh();
                this.loggingState = eLoggingState.eLoggingPaused;
                MVLogWriter.LogEvent("Logging paused", false);
            }
            else if (btnPauseLog.Text == "&Log")
            {
                // Manual snapshot: timers are halted, then the timer's handler is called directly
                // with null args; both handlers ignore their arguments.
                loggingTimer.Enabled = false;
                loggingTimer.Stop();

                logAnimationTimer.Enabled = false;//turn the logging animation off.
                logAnimationTimer.Stop();
                InvokeFromMe p = new InvokeFromMe();
                p.RaiseMe += loggingTimer_Elapsed;
                this.loggingState = eLoggingState.eLoggingManual;
                // Calls the handler the timer uses directly for one snapshot; it runs on the UI
                // thread like the timer ticks.
                if (DebugMode)
                {
                    loggingTimerText_Elapsed(new object(), null);
                }
                else
                {
                    loggingTimer_Elapsed(new object(), null);
                }

                this.Refresh();
                MVLogWriter.LogEvent("Manual log invoked.", false);
            }
            else if (cbIntervalUnits.SelectedItem.ToString() == "Manual")
            {
                this.btnPauseLog.Text = "&Log";
                this.tsStatusLogging.Text = "Manual logging.";
            }
            else
            {
                //Resume logging
                loggingTimer.Enabled = true;
                // Resume restarts both the logging timer and the animation.
                loggingTimer.Start();

                logAnimationTimer.Enabled = true; //turn the logging animation on
                logAnimationTimer.Start();
                btnPauseLog.Text = "&Pause";
                tsStatusLogging.Text = "Logging resumed";
                this.Refresh();
                this.loggingState = eLoggingState.eLoggingResumed;
                MVLogWriter.LogEvent("Logging resumed.", false);
            }
        }
        #endregion
        #endregion

        #region UIAdjust
        /// <summary>
        /// Draw the interface for one meter.
        /// </summary>
        private void DrawOneMeterPage()
        {
            #region groupbox00
            // Single-meter layout: one large box at (12, 25) sized 280 x 135 holding a 42 pt
            // display.
            this.Size = new Size(574, 250); //resize the window the 550 accounts for the extra box
            groupBox[0] = new GroupBox();
            groupBox[0].Location = new Point(12, 25);
            groupBox[0].Size = new System.Drawing.Size(280, 135);
            // The name keeps the "groupbox" prefix plus two digits that GroupBox_Click and the
            // context menu parse.
            groupBox[0].Name = "groupbox00";
            groupBox[0].Tag = "groupbox00";
            groupBox[0].Click += new EventHandler(GroupBox_Click);
            groupBox[0].Text = "Meter #00";
            groupBox[0].Visible = true;
            groupBox[0].Enabled = true; //enable all pages for adding meters dynamically.
            groupBox[0].ContextMenuStrip = contextMenuStrip1; //show the add meter menu item            



            #region lblDisplay00

            lblDisplay[0] = new Label();
            lblDisplay[0].Location = new Point(61, 39);
            lblDisplay[0].AutoSize = true; //gets the text to fit the size of the current font.
            // If the "7 Segment" font is not installed, the Font constructor substitutes a default
            // family.
            lblDisplay[0].Font = new Font("7 Segment", 42F, FontStyle.Regular);
            lblDisplay[0].ForeColor = Color.Red;
            lblDisplay[0].Text = "----";
            lblDisplay[0].TextAlign = ContentAlignment.MiddleCenter;
            lblDisplay[0].Name = "lblDisplay00";
            groupBox[0].Controls.Add(this.lblDisplay[0]);
            #endregion

            #region lblEngUnits00
            
            lblEngUnits[0] = new Label();
            lblEngUnits[0].Location = new Point(202, 60);
            lblEngUnits[0].AutoSize = true;
            lblEngUnits[0].Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular);
            lblEngUnits[0].ForeColor = Color.Blue;
            lblEngUnits[0].Text = "";
            lblEngUnits[0].Name = "lblEngUnits00";
            lblEngUnits[0].Visible = false;
            lblEngUnits[0].BringToFront();

            groupBox[0].Controls.Add(this.lblEngUnits[0]);
            
            #endregion

            #region btnRelay100

            btnRelay1[0] = new Button();
            btnRelay1[0].Location = new System.Drawing.Point(56, 82);
            btnRelay1[0].Size = new System.Drawing.Size(72, 33);
            btnRelay1[0].Text = "Off";
            btnRelay1[0].BackColor = System.Drawing.Color.Lime;
            // Boxed int, unboxed by the relay click handlers.
            btnRelay1[0].Tag= 0;// must cast in the handler
            RelaySwitchEventArgs rse = new RelaySwitchEventArgs(); //not used
            rse.meterIndex = 0;
            btnRelay1[0].Click += new System.EventHandler(this.btnRelay1_Click);
            groupBox[0].Controls.Add(this.btnRelay1[0]);
            
            #endregion

            #region btnRelay200

            btnRelay2[0] = new Button();
            btnRelay2[0].Location = new System.Drawing.Point(150, 82);
            btnRelay2[0].Size = new System.Drawing.Size(72, 33);
            btnRelay2[0].Text = "Off";
            btnRelay2[0].BackColor = System.Drawing.Color.Lime;
            btnRelay2[0].Tag = 0;
            btnRelay2[0].Click += new System.EventHandler(this.btnRelay2_Click);
            groupBox[0].Controls.Add(this.btnRelay1[0]);
            groupBox[0].Controls.Add(this.btnRelay2[0]);

            #endregion
            
            this.Controls.Add(groupBox[0]);

            //set up the position tracking information HAS TO BE AFTER THE CONTROL IS ADDED TO THE FORM
            this.DisplayHome[0] = this.lblDisplay[0].Location;
            // Home points come from the locations set above; ShowRelays compares against them.
            this.EngUnitsHome[0] = this.lblEngUnits[0].Location;
            // "" marks the meter as having no relay reading yet.
            RelaysStatus[0] = "";

            #endregion
        }

        private void AddMeterToForm(GroupBox box, int index, string name, Point location, TabPage tabPage =null)
        {
            #region initMeterControl
            // The caller creates the box; this sets it up and stores it at index.
            groupBox[index] = box; 
            groupBox[index].Location = location;
            // Ten-meter boxes are 157 x 74 with an 18 pt display at (40, 29) and units at (96,
            // 32).
            groupBox[index].Size = new System.Drawing.Size(157, 74);
            groupBox[index].ForeColor = Color.Blue;
            groupBox[index].BackColor = System.Drawing.SystemColors.Control; //needs to match the form.
            groupBox[index].Name = name;
            groupBox[index].Click += new System.EventHandler(this.GroupBox_Click);
            groupBox[index].Text = "Meter #" + index.ToString("00");
            // Tag is "Meter #07" style text, while the parsed index comes from Name.
            groupBox[index].Tag = "Meter #" + index.ToString("00"); //used to get the groupbox key that holds the click handler.
            groupBox[index].Enabled = true; //enable all pages for adding meters dynamically.
            groupBox[index].Visible = true;
            groupBox[index].ContextMenuStrip = this.contextMenuStrip1; //show the add meter menu item            
            #endregion
            
            #region lblDisplay00
            
            lblDisplay[index] = new Label();
            lblDisplay[index].Location = new System.Drawing.Point(40, 29);
            lblDisplay[index].AutoSize = true; //gets the text to fit the size of the current font.
            lblDisplay[index].Font = new Font("7 Segment", 18F, FontStyle.Regular);
            lblDisplay[index].ForeColor = System.Drawing.Color.Red;
            lblDisplay[index].Text = "----";
            lblDisplay[index].Visible = true;
            lblDisplay[index].Name = "lblDisplay" + index.ToString("00");            
            groupBox[index].Controls.Add(this.lblDisplay[index]);

            #endregion

            #region lblEngUnits

            lblEngUnits[index] = new Label();
            lblEngUnits[index].Location = new Point(96, 32);
            lblEngUnits[index].AutoSize = true;
            lblEngUnits[index].Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular);
            lblEngUnits[index].ForeColor = Color.Blue;
            lblEngUnits[index].Text = "";
            lblEngUnits[index].Name = "lblEngUnits" + index.ToString("00");
            // Units start visible; Load then sets them from each meter's ShowDisplayUnits.
            lblEngUnits[index].Visible = lblEngUnits[index].Enabled = true;
            groupBox[index].Controls.Add(this.lblEngUnits[index]);            
            
            lblEngUnits[index].BringToFront(); //operator selections are seen - the labels fontstyle screws up everything else
            lblEngUnits[index].Invalidate(); //forcing a repaint as the windows from a tabpage ..

            #endregion

            #region btnRelay1

            btnRelay1[index] = new Button();
            btnRelay1[index].Location = new System.Drawing.Point(17, 45);
            btnRelay1[index].Size = new System.Drawing.Size(55, 23);
            btnRelay1[index].Text = "Off";
            btnRelay1[index].BackColor = System.Drawing.Color.Lime;
            btnRelay1[index].Name = "btnRelay" + 0.ToString();
            btnRelay1[index].Click += new System.EventHandler(this.btnRelay1_Click);
            // Index stored for the relay click handlers.
            btnRelay1[index].Tag = index;
            groupBox[index].Controls.Add(btnRelay1[index]);
            
            #endregion

            #region btnRelay2
            
            btnRelay2[index] = new Button();
            btnRelay2[index].Location = new System.Drawing.Point(84, 45);
            btnRelay2[index].Size = new System.Drawing.Size(55, 23);
            btnRelay2[index].Text = "Off";
            btnRelay2[index].BackColor = System.Drawing.Color.Lime;
            btnRelay2[index].Name = "btnRelay" + 1.ToString();
            btnRelay2[index].Tag = index;
            btnRelay2[index].Click += new System.EventHandler(this.btnRelay2_Click);
            groupBox[index].Controls.Add(btnRelay2[index]);
            
            #endregion

            // A null tabPage puts the box on the form (ten-meter layout); otherwise it goes on the
            // given tab page.
            if (tabPage == null)
            {
                this.Controls.Add(groupBox[index]);
            }
            else
            {
                tabPage.Controls.Add(groupBox[index]);
            }           
                //set up the position tracking information
            DisplayHome[index] = lblDisplay[index].Location;
            EngUnitsHome[index] = lblEngUnits[index].Location;            
            // "" marks the meter as having no relay reading yet.
            RelaysStatus[index] = "";
        }

        /// <summary>
        /// Draws ten meters on the form or on a tab page and positions the logging group.
        /// </summary>
        /// <param name="resize"></param>
        /// <param name="tabPageIndex"></param>
        /// <param name="YOffSet"></param>
        /// <param name="tabPage"></param>
       
        private void DrawTenMeterPage(bool resize = false,  int tabPageIndex=0, int YOffSet=0,  TabPage tabPage = null)
        {
            #region addlogger
            //adjust the size of the windows to hold the meters            

            if (resize) //resize only once
            {
                // Only the ten-meter layout resizes here; the tabbed layout sets its own size.
                this.Size = new Size(540, 415); //resize the window the 550 accounts for the extra box
            }

            // Moves the logging group and picture box into the free area of the third column; with
            // an offset of 0 the logging group sits at (352, 186).
            if (this.Controls.Contains(this.grpLogging))
            {
                this.grpLogging.Location = new System.Drawing.Point(352, 186 + YOffSet);
                this.grpLogging.Size = new System.Drawing.Size(157, 92);


                this.cbInterval.Location = new System.Drawing.Point(10, 32);
                this.cbInterval.Size = new System.Drawing.Size(67, 21);

                this.cbIntervalUnits.Location = new System.Drawing.Point(83, 32);
                this.cbIntervalUnits.Size = new System.Drawing.Size(67, 21);

                this.btnStartLog.Location = new System.Drawing.Point(13, 61);
                this.btnStartLog.Size = new System.Drawing.Size(65, 23);

                this.btnPauseLog.Location = new System.Drawing.Point(85, 61);
                this.btnPauseLog.Size = new System.Drawing.Size(65, 23);

                this.label1.Location = new System.Drawing.Point(13, 16);
            }

            if (this.Controls.Contains(this.pictureBox1))
            {
                this.pictureBox1.Location = new System.Drawing.Point(368, 286+YOffSet);
                this.pictureBox1.Size = new System.Drawing.Size(141, 48);
            }

            
            #endregion

            #region TenMeters


            // Ten slots: four rows in the columns at x 22 and 185, two in the column at 352; slot
            // 5 lands at (185, 106 + 5) = (185, 111) on the form.
            int[] x = { 22, 22, 22, 22, 185, 185, 185, 185, 352, 352}; //meter x, position
            int[] y = { 26, 106, 186, 266, 26, 106, 186, 266, 26, 106}; //meter y position

            int yAdjust = 5;
            // A nonzero offset is reduced by 20, so 45 moves every box up by 25.
            YOffSet = YOffSet == 0 ? 0 : YOffSet-20;
            for (int i = 0; i < 10; i++)
            {
                // Slot i on page p is meter p * 10 + i: page 3, slot 4 is meter 34, named
                // "groupbox34".
                this.groupBox[(tabPageIndex * 10) + i] = new System.Windows.Forms.GroupBox();                
                AddMeterToForm(groupBox[(tabPageIndex*10) +i], (tabPageIndex*10)+i, "groupbox" + ((tabPageIndex * 10) + i).ToString("00"), new Point(x[i], y[i]+yAdjust - YOffSet), tabPage);
            }
            #endregion
        }

        public void ShowRelays(int idx, bool show)
        {
            if (show) 
            {
                #region ShowRelays

                // Shown relays move the display and units up 10 px in multi-meter layouts and 20
                // px in the single one, but only from the home row, so repeated calls do not
                // stack.
                if (TotalMeters > 1)
                {
                    if (lblDisplay[idx].Location.Y == DisplayHome[idx].Y)
                    {
                        lblDisplay[idx].Location = new Point(lblDisplay[idx].Location.X, lblDisplay[idx].Location.Y - 10);
                        lblEngUnits[idx].Location = new Point(lblEngUnits[idx].Location.X, lblEngUnits[idx].Location.Y - 10);
                    }
                }
                else
                {
                    //this is a 1 meter form layout and does not have the relay labels set.
                    if (lblDisplay[0].Location.Y == DisplayHome[0].Y)
                    {
                        lblDisplay[0].Location = new Point(lblDisplay[0].Location.X, lblDisplay[0].Location.Y - 20);
                        lblEngUnits[0].Location = new Point(lblEngUnits[0].Location.X, lblEngUnits[0].Location.Y - 20);
                    }
                }
                lblDisplay[idx].Visible = true;
                btnRelay1[idx].Visible = true;
                btnRelay2[idx].Visible = true;      

            #endregion
            }
            else
            {
                #region HideRelays
                // Hiding also hides the display label; flashTimer makes it visible again when it
                // has text and communication has been started or stopped.
                lblDisplay[idx].Visible = false;
                lblDisplay[idx].Location = DisplayHome[idx];
                lblEngUnits[idx].Location = EngUnitsHome[idx];
                btnRelay1[idx].Visible = false;
                btnRelay2[idx].Visible = false;   
                #endregion
            }
        }

        #region tenPageUI

        /// <summary>
        /// Update the main window caption with the tab selection caption.
        /// </summary>
        /// <param name="text"></param>
        private void UpdateMainWindowText(string text)
        {
            this.Text = text;
        }

        private void tabControl_MouseClick(object sender, MouseEventArgs e)
        {
            var obj = sender.GetType().ToString();
            var tc = sender as TabControl;
            // Caption becomes the fixed title plus the tab text, e.g. "... - Meters 30 to 39".
            UpdateMainWindowText("MeterView 3.3" +" - " + tc.SelectedTab.Text);
        }

        private void DrawTenPageForm(int YOffset)
        {
            // The tab control sits under the menu; all its pages are added before any meter is
            // drawn on them.
            this.Size = new Size(550, 450); //Added 20 to account for the height of the tab labels.
            TabControl tabControl = new TabControl();
            tabControl.Multiline = true;
            tabControl.SizeMode = TabSizeMode.Fixed;
            tabControl.Name = "tabControl";
            tabControl.Location = new Point(0, 24);
            tabControl.Size = new Size(570, 400);
            tabControl.MouseClick += new MouseEventHandler(this.tabControl_MouseClick);
            for (int i = 0; i < 10; i++)
            {
                TabPage tp = new TabPage();
                // Page 3 is titled "Meters 30 to 39".
                tp.Text = "Meters " + (i * 10).ToString() + " to " + ((i * 10) + 9).ToString();//changes to reflect the range of meters displayed.
                tp.Name = "TabPage" + i.ToString();
                tp.Size = new Size(540, 415);
                tp.BackColor = SystemColors.Control;
                tp.ForeColor = Color.Black;
                tp.Padding = new Padding(3, 3, 3, 3);
                tabControl.TabPages.Add(tp);
            }
            this.Controls.Add(tabControl); //add all of the tab pages to the form.
            

            // cnt is the page index, so page n holds meters n * 10 to n * 10 + 9.
            int cnt = 0;
            foreach (TabPage tab in tabControl.TabPages)
            {
                DrawTenMeterPage(false, cnt++, YOffset, tab);
            }
        }
        #endregion
   
        #endregion
   
        private void modeToolStripMenuItem_MouseHover(object sender, EventArgs e)
        {
            // Sets the relay mode check marks from the visibility of the current meter's relay 1
            // button.
            int currentMeterId = GetCurrentMeterId();
            if (btnRelay1[currentMeterId].Visible)
            {
                relaysToolStripMenuItem.CheckState = CheckState.Checked;
                noRelaysToolStripMenuItem.CheckState = CheckState.Unchecked;
            }
            else
            {
                relaysToolStripMenuItem.CheckState = CheckState.Unchecked;
                noRelaysToolStripMenuItem.CheckState = CheckState.Checked;
            }
        }

		/// <summary>
		/// Save the configuration information to the proper objects.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void frmSingle_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user-initiated close asks for confirmation; No cancels the close.
            if (e.CloseReason == CloseReason.UserClosing) 
            {
                DialogResult dgr = MessageBox.Show("Are you sure you want to exit?", "MeterView 3.3", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                if (dgr == DialogResult.No || dgr == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
            }
            // Polling stops before any settings are written.
            StopComm();
                
			//Save application settings
			Properties.Settings.Default.Save();

			//Save the individual settings
			for (int i = 0; i < this.TotalMeters; i++)
			{
				// Per-meter try, so one failing meter is logged and the rest are still saved.
				try
				{
					ConfigSettings cs = configArray[i];
					// Display state is read back from the controls: visible units save "True",
					// hidden ones "False".
					cs.settings.ShowDisplayUnits = GetShowDisplayUnits(i) ? "True" : "False";
					// A hidden tag leaves the box title blank, so only a shown tag is read back.
					if (string.Equals(cs.settings.ShowTag, "True", StringComparison.CurrentCultureIgnoreCase))
					{
						cs.settings.Tag = GetTag(i);
					}
					cs.settings.ForeColor = GetLabelDisplay(i);
					cs.settings.DisplayUnits = GetEngUnits(i);
					// In the hundred-meter layout every enabled meter is saved in relay mode;
					// otherwise relay 1's visibility decides.
					if (this.TotalMeters == 100 && cs.settings.Enabled == true)
					{
						cs.settings.RelayMode = "True";
					}
					else
						cs.settings.RelayMode = GetRelayMode(i) ? "True" : "False";
					
                    cs.Save(i);
				}
				catch (Exception ex)
				{
                    string err = "Exception caught in SaveMeterSettings: " + ex.ToString();
					this.MVLogWriter.LogEvent(err, false);
				}
			}

			// Saved again after the per-meter writes.
			Properties.Settings.Default.Save();

            this.MVLogWriter.LogEvent("Program closing.", true);

		}

		/// <summary>
		/// Trap key down events and translate to menu events.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void frmSingle_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyPreview lets the form see these keys before the focused control; Ctrl+T starts
			// only while communication is stopped.
			if (e.Control == true && e.KeyCode == Keys.T && CommStarted == false)
			{
				startToolStripMenuItem_Click(new object(), new EventArgs());
			}
			else if (e.Control == true && e.KeyCode == Keys.P)
			{
				stopToolStripMenuItem_Click(new object(), new EventArgs());
			}
			else if (e.Control == true && e.KeyCode == Keys.X)
			{
				exitToolStripMenuItem_Click(new object(), new EventArgs());
			}
			else if (e.Control == true && e.KeyCode == Keys.E)
			{
				serialSettingsToolStripMenuItem_Click_1(new object(), new EventArgs());
			}
			else if (e.Control == true && e.KeyCode == Keys.R)
			{
				registerMeterViewToolStripMenuItem_Click(new object(), new EventArgs());
			}
			else if (e.Control == true && e.KeyCode == Keys.A)
			{
				aboutMeterView4ToolStripMenuItem_Click(new object(), new EventArgs());
			}
		}

        private void numberOfMetersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmSetup cfg = new frmSetup();
            if (cfg.ShowDialog(this) == DialogResult.OK)
            {
                // A restart runs the constructor again, which rebuilds the layout for the new
                // TotalMeters.
                Application.Restart();
            }
            cfg.Dispose();
        }
    }
}
