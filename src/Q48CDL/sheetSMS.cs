/*
 * Shows a device's SMS settings in a property grid, exchanges them with the device through
 * Q48CDLPacketHandler, and stores them in an INI file. All of these paths share one
 * sheetSMSProperties object. The grid edits it directly, while the read reply and LoadFromDisk
 * overwrite it and refresh the grid. SaveRTUData and SaveToDisk read from the same object. Device
 * access is asynchronous: LoadRTUData and SaveRTUData only send a request, and the reply handlers
 * later call the parent's PacketReceived.
 */
using System;
using VellaZa.Controls;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using Comms.Q48CDL;
using Comms.Base;
using VellaZa;
using Workbench.HandlerBase;
using WorkshopPropertyGrid;

namespace Workbench.Q48CDL
{
    public class sheetSMS : CustomSheetBase
    {
        /// <summary>
        /// INI section name used for every key in SaveToDisk and LoadFromDisk.
        /// </summary>
        private const string Category = "SMS";
        
        private guiQ48CDL _parent;
        private Q48CDLPacketHandler _packetHandler;

        /// <summary>
        /// The one settings object bound to pgSettings and shared by the device and file paths.
        /// </summary>
        private sheetSMSProperties _smsProperties;

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnUpdate;
        private System.Windows.Forms.Label lblTitle;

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
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.PropertiesAndEditors;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 300);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.DropDownButtons;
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
            this.lblTitle.Size = new System.Drawing.Size(127, 16);
            this.lblTitle.TabIndex = 38;
            this.lblTitle.Text = "SMS Configuration";
            // 
            // sheetSMS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetSMS";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public sheetSMS(guiQ48CDL Parent, Q48CDLPacketHandler pktHandler)
        {
            // Must run first, because pgSettings does not exist until InitializeComponent creates
            // it.
            this.InitializeComponent();
            _smsProperties = new sheetSMSProperties();

            _parent = Parent;
            _packetHandler = pktHandler;

            // Binding the object means grid edits land in _smsProperties directly, with no copy
            // step before saving.
            this.pgSettings.SelectedObject = _smsProperties;
            this.pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(pgSettings_PropertyChanged);

            // SheetDeselected does not unsubscribe, so replies still update the sheet while it is
            // not selected.
            _packetHandler.PacketReadSMSConfigReply += new PacketReadSMSConfigReplyDelegate(_packetHandler_PacketReadSMSConfigReply);
            _packetHandler.PacketWriteSMSConfigReply += new PacketWriteSMSConfigReplyDelegate(_packetHandler_PacketWriteSMSConfigReply);
        }

        public override void SheetSelected()
        {
            // Evaluated only when the sheet is selected.
            btnUpdate.Enabled = _parent.IsOnline;
        }

        public override void SheetDeselected()
        {
        }

        private void pgSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filters on the display name text, so only a change to the property shown as Provider
            // resets the dependent fields.
            if (e.PropertyEnum.Property.DisplayName == "Provider")
            { // update the SMS Bal and Service Centre to defaults
                switch (_smsProperties.Network)
                {
                    case Q48CDLPacketHandler.eNetwork.Telecom:
                        _smsProperties.SMSBalanceNumber = "333";
                        _smsProperties.SMSBalanceText = "Bal";
                        _smsProperties.ServiceCentre = "64277439010";
                        break;
                    case Q48CDLPacketHandler.eNetwork.TwoDegrees:
                        // Both balance fields are set empty for this network.
                        _smsProperties.SMSBalanceNumber = "";
                        _smsProperties.SMSBalanceText = "";
                        _smsProperties.ServiceCentre = "64220227672";
                        break;
                    // The default label shares Vodafone's branch, so any other network value gets
                    // the Vodafone defaults.
                    default:
                    case Q48CDLPacketHandler.eNetwork.Vodafone:
                        _smsProperties.SMSBalanceNumber = "777";
                        _smsProperties.SMSBalanceText = "Bal";
                        _smsProperties.ServiceCentre = "6421600600";
                        break;
                }
                // Needed because these fields were changed in code rather than through the grid.
                this.pgSettings.RefreshProperties();
            }            
        }

        /// <summary>
        /// Returns 1 unconditionally; the settings arrive later through
        /// _packetHandler_PacketReadSMSConfigReply.
        /// </summary>
        public int LoadRTUData()
        {
            _packetHandler.SendReadSMSConfig();
            return 1;
        }

        public int SaveRTUData()
        {
            // The PIN is cast to UInt16, so it must be within 0 to 65535 to reach the device
            // unchanged.
            _packetHandler.SendWriteSMSConfig(_smsProperties.Network, _smsProperties.ServiceCentre, _smsProperties.SMSBalanceText, _smsProperties.SMSBalanceNumber, _smsProperties.SMSCommands, (UInt16)_smsProperties.SMSPIN);
            return 1;
        }

        private void _packetHandler_PacketWriteSMSConfigReply()
        {
            // The write reply carries no data, so only the parent is notified.
            _parent.PacketReceived();
        }

        private void _packetHandler_PacketReadSMSConfigReply(Q48CDLPacketHandler.eNetwork network, string serviceCentre, string smsBalText, string smsBalNum, byte smsCommands, UInt16 smsPIN)
        {
            _smsProperties.Network = network;
            _smsProperties.ServiceCentre = serviceCentre;
            _smsProperties.SMSBalanceNumber = smsBalNum;
            _smsProperties.SMSBalanceText = smsBalText;
            _smsProperties.SMSCommands = smsCommands;
            _smsProperties.SMSPIN = smsPIN;
            // Refreshed before the parent is notified, so the grid already shows the device
            // values.
            this.pgSettings.RefreshProperties();

            _parent.PacketReceived();
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // Checked again because IsOnline can change after SheetSelected has enabled the
            // button.
            if (_parent.IsOnline)
            {
                SaveRTUData();
            }
        }
        #region Save to/Load methods

        public void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
            // Key names here must match those in LoadFromDisk for a saved file to load back.
            saveFile.IniWriteEnum(Category, "Provider", _smsProperties.Network);
            saveFile.IniWriteValue(Category, "Service Centre", _smsProperties.ServiceCentre);
            saveFile.IniWriteValue(Category, "SMS Bal Text", _smsProperties.SMSBalanceText);
            saveFile.IniWriteValue(Category, "SMS Bal Num", _smsProperties.SMSBalanceNumber);
            saveFile.IniWriteValue(Category, "SMS Commands", _smsProperties.SMSCommands.ToString());
            saveFile.IniWriteValue(Category, "SMS PIN", _smsProperties.SMSPIN.ToString());
        }

        public void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
            // Defaults for missing keys match the Vodafone values in pgSettings_PropertyChanged;
            // SMS Commands defaults to 15 and the PIN to 1234.
            _smsProperties.Network = loadFile.IniReadEnum<Q48CDLPacketHandler.eNetwork>(Category, "Provider", Q48CDLPacketHandler.eNetwork.Vodafone);
            _smsProperties.ServiceCentre = loadFile.IniReadValue(Category, "Service Centre", "6421600600");
            _smsProperties.SMSBalanceText = loadFile.IniReadValue(Category, "SMS Bal Text", "Bal");
            _smsProperties.SMSBalanceNumber = loadFile.IniReadValue(Category, "SMS Bal Num", "777");
            // SaveToDisk writes this as a decimal string; it is read back as an int and then cast
            // to byte.
            _smsProperties.SMSCommands = (byte)loadFile.IniReadInt(Category, "SMS Commands", 15);
            _smsProperties.SMSPIN = loadFile.IniReadInt(Category, "SMS PIN", 1234);
            this.pgSettings.RefreshProperties();
        }

        #endregion
    } // sheetSMS - end of class
} // Workbench.Q48CDL - end of namespace
