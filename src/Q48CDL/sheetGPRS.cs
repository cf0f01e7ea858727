/*
 * Shows a GPRS configuration in a property grid and moves it between the grid's backing object,
 * the device and an INI file. LoadRTUData sends a read request, and the packet handler's read
 * reply fills the properties and reports to the parent form through PacketReceived. A write reply
 * also reports through PacketReceived. SaveRTUData, reached from the Update button only while the
 * parent is online, sends every property in one write packet. SaveToDisk and LoadFromDisk store
 * the same nine fields under one INI section.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using VellaZa.Controls;
using Comms.Q48CDL;

namespace Workbench.Q48CDL
{
    public class sheetGPRS : Workbench.HandlerBase.CustomSheetBase
    {
        /// <summary>
        /// INI section name shared by SaveToDisk and LoadFromDisk, so both read and write the same
        /// keys.
        /// </summary>
        const string Category = "GPRS";

        #region private fields

        private guiQ48CDL _parent;
        Comms.Q48CDL.Q48CDLPacketHandler _packetHandler;

        /// <summary>
        /// Backing object shown in pgSettings; both the device read reply and the INI loader write
        /// into it, so the grid shows whichever ran last.
        /// </summary>
        private sheetGPRSProperties _gprsProperties;

        #endregion

        #region Windows Forms Designer Generated Code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnUpdate;
        private System.Windows.Forms.Label lblTitle;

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
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.Mode2;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 300);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = ((VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes)((((VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.AfterCategoryName 
            | VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.AfterPropertyName) 
            | VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.AfterEnumeration) 
            | VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.AfterState)));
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
            this.lblTitle.Size = new System.Drawing.Size(135, 16);
            this.lblTitle.TabIndex = 38;
            this.lblTitle.Text = "GPRS Configuration";
            // 
            // sheetGPRS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetGPRS";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region constructors

        public sheetGPRS(guiQ48CDL Parent, Comms.Q48CDL.Q48CDLPacketHandler pktHandler)
        {
            InitializeComponent();
            _gprsProperties = new sheetGPRSProperties();


            _parent = Parent;
            _packetHandler = pktHandler;

            // Binding happens before any data arrives, so the grid first shows the properties
            // object's own initial values.
            this.pgSettings.SelectedObject = this._gprsProperties;

            // Read and write replies reach this sheet only through these two subscriptions.
            _packetHandler.PacketReadGPRSConfigReply += new Comms.Q48CDL.PacketReadGPRSConfigReplyDelegate(_packetHandler_PacketReadGPRSConfigReply);
            _packetHandler.PacketWriteGPRSConfigReply += new Comms.Q48CDL.PacketWriteGPRSConfigReplyDelegate(_packetHandler_PacketWriteGPRSConfigReply);
        }

        #endregion constructors

        #region methods

        public override void SheetSelected()
        {
            // The Update button's enabled state follows the connection only at the moment the
            // sheet is shown.
            btnUpdate.Enabled = _parent.IsOnline;
        }

        public override void SheetDeselected()
        {
        }


        //Q48CDL
        public int LoadRTUData()
        {
            _packetHandler.SendReadGPRSConfig();

            return 1;
        }

        public int SaveRTUData()
        {
            // Narrowing casts happen here: connection time becomes whole seconds, so 90.7 s is
            // sent as 90, and DeviceId keeps only its low 8 bits in an unchecked context, so 300
            // becomes 44.
            _packetHandler.SendWriteGPRSConfig(_gprsProperties.RemoteIP, (ushort)_gprsProperties.RemotePort,
                _gprsProperties.PDPAddress, _gprsProperties.PDPUserName, _gprsProperties.PDPPassword,
                _gprsProperties.PDPEnabled ? (byte)0x01 : (byte)0x00,       // meaning of '1' value unknown
                (uint)_gprsProperties.ConnectionTime.TotalSeconds, (byte)_gprsProperties.DeviceId, _gprsProperties.ConnectionEnabled);

            // One write packet, so one acknowledgement is expected.
            return 1;
        }

        void _packetHandler_PacketWriteGPRSConfigReply()
        {
            // The write reply carries no data, so it only counts toward the acknowledgements.
            _parent.PacketReceived();
        }

        void _packetHandler_PacketReadGPRSConfigReply(string remoteIP, ushort remotePort, string pdpAddress, string pdpUsername, 
            string pdpPassword, byte pdpAuthMode, uint connectTime, byte deviceNumber, bool logonEnabled)
        {
            _gprsProperties.RemoteIP = remoteIP;
            _gprsProperties.RemotePort = remotePort;
            _gprsProperties.PDPAddress = pdpAddress;
            _gprsProperties.PDPUserName = pdpUsername;
            _gprsProperties.PDPPassword = pdpPassword;
            // Any nonzero auth mode byte shows as enabled, so a device value of 2 reads as true
            // and is written back as 1 by SaveRTUData.
            _gprsProperties.PDPEnabled = (pdpAuthMode != 0x00);
            _gprsProperties.ConnectionTime = TimeSpan.FromSeconds(connectTime);
            _gprsProperties.DeviceId = deviceNumber;
            _gprsProperties.ConnectionEnabled = logonEnabled;


            // Called last, after every field has been copied into the properties object.
            _parent.PacketReceived();
        }
        #endregion methods

        #region actions
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            // Online state is checked again at click time, because the button's enabled state is
            // refreshed only when the sheet is selected.
            if (_parent.IsOnline)
                SaveRTUData();
        }

        #endregion actions

        #region persist to disk        

        public void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "Remote IP", _gprsProperties.RemoteIP);
            saveFile.IniWriteValue(Category, "Remote Port", _gprsProperties.RemotePort.ToString());
            saveFile.IniWriteValue(Category, "PDP Address", _gprsProperties.PDPAddress);
            saveFile.IniWriteValue(Category, "PDP Username", _gprsProperties.PDPUserName);
            saveFile.IniWriteValue(Category, "PDP Password", _gprsProperties.PDPPassword);
            saveFile.IniWriteValue(Category, "PDP Enabled", _gprsProperties.PDPEnabled.ToString());
            // Stored as total seconds, the same unit the device packet uses, and LoadFromDisk
            // turns it back into a TimeSpan.
            saveFile.IniWriteValue(Category, "Connection Time", _gprsProperties.ConnectionTime.TotalSeconds.ToString());
            saveFile.IniWriteValue(Category, "Connection Enabled", _gprsProperties.ConnectionEnabled.ToString());
            saveFile.IniWriteValue(Category, "Device Id", _gprsProperties.DeviceId.ToString());
        }

        public void LoadFromDisk(IniFile loadFile)
        {
            _gprsProperties.RemoteIP = loadFile.IniReadValue(Category, "Remote IP", "0.0.0.0");
            _gprsProperties.RemotePort = loadFile.IniReadInt(Category, "Remote Port", 0);
            _gprsProperties.PDPAddress = loadFile.IniReadValue(Category, "PDP Address", "www.vodafone.net.nz");
            _gprsProperties.PDPUserName = loadFile.IniReadValue(Category, "PDP Username", "");
            _gprsProperties.PDPPassword = loadFile.IniReadValue(Category, "PDP Password", "");
            _gprsProperties.PDPEnabled = loadFile.IniReadBool(Category, "PDP Enabled", false);
            _gprsProperties.ConnectionTime = TimeSpan.FromSeconds(loadFile.IniReadInt(Category, "Connection Time", 0));
            _gprsProperties.ConnectionEnabled = loadFile.IniReadBool(Category, "Connection Enabled", true);
            _gprsProperties.DeviceId = loadFile.IniReadInt(Category, "Device Id", 1);   //first meter has a device Id of 1
        }

        #endregion

    }
}
