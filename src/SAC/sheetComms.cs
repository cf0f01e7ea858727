/*
 * Shows and edits the communication settings of an access-controller device in a property grid and
 * exchanges them with the device. The connection type and fail timeout live in a separate
 * sheetCommsProperties object. The network and serial values live in this sheet's own properties,
 * which the grid binds to by name. LoadRTUData and SaveRTUData each send three packets and return
 * 3, and every read or write reply handler reports one reply to the parent through PacketReceived.
 * The grid's port section shows either the TCP fields or the serial fields, depending on the
 * selected connection type.
 */
using System.ComponentModel;
using Workbench.Controls;
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.SpgSfpeAdapter;
using VellaZa.Controls;
using WorkshopPropertyGrid;

namespace Workbench.SAC
{
    public class sheetComms : Workbench.HandlerBase.CustomSheetBase
    {
        private const string Category = "Comms";

        /// <summary>
        /// Defaults shown until the first TCP settings reply overwrites them.
        /// </summary>
        private string _ipAddress = "192.168.0.0";
        private string _netmask = "255.255.255.0";
        private string _gateway = "192.168.0.0";
        private int _tcpPort = 40001;

        private Comms.SAC.SACPacketHandler.eBaudRates _baudRate =
            Comms.SAC.SACPacketHandler.eBaudRates.Baud115200;

        private Comms.SAC.SACPacketHandler.eDataBits _dataBits =
                    Comms.SAC.SACPacketHandler.eDataBits.Data8;

        private Comms.SAC.SACPacketHandler.eStopBits _stopBits =
            Comms.SAC.SACPacketHandler.eStopBits.Stop1;

        /// <summary>
        /// No initialiser: holds the enum's zero value until a serial settings reply arrives.
        /// </summary>
        private Comms.SAC.SACPacketHandler.eParity _parity;

        private guiSAC _parent;
        private Comms.SAC.SACPacketHandler _packetHandler;
        /// <summary>
        /// The grid's selected object; it holds CommsOption and FailTimeout, which both
        /// BuildFunctionTree and SaveRTUData read.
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
        /// <summary>
        /// Designer layout: the grid fills the sheet and, being anchored on all four sides, resizes
        /// with it.
        /// </summary>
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

        public sheetComms(guiSAC Parent, Comms.SAC.SACPacketHandler pktHandler)
        {
            // Must run first because it creates pgSettings, which the following lines use.
            InitializeComponent();

            this._commsProperties = new sheetCommsProperties();

            _parent = Parent;

            _packetHandler = pktHandler;

            this.pgSettings.SelectedObject = this._commsProperties;
            this.pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(pgSettings_PropertyChanged);
            
            // The three read replies each fill their own part of the settings; the three write
            // replies all go to one handler because each only counts as one reply.
            this._packetHandler.PacketReadCommsOptionReply += new Comms.SAC.PacketReadCommsOptionReplyDelegate(_packetHandler_PacketReadCommsOptionReply);
            this._packetHandler.PacketReadTCPSettingsReply += new Comms.SAC.PacketReadTCPSettingsReplyDelegate(_packetHandler_PacketReadTCPSettingsReply);
            this._packetHandler.PacketReadRS232SettingsReply += new Comms.SAC.PacketReadRS232SettingsReplyDelegate(_packetHandler_PacketReadRS232SettingsReply);
            this._packetHandler.PacketWriteCommsOptionReply += new Comms.SAC.PacketWriteCommsOptionReplyDelegate(_packetHandler_PacketWriteReply);
            this._packetHandler.PacketWriteTCPSettingsReply += new Comms.SAC.PacketWriteTCPSettingsReplyDelegate(_packetHandler_PacketWriteReply);
            this._packetHandler.PacketWriteRS232SettingsReply += new Comms.SAC.PacketWriteRS232SettingsReplyDelegate(_packetHandler_PacketWriteReply);
        }

        #endregion

        public override void SheetSelected()
        {
            // Rebuilding on every selection shows the port fields for the connection type
            // currently held.
            BuildFunctionTree(true);
        }

        /// <summary>
        /// Sets up pgSettings
        /// </summary>
        /// <param name="loadFromRTU">If true, then properties will be initialized using internal
        /// variables which are populated dynamically from the RTU</param>
        private void BuildFunctionTree(bool loadFromRTU)
        {

            if (!_parent.IsOnline)
            {
                loadFromRTU = false;
            }

            this.pgSettings.SelectedObject = this._commsProperties;

            // Ids start at 500: the category takes 500 and the four fields of either branch take
            // 501 to 504, all distinct from id 1, which the change handler below reacts to.
            int id = 500;

            VisualHint.SmartPropertyGrid.PropertyEnumerator rootPortConfig = this.pgSettings.AppendRootCategory(id++, "Port Configuration");

            switch (this._commsProperties.CommsOption)
            {
                case Comms.SAC.SACPacketHandler.eCommsOption.TCP:
                    // Each field binds to this sheet through a property name string, so renaming
                    // IPAddress, Netmask, Gateway or TCPPort means changing the string here too.
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "IP Address", this, "IPAddress", "A static IP Address used by the Security Access Controller.");
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "Net Mask", this, "Netmask", "An IPv4 mask used to divide an IP Address into subnets.");
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "Gateway", this, "Gateway", "The IP Address of the Gateway server for this network.");
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "TCP Port", this, "TCPPort", "The TCP Port that the Security Access Controller will respond to. Must be in the range 1 to 65000.");
                    break;
                case Comms.SAC.SACPacketHandler.eCommsOption.RS232:
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "Baud Rate", this, "BaudRate", "The baud rate used for communication to the Security Access Controller.");
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "Data Bits", this, "DataBits", "The number of data bits used for communication to the Security Access Controller.");
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "Stop Bits", this, "StopBits", "The number of stop bits used for communication to the Security Access Controller.");
                    this.pgSettings.AppendProperty(rootPortConfig, id++,
                        "Parity", this, "Parity", "Specifies if parity is used for comminication to the Security Access Controller.");
                    break;
                // Any other connection type leaves the Port Configuration category empty.
                default:
                    break;
            }
        }

        private void pgSettings_PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            // Id 1 is not one of the ids appended in BuildFunctionTree; a change to it rebuilds
            // the port section from the current CommsOption.
            switch (e.PropertyEnum.Property.Id)
            {
                case 1:
                    this.BuildFunctionTree(true);
                    break;

            }
        }

        #region RTU Access

        public int LoadRTUData()
        {
            // The three reads are sent together; the returned 3 matches the three read reply
            // handlers, each of which calls PacketReceived once.
            this._packetHandler.SendReadCommsOption();
            this._packetHandler.SendReadTCPSettings();
            this._packetHandler.SendReadRS232Settings();

            return 3;
        }

        public int SaveRTUData()
        {
            // FailTimeout is an int in the grid and is cast to uint for the packet.
            this._packetHandler.SendWriteCommsOption(this._commsProperties.CommsOption, (uint)this._commsProperties.FailTimeout);
            // The TCP port is narrowed to ushort; the grid's 1 to 65000 validator keeps edited
            // values within that range.
            this._packetHandler.SendWriteTCPSettings(this._ipAddress, this._netmask, this._gateway, (ushort)this._tcpPort);
            this._packetHandler.SendWriteRS232(this._baudRate, this._dataBits, this._stopBits, this._parity);

            // Three writes, so three write replies are expected through
            // _packetHandler_PacketWriteReply.
            return 3;
        }

        private void _packetHandler_PacketReadCommsOptionReply(Comms.SAC.SACPacketHandler.eCommsOption commType, uint failTimeout)
        {
            // Updating CommsOption does not rebuild the grid here; the port section changes on the
            // next SheetSelected or id 1 change.
            this._commsProperties.CommsOption = commType;
            this._commsProperties.FailTimeout = (int)failTimeout;
            this._parent.PacketReceived();
        }

        private void _packetHandler_PacketReadTCPSettingsReply(string ipAddress, string netmask, string gateway, ushort tcpPort)
        {
            // Set through the public properties so that the grid, which binds to them, shows the
            // device values.
            this.IPAddress = ipAddress;
            this.Netmask = netmask;
            this.Gateway = gateway;
            this.TCPPort = tcpPort;
            this._parent.PacketReceived();
        }

        private void _packetHandler_PacketReadRS232SettingsReply(Comms.SAC.SACPacketHandler.eBaudRates baudRate, Comms.SAC.SACPacketHandler.eDataBits dataBits, Comms.SAC.SACPacketHandler.eStopBits stopBits, Comms.SAC.SACPacketHandler.eParity parity)
        {
            this.BaudRate = baudRate;
            this.DataBits = dataBits;
            this.StopBits = stopBits;
            this.Parity = parity;
            this._parent.PacketReceived();

            // The only reply handler that refreshes the grid; it answers the last of the three
            // reads LoadRTUData sends.
            this.pgSettings.Refresh();
        }

        private void _packetHandler_PacketWriteReply()
        {
            this._parent.PacketReceived();
        }

        #endregion


        #region Property Grid Variables

        // These all need to be public properties so that the prop builder finds them
        // and so that the validators and descriptor strings can be implemented ...

        #region Port Settings

        [PropertyLook(typeof(PropertyIpAddressLook))]
        [PropertyFeel("FeelIpAddress")]
        public string IPAddress
        {
            get { return this._ipAddress; }
            set { this._ipAddress = value; }
        }

        [PropertyLook(typeof(PropertyIpAddressLook))]
        [PropertyFeel("FeelIpAddress")]
        public string Netmask
        {
            get { return this._netmask; }
            set { this._netmask = value; }
        }

        [PropertyLook(typeof(PropertyIpAddressLook))]
        [PropertyFeel("FeelIpAddress")]
        public string Gateway
        {
            get { return this._gateway; }
            set { this._gateway = value; }
        }

        /// <summary>
        /// The range 1 to 65000 matches the help text given in BuildFunctionTree.
        /// </summary>
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 65000)]
        [DisplayName("TCP Port")]
        public int TCPPort
        {
            get { return this._tcpPort; }
            set { this._tcpPort = value; }
        }

        /// <summary>
        /// Enum values are shown through the descriptions provided by EnumDescriptionTypeConverter.
        /// </summary>
        [TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]
        [DisplayName("Baud Rate")]
        public Comms.SAC.SACPacketHandler.eBaudRates BaudRate
        {
            get { return this._baudRate; }
            set { this._baudRate = value; }
        }

        [TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]
        [DisplayName("Data Bits")]
        public Comms.SAC.SACPacketHandler.eDataBits DataBits
        {
            get { return this._dataBits; }
            set { this._dataBits = value; }
        }

        [TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]
        [DisplayName("Stop Bits")]
        public Comms.SAC.SACPacketHandler.eStopBits StopBits
        {
            get { return this._stopBits; }
            set { this._stopBits = value; }
        }

        [TypeConverter(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]
        [DisplayName("Parity")]
        public Comms.SAC.SACPacketHandler.eParity Parity
        {
            get { return this._parity; }
            set { this._parity = value; }
        }

        #endregion

        #endregion


        #region Load & Save Files

        public void SaveToDisk(IniFile saveFile)
        {
            // no user data to save
        }

        public void LoadFromDisk(IniFile loadFile)
        {
            // no user data
        }

        #endregion
    }
}
