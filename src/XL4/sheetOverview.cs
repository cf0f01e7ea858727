/*
 * Shows the unit's firmware details, reset counters, flags and temperatures in a property grid,
 * and its clock in a label. Buttons set the clock, clear counters or restore factory defaults.
 * Each button sends a command and then a read of the value it affects, so the display updates when
 * that reply arrives through the handlers registered in the constructor. LoadRTUData starts the
 * initial reads as part of the parent's load, and LoadComplete then enables the buttons and
 * refreshes the grid. The MAC address, issue revision and clock are exposed to the parent, and the
 * firmware identity fields are written to the project file.
 */
using System;
using System.Windows.Forms;
using VellaZa.Controls;
using Comms.XL4;
using Workbench.HandlerBase;

namespace Workbench.XL4
{
    /// <summary>
    /// Overview sheet: firmware details, resets, status and health flags of the unit, its clock,
    /// and the clear and factory default commands.
    /// </summary>
    public class sheetOverview : CustomSheetBase
    {
        #region Members
        private const string Category = "Overview";
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        private SheetOverviewProperties _sheetProps;
        /// <summary>
        /// Holds DateTime.MinValue until the first clock reply arrives.
        /// </summary>
        private DateTime _rtuTime = DateTime.MinValue;

        private System.ComponentModel.IContainer components = null;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblRTUTime;
        private Workbench.Controls.FeedbackButton btnSetTime;
        private Workbench.Controls.FeedbackButton btnClearResets;
        private Workbench.Controls.FeedbackButton btnClearTemps;
        private Workbench.Controls.FeedbackButton btnFactory;
        #endregion

        #region Constructors
        public sheetOverview(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            _sheetProps = new SheetOverviewProperties();
            _parent = Parent;
            _packetHandler = pktHandler;

            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;
            pgSettings.SelectedObject = _sheetProps;

            _packetHandler.PacketReadFirmwareRevisionReply += new PacketReadFirmwareRevisionReplyDelegate(_packetHandler_PacketReadFirmwareRevisionReply);
            _packetHandler.PacketReadRTCReply += new PacketReadRTCReplyDelegate(_packetHandler_PacketReadRTCReply);
            _packetHandler.PacketReadStatusReply += new PacketReadStatusReplyDelegate(_packetHandler_PacketReadStatusReply);
            _packetHandler.PacketFactoryDefaultsReply += new PacketFactoryDefaultsReplyDelegate(_packetHandler_PacketFactoryDefaultsReply);

            // The buttons stay disabled until the sheet is selected while online or LoadComplete
            // runs.
            EnableButtons(false);
        }
        #endregion

        #region Properties
        public string MACAddress { get { return _sheetProps.MACAddress; } }

        public string IssueRev { get { return _sheetProps.IssueRev; } }

        public DateTime RTUTime { get { return _rtuTime; } }
        #endregion

        #region Base Overrides
        public override void SheetSelected()
        {
            // Re-binds the grid to this sheet's property object each time the sheet is shown.
            pgSettings.SelectedObject = _sheetProps;
            EnableButtons(_parent.IsOnline);
            if (_parent.IsOnline)
            {
                // Both replies arrive later through the handlers below. The firmware details are
                // not read again when the sheet is selected.
                _packetHandler.SendReadRtuTime();
                _packetHandler.SendReadRtuStatus();
            }
        }

        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }

        private void EnableButtons(bool enable)
        {
            btnSetTime.Enabled = enable;
            btnClearResets.Enabled = enable;
            btnClearTemps.Enabled = enable;
            btnFactory.Enabled = enable;
        }
        #endregion

        #region Load / Save
        /// <summary>
        /// Reads the firmware details, clock and status. Only the firmware details reply is
        /// counted: clock and status replies also answer the connection and other sheets' polls.
        /// </summary>
        public int LoadRTUData()
        {
            _packetHandler.SendReadFirmwareRevision();
            _packetHandler.SendReadRtuTime();
            _packetHandler.SendReadRtuStatus();
            return 1;
        }

        public void LoadComplete()
        {
            EnableButtons(true);
            pgSettings.Refresh();
        }
        #endregion

        #region Packet Handlers
        private void _packetHandler_PacketReadFirmwareRevisionReply(string modType, string serialNo, string macAddr, UInt16 optFlags, Byte curAddress, string bootRev, string issueRev, string issueNum, string issueDate)
        {
            _sheetProps.SerialNo = serialNo;
            _sheetProps.MACAddress = macAddr;
            _sheetProps.BootRev = bootRev;
            _sheetProps.IssueRev = issueRev;
            _sheetProps.IssueNum = issueNum;
            _sheetProps.IssueDate = issueDate;
            pgSettings.Refresh();
            // This is the only handler that reports back to the parent, which matches the single
            // reply that LoadRTUData counts.
            _parent.PacketReceived();
        }

        private void _packetHandler_PacketReadRTCReply(DateTime rtuTime)
        {
            _rtuTime = rtuTime;
            // Shown day first with a 24-hour clock to the second.
            lblRTUTime.Text = "RTU Time: " + rtuTime.ToString("dd/MM/yyyy HH:mm:ss");
        }

        private void _packetHandler_PacketReadStatusReply(int clkResets, int extResets, int pwrResets, int commsFails, int adcBattery, int enableFlags, int healthFlags, int rtuAddress, int temperature, int minTemp, int maxTemp)
        {
            // Replaces the grid's status values with the latest reply, whichever sheet or command
            // asked for it.
            _sheetProps.ClockResets = clkResets;
            _sheetProps.ExternalResets = extResets;
            _sheetProps.PowerResets = pwrResets;
            _sheetProps.EnabledFlags = enableFlags;
            _sheetProps.HealthFlags = healthFlags;
            _sheetProps.Temperature = temperature;
            _sheetProps.MinTemperature = minTemp;
            _sheetProps.MaxTemperature = maxTemp;
            pgSettings.Refresh();
        }

        private void _packetHandler_PacketFactoryDefaultsReply()
        {
            // Every setting has changed, so everything is read again.
            _parent.ReloadRTUData();
        }
        #endregion

        #region Buttons
        private void btnSetTime_Click(object sender, EventArgs e)
        {
            // The PC's local time is written, then read back, so the label shows the unit's clock
            // after the write.
            _packetHandler.SendWriteRtuTime(DateTime.Now);
            _packetHandler.SendReadRtuTime();
        }

        private void btnClearResets_Click(object sender, EventArgs e)
        {
            _packetHandler.SendClearResetCounters();
            // Reading the status straight after the clear makes the grid show the cleared counters
            // once the reply arrives.
            _packetHandler.SendReadRtuStatus();
        }

        private void btnClearTemps_Click(object sender, EventArgs e)
        {
            _packetHandler.SendClearTemperatureStats();
            // As with the reset counters, the status read afterwards brings the cleared minimum
            // and maximum temperatures into the grid.
            _packetHandler.SendReadRtuStatus();
        }

        private void btnFactory_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Confirming this will erase all of your XL4 settings.", "Are you sure?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // Sent only after the user answers Yes. The unit's reply then triggers the full
                // reload in _packetHandler_PacketFactoryDefaultsReply.
                _packetHandler.SendFactoryDefaults();
            }
        }
        #endregion

        #region Project file
        public void SaveToDisk(IniFile saveFile)
        {
            // Only the firmware identity strings are saved, and nothing in this sheet reads them
            // back from the file.
            saveFile.IniWriteValue(Category, "Serial Number", _sheetProps.SerialNo);
            saveFile.IniWriteValue(Category, "Issue Revision", _sheetProps.IssueRev);
            saveFile.IniWriteValue(Category, "Issue Number", _sheetProps.IssueNum);
            saveFile.IniWriteValue(Category, "Issue Date", _sheetProps.IssueDate);
            saveFile.IniWriteValue(Category, "MAC Address", _sheetProps.MACAddress);
        }
        #endregion

        #region Designer code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblRTUTime = new System.Windows.Forms.Label();
            this.btnSetTime = new Workbench.Controls.FeedbackButton();
            this.btnClearResets = new Workbench.Controls.FeedbackButton();
            this.btnClearTemps = new Workbench.Controls.FeedbackButton();
            this.btnFactory = new Workbench.Controls.FeedbackButton();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pgSettings.CommentsHeight = 65;
            this.pgSettings.CommentsVisibility = true;
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlDark;
            this.pgSettings.DisableModeGrayedOut = false;
            this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Location = new System.Drawing.Point(0, 32);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 300);
            this.pgSettings.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(120, 16);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "RTU Overview";
            // 
            // lblRTUTime
            // 
            this.lblRTUTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblRTUTime.AutoSize = true;
            this.lblRTUTime.Location = new System.Drawing.Point(4, 340);
            this.lblRTUTime.Name = "lblRTUTime";
            this.lblRTUTime.Size = new System.Drawing.Size(60, 13);
            this.lblRTUTime.TabIndex = 2;
            this.lblRTUTime.Text = "RTU Time: N/A";
            // 
            // btnSetTime
            // 
            this.btnSetTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSetTime.Location = new System.Drawing.Point(7, 362);
            this.btnSetTime.Name = "btnSetTime";
            this.btnSetTime.Size = new System.Drawing.Size(105, 24);
            this.btnSetTime.TabIndex = 3;
            this.btnSetTime.Text = "Set RTU Time";
            this.btnSetTime.UseVisualStyleBackColor = true;
            this.btnSetTime.Click += new System.EventHandler(this.btnSetTime_Click);
            // 
            // btnClearResets
            // 
            this.btnClearResets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClearResets.Location = new System.Drawing.Point(118, 362);
            this.btnClearResets.Name = "btnClearResets";
            this.btnClearResets.Size = new System.Drawing.Size(105, 24);
            this.btnClearResets.TabIndex = 4;
            this.btnClearResets.Text = "Clear Resets";
            this.btnClearResets.UseVisualStyleBackColor = true;
            this.btnClearResets.Click += new System.EventHandler(this.btnClearResets_Click);
            // 
            // btnClearTemps
            // 
            this.btnClearTemps.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClearTemps.Location = new System.Drawing.Point(229, 362);
            this.btnClearTemps.Name = "btnClearTemps";
            this.btnClearTemps.Size = new System.Drawing.Size(120, 24);
            this.btnClearTemps.TabIndex = 5;
            this.btnClearTemps.Text = "Clear Temperatures";
            this.btnClearTemps.UseVisualStyleBackColor = true;
            this.btnClearTemps.Click += new System.EventHandler(this.btnClearTemps_Click);
            // 
            // btnFactory
            // 
            this.btnFactory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFactory.Location = new System.Drawing.Point(355, 362);
            this.btnFactory.Name = "btnFactory";
            this.btnFactory.Size = new System.Drawing.Size(110, 24);
            this.btnFactory.TabIndex = 6;
            this.btnFactory.Text = "Factory Default";
            this.btnFactory.UseVisualStyleBackColor = true;
            this.btnFactory.Click += new System.EventHandler(this.btnFactory_Click);
            // 
            // sheetOverview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnFactory);
            this.Controls.Add(this.btnClearTemps);
            this.Controls.Add(this.btnClearResets);
            this.Controls.Add(this.btnSetTime);
            this.Controls.Add(this.lblRTUTime);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetOverview";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
