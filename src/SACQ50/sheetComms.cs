/*
 * Shows and edits the device's comms option, fail timeout and RS485 port settings in a property
 * grid. The option and timeout live in a sheetCommsProperties object, but the four serial settings
 * are properties of this sheet itself. When the option is RS485, BuildFunctionTree adds those
 * serial properties to the grid under a Port Configuration category. LoadRTUData and SaveRTUData
 * each send two packets and return 2, the number of replies the parent should count. Every reply
 * handler, read or write, calls _parent.PacketReceived once.
 */
using System.ComponentModel;

using Comms.SACQ50;

namespace Workbench.SACQ50
{
    /// <summary>
    /// Comms sheet for the SAC-Q50. Its only comms option is RS485, so the serial fields are
    /// always shown below the option and fail timeout.
    /// </summary>
    public class sheetComms : Workbench.HandlerBase.CustomSheetBase
    {
        /// <summary>
        /// These default values are shown until the device replies, or when offline.
        /// </summary>
        private SACQ50PacketHandler.eBaudRates _baudRate = SACQ50PacketHandler.eBaudRates.Baud115200;
        private SACQ50PacketHandler.eDataBits _dataBits = SACQ50PacketHandler.eDataBits.Data8;
        private SACQ50PacketHandler.eStopBits _stopBits = SACQ50PacketHandler.eStopBits.Stop1;
        /// <summary>
        /// It has no initialiser, so it holds the enum's zero value until a settings reply arrives.
        /// </summary>
        private SACQ50PacketHandler.eParity _parity;

        private guiSACQ50 _parent;
        private SACQ50PacketHandler _packetHandler;
        /// <summary>
        /// This object is the grid's SelectedObject and the source of the option and timeout that
        /// SaveRTUData writes.
        /// </summary>
        private sheetCommsProperties _commsProperties;

        #region Form Controls ...
        private System.ComponentModel.IContainer components;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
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
            this.pgSettings.Location = new System.Drawing.Point(0, 0);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.Enter;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 395);
            this.pgSettings.TabIndex = 1;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.Arrows;
            // 
            // sheetComms
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetComms";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Constructor

        public sheetComms(guiSACQ50 Parent, SACQ50PacketHandler pktHandler)
        {
            InitializeComponent();

            this._commsProperties = new sheetCommsProperties();

            _parent = Parent;

            _packetHandler = pktHandler;

            this.pgSettings.SelectedObject = this._commsProperties;

            // Both write replies share one handler because a write reply carries no data, only a
            // count for the parent.
            this._packetHandler.PacketReadCommsOptionReply += new PacketReadCommsOptionReplyDelegate(_packetHandler_PacketReadCommsOptionReply);
            this._packetHandler.PacketReadRS485SettingsReply += new PacketReadRS485SettingsReplyDelegate(_packetHandler_PacketReadRS485SettingsReply);
            this._packetHandler.PacketWriteCommsOptionReply += new PacketWriteCommsOptionReplyDelegate(_packetHandler_PacketWriteReply);
            this._packetHandler.PacketWriteRS485SettingsReply += new PacketWriteRS485SettingsReplyDelegate(_packetHandler_PacketWriteReply);
        }

        #endregion

        public override void SheetSelected()
        {
            // The grid is rebuilt each time the sheet is shown, so the port fields follow the
            // comms option last read.
            BuildFunctionTree();
        }

        /// <summary>
        /// Sets up pgSettings: the properties object, then the RS485 port fields of this sheet.
        /// </summary>
        private void BuildFunctionTree()
        {
            this.pgSettings.SelectedObject = this._commsProperties;

            // Ids start at 500: the category takes 500 and the four RS485 fields take 501 to 504.
            int id = 500;

            VisualHint.SmartPropertyGrid.PropertyEnumerator rootPortConfig = this.pgSettings.AppendRootCategory(id++, "Port Configuration");

            // Any option other than RS485 gets only the empty category.
            switch (this._commsProperties.CommsOption)
            {
                case SACQ50PacketHandler.eCommsOption.RS485:
                    // The target is this sheet and the property is named by a string, so each name
                    // must match a public property below; renaming a property breaks the binding.
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "Baud Rate", this, "BaudRate", "The baud rate used for communication to the SAC-Q50.");
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "Data Bits", this, "DataBits", "The number of data bits used for communication to the SAC-Q50.");
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "Stop Bits", this, "StopBits", "The number of stop bits used for communication to the SAC-Q50.");
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "Parity", this, "Parity", "Specifies if parity is used for communication to the SAC-Q50.");
                    break;
                default:
                    break;
            }
        }

        #region RTU Access

        /// <summary>
        /// Sends two read requests and returns 2. Each reply handler calls PacketReceived once.
        /// </summary>
        public int LoadRTUData()
        {
            this._packetHandler.SendReadCommsOption();
            this._packetHandler.SendReadRS485Settings();

            return 2;
        }

        public int SaveRTUData()
        {
            this._packetHandler.SendWriteCommsOption(this._commsProperties.CommsOption, (uint)this._commsProperties.FailTimeout);
            // Sends the sheet's current serial values, which are still the field defaults if no
            // settings reply has arrived.
            this._packetHandler.SendWriteRS485(this._baudRate, this._dataBits, this._stopBits, this._parity);

            return 2;
        }

        /// <summary>
        /// Sets the option that BuildFunctionTree switches on the next time the sheet is selected.
        /// </summary>
        private void _packetHandler_PacketReadCommsOptionReply(SACQ50PacketHandler.eCommsOption commType, uint failTimeout)
        {
            this._commsProperties.CommsOption = commType;
            this._commsProperties.FailTimeout = (int)failTimeout;
            this._parent.PacketReceived();
        }

        private void _packetHandler_PacketReadRS485SettingsReply(SACQ50PacketHandler.eBaudRates baudRate, SACQ50PacketHandler.eDataBits dataBits, SACQ50PacketHandler.eStopBits stopBits, SACQ50PacketHandler.eParity parity)
        {
            // Uses the public setters, which the grid binds to, so the Refresh below shows the new
            // values.
            this.BaudRate = baudRate;
            this.DataBits = dataBits;
            this.StopBits = stopBits;
            this.Parity = parity;
            this._parent.PacketReceived();

            // Needed because the values changed in code; without it the grid keeps showing the
            // previous settings.
            this.pgSettings.Refresh();
        }

        private void _packetHandler_PacketWriteReply()
        {
            this._parent.PacketReceived();
        }

        #endregion


        #region Property Grid Variables

        #region Port Settings

        /// <summary>
        /// The converter decides how the enum value is shown as text in the grid and read back from
        /// it.
        /// </summary>
        [TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]
        [DisplayName("Baud Rate")]
        public SACQ50PacketHandler.eBaudRates BaudRate
        {
            get { return this._baudRate; }
            set { this._baudRate = value; }
        }

        [TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]
        [DisplayName("Data Bits")]
        public SACQ50PacketHandler.eDataBits DataBits
        {
            get { return this._dataBits; }
            set { this._dataBits = value; }
        }

        [TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]
        [DisplayName("Stop Bits")]
        public SACQ50PacketHandler.eStopBits StopBits
        {
            get { return this._stopBits; }
            set { this._stopBits = value; }
        }

        [TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]
        [DisplayName("Parity")]
        public SACQ50PacketHandler.eParity Parity
        {
            get { return this._parity; }
            set { this._parity = value; }
        }

        #endregion

        #endregion
    }
}
