/*
 * Shows SMS Lite version details in a property grid bound to one SheetOverviewProperties object
 * and fills it from the packet handler's replies. LoadRTUData sends a single version request. The
 * reply handler stores the product id, firmware version, MAC address and pin, then tells the
 * parent a packet arrived. No values are written back to the device, and SaveRTUData sends
 * nothing. A factory reset goes through a slide-out confirmation panel, and its reply makes the
 * parent reload the data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Comms.SmsLite;
using Skybound.VisualTips;

namespace Workbench.SmsLite
{
    public class sheetOverview : Workbench.HandlerBase.CustomSheetBase
    {
        //the overview screen

        private guiSmsLite _parent;
        private SmsLitePacketHandler _packetHandler;
        private SheetOverviewProperties _sheetProps;
        private System.ComponentModel.IContainer components;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnFactory;
        private Workbench.Controls.SlidePanel pnlConfirmErase;
        private Label label2;
        private Button btnEraseNo;
        private Button btnEraseYes;
        private Label label19;

        /// <summary>
        /// InitializeComponent runs before the grid is bound and the handlers are subscribed. The
        /// factory button stays disabled until the parent calls LoadComplete. DisabledForeColor is
        /// replaced here after layout sets it to ControlDark.
        /// </summary>
        public sheetOverview(guiSmsLite Parent, SmsLitePacketHandler pktHandler)
            : base()
        {
            InitializeComponent();

            _sheetProps = new SheetOverviewProperties();
            pgSettings.SelectedObject = _sheetProps;

            _parent = Parent;
            _packetHandler = pktHandler;
            
            InitialisePacketHandlers();

            pnlConfirmErase.Visible = false;
            pnlConfirmErase.Initialise(this);

            pgSettings.DisabledForeColor = SystemColors.ControlText;

            EnableButtons(false);
        }

        public override void Initialise()
        {
            pgSettings.SelectedObject = _sheetProps;
        }

        /// <summary>
        /// Rebinds on every selection and disables the button while offline; only LoadComplete
        /// enables it.
        /// </summary>
        public override void SheetSelected()
        {
            pgSettings.SelectedObject = _sheetProps;

            if (!_parent.IsOnline) EnableButtons(false);            
        }

        private void EnableButtons(bool enable)
        {
            btnFactory.Enabled = enable;
        }

        public override void SheetDeselected()
        {
            pnlConfirmErase.Visible = false;
        } 

        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }

        public string MACAddress
        {
            get { return _sheetProps.MACAddress; }
        }

        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketVersionInfoReply +=new PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
            _packetHandler.PacketFactoryDefaultReply += new PacketFactoryDefaultReplyDelegate(_packetHandler_PacketFactoryDefaultReply);
        }

        /// <summary>
        /// Sends one request, and its one reply handler calls _parent.PacketReceived once, hence
        /// the 1.
        /// </summary>
        public int LoadRTUData()
        {
            _packetHandler.SendVersionInfoPacket();
            return 1;
        }

        public void LoadComplete()
        {
            EnableButtons(true);
        }

        private void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, string macAddr, string pin)
        {
            _sheetProps.MACAddress = macAddr;
            _sheetProps.FirmwareVer = firmwareVer;
            _sheetProps.ProductId = productId;
            _sheetProps.Pin = pin;

            _parent.PacketReceived();
        }

        /// <summary>
        /// Sends no packet and returns 1.
        /// </summary>
        public int SaveRTUData()
        {
            return 1;
        }

        private void btnFactory_Click(object sender, EventArgs e)
        {
            btnEraseYes.Enabled = true;
            pnlConfirmErase.ShowPanel();
        }

        private void btnEraseNo_Click(object sender, EventArgs e)
        {
            pnlConfirmErase.HidePanel();
        }

        /// <summary>
        /// The panel closes straight after the request is sent. The reply handler hides it again
        /// and then triggers the reload.
        /// </summary>
        private void btnEraseYes_Click(object sender, EventArgs e)
        {
            _packetHandler.SendFactoryDefaults();
            btnEraseYes.Enabled = false;
            pnlConfirmErase.HidePanel();
        }

        /// <summary>
        /// This handler is subscribed in InitialisePacketHandlers, so a factory default reply
        /// reaches it.
        /// </summary>
        private void _packetHandler_PacketFactoryDefaultReply()
        {
            pnlConfirmErase.HidePanel();

            // Asks the parent to reload device data once the reset is acknowledged.
            _parent.ReloadRTUData();
        }

        #region Windows Form Designer generated code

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

        #endregion

        /// <summary>
        /// With no title label, the grid starts at y=0 and is 301 pixels high; the confirmation
        /// panel lies over it at y=130.
        /// </summary>
        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.btnFactory = new Workbench.Controls.FeedbackButton();
            this.pnlConfirmErase = new Workbench.Controls.SlidePanel();
            this.label2 = new System.Windows.Forms.Label();
            this.btnEraseNo = new System.Windows.Forms.Button();
            this.btnEraseYes = new System.Windows.Forms.Button();
            this.label19 = new System.Windows.Forms.Label();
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
            this.pgSettings.Location = new System.Drawing.Point(0, 0);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.Property;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(442, 301);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.Split;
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
            this.label2.Size = new System.Drawing.Size(324, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Confirming this will erase all of your SMS Lite settings.";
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
            // sheetOverview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlConfirmErase);
            this.Controls.Add(this.btnFactory);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetOverview";
            this.Size = new System.Drawing.Size(442, 366);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.pnlConfirmErase.ResumeLayout(false);
            this.pnlConfirmErase.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
