namespace MeterView
{
    partial class frmSingle
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem numberOfMetersToolStripMenuItem;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        protected void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSingle));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.enabledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.modeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noRelaysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.relaysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.customizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.grpLogging = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnPauseLog = new System.Windows.Forms.Button();
            this.btnStartLog = new System.Windows.Forms.Button();
            this.cbIntervalUnits = new System.Windows.Forms.ComboBox();
            this.cbInterval = new System.Windows.Forms.ComboBox();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serialSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.numberOfMetersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eventLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showRelayAlertsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registerMeterViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutMeterView4ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsStatusComPort = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsStatusAddr = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsStatusUpdateRate = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsStatusLogging = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsStatusClock = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsStatusCal = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.dialogTimer = new System.Windows.Forms.Timer(this.components);
            this.saveLogFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.globalConfigSettingsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.appConfigBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.configSettingsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.contextMenuStrip1.SuspendLayout();
            this.grpLogging.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.globalConfigSettingsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.appConfigBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.configSettingsBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.enabledToolStripMenuItem,
            this.changeAddressToolStripMenuItem,
            this.modeToolStripMenuItem,
            this.configureToolStripMenuItem,
            this.customizeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(161, 114);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // enabledToolStripMenuItem
            // 
            this.enabledToolStripMenuItem.Name = "enabledToolStripMenuItem";
            this.enabledToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.enabledToolStripMenuItem.Text = "Enabled";
            this.enabledToolStripMenuItem.Click += new System.EventHandler(this.enabledToolStripMenuItem_Click);
            // 
            // changeAddressToolStripMenuItem
            // 
            this.changeAddressToolStripMenuItem.Name = "changeAddressToolStripMenuItem";
            this.changeAddressToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.changeAddressToolStripMenuItem.Text = "Change Address";
            this.changeAddressToolStripMenuItem.Click += new System.EventHandler(this.changeAddressToolStripMenuItem_Click);
            // 
            // modeToolStripMenuItem
            // 
            this.modeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.noRelaysToolStripMenuItem,
            this.relaysToolStripMenuItem});
            this.modeToolStripMenuItem.Name = "modeToolStripMenuItem";
            this.modeToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.modeToolStripMenuItem.Text = "Show Relays";
            this.modeToolStripMenuItem.MouseHover += new System.EventHandler(this.modeToolStripMenuItem_MouseHover);
            // 
            // noRelaysToolStripMenuItem
            // 
            this.noRelaysToolStripMenuItem.Name = "noRelaysToolStripMenuItem";
            this.noRelaysToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.noRelaysToolStripMenuItem.Text = "No Relays";
            this.noRelaysToolStripMenuItem.Click += new System.EventHandler(this.noRelaysToolStripMenuItem_Click);
            // 
            // relaysToolStripMenuItem
            // 
            this.relaysToolStripMenuItem.Name = "relaysToolStripMenuItem";
            this.relaysToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.relaysToolStripMenuItem.Text = "Relays";
            this.relaysToolStripMenuItem.Click += new System.EventHandler(this.relaysToolStripMenuItem_Click);
            // 
            // configureToolStripMenuItem
            // 
            this.configureToolStripMenuItem.Name = "configureToolStripMenuItem";
            this.configureToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.configureToolStripMenuItem.Text = "Configure";
            this.configureToolStripMenuItem.Click += new System.EventHandler(this.configureToolStripMenuItem_Click);
            // 
            // customizeToolStripMenuItem
            // 
            this.customizeToolStripMenuItem.Name = "customizeToolStripMenuItem";
            this.customizeToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.customizeToolStripMenuItem.Text = "Customize";
            this.customizeToolStripMenuItem.Click += new System.EventHandler(this.customizeToolStripMenuItem_Click);
            // 
            // grpLogging
            // 
            this.grpLogging.Controls.Add(this.label1);
            this.grpLogging.Controls.Add(this.btnPauseLog);
            this.grpLogging.Controls.Add(this.btnStartLog);
            this.grpLogging.Controls.Add(this.cbIntervalUnits);
            this.grpLogging.Controls.Add(this.cbInterval);
            this.grpLogging.Location = new System.Drawing.Point(313, 27);
            this.grpLogging.Name = "grpLogging";
            this.grpLogging.Size = new System.Drawing.Size(221, 92);
            this.grpLogging.TabIndex = 12;
            this.grpLogging.TabStop = false;
            this.grpLogging.Text = "Logging Settings";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(24, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Interval:";
            // 
            // btnPauseLog
            // 
            this.btnPauseLog.Enabled = false;
            this.btnPauseLog.Location = new System.Drawing.Point(121, 61);
            this.btnPauseLog.Name = "btnPauseLog";
            this.btnPauseLog.Size = new System.Drawing.Size(75, 23);
            this.btnPauseLog.TabIndex = 9;
            this.btnPauseLog.Text = "&Pause";
            this.btnPauseLog.UseVisualStyleBackColor = true;
            this.btnPauseLog.Click += new System.EventHandler(this.btnPauseLog_Click);
            // 
            // btnStartLog
            // 
            this.btnStartLog.Enabled = false;
            this.btnStartLog.Location = new System.Drawing.Point(27, 61);
            this.btnStartLog.Name = "btnStartLog";
            this.btnStartLog.Size = new System.Drawing.Size(75, 23);
            this.btnStartLog.TabIndex = 8;
            this.btnStartLog.Text = "&Start";
            this.btnStartLog.UseVisualStyleBackColor = true;
            this.btnStartLog.Click += new System.EventHandler(this.btnStartLog_Click);
            // 
            // cbIntervalUnits
            // 
            this.cbIntervalUnits.FormattingEnabled = true;
            this.cbIntervalUnits.Location = new System.Drawing.Point(120, 32);
            this.cbIntervalUnits.Name = "cbIntervalUnits";
            this.cbIntervalUnits.Size = new System.Drawing.Size(76, 21);
            this.cbIntervalUnits.TabIndex = 7;
            this.cbIntervalUnits.Text = "seconds";
            this.cbIntervalUnits.SelectedIndexChanged += new System.EventHandler(this.cbIntervalUnits_SelectedIndexChanged);
            // 
            // cbInterval
            // 
            this.cbInterval.FormattingEnabled = true;
            this.cbInterval.Location = new System.Drawing.Point(28, 32);
            this.cbInterval.Name = "cbInterval";
            this.cbInterval.Size = new System.Drawing.Size(76, 21);
            this.cbInterval.TabIndex = 6;
            this.cbInterval.Text = "2";
            this.cbInterval.SelectedIndexChanged += new System.EventHandler(this.cbInterval_SelectedIndexChanged);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.commToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(587, 24);
            this.menuStrip1.TabIndex = 14;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("exitToolStripMenuItem.Image")));
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+X";
            this.exitToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.serialSettingsToolStripMenuItem,
            this.numberOfMetersToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "&Edit";
            // 
            // serialSettingsToolStripMenuItem
            // 
            this.serialSettingsToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("serialSettingsToolStripMenuItem.Image")));
            this.serialSettingsToolStripMenuItem.Name = "serialSettingsToolStripMenuItem";
            this.serialSettingsToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+E";
            this.serialSettingsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.serialSettingsToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.serialSettingsToolStripMenuItem.Text = "Serial Settings";
            this.serialSettingsToolStripMenuItem.Click += new System.EventHandler(this.serialSettingsToolStripMenuItem_Click_1);
            // 
            // numberOfMetersToolStripMenuItem
            // 
            this.numberOfMetersToolStripMenuItem.Name = "numberOfMetersToolStripMenuItem";
            this.numberOfMetersToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.numberOfMetersToolStripMenuItem.Text = "Number of Meters";
            this.numberOfMetersToolStripMenuItem.Click += new System.EventHandler(this.numberOfMetersToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.eventLogToolStripMenuItem,
            this.showRelayAlertsToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // eventLogToolStripMenuItem
            // 
            this.eventLogToolStripMenuItem.Name = "eventLogToolStripMenuItem";
            this.eventLogToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+L";
            this.eventLogToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
            this.eventLogToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            this.eventLogToolStripMenuItem.Text = "Event Log";
            this.eventLogToolStripMenuItem.Click += new System.EventHandler(this.eventLogToolStripMenuItem_Click);
            // 
            // showRelayAlertsToolStripMenuItem
            // 
            this.showRelayAlertsToolStripMenuItem.Name = "showRelayAlertsToolStripMenuItem";
            this.showRelayAlertsToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            this.showRelayAlertsToolStripMenuItem.Text = "Show Relay Alerts";
            this.showRelayAlertsToolStripMenuItem.Click += new System.EventHandler(this.showRelayAltertsToolStripMenuItem_Click);
            // 
            // commToolStripMenuItem
            // 
            this.commToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stopToolStripMenuItem,
            this.startToolStripMenuItem});
            this.commToolStripMenuItem.Name = "commToolStripMenuItem";
            this.commToolStripMenuItem.ShowShortcutKeys = false;
            this.commToolStripMenuItem.Size = new System.Drawing.Size(56, 20);
            this.commToolStripMenuItem.Text = "&Comm";
            // 
            // stopToolStripMenuItem
            // 
            this.stopToolStripMenuItem.CheckOnClick = true;
            this.stopToolStripMenuItem.Enabled = false;
            this.stopToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("stopToolStripMenuItem.Image")));
            this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            this.stopToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+P";
            this.stopToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.stopToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.stopToolStripMenuItem.Text = "Stop";
            this.stopToolStripMenuItem.Click += new System.EventHandler(this.stopToolStripMenuItem_Click);
            // 
            // startToolStripMenuItem
            // 
            this.startToolStripMenuItem.CheckOnClick = true;
            this.startToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("startToolStripMenuItem.Image")));
            this.startToolStripMenuItem.Name = "startToolStripMenuItem";
            this.startToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+T";
            this.startToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.startToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.startToolStripMenuItem.Text = "Start";
            this.startToolStripMenuItem.Click += new System.EventHandler(this.startToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.registerMeterViewToolStripMenuItem,
            this.aboutMeterView4ToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // registerMeterViewToolStripMenuItem
            // 
            this.registerMeterViewToolStripMenuItem.Name = "registerMeterViewToolStripMenuItem";
            this.registerMeterViewToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+R";
            this.registerMeterViewToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.registerMeterViewToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
            this.registerMeterViewToolStripMenuItem.Text = "Online Resources";
            this.registerMeterViewToolStripMenuItem.Click += new System.EventHandler(this.registerMeterViewToolStripMenuItem_Click);
            // 
            // aboutMeterView4ToolStripMenuItem
            // 
            this.aboutMeterView4ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("aboutMeterView4ToolStripMenuItem.Image")));
            this.aboutMeterView4ToolStripMenuItem.Name = "aboutMeterView4ToolStripMenuItem";
            this.aboutMeterView4ToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+A";
            this.aboutMeterView4ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.aboutMeterView4ToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
            this.aboutMeterView4ToolStripMenuItem.Text = "AboutMeterView 3.3";
            this.aboutMeterView4ToolStripMenuItem.Click += new System.EventHandler(this.aboutMeterView4ToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsStatusComPort,
            this.tsStatusAddr,
            this.tsStatusUpdateRate,
            this.tsStatusLogging,
            this.tsStatusClock,
            this.tsStatusCal});
            this.statusStrip1.Location = new System.Drawing.Point(0, 215);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(587, 25);
            this.statusStrip1.TabIndex = 15;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsStatusComPort
            // 
            this.tsStatusComPort.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.tsStatusComPort.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.tsStatusComPort.Image = ((System.Drawing.Image)(resources.GetObject("tsStatusComPort.Image")));
            this.tsStatusComPort.Name = "tsStatusComPort";
            this.tsStatusComPort.Size = new System.Drawing.Size(61, 20);
            this.tsStatusComPort.Text = "COM1";
            this.tsStatusComPort.ToolTipText = "Serial port in use";
            // 
            // tsStatusAddr
            // 
            this.tsStatusAddr.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.tsStatusAddr.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.tsStatusAddr.Image = ((System.Drawing.Image)(resources.GetObject("tsStatusAddr.Image")));
            this.tsStatusAddr.Name = "tsStatusAddr";
            this.tsStatusAddr.Size = new System.Drawing.Size(39, 20);
            this.tsStatusAddr.Text = "00";
            this.tsStatusAddr.ToolTipText = "Address being scanned";
            // 
            // tsStatusUpdateRate
            // 
            this.tsStatusUpdateRate.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.tsStatusUpdateRate.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.tsStatusUpdateRate.Image = ((System.Drawing.Image)(resources.GetObject("tsStatusUpdateRate.Image")));
            this.tsStatusUpdateRate.Name = "tsStatusUpdateRate";
            this.tsStatusUpdateRate.Size = new System.Drawing.Size(134, 20);
            this.tsStatusUpdateRate.Text = "Update rate: < 1 sec ";
            this.tsStatusUpdateRate.ToolTipText = "Approximate update rate (seconds)";
            // 
            // tsStatusLogging
            // 
            this.tsStatusLogging.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.tsStatusLogging.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.tsStatusLogging.Image = ((System.Drawing.Image)(resources.GetObject("tsStatusLogging.Image")));
            this.tsStatusLogging.Name = "tsStatusLogging";
            this.tsStatusLogging.Size = new System.Drawing.Size(108, 20);
            this.tsStatusLogging.Text = "Logging state\t   ";
            this.tsStatusLogging.ToolTipText = "Logging status";
            // 
            // tsStatusClock
            // 
            this.tsStatusClock.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.tsStatusClock.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.tsStatusClock.Image = ((System.Drawing.Image)(resources.GetObject("tsStatusClock.Image")));
            this.tsStatusClock.Name = "tsStatusClock";
            this.tsStatusClock.Size = new System.Drawing.Size(100, 20);
            this.tsStatusClock.Text = "system time   ";
            this.tsStatusClock.ToolTipText = "Current system time";
            // 
            // tsStatusCal
            // 
            this.tsStatusCal.Image = global::MeterView.Properties.Resources.calendar;
            this.tsStatusCal.Name = "tsStatusCal";
            this.tsStatusCal.Size = new System.Drawing.Size(47, 20);
            this.tsStatusCal.Text = "Date";
            // 
            // dialogTimer
            // 
            this.dialogTimer.Tick += new System.EventHandler(this.dialogTimer_Tick);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.pictureBox1.BackgroundImage = global::MeterView.Properties.Resources.IMAGE_FILE1;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(313, 125);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(221, 54);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 13;
            this.pictureBox1.TabStop = false;
            // 
            // frmSingle
            // 
            this.AcceptButton = this.btnStartLog;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(587, 240);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.grpLogging);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "frmSingle";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = global::MeterView.Properties.Settings.Default.CompanyProgramName;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSingle_FormClosing);
            this.Load += new System.EventHandler(this.frmSingle_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmSingle_KeyDown);
            this.contextMenuStrip1.ResumeLayout(false);
            this.grpLogging.ResumeLayout(false);
            this.grpLogging.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.globalConfigSettingsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.appConfigBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.configSettingsBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
