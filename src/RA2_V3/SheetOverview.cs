/*
 * Shows device details in a property grid bound to one SheetOverviewProperties object, and keeps
 * that object in step with the device through the packet handler. LoadRTUData asks for version
 * info and the radio key, and the reply handlers copy the values into the properties and tell the
 * parent a packet arrived. SaveRTUData writes the radio key back the same way. A factory reset
 * goes through a slide-out confirmation panel, and its reply makes the parent reload the data.
 * Campus and card codes can also be written to and read from an INI file under the "Device"
 * section.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Skybound.VisualTips;

namespace Workbench.RA2_V3
{
    public class sheetOverview : Workbench.HandlerBase.CustomSheetBase
    {
        //the settings screen

        private const string Category = "Device";

        private System.ComponentModel.IContainer components;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnFactory;
        private Workbench.Controls.SlidePanel pnlConfirmErase;
        private Label label2;
        private Button btnEraseNo;
        private Button btnEraseYes;
        private Label label19;
        private Label lblTitle;

        /// <summary>
        /// The parent is asked whether it is online and is told about each reply.
        /// </summary>
        private guiRA2_V3 _parent;
        private PacketHandler_RA2V3 _packetHandler;
        /// <summary>
        /// A single properties object shared by the grid, the reply handlers and the INI methods.
        /// </summary>
        private SheetOverviewProperties _sheetProps;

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

        /// <summary>
        /// The grid starts at y=32, below lblTitle. The confirmation panel lies over the grid at
        /// y=130 and stays hidden by the constructor until the factory button shows it.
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
            this.lblTitle = new System.Windows.Forms.Label();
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
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.Property;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(442, 269);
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
            this.lblTitle.Text = "Device";
            // 
            // sheetOverview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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

        /// <summary>
        /// InitializeComponent must run first because the grid and panel are used right after it.
        /// The factory button stays disabled until the parent calls LoadComplete. Setting
        /// DisabledForeColor here replaces the ControlDark color set during layout.
        /// </summary>
        public sheetOverview(guiRA2_V3 Parent, PacketHandler_RA2V3 pktHandler) : base()
        {
            InitializeComponent();

            _sheetProps = new SheetOverviewProperties();
            pgSettings.SelectedObject = _sheetProps;

            _parent = Parent;
            _packetHandler = pktHandler;

            _packetHandler.PacketVersionInfoReply += new Comms.HopeRFV3Base.PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
            _packetHandler.PacketFactoryDefaultReply += new Comms.HopeRFV3Base.PacketFactoryDefaultReplyDelegate(_packetHandler_PacketFactoryDefaultReply);
            _packetHandler.PacketReadRadioKeyReply += new PacketReadRadioKeyReplyDelegate(_packetHandler_PacketReadRadioKeyReply);
            _packetHandler.PacketWriteRadioKeyReply += new PacketWriteRadioKeyReplyDelegate(_packetHandler_PacketWriteRadioKeyReply);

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
        /// Rebinds the grid on every selection and disables the button while the parent is offline.
        /// Going online does not enable the button here; only LoadComplete does.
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

        public string FirmwareVersion
        {
            get { return _sheetProps.FirmwareVer; }
        }

        public void ClearMACAddress()
        {
            _sheetProps.ClearMacAddress(); 
        }

        public int CampusCode
        {
            get { return _sheetProps.CampusCode; }
        }

        public int CardCode
        {
            get { return _sheetProps.CardCode; }
        }

        /// <summary>
        /// Sends two requests and returns 2, matching the two reply handlers that each call
        /// _parent.PacketReceived once.
        /// </summary>
        public int LoadRTUData()
        {
            _packetHandler.SendVersionInfoPacket();
            _packetHandler.SendReadRadioKey();
            return 2;
        }

        public void LoadComplete()
        {
            EnableButtons(true);
        }

        /// <summary>
        /// Sends one write request, whose reply handler calls _parent.PacketReceived once, hence
        /// the 1.
        /// </summary>
        public int SaveRTUData()
        {
            _packetHandler.SendWriteRadioKey(_sheetProps.CampusCode, _sheetProps.CardCode);
            return 1;
        }

        private void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, int firmwareVerNum, string macAddress)
        {
            _sheetProps.MACAddress = macAddress;
            _sheetProps.FirmwareVer = firmwareVer;
            _sheetProps.ProductId = productId;

            _parent.PacketReceived();
        }

        private void _packetHandler_PacketReadRadioKeyReply(int CampusCode, int CardCode)
        {
            _sheetProps.CampusCode = CampusCode;
            _sheetProps.CardCode = CardCode;
            
            _parent.PacketReceived();
        }

        private void _packetHandler_PacketWriteRadioKeyReply()
        {
            _parent.PacketReceived();
        }

        /// <summary>
        /// Stores the values as decimal text under the "Device" section, using the same section and
        /// keys LoadFromDisk reads, where 100 is passed for each code.
        /// </summary>
        public void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "CampusCode", _sheetProps.CampusCode.ToString());
            saveFile.IniWriteValue(Category, "CardCode", _sheetProps.CardCode.ToString());
        }

        public void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
            _sheetProps.CampusCode = loadFile.IniReadInt(Category, "CampusCode", 100);
            _sheetProps.CardCode = loadFile.IniReadInt(Category, "CardCode", 100);
        }

        /// <summary>
        /// Yes is re-enabled because a previous confirmation leaves it disabled.
        /// </summary>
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
        /// Disabling Yes stops a second reset request while the panel stays open waiting for the
        /// reply.
        /// </summary>
        private void btnEraseYes_Click(object sender, EventArgs e)
        {
            _packetHandler.SendFactoryDefaults();
            btnEraseYes.Enabled = false;
        }

        /// <summary>
        /// The panel only closes when the device answers; the parent then reloads the sheet data.
        /// </summary>
        private void _packetHandler_PacketFactoryDefaultReply()
        {
            pnlConfirmErase.HidePanel();

            _parent.ReloadRTUData();
        }
    }
}
