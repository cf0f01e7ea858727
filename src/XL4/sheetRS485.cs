/*
 * Shows the RS485 port settings in a property grid bound to one sheetRS485Properties object that
 * the sheet holds for its whole life. Selecting the sheet pulls baud rate, timeout and retries
 * from the parent as bytes and shows them; the Update button sends them back as bytes. Both
 * buttons are enabled only while the parent is online and are disabled when the connection ends.
 * The settings are also saved to and loaded from the "IPB" section of an ini file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Workbench.HandlerBase;

namespace Workbench.XL4
{
    using Comms.XL4;
    using VellaZa.Controls;

    public class sheetRS485 : CustomSheetBase
    {
        guiXL4 _parent;
        const string Category = "IPB";
        sheetRS485Properties _rs485Properties;

        private System.ComponentModel.IContainer components;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnUpdate;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblInstruction;
        private System.Windows.Forms.Button btnDiagnostics;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            { components.Dispose(); }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            btnUpdate = new Workbench.Controls.FeedbackButton();
            lblTitle = new System.Windows.Forms.Label();
            lblInstruction = new System.Windows.Forms.Label();
            btnDiagnostics = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(pgSettings)).BeginInit();
            SuspendLayout();
            // 
            // pgSettings
            // 
            pgSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pgSettings.BorderStyle = BorderStyle.None;
            pgSettings.CommentsHeight = 65;
            pgSettings.CommentsVisibility = true;
            pgSettings.DisabledForeColor = SystemColors.ControlDark;
            pgSettings.DisableModeGrayedOut = false;
            pgSettings.GridColor = SystemColors.Control;
            pgSettings.Location = new Point(0, 71);
            pgSettings.Name = "pgSettings";
            pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.NavigateOnRight;
            pgSettings.SelectedNotFocusedBackColor = SystemColors.Control;
            pgSettings.Size = new Size(471, 261);
            pgSettings.TabIndex = 0;
            pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.Navigate;
            // 
            // btnUpdate
            // 
            btnUpdate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnUpdate.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            btnUpdate.Location = new Point(361, 351);
            btnUpdate.Name = "btnUpdate";
            btnUpdate.Size = new Size(98, 24);
            btnUpdate.TabIndex = 3;
            btnUpdate.Text = "Update RTU";
            btnUpdate.UseVisualStyleBackColor = true;
            btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            // 
            // lblTitle
            // 
            lblTitle.AutoSize = true;
            lblTitle.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblTitle.Location = new Point(4, 8);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(167, 16);
            lblTitle.TabIndex = 38;
            lblTitle.Text = "RS485 Port Configuration";
            // 
            // lblInstruction
            // 
            lblInstruction.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblInstruction.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            lblInstruction.Location = new Point(4, 34);
            lblInstruction.Name = "lblInstruction";
            lblInstruction.Size = new Size(464, 34);
            lblInstruction.TabIndex = 39;
            lblInstruction.Text = "Click on Input / Output to specify devices connected to the RS485 bus.";
            // 
            // btnDiagnostics
            // 
            btnDiagnostics.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnDiagnostics.Location = new Point(257, 351);
            btnDiagnostics.Name = "btnDiagnostics";
            btnDiagnostics.Size = new Size(98, 24);
            btnDiagnostics.TabIndex = 40;
            btnDiagnostics.Text = "Diagnostics";
            btnDiagnostics.UseVisualStyleBackColor = true;
            btnDiagnostics.Click += new EventHandler(this.btnDiagnostics_Click);
            // 
            // sheetRS485
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(btnDiagnostics);
            Controls.Add(lblInstruction);
            Controls.Add(lblTitle);
            Controls.Add(btnUpdate);
            Controls.Add(pgSettings);
            Name = "sheetRS485";
            Size = new Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(pgSettings)).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        public sheetRS485(guiXL4 Parent)
        {
            // Must run first, because pgSettings is created there and is used on the line that
            // binds it.
            this.InitializeComponent();
            _rs485Properties = new sheetRS485Properties();
            _parent = Parent;
            pgSettings.SelectedObject = _rs485Properties;
        }


        public override void SheetSelected()
        {
            byte baudRate, timeout, numRetries;
            _parent.GetRS485PortSettings(out baudRate, out timeout, out numRetries);

            // The byte is cast straight to the enum, so a value with no matching member is still
            // stored and shown.
            _rs485Properties.BaudRate = (XL4PacketHandler.RS485BaudRates)baudRate;
            _rs485Properties.Timeout = timeout;
            _rs485Properties.NumRetries = numRetries;
            pgSettings.Refresh();
            btnUpdate.Enabled = _parent.IsOnline;
            btnDiagnostics.Enabled = _parent.IsOnline;

        }

        public override void ConnectionTerminated()
        {
            btnUpdate.Enabled = false;
            btnDiagnostics.Enabled = false;
        }

        #region New Serial Port Sheet Button Handlers
        public int SaveRTUData()
        {
            // Each value is cast to byte; with C#'s default unchecked arithmetic, a timeout of 300
            // would be sent as 44.
            _parent.SetRS485PortSettings((byte)_rs485Properties.BaudRate, (byte)_rs485Properties.Timeout, (byte)_rs485Properties.NumRetries);
            // No failure is reported, so callers always get 0.
            return 0;		// Everything OK
        }

        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            SaveRTUData();
        }
        #endregion

        #region Save / Load from Disk
        public void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteEnum(Category, "Baud Rate", _rs485Properties.BaudRate);
            // The key records the unit, 100 ms, so the default of 10 used in LoadFromDisk means
            // one second.
            saveFile.IniWriteValue(Category, "Timeout (x100ms)", _rs485Properties.Timeout.ToString());
            saveFile.IniWriteValue(Category, "Retries", _rs485Properties.NumRetries.ToString());
        }

        public void LoadFromDisk(IniFile loadFile)
        {
            // Missing keys fall back to 9600 baud, timeout 10 and 3 retries.
            _rs485Properties.BaudRate = loadFile.IniReadEnum<XL4PacketHandler.RS485BaudRates>(Category, "Baud Rate", XL4PacketHandler.RS485BaudRates.Baud9600);
            _rs485Properties.Timeout = loadFile.IniReadInt(Category, "Timeout (x100ms)", 10);
            _rs485Properties.NumRetries = loadFile.IniReadInt(Category, "Retries", 3);
            // Refreshes so the grid shows the loaded values; nothing is sent to the RTU until
            // Update is clicked.
            pgSettings.Refresh();
        }
        #endregion

        private void btnDiagnostics_Click(object sender, EventArgs e)
        {
            _parent.ShowDiagnostics(frmDiagnostics.PacketDiagnostics.RS485);
        }
    }
}
