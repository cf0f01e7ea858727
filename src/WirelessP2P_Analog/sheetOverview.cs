/*
 * Shows a wireless device's identity and runtime in a property grid and offers reboot and
 * factory-default actions. The displayed values sit in a SheetOverviewProperties object that the
 * reply handlers fill. Each reply to a counted read or write calls the parent's PacketReceived,
 * matching the counts that LoadRTUData and SaveRTUData return. The action buttons stay disabled
 * until the parent calls LoadComplete. A factory reset needs a second confirmation on a sliding
 * panel before it is sent.
 */
using System;
using VisualHint.SmartPropertyGrid;

namespace Workbench.WirelessP2P_Analog
{
    public class sheetOverview : Workbench.HandlerBase.CustomSheetBase
    {
        private guiWP2P_Analog _parent;
        private Comms.HopeRFV3Base.HopeRF_V3_PacketHandler _packetHandler;
        /// <summary>
        /// The grid's selected object; every displayed value is read from and written to it.
        /// </summary>
        private SheetOverviewProperties _sheetProps;


        #region Form Controls ...

        private System.ComponentModel.IContainer components;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnFactory;
        private Workbench.Controls.SlidePanel pnlConfirmErase;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnEraseNo;
        private System.Windows.Forms.Button btnEraseYes;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label lblTitle;
        private Workbench.Controls.FeedbackButton btnReboot;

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
            this.btnFactory = new Workbench.Controls.FeedbackButton();
            this.pnlConfirmErase = new Workbench.Controls.SlidePanel();
            this.label2 = new System.Windows.Forms.Label();
            this.btnEraseNo = new System.Windows.Forms.Button();
            this.btnEraseYes = new System.Windows.Forms.Button();
            this.label19 = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.btnReboot = new Workbench.Controls.FeedbackButton();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.pnlConfirmErase.SuspendLayout();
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
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.Enter;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(442, 269);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.Arrows;
            // 
            // btnFactory
            // 
            this.btnFactory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnFactory.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFactory.Location = new System.Drawing.Point(7, 322);
            this.btnFactory.Name = "btnFactory";
            this.btnFactory.Size = new System.Drawing.Size(111, 24);
            this.btnFactory.TabIndex = 2;
            this.btnFactory.Text = "Factory Default";
            this.btnFactory.UseVisualStyleBackColor = true;
            this.btnFactory.Click += new System.EventHandler(this.btnFactory_Click);
            // 
            // pnlConfirmErase
            // 
            this.pnlConfirmErase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlConfirmErase.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlConfirmErase.Controls.Add(this.label2);
            this.pnlConfirmErase.Controls.Add(this.btnEraseNo);
            this.pnlConfirmErase.Controls.Add(this.btnEraseYes);
            this.pnlConfirmErase.Controls.Add(this.label19);
            this.pnlConfirmErase.Location = new System.Drawing.Point(0, 130);
            this.pnlConfirmErase.Name = "pnlConfirmErase";
            this.pnlConfirmErase.Size = new System.Drawing.Size(442, 106);
            this.pnlConfirmErase.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(5, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(306, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Confirming this will erase all of your device settings.";
            // 
            // btnEraseNo
            // 
            this.btnEraseNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEraseNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEraseNo.Location = new System.Drawing.Point(357, 64);
            this.btnEraseNo.Name = "btnEraseNo";
            this.btnEraseNo.Size = new System.Drawing.Size(72, 24);
            this.btnEraseNo.TabIndex = 3;
            this.btnEraseNo.Text = "No";
            this.btnEraseNo.UseVisualStyleBackColor = true;
            this.btnEraseNo.Click += new System.EventHandler(this.btnEraseNo_Click);
            // 
            // btnEraseYes
            // 
            this.btnEraseYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEraseYes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEraseYes.Location = new System.Drawing.Point(280, 64);
            this.btnEraseYes.Name = "btnEraseYes";
            this.btnEraseYes.Size = new System.Drawing.Size(72, 24);
            this.btnEraseYes.TabIndex = 2;
            this.btnEraseYes.Text = "Yes";
            this.btnEraseYes.UseVisualStyleBackColor = true;
            this.btnEraseYes.Click += new System.EventHandler(this.btnEraseYes_Click);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label19.Location = new System.Drawing.Point(5, 13);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(96, 16);
            this.label19.TabIndex = 0;
            this.label19.Text = "Are you sure?";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(115, 16);
            this.lblTitle.TabIndex = 39;
            this.lblTitle.Text = "Device Overview";
            // 
            // btnReboot
            // 
            this.btnReboot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnReboot.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReboot.Location = new System.Drawing.Point(134, 322);
            this.btnReboot.Name = "btnReboot";
            this.btnReboot.Size = new System.Drawing.Size(111, 24);
            this.btnReboot.TabIndex = 40;
            this.btnReboot.Text = "Reboot Device";
            this.btnReboot.UseVisualStyleBackColor = true;
            this.btnReboot.Click += new System.EventHandler(this.btnReboot_Click);
            // 
            // sheetOverview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnReboot);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pnlConfirmErase);
            this.Controls.Add(this.btnFactory);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetOverview";
            this.Size = new System.Drawing.Size(442, 366);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.pnlConfirmErase.ResumeLayout(false);
            this.pnlConfirmErase.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Constructor

        public sheetOverview(guiWP2P_Analog Parent, Comms.HopeRFV3Base.HopeRF_V3_PacketHandler pktHandler)
        {
            InitializeComponent();

            this._sheetProps = new SheetOverviewProperties();
            this.pgSettings.SelectedObject = this._sheetProps;

            _parent = Parent;

            _packetHandler = pktHandler;
            _packetHandler.PacketVersionInfoReply += _packetHandler_PacketVersionInfoReply;
            _packetHandler.PacketReadRuntimeReply += _packetHandler_PacketReadRuntimeReply;
            _packetHandler.PacketWriteRuntimeReply += _packetHandler_PacketWriteRuntimeReply;
            _packetHandler.PacketFactoryDefaultReply += _packetHandler_PacketFactoryDefaultReply;

            // The confirmation panel starts hidden and is only shown from the Factory Default
            // button.
            this.pnlConfirmErase.Visible = false;
            this.pnlConfirmErase.Initialise(this);
            // Replaces the ControlDark colour set in the designer so disabled read-only items stay
            // readable.
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;
            // The buttons stay off until LoadComplete, so no action is sent before the device has
            // been read.
            EnableButtons(false);
        }

        #endregion

        #region Workshop Function Implementations

        public override void Initialise()
        {
            this.pgSettings.SelectedObject = this._sheetProps;
        }

        /// <summary>
        /// Called when user activates this sheet
        /// </summary>
        public override void SheetSelected()
        {
            this.pgSettings.SelectedObject = this._sheetProps;
            // Going offline disables the buttons, but coming online does not enable them; only
            // LoadComplete does.
            if (!this._parent.IsOnline)
            {
                EnableButtons(false);
            }
        }

        private void EnableButtons(bool enable)
        {
            this.btnFactory.Enabled = enable;
            this.btnReboot.Enabled = enable;
        }

        /// <summary>
        /// called when user deactivates this sheet
        /// </summary>
        public override void SheetDeselected()
        {
            // Leaving the sheet closes any pending confirmation, so it is not shown on return.
            this.pnlConfirmErase.Visible = false;
        }

        /// <summary>
        /// Called after a packet send timeout
        /// </summary>
        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }

        #endregion

        #region Device Access

        public string MACAddress
        {
            get { return this._sheetProps.MACAddress; }
        }

        /// <summary>
        /// Clears the internal data so that if you log out and back in
        /// you won't see the previous data while you're waiting for an update.
        /// This class binds to the property grid so the display will auto update.
        /// </summary>
        public void ClearMACAddress()
        {
            this._sheetProps.ClearMacAddress();
        }

        public string FirmwareVersion
        {
            get { return this._sheetProps.FirmwareVer; }
        }

        private void btnReboot_Click(object sender, EventArgs e)
        {
            // The reload is requested right after the reboot command, with no wait.
            this._packetHandler.SendRebootDevice();
            this._parent.ReloadRTUData();
        }

        public int LoadRTUData()
        {
            this._packetHandler.SendVersionInfoPacket();
            this._packetHandler.SendReadRuntimePacket();
            // Two reads, so two replies are expected: version info and runtime.
            return 2;
        }

        public void LoadComplete()
        {
            this.EnableButtons(true);
        }

        public int SaveRTUData()
        {
            // Runtime is written only if edited; e.g. an unedited value returns 0 and nothing is
            // sent, otherwise 1 reply is expected.
            if (this._sheetProps.RuntimeHoursEdited)
            {
                this._packetHandler.SendWriteRuntimePacket(this._sheetProps.RuntimeHours);
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Get Version number, MAC Address, and Firmware Version number
        /// </summary>
        private void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer,
                            int firmwareVerNum, string macAddress)
        {
            this._sheetProps.MACAddress = macAddress;
            this._sheetProps.FirmwareVer = firmwareVer;
            this._sheetProps.ProductId = productId;
            this._parent.PacketReceived();
        }

        private void _packetHandler_PacketReadRuntimeReply(TimeSpan runtimeHours)
        {
            this._sheetProps.RuntimeHours = runtimeHours;
            // Clearing the flag stops the next save from writing back the value just read.
            this._sheetProps.RuntimeHoursEdited = false;
            this._parent.PacketReceived();
        }

        private void _packetHandler_PacketWriteRuntimeReply()
        {
            this._parent.PacketReceived();
        }

        private void btnFactory_Click(object sender, EventArgs e)
        {
            // Re-enabled because a previous confirmation left Yes disabled.
            this.btnEraseYes.Enabled = true;
            this.pnlConfirmErase.ShowPanel();
        }

        private void btnEraseNo_Click(object sender, EventArgs e)
        {
            this.pnlConfirmErase.HidePanel();
        }

        private void btnEraseYes_Click(object sender, EventArgs e)
        {
            this._packetHandler.SendFactoryDefaults();
            // Disabled until the reply closes the panel, so the reset cannot be sent twice.
            this.btnEraseYes.Enabled = false;
        }

        private void _packetHandler_PacketFactoryDefaultReply()
        {
            // The factory reply is not part of a counted batch, so it does not call
            // PacketReceived; it closes the panel and rereads everything.
            this.pnlConfirmErase.HidePanel();
            this._parent.ReloadRTUData();
        }

        #endregion
    }
}
