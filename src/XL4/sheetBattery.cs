/*
 * Sheet for reading and writing the RTU's battery settings. It binds a sheetBatteryProperties
 * object to a property grid and fills it from two packet handler events: status replies and
 * battery configuration replies. While the sheet is selected and the parent is online, a
 * one-second timer keeps asking for status, so supply voltage and alarm state stay current. Volts
 * and A-to-D counts are converted with a factor of 2364. The reset delay is in minutes on screen
 * but in seconds on the device and in the project file.
 */
using System;
using System.Windows.Forms;
using VellaZa.Controls;
using WorkshopPropertyGrid;

namespace Workbench.XL4
{
    public class sheetBattery : HandlerBase.CustomSheetBase
    {
        #region Members
        private const string Category = "Analogues";
        private guiXL4 _parent;
        private Comms.XL4.XL4PacketHandler _packetHandler;
        private sheetBatteryProperties _batteryProperties;
        private Timer _tmrUpdatePackets;
        private System.ComponentModel.IContainer components;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnUpdate;
        private System.Windows.Forms.Label lblTitle;
        #endregion

        #region Constructors
        public sheetBattery(guiXL4 Parent, Comms.XL4.XL4PacketHandler pktHandler)
            : base()
        {
            InitializeComponent();
            _batteryProperties = new sheetBatteryProperties();
            _parent = Parent;
            _packetHandler = pktHandler;
            // Runs after InitializeComponent, so it overrides the ControlDark set there for
            // disabled text.
            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;
            pgSettings.SelectedObject = _batteryProperties;

            _packetHandler.PacketReadStatusReply += new Comms.XL4.PacketReadStatusReplyDelegate(_packetHandler_PacketReadStatusReply);
            _packetHandler.PacketReadBatteryConfigReply += new Comms.XL4.PacketReadBatteryConfigReplyDelegate(_packetHandler_PacketReadBatteryConfigReply);
            // Created stopped; it runs only between SheetSelected and SheetDeselected, and it
            // stops itself if the link drops.
            _tmrUpdatePackets = new Timer();
            _tmrUpdatePackets.Tick += new EventHandler(_tmrUpdatePackets_Tick);
            _tmrUpdatePackets.Interval = 1000;
            _tmrUpdatePackets.Stop();
        }
        #endregion

        #region Base Overrides
        public override void SheetSelected()
        {
            // Update is enabled only while online. When offline, no requests are sent and the
            // timer is not started.
            btnUpdate.Enabled = _parent.IsOnline;
            if (_parent.IsOnline)
            {
                _packetHandler.SendReadRtuStatus();
                _packetHandler.SendReadBatteryConfig();
                _tmrUpdatePackets.Start();
            }
        }

        public override void SheetDeselected()
        {
            _tmrUpdatePackets.Stop();
        }

        public override void ConnectionTerminated()
        {
            btnUpdate.Enabled = false;
        }

        private void _tmrUpdatePackets_Tick(object sender, EventArgs e)
        {
            // Stopping here ends polling when the connection goes down without a deselect.
            if (_parent.IsOnline == false)
            {
                _tmrUpdatePackets.Stop();
                return;
            }

            _packetHandler.SendReadRtuStatus();
        }
        #endregion

        /// <summary>
        /// Only requests the configuration; the reply handler fills the grid later. Always returns
        /// 1.
        /// </summary>
        public int LoadRTUData()
        {
            _packetHandler.SendReadBatteryConfig();
            return 1;
        }

        public int SaveRTUData()
        {
            WriteBatteryConfig();
            return 1;
        }



        private void _packetHandler_PacketReadStatusReply(int clkResets, int extResets, int pwrResets, int commsFails, int adcBattery, int enableFlags, int healthFlags, int rtuAddress, int temperature, int minTemp, int maxTemp)
        {

            // Counts are divided by 2364 to give volts, so 27186 gives 11.5 V.
            _batteryProperties.SupplyVoltage = adcBattery / 2364.00;
            // True only while bit 0x02 of healthFlags is clear, so 0x01 gives true and 0x03 gives
            // false.
            _batteryProperties.AlarmState = ((healthFlags & 0x02) == 0x00);
            pgSettings.Refresh();

        }

        private void _packetHandler_PacketReadBatteryConfigReply(int lowVoltage, int lowDelay, int highVoltage, int highDelay)
        {

            _batteryProperties.LowVoltageTrip = lowVoltage / 2364.00;
            _batteryProperties.LowTripDelay = lowDelay;
            _batteryProperties.AlarmResetVoltage = highVoltage / 2364.00;
            // The device sends the reset delay in seconds. Integer division to minutes drops any
            // remainder, so 90 becomes 1.
            _batteryProperties.AlarmResetDelay = highDelay / 60;
            // Only the configuration reply calls PacketReceived; status replies just refresh the
            // grid.
            _parent.PacketReceived();
            pgSettings.Refresh();

        }

        /// <summary>
        /// Converts back to device units, truncating: 12.5 V becomes 29550 counts and a 2-minute
        /// reset delay becomes 120 seconds. The send takes its arguments as low voltage, high
        /// voltage, high delay, low delay, which is not the order the reply delivers them in.
        /// </summary>
        private void WriteBatteryConfig()
        {
            //Convert from volts to AtoD units
            ushort lowVoltage = (ushort)(_batteryProperties.LowVoltageTrip * 2364.00);
            ushort highVoltage = (ushort)(_batteryProperties.AlarmResetVoltage * 2364.00);
            ushort lowDelay = (ushort)_batteryProperties.LowTripDelay;
            ushort highDelay = (ushort)(_batteryProperties.AlarmResetDelay * 60);

            _packetHandler.SendWriteBatteryConfig(lowVoltage, highVoltage, highDelay, lowDelay);
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            WriteBatteryConfig();
            // Reading back after the write refreshes the grid with what the device now holds.
            _packetHandler.SendReadBatteryConfig();
        }


        #region Project file
        public void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "Low Voltage Trip", _batteryProperties.LowVoltageTrip.ToString());
            saveFile.IniWriteValue(Category, "Low Battery Delay", _batteryProperties.LowTripDelay.ToString());
            saveFile.IniWriteValue(Category, "Alarm Reset Voltage", _batteryProperties.AlarmResetVoltage.ToString());
            // Stored in seconds to match the device; LoadFromDisk divides by 60 again.
            saveFile.IniWriteValue(Category, "High Battery Delay", (_batteryProperties.AlarmResetDelay * 60).ToString());
        }

        public void LoadFromDisk(IniFile loadFile)
        {
            // Missing keys fall back to 11.5 V, 60 s, 12.5 V and 60 s, and the last gives a
            // 1-minute reset delay. Loading only updates the grid; nothing is sent until Update or
            // SaveRTUData.
            _batteryProperties.LowVoltageTrip = loadFile.IniReadDouble(Category, "Low Voltage Trip", 11.5);
            _batteryProperties.LowTripDelay = loadFile.IniReadInt(Category, "Low Battery Delay", 60);
            _batteryProperties.AlarmResetVoltage = loadFile.IniReadDouble(Category, "Alarm Reset Voltage", 12.5);
            _batteryProperties.AlarmResetDelay = (loadFile.IniReadInt(Category, "High Battery Delay", 60)) / 60;
            pgSettings.Refresh();
        }
        #endregion

        #region Designer code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.btnUpdate = new Workbench.Controls.FeedbackButton();
            this.lblTitle = new System.Windows.Forms.Label();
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
            this.pgSettings.NavigationKeyMode = (VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes)1;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 300);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = (VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes)16;
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpdate.Location = new System.Drawing.Point(361, 351);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(98, 24);
            this.btnUpdate.TabIndex = 3;
            this.btnUpdate.Text = "Update RTU";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(159, 16);
            this.lblTitle.TabIndex = 38;
            this.lblTitle.Text = "Battery Configuration";
            // 
            // sheetBattery
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetBattery";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
