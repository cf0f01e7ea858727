/*
 * Shows the logger's product id, firmware version, MAC address and runtime hours in a property
 * grid, and offers a factory-default reset that must be confirmed. The parent calls LoadRTUData,
 * which sends two requests. Each reply handler fills the shared _sheetProps and calls
 * _parent.PacketReceived once. After that the parent calls LoadComplete, which enables the Factory
 * Default button. SaveRTUData writes the runtime hours back only when they were edited. A
 * confirmed reset sends the default request, and its reply makes the parent reload everything.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using VellaZa.Controls;
using Comms.Q48CDL;

namespace Workbench.Q48CDL
{
    /// <summary>
    /// The sheetOverview class shows the unit information of the Cellular Data Logger: MAC
    /// address, firmware version, product id and runtime hours.
    /// </summary>
    public class sheetOverview : Workbench.HandlerBase.CustomSheetBase
    {
        #region private fields

        /// <summary>
        /// Gets PacketReceived after every reply and ReloadRTUData after a reset; its IsOnline is
        /// checked when the sheet is shown.
        /// </summary>
        private guiQ48CDL _parent;
        private Q48CDLPacketHandler _packetHandler;
        /// <summary>
        /// One instance for the sheet's whole life: reply handlers write into it and the grid
        /// displays it, so the grid must keep pointing at this object.
        /// </summary>
        SheetOverviewProperties _sheetProps;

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
        private Workbench.Controls.FeedbackButton btnFactory;
        private Workbench.Controls.SlidePanel pnlConfirmErase;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnEraseNo;
        private System.Windows.Forms.Button btnEraseYes;
        private System.Windows.Forms.Label label19;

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
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.Mode2;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(442, 301);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = ((VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes)((((VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.AfterCategoryName 
            | VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.AfterPropertyName) 
            | VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.AfterEnumeration) 
            | VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.AfterState)));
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
            this.label2.Size = new System.Drawing.Size(299, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Confirming this will erase all of your CDL settings.";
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
        #endregion

        #region constructor

        public sheetOverview(guiQ48CDL Parent, Q48CDLPacketHandler pktHandler)
        {
            InitializeComponent();

            _sheetProps = new SheetOverviewProperties();
            this.pgSettings.SelectedObject = _sheetProps;

            _parent = Parent;
            _packetHandler = pktHandler;

            // The handlers are attached before LoadRTUData can be called, so the first replies
            // already have somewhere to go.
            InitialisePacketHandlers();

            // The confirmation panel starts hidden and is opened only from btnFactory_Click.
            pnlConfirmErase.Visible = false;
            pnlConfirmErase.Initialise(this);

            // Force the PropertyGrid to use the system colours then initialize the buttons.
            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;

            // Factory Default stays disabled until LoadComplete runs after a full read from the
            // unit.
            EnableButtons(false);
        }

        #endregion constructor

        #region methods

        /// <summary>
        /// Re-points the grid at the same object, so values already filled in by replies remain
        /// visible.
        /// </summary>
        public override void Initialise()
        {
            this.pgSettings.SelectedObject = _sheetProps;
        }

        /// <summary>
        /// This can only disable the button; re-enabling is left to LoadComplete, so an online
        /// selection keeps the state the last load left.
        /// </summary>
        public override void SheetSelected()
        {
            this.pgSettings.SelectedObject = this._sheetProps;

            if (!_parent.IsOnline)
                EnableButtons(false);
        }

        void EnableButtons(bool enable)
        {
            btnFactory.Enabled = enable;
        }

        /// <summary>
        /// Leaving the sheet drops a pending confirmation without sending anything to the unit.
        /// </summary>
        public override void SheetDeselected()
        {
            pnlConfirmErase.Visible = false;
        }

        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }

        /// <summary>
        /// Reads through to the last version reply, so it reflects the unit only after LoadRTUData
        /// has completed.
        /// </summary>
        public string MACAddress { get { return _sheetProps.MACAddress; } }

        #region packet handlers

        void InitialisePacketHandlers()
        {
            _packetHandler.PacketVersionInfoReply += new PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
            _packetHandler.PacketFactoryDefaultReply += new PacketFactoryDefaultReplyDelegate(_packetHandler_PacketFactoryDefaultReply);
            _packetHandler.PacketReadRuntimeReply += new PacketReadRuntimeReplyDelegate(_packetHandler_PacketReadRuntimeReply);
            _packetHandler.PacketWriteRuntimeReply += new PacketWriteRuntimeReplyDelegate(_packetHandler_PacketWriteRuntimeReply);
        }

        #endregion packet handlers

        #region persist to disk

        /// <summary>
        /// The overview holds only values read from the unit, so nothing goes to the file.
        /// </summary>
        public void SaveToDisk(IniFile saveFile)
        {
        }

        public void LoadFromDisk(IniFile loadFile)
        {
        }

        #endregion persist to disk

        #region Packet Handling Methods

        /// <summary>
        /// Returns how many replies the parent should wait for: version info and runtime.
        /// </summary>
        public int LoadRTUData()
        {
            // Both requests go out together; the 2 returned must stay equal to the number of
            // replies, each of which calls PacketReceived once.
            _packetHandler.SendVersionInfoPacket();

            _packetHandler.SendReadRuntimePacket();

            return 2;
        }

        /// <summary>
        /// To be called once all packet handling/updating is complete
        /// </summary>
        public void LoadComplete()
        {
            EnableButtons(true);
        }

        /// <summary>
        /// Copies all three strings into the grid object as they arrive, then reports one reply to
        /// the parent.
        /// </summary>
        void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, string macAddr)
        {
            _sheetProps.MACAddress = macAddr;
            _sheetProps.FirmwareVer = firmwareVer;
            _sheetProps.ProductId = productId;

            _parent.PacketReceived();
        }

        /// <summary>
        /// Clearing the edit flag here means a later SaveRTUData sends nothing until the user
        /// changes the value again.
        /// </summary>
        void _packetHandler_PacketReadRuntimeReply(TimeSpan runtimeHours)
        {
            _sheetProps.RuntimeHours = runtimeHours;
            // A value read from the unit is not an edit.
            _sheetProps.IsRuntimeHoursEdited = false;

            _parent.PacketReceived();
        }

        /// <summary>
        /// Writes the runtime hours only when they were edited on a VellaZa machine, and returns
        /// the number of replies to wait for.
        /// </summary>
        public int SaveRTUData()
        {
            // The flag is cleared before sending, so a second save with no new edit returns 0; the
            // 1 matches the single write reply.
            if (Program.IsVellaZa() && _sheetProps.IsRuntimeHoursEdited)
            {
                _sheetProps.IsRuntimeHoursEdited = false;
                _packetHandler.SendWriteRuntimePacket(_sheetProps.RuntimeHours);
                return 1;
            }
            else
                return 0;
        }

        /// <summary>
        /// Only counts the reply; the written value is not read back.
        /// </summary>
        void _packetHandler_PacketWriteRuntimeReply()
        {
            _parent.PacketReceived();
        }

        #endregion Packet Handling Methods

        #endregion methods

        #region button actions

        /// <summary>
        /// Yes is re-enabled every time the panel opens, because the last Yes click left it
        /// disabled.
        /// </summary>
        private void btnFactory_Click(object sender, System.EventArgs e)
        {
            btnEraseYes.Enabled = true;
            pnlConfirmErase.ShowPanel();
        }

        private void btnEraseNo_Click(object sender, System.EventArgs e)
        {
            pnlConfirmErase.HidePanel();
        }

        private void btnEraseYes_Click(object sender, System.EventArgs e)
        {
            _packetHandler.SendFactoryDefaults();

            // if the packet fails, we allow them to retry
            btnEraseYes.Enabled = false;
        }

        /// <summary>
        /// The panel closes only when the unit answers, so it stays open with Yes disabled until
        /// then.
        /// </summary>
        void _packetHandler_PacketFactoryDefaultReply()
        {
            pnlConfirmErase.HidePanel();
            // The unit's settings change after a factory default, so everything is read again.
            _parent.ReloadRTUData();
        }
        #endregion
    }
}
