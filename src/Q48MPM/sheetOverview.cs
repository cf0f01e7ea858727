/*
 * Presents a Q48 unit's identity, runtime and comms settings in a property grid, and keeps them in
 * step with the device and an INI file. The constructor binds the grid to one
 * SheetOverviewProperties object and subscribes reply handlers. LoadRTUData sends four reads and
 * SaveRTUData two or three writes, and each returns how many replies the parent should count.
 * Every reply handler updates the properties and then calls the parent's PacketReceived. The
 * Factory Default button stays disabled until LoadComplete runs, and a reset goes through a
 * slide-in confirmation panel whose reply makes the parent reload all device data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using VellaZa.Controls;
using Comms.Q48MPM;

namespace Workbench.Q48MPM
{
    /// <summary>
    /// The sheetOverview class contains the unit information and comms settings for the Q48
    /// </summary>
    public class sheetOverview : Workbench.HandlerBase.CustomSheetBase
    {
        const string CatWireless = "Wireless";
        const string CatComms = "Comms";

        #region properties

        /// <summary>
        /// Falls back to 3 only when no properties object exists; the constructor always creates
        /// one, so this normally returns NumSlaves.
        /// </summary>
        public int GetSlaveCount()
        {
            if (_sheetProps != null)
                return _sheetProps.NumSlaves;
            else
                return 3;
        }

        /// <summary>
        /// Zero means no comms-fail output; otherwise the configured number is returned, so an
        /// enabled option with output 8 gives 8.
        /// </summary>
        public int GetCommsFailOutput()
        {
            if (_sheetProps == null || !_sheetProps.UseCommsFailOutput)
                return 0;
            else
                return _sheetProps.CommsFailOutputNumber;
        }

        #endregion

        #region private fields

        private guiQ48MPM _parent;
        private Q48MPMPacketHandler _packetHandler;
        SheetOverviewProperties _sheetProps;

        bool _showCommsFail;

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
            this.label2.Text = "Confirming this will erase all of your Q48 settings.";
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

        public sheetOverview(guiQ48MPM Parent, Q48MPMPacketHandler pktHandler)
        {
            InitializeComponent();

            _sheetProps = new SheetOverviewProperties();
            this.pgSettings.SelectedObject = _sheetProps;

            _parent = Parent;
            _packetHandler = pktHandler;
            
            // From here on, every subscribed reply is routed into this sheet's handlers.
            InitialisePacketHandlers();

            // The panel starts hidden and is given this sheet as its host before ShowPanel or
            // HidePanel are called.
            pnlConfirmErase.Visible = false;
            pnlConfirmErase.Initialise(this);
            // Run once at start so the output-number row matches the initial UseCommsFailOutput
            // value.
            ShowHideCommsFail();

            pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(pgSettings_PropertyChanged);
            // Force the PropertyGrid to use the system colours then initialize the buttons.
            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;

            // The button starts disabled, and only LoadComplete enables it after a device read.
            EnableButtons(false);
        }

        private void pgSettings_PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            // Matches on the grid's display text, so the row toggles only while that property
            // keeps exactly this display name.
            if (e.PropertyEnum.Property.DisplayName == "Use Output to show Comms Fail")
                ShowHideCommsFail();
        }

        private void ShowHideCommsFail()
        {
            // Looks only at the grid's last property; if that row is not "Comms Fail Output
            // Number", nothing is shown or hidden.
            VisualHint.SmartPropertyGrid.PropertyEnumerator pe = pgSettings.LastProperty;

            if (pe.Property.DisplayName == "Comms Fail Output Number")
                pgSettings.ShowProperty(pe, _sheetProps.UseCommsFailOutput);
        }

        #endregion constructor

        #region methods

        public override void Initialise()
        {
            this.pgSettings.SelectedObject =  _sheetProps;
        }

        public override void SheetSelected()
        {
            this.pgSettings.SelectedObject = this._sheetProps;

            // Going offline only disables the button, and enabling is left to LoadComplete.
            if (!_parent.IsOnline)
                EnableButtons(false);
        }

        void EnableButtons(bool enable)
        {
            btnFactory.Enabled = enable;
        }

        public override void SheetDeselected()
        {
            // Leaving the sheet hides any pending confirmation without sending a reset.
            pnlConfirmErase.Visible = false;
        }

        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }


        /// <summary>
        /// Read-only pass-throughs of values filled by the last version info reply.
        /// </summary>
        public string MACAddress { get { return _sheetProps.MACAddress; } }

        public string FirmwareVersion { get { return _sheetProps.FirmwareVer; } }

        #region packet handlers

        void InitialisePacketHandlers()
        {
            _packetHandler.PacketVersionInfoReply += new Comms.HopeRFV3Base.PacketVersionInfoReplyDelegate(_packetHandler_PacketVersionInfoReply);
            _packetHandler.PacketFactoryDefaultReply += new Comms.HopeRFV3Base.PacketFactoryDefaultReplyDelegate(_packetHandler_PacketFactoryDefaultReply);
            _packetHandler.PacketReadRuntimeReply += new Comms.HopeRFV3Base.PacketReadRuntimeReplyDelegate(_packetHandler_PacketReadRuntimeReply);
            _packetHandler.PacketWriteRuntimeReply += new Comms.HopeRFV3Base.PacketWriteRuntimeReplyDelegate(_packetHandler_PacketWriteRuntimeReply);
            _packetHandler.PacketReadCommsSettingsReply += new Comms.Q48MPM.PacketReadCommsSettingsReplyDelegate(_packetHandler_PacketReadCommsSettingsReply);
            _packetHandler.PacketReadCommsFailOptionsReply += new Comms.Q48MPM.PacketReadCommsFailOptionsReplyDelegate(_packetHandler_PacketReadCommsFailOptionsReply);
            _packetHandler.PacketWriteCommsFailOptionsReply += new Comms.Q48MPM.PacketWriteCommsFailOptionsReplyDelegate(_packetHandler_PacketWriteCommsFailOptionsReply);
            _packetHandler.PacketWriteCommsSettingsReply += new Comms.Q48MPM.PacketWriteCommsSettingsReplyDelegate(_packetHandler_PacketWriteCommsSettingsReply);
        }

        #endregion packet handlers

        #region persist to disk
        public void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(CatComms, "NumSlaves", _sheetProps.NumSlaves.ToString());
            saveFile.IniWriteValue(CatComms, "PollPeriod", _sheetProps.PollPeriod.ToString());
            saveFile.IniWriteValue(CatComms, "RetryTimeout", _sheetProps.RetryTimeout.ToString());
            saveFile.IniWriteValue(CatComms, "MaxRetries", _sheetProps.MaxRetries.ToString());
            saveFile.IniWriteValue(CatComms, "CFOutputNum", _sheetProps.CommsFailOutputNumber.ToString());
            saveFile.IniWriteValue(CatComms, "CFOutputEnable", _sheetProps.UseCommsFailOutput.ToString());
        }

        public void LoadFromDisk(IniFile loadFile)
        {
            // These defaults are used when a key is missing, and they fill the same fields the
            // comms settings reply fills from its poll period and attempt timeout values.
            _sheetProps.NumSlaves = loadFile.IniReadInt(CatComms, "NumSlaves", 3);
            _sheetProps.PollPeriod = loadFile.IniReadInt(CatComms, "PollPeriod", 50);
            _sheetProps.RetryTimeout = loadFile.IniReadInt(CatComms, "RetryTimeout", 100);
            _sheetProps.MaxRetries = loadFile.IniReadInt(CatComms, "MaxRetries", 5);
            _sheetProps.CommsFailOutputNumber = loadFile.IniReadInt(CatComms, "CFOutputNum", 8);
            _sheetProps.UseCommsFailOutput = loadFile.IniReadBool(CatComms, "CFOutputEnable", false);
            // force display with new settings
            pgSettings.Refresh();
        }

        #endregion persist to disk

        #region Q48 Packet Handling Methods

        public int LoadRTUData()
        {
            // All four requests go out at once, so the returned count must match the number of
            // reply handlers that call PacketReceived for them.
            _packetHandler.SendVersionInfoPacket();

            _packetHandler.SendReadRuntimePacket();

            _packetHandler.SendReadCommsSettingsPacket();

            _packetHandler.SendReadCommsFailOption();

            // how many packets to acknowledge?  For Q48, it's quite simple:
            return 4;       // VersionInfo, RuntimeInfo, CommsSettings, Comms Fail Options
        }

        /// <summary>
        /// To be called once all packet handling/updating is complete
        /// </summary>
        public void LoadComplete()
        {
            EnableButtons(true);
        }

        void _packetHandler_PacketVersionInfoReply(string productId, string firmwareVer, int firmwareVerNum, string macAddr)
        {
            _sheetProps.MACAddress = macAddr;
            // These identity fields are what the MACAddress and FirmwareVersion properties later
            // return.
            _sheetProps.FirmwareVer = firmwareVer;
            _sheetProps.ProductId = productId;

            _parent.PacketReceived();
        }

        void _packetHandler_PacketReadRuntimeReply(TimeSpan runtimeHours)
        {
            _sheetProps.RuntimeHours = runtimeHours;

            _parent.PacketReceived();
        }

        void _packetHandler_PacketReadCommsSettingsReply(byte numModules, ushort pollPeriodMS, ushort attemptTimeoutMS, byte numRetries)
        {
            // Byte and ushort values widen into int here, so no value is lost on the way in.
            _sheetProps.NumSlaves = (int)numModules;
            _sheetProps.PollPeriod = (int)pollPeriodMS;
            _sheetProps.RetryTimeout = (int)attemptTimeoutMS;
            _sheetProps.MaxRetries = (int)numRetries;
            pgSettings.Refresh();

            _parent.PacketReceived();
        }

        void _packetHandler_PacketReadCommsFailOptionsReply(bool enabled, byte outputNum)
        {
            _sheetProps.UseCommsFailOutput = enabled;
            _sheetProps.CommsFailOutputNumber = (int)outputNum;
            pgSettings.Refresh();
            // Visibility is re-evaluated because UseCommsFailOutput changed without a grid edit
            // event to trigger pgSettings_PropertyChanged.
            ShowHideCommsFail();

            _parent.PacketReceived();
        }

        public int SaveRTUData()
        {
            // Narrowing casts happen here: NumSlaves and MaxRetries become bytes and the periods
            // become ushorts, so a PollPeriod of 70000 would go out as 4464 in an unchecked
            // context.
            _packetHandler.SendWriteCommsSettingsPacket((byte)_sheetProps.NumSlaves, (ushort)_sheetProps.PollPeriod, (ushort)_sheetProps.RetryTimeout, (byte)_sheetProps.MaxRetries);

            _packetHandler.SendWriteCommsFailOption(_sheetProps.UseCommsFailOutput, (byte)_sheetProps.CommsFailOutputNumber);

            // force the RTU to keep track of the hour meter.  It's quite hard to monitor it internally
            //  or monitor on next connection
            if (Program.IsVellaZa() && _sheetProps.IsRuntimeHoursEdited)
            {
                // The flag is cleared before sending so an edited runtime is written only once,
                // and the count rises to 3 to cover its reply.
                _sheetProps.IsRuntimeHoursEdited = false;
                _packetHandler.SendWriteRuntimePacket(_sheetProps.RuntimeHours);

                return 3;
            }
            else
                return 2;
        }

        void _packetHandler_PacketWriteCommsFailOptionsReply()
        {
            // Write replies carry no data; each one only counts toward the total that SaveRTUData
            // returned.
            _parent.PacketReceived();
        }

        void _packetHandler_PacketWriteCommsSettingsReply()
        {
            _parent.PacketReceived();
        }

        void _packetHandler_PacketWriteRuntimeReply()
        {
            _parent.PacketReceived();
        }

        #endregion Q48 Packet Handling Methods

        #endregion methods

        #region button actions

        private void btnFactory_Click(object sender, System.EventArgs e)
        {
            // Yes is re-enabled every time the panel opens, since a previous confirmation disabled
            // it.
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

        void _packetHandler_PacketFactoryDefaultReply()
        {
            // Once the device confirms the reset, the panel closes and the parent reloads every
            // sheet's device data.
            pnlConfirmErase.HidePanel();
            _parent.ReloadRTUData();
        }
        #endregion 


    }
}
