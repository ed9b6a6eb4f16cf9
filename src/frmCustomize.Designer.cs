namespace MeterView
{
    partial class frmCustomize
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        private void InitializeComponent()
        {
            this.lblTag = new System.Windows.Forms.Label();
            this.txtTag = new System.Windows.Forms.TextBox();
            this.chkShowTag = new System.Windows.Forms.CheckBox();
            this.lblDisplayUnits = new System.Windows.Forms.Label();
            this.txtDisplayUnits = new System.Windows.Forms.TextBox();
            this.chkShowDisplayUnits = new System.Windows.Forms.CheckBox();
            this.lblForeColor = new System.Windows.Forms.Label();
            this.cbForeColor = new System.Windows.Forms.ComboBox();
            this.lblOnTag = new System.Windows.Forms.Label();
            this.lblOnColor = new System.Windows.Forms.Label();
            this.lblOffTag = new System.Windows.Forms.Label();
            this.lblOffColor = new System.Windows.Forms.Label();
            this.lblRelay1 = new System.Windows.Forms.Label();
            this.txtRelay1OnTag = new System.Windows.Forms.TextBox();
            this.cbRelay1OnColor = new System.Windows.Forms.ComboBox();
            this.txtRelay1OffTag = new System.Windows.Forms.TextBox();
            this.cbRelay1OffColor = new System.Windows.Forms.ComboBox();
            this.lblRelay2 = new System.Windows.Forms.Label();
            this.txtRelay2OnTag = new System.Windows.Forms.TextBox();
            this.cbRelay2OnColor = new System.Windows.Forms.ComboBox();
            this.txtRelay2OffTag = new System.Windows.Forms.TextBox();
            this.cbRelay2OffColor = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTag
            // 
            this.lblTag.AutoSize = true;
            this.lblTag.Location = new System.Drawing.Point(12, 15);
            this.lblTag.Name = "lblTag";
            this.lblTag.Text = "Tag:";
            // 
            // txtTag
            // 
            this.txtTag.Location = new System.Drawing.Point(110, 12);
            this.txtTag.Name = "txtTag";
            this.txtTag.Size = new System.Drawing.Size(160, 20);
            this.txtTag.TabIndex = 0;
            // 
            // chkShowTag
            // 
            this.chkShowTag.Text = "Show tag";
            this.chkShowTag.Location = new System.Drawing.Point(290, 12);
            this.chkShowTag.Name = "chkShowTag";
            this.chkShowTag.Size = new System.Drawing.Size(150, 20);
            this.chkShowTag.TabIndex = 1;
            // 
            // lblDisplayUnits
            // 
            this.lblDisplayUnits.AutoSize = true;
            this.lblDisplayUnits.Location = new System.Drawing.Point(12, 42);
            this.lblDisplayUnits.Name = "lblDisplayUnits";
            this.lblDisplayUnits.Text = "Display units:";
            // 
            // txtDisplayUnits
            // 
            this.txtDisplayUnits.Location = new System.Drawing.Point(110, 39);
            this.txtDisplayUnits.Name = "txtDisplayUnits";
            this.txtDisplayUnits.Size = new System.Drawing.Size(160, 20);
            this.txtDisplayUnits.TabIndex = 2;
            // 
            // chkShowDisplayUnits
            // 
            this.chkShowDisplayUnits.Text = "Show display units";
            this.chkShowDisplayUnits.Location = new System.Drawing.Point(290, 39);
            this.chkShowDisplayUnits.Name = "chkShowDisplayUnits";
            this.chkShowDisplayUnits.Size = new System.Drawing.Size(150, 20);
            this.chkShowDisplayUnits.TabIndex = 3;
            // 
            // lblForeColor
            // 
            this.lblForeColor.AutoSize = true;
            this.lblForeColor.Location = new System.Drawing.Point(12, 69);
            this.lblForeColor.Name = "lblForeColor";
            this.lblForeColor.Text = "Display colour:";
            // 
            // cbForeColor
            // 
            this.cbForeColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cbForeColor.Location = new System.Drawing.Point(110, 66);
            this.cbForeColor.Name = "cbForeColor";
            this.cbForeColor.Size = new System.Drawing.Size(90, 21);
            this.cbForeColor.TabIndex = 4;
            // 
            // lblOnTag
            // 
            this.lblOnTag.AutoSize = true;
            this.lblOnTag.Location = new System.Drawing.Point(110, 102);
            this.lblOnTag.Name = "lblOnTag";
            this.lblOnTag.Text = "On tag";
            // 
            // lblOnColor
            // 
            this.lblOnColor.AutoSize = true;
            this.lblOnColor.Location = new System.Drawing.Point(190, 102);
            this.lblOnColor.Name = "lblOnColor";
            this.lblOnColor.Text = "On colour";
            // 
            // lblOffTag
            // 
            this.lblOffTag.AutoSize = true;
            this.lblOffTag.Location = new System.Drawing.Point(290, 102);
            this.lblOffTag.Name = "lblOffTag";
            this.lblOffTag.Text = "Off tag";
            // 
            // lblOffColor
            // 
            this.lblOffColor.AutoSize = true;
            this.lblOffColor.Location = new System.Drawing.Point(370, 102);
            this.lblOffColor.Name = "lblOffColor";
            this.lblOffColor.Text = "Off colour";
            // 
            // lblRelay1
            // 
            this.lblRelay1.AutoSize = true;
            this.lblRelay1.Location = new System.Drawing.Point(12, 125);
            this.lblRelay1.Name = "lblRelay1";
            this.lblRelay1.Text = "Relay/alarm 1:";
            // 
            // txtRelay1OnTag
            // 
            this.txtRelay1OnTag.Location = new System.Drawing.Point(110, 122);
            this.txtRelay1OnTag.Name = "txtRelay1OnTag";
            this.txtRelay1OnTag.Size = new System.Drawing.Size(70, 20);
            this.txtRelay1OnTag.TabIndex = 5;
            // 
            // cbRelay1OnColor
            // 
            this.cbRelay1OnColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cbRelay1OnColor.Location = new System.Drawing.Point(190, 122);
            this.cbRelay1OnColor.Name = "cbRelay1OnColor";
            this.cbRelay1OnColor.Size = new System.Drawing.Size(90, 21);
            this.cbRelay1OnColor.TabIndex = 6;
            // 
            // txtRelay1OffTag
            // 
            this.txtRelay1OffTag.Location = new System.Drawing.Point(290, 122);
            this.txtRelay1OffTag.Name = "txtRelay1OffTag";
            this.txtRelay1OffTag.Size = new System.Drawing.Size(70, 20);
            this.txtRelay1OffTag.TabIndex = 7;
            // 
            // cbRelay1OffColor
            // 
            this.cbRelay1OffColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cbRelay1OffColor.Location = new System.Drawing.Point(370, 122);
            this.cbRelay1OffColor.Name = "cbRelay1OffColor";
            this.cbRelay1OffColor.Size = new System.Drawing.Size(90, 21);
            this.cbRelay1OffColor.TabIndex = 8;
            // 
            // lblRelay2
            // 
            this.lblRelay2.AutoSize = true;
            this.lblRelay2.Location = new System.Drawing.Point(12, 152);
            this.lblRelay2.Name = "lblRelay2";
            this.lblRelay2.Text = "Relay/alarm 2:";
            // 
            // txtRelay2OnTag
            // 
            this.txtRelay2OnTag.Location = new System.Drawing.Point(110, 149);
            this.txtRelay2OnTag.Name = "txtRelay2OnTag";
            this.txtRelay2OnTag.Size = new System.Drawing.Size(70, 20);
            this.txtRelay2OnTag.TabIndex = 9;
            // 
            // cbRelay2OnColor
            // 
            this.cbRelay2OnColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cbRelay2OnColor.Location = new System.Drawing.Point(190, 149);
            this.cbRelay2OnColor.Name = "cbRelay2OnColor";
            this.cbRelay2OnColor.Size = new System.Drawing.Size(90, 21);
            this.cbRelay2OnColor.TabIndex = 10;
            // 
            // txtRelay2OffTag
            // 
            this.txtRelay2OffTag.Location = new System.Drawing.Point(290, 149);
            this.txtRelay2OffTag.Name = "txtRelay2OffTag";
            this.txtRelay2OffTag.Size = new System.Drawing.Size(70, 20);
            this.txtRelay2OffTag.TabIndex = 11;
            // 
            // cbRelay2OffColor
            // 
            this.cbRelay2OffColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cbRelay2OffColor.Location = new System.Drawing.Point(370, 149);
            this.cbRelay2OffColor.Name = "cbRelay2OffColor";
            this.cbRelay2OffColor.Size = new System.Drawing.Size(90, 21);
            this.cbRelay2OffColor.TabIndex = 12;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Text = "OK";
            this.btnOK.Location = new System.Drawing.Point(304, 188);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 13;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Location = new System.Drawing.Point(385, 188);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 14;
            // 
            // frmCustomize
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(472, 223);
            this.Controls.Add(this.lblTag);
            this.Controls.Add(this.txtTag);
            this.Controls.Add(this.chkShowTag);
            this.Controls.Add(this.lblDisplayUnits);
            this.Controls.Add(this.txtDisplayUnits);
            this.Controls.Add(this.chkShowDisplayUnits);
            this.Controls.Add(this.lblForeColor);
            this.Controls.Add(this.cbForeColor);
            this.Controls.Add(this.lblOnTag);
            this.Controls.Add(this.lblOnColor);
            this.Controls.Add(this.lblOffTag);
            this.Controls.Add(this.lblOffColor);
            this.Controls.Add(this.lblRelay1);
            this.Controls.Add(this.txtRelay1OnTag);
            this.Controls.Add(this.cbRelay1OnColor);
            this.Controls.Add(this.txtRelay1OffTag);
            this.Controls.Add(this.cbRelay1OffColor);
            this.Controls.Add(this.lblRelay2);
            this.Controls.Add(this.txtRelay2OnTag);
            this.Controls.Add(this.cbRelay2OnColor);
            this.Controls.Add(this.txtRelay2OffTag);
            this.Controls.Add(this.cbRelay2OffColor);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCustomize";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Customize Meter";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblTag;
        private System.Windows.Forms.TextBox txtTag;
        private System.Windows.Forms.CheckBox chkShowTag;
        private System.Windows.Forms.Label lblDisplayUnits;
        private System.Windows.Forms.TextBox txtDisplayUnits;
        private System.Windows.Forms.CheckBox chkShowDisplayUnits;
        private System.Windows.Forms.Label lblForeColor;
        private System.Windows.Forms.ComboBox cbForeColor;
        private System.Windows.Forms.Label lblOnTag;
        private System.Windows.Forms.Label lblOnColor;
        private System.Windows.Forms.Label lblOffTag;
        private System.Windows.Forms.Label lblOffColor;
        private System.Windows.Forms.Label lblRelay1;
        private System.Windows.Forms.TextBox txtRelay1OnTag;
        private System.Windows.Forms.ComboBox cbRelay1OnColor;
        private System.Windows.Forms.TextBox txtRelay1OffTag;
        private System.Windows.Forms.ComboBox cbRelay1OffColor;
        private System.Windows.Forms.Label lblRelay2;
        private System.Windows.Forms.TextBox txtRelay2OnTag;
        private System.Windows.Forms.ComboBox cbRelay2OnColor;
        private System.Windows.Forms.TextBox txtRelay2OffTag;
        private System.Windows.Forms.ComboBox cbRelay2OffColor;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
