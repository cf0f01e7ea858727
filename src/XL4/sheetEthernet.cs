using System;
using System.Collections;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;
using VellaZa.Controls;
using Workbench.HandlerBase;
using Workbench.Controls;

namespace Workbench.XL4
{
    /// <summary>
    /// Property sheet for the Ethernet port: the port function, addresses and TCP ports, loaded
    /// from and written to the RTU and to INI files.
    /// </summary>
    public class sheetEthernet : CustomSheetBase
    {
        private const string Category = @"Ethernet";
        private System.ComponentModel.IContainer components;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private FeedbackButton btnUpdate;
        private Label lblPortUsage;
        private guiXL4 _parent;
        private Comms.XL4.XL4PacketHandler _packetHandler;
        private sheetEthernetProperties _ethernetProperties;

        /// <summary>
        /// Only these functions may be offered for the Ethernet port; the list shown is further
        /// narrowed by what the product supports.
        /// </summary>
        private Comms.XL4.XL4PacketHandler.PortDeviceType[] _validPortFunctions = 
            new Comms.XL4.XL4PacketHandler.PortDeviceType[]
            {
                Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG,
                Comms.XL4.XL4PacketHandler.PortDeviceType.DNP3,
                Comms.XL4.XL4PacketHandler.PortDeviceType.BASECOMS,
                Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS,
                Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP
            };

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.btnUpdate = new Workbench.Controls.FeedbackButton();
            this.lblPortUsage = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pgSettings.CommentsVisibility = true;
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlDark;
            this.pgSettings.DisableModeGrayedOut = false;
            this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Location = new System.Drawing.Point(0, 32);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.TypeMode;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 300);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.SGControlBeginOrEnd;
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpdate.Location = new System.Drawing.Point(361, 351);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(98, 24);
            this.btnUpdate.TabIndex = 3;
            this.btnUpdate.Text = "Update RTU";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lblPortUsage
            // 
            this.lblPortUsage.AutoSize = true;
            this.lblPortUsage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPortUsage.Location = new System.Drawing.Point(4, 8);
            this.lblPortUsage.Name = "lblPortUsage";
            this.lblPortUsage.Size = new System.Drawing.Size(159, 16);
            this.lblPortUsage.TabIndex = 38;
            this.lblPortUsage.Text = "Ethernet: Not Configured";
            // 
            // sheetEthernet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblPortUsage);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetEthetnet";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// The sheet subscribes to the packet handler's TCP settings reply here and never
        /// unsubscribes, so the handler keeps the sheet alive.
        /// </summary>
        public sheetEthernet(
            guiXL4 Parent, 
            Comms.XL4.XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            // Create any objects required
            _ethernetProperties = new sheetEthernetProperties();

            _parent = Parent;
            _packetHandler = pktHandler;
            _packetHandler.PacketReadTCPSettingsReply += 
                _packetHandler_PacketReadTCPSettingsReply;

            //// wire up the property grid delegates here
            this.pgSettings.SelectedObject = _ethernetProperties;
            pgSettings.PropertyChanged += pgSettings_PropertyChanged;
            pgSettings.DisplayedValuesNeeded += 
                pgSettings_DisplayedValuesNeeded;
        }

        // Returns the port function name and port number for
        // use by the "Communications" screen status
        public string GetPortStatus()
        {
            // An unconfigured port shows only its function name, with no address or port attached.
            if (_ethernetProperties.PortFunction == 
                _parent.PortFunctionNameFromId(
                    Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG))
            {
                return _ethernetProperties.PortFunction;
            }
            else
            {
                return 
                    _ethernetProperties.PortFunction + " - " +
                    _ethernetProperties.IPAddress + ":" +
                    _ethernetProperties.TCPPort.ToString();
            }
        }

        /// <summary>
        /// The tree is rebuilt each time the sheet is shown, reading from the RTU when it is
        /// online.
        /// </summary>
        public override void SheetSelected()
        {
            // Create the list of available functions
            BuildFunctionTree(true);

            btnUpdate.Enabled = _parent.IsOnline;
        }

        public override void SheetDeselected() { }

        public override void ConnectionTerminated()
        {
            btnUpdate.Enabled = false;
        }

        /// <summary>
        /// Rebuilds the grid for the current port function; when loadFromRTU is true the function's
        /// own properties may be read from the unit.
        /// </summary>
        private void BuildFunctionTree(bool loadFromRTU)
        {
            // by default, we can't load values from an RTU that isn't there
            if (_parent.IsOnline == false)
            {
                loadFromRTU = false;
            }

            this.pgSettings.SelectedObject = _ethernetProperties;

            // Start with the port function root categories
            int order = 500;
            PropertyEnumerator peRoot = pgSettings.AppendRootCategory(order++, "Port Functionality");

            //// Adding a property to the root category will change the port function
            //// to that selection.  All other selections will be based on
            //// this selection...
            PropertyEnumerator pe = pgSettings.AppendProperty(peRoot, order++, 
                "Port Function", _ethernetProperties,
                "PortFunction",
                "This list provides the selection of functions that port can be used for.");
            pe.Property.Feel = pgSettings.GetRegisteredFeel("list");

            // Now that we have all the basic port stuff, we need to load whatever
            // configuration we need for the port function we've selected
            portFnBase pfItem = 
                _parent.PortFunctionFromName(_ethernetProperties.PortFunction);
            pfItem.LoadDeviceFunctionSpecificProperties(pgSettings, peRoot, ref order, loadFromRTU);
            
            // Update the communications screen
            lblPortUsage.Text =
                String.Format("Ethernet: {0}", pfItem.PortFunctionName);

            // There is a configuration setting to be made for the Modbus Slave Loop i/f
            // This section of code determines if the current selection is that configuration
            // item and if so, disables some fields
            bool disableIPAddresses = false;
            // Modbus Slave Loop changes which address fields can be edited.
            if (_parent.PortFunctionIdFromName(PortFunction) ==
                Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP)
            {
                disableIPAddresses = true;
            }
            // Properties 4, 5 and 6 are found by fixed id, so they must keep those ids in the
            // property class; 5 and 6 are enabled only for the slave loop, and 4 only otherwise.
            PropertyEnumerator pe2 = pgSettings.FindProperty(5);
            pgSettings.EnableProperty(pe2, disableIPAddresses);
            pe2 = pgSettings.FindProperty(6);
            pgSettings.EnableProperty(pe2, disableIPAddresses);
            pe2 = pgSettings.FindProperty(4);
            pgSettings.EnableProperty(pe2, !disableIPAddresses);
        }

        /// <summary>
        /// The port function object is looked up before the switch, so on a function change it is
        /// the old function that gets told of the change below.
        /// </summary>
        private void pgSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
            // determine what port the active CustomSheet belongs to
            portFnBase pfItem = 
                _parent.PortFunctionFromName(_ethernetProperties.PortFunction);

            int propId = e.PropertyEnum.Property.Id;
            switch (propId)
            {
                // Order matters: the tree is rebuilt for the new function, the default port is
                // set, then the settings are written to the RTU with that port.
                case 501: // Port Function
                    // rebuild the properties tree
                    BuildFunctionTree(true);

                    // set the new port default port number
                    SetPortDefaults();

                    // unless the port function is Modbus Slave, update the IPB modules
                    if(pfItem as portFnModbusSlave == null)
                    {
                        // The IPB modules are updated unless the previous function was Modbus
                        // Slave.
                        _parent.UpdateIPBModules(242, null);
                    }

                    WriteTCPSettings();
                    break;


            }
            
            // notify the selected Port CustomSheet that a property changed
            pfItem.PropertyChanged(e.PropertyEnum.Property.Id);
        }

        // whenever they change the port function, this function will
        // update the port number to the default
        private void SetPortDefaults()
        {

            // find the base port_function class
            portFnBase pfItem = 
                _parent.PortFunctionFromName(_ethernetProperties.PortFunction);

            // Replaces any port the user entered with the default for the selected function.
            _ethernetProperties.TCPPort = pfItem.PortTCPPort;
        }

        private void pgSettings_DisplayedValuesNeeded(object sender, DisplayedValuesNeededEventArgs e)
        {
            int propId = e.PropertyEnum.Property.Id;
            switch (propId)
            {
                case 501: // Port Function
                    // We should ask each of the defined Port functionalities
                    // if it is available on the product
                    ArrayList availableFunctions = new ArrayList();
                    // Offers only the functions the product reports as available, in the order of
                    // the list above.
                    for (int i = 0; i < _validPortFunctions.GetLength(0); i++)
                    {
                        if (_parent.PortFunctionAvailable(_validPortFunctions[i]))
                        {
                            availableFunctions.Add(
                                _parent.PortFunctionNameFromId(_validPortFunctions[i]));
                        }
                    }
                    e.DisplayedValues = availableFunctions.ToArray(typeof(string)) as string[];
                    break;
            }
        }


        // Properties we expose to get the data the user has set
        public string PortFunction
        {
            get { return _ethernetProperties.PortFunction; }
        }

        public string IPAddress
        {
            get { return _ethernetProperties.IPAddress; }
        }

        public string NetMask
        {
            get { return _ethernetProperties.NetMask; }
        }

        public string Gateway
        {
            get { return _ethernetProperties.Gateway; }
        }

        // Called when the RTU is connected for the first time, so that the IPA, Port & Port Usage
        // are updated
        public int LoadRTUData()
        {
            // We need to obtain our data from the RTU
            _packetHandler.SendReadTCPSettings();
            return 1;
        }

        // Called when the RTU is connected for the first time, so that the IPA, Port & Port Usage
        // are stored to the RTU
        public int SaveRTUData()
        {
            // We need to save our data to the RTU
            WriteTCPSettings();

            // also save the port function specific data to the RTU
            portFnBase pfItem = _parent.PortFunctionFromName(_ethernetProperties.PortFunction);
            pfItem.SaveDeviceFunctionSpecificProperties();

            return 1;
        }

        /// <summary>
        /// Fills every setting from the RTU reply, then rebuilds the tree because the port function
        /// may have changed.
        /// </summary>
        private void _packetHandler_PacketReadTCPSettingsReply(
            Comms.XL4.XL4PacketHandler.PortDeviceType deviceType, 
            string ipAddress, 
            string netMask, 
            string gateway, 
            ushort tcpPort, 
            string remoteIP, 
            ushort remoteTCPPort)
        {
            _ethernetProperties.IPAddress = ipAddress;
            _ethernetProperties.NetMask = netMask;
            _ethernetProperties.Gateway = gateway;
            _ethernetProperties.TCPPort = tcpPort;
            _ethernetProperties.RemoteIP = remoteIP;
            _ethernetProperties.RemotePort = remoteTCPPort;
            _ethernetProperties.PortFunction = 
                _parent.PortFunctionNameFromId(deviceType);

            //new port function requires the property tree to be rebuilt
            BuildFunctionTree(true);

            // Indicate that we received a valid response
            _parent.PacketReceived();
        }

        private void WriteTCPSettings()
        {
            // Nothing is sent while offline; changes stay in the sheet only.
            if (_parent.IsOnline)
            {
                Comms.XL4.XL4PacketHandler.PortDeviceType devType = 
                    _parent.PortFunctionIdFromName(_ethernetProperties.PortFunction);

                _packetHandler.SendWriteTCPSettings(
                    devType, _ethernetProperties.IPAddress,
                    _ethernetProperties.NetMask,
                    _ethernetProperties.Gateway,
                    (ushort)_ethernetProperties.TCPPort,
                    _ethernetProperties.RemoteIP,
                    (ushort)_ethernetProperties.RemotePort);
            }
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            WriteTCPSettings();

            // also save the port function specific data to the RTU
            portFnBase pfItem = 
                _parent.PortFunctionFromName(
                    _ethernetProperties.PortFunction);
            pfItem.SaveDeviceFunctionSpecificProperties();
        }

        // Functions used to save and load settings from disk. These are used
        // to save RTU configuration data to the harddrive for later upload if need be
        public void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "IP Address",
                _ethernetProperties.IPAddress);

            saveFile.IniWriteValue(Category, "Net Mask",
                _ethernetProperties.NetMask);

            saveFile.IniWriteValue(Category, "Gateway",
                _ethernetProperties.Gateway);

            saveFile.IniWriteValue(Category, "TCP Port",
                _ethernetProperties.TCPPort.ToString());

            saveFile.IniWriteValue(Category, "Remote IP",
                _ethernetProperties.RemoteIP);

            saveFile.IniWriteValue(Category, "Remote Port",
                _ethernetProperties.RemotePort.ToString());

            saveFile.IniWriteValue(Category, "Device Type",
                _ethernetProperties.PortFunction);

            // Save any port function specific settings
            portFnBase preload =
                _parent.PortFunctionFromName(_ethernetProperties.PortFunction);
            if (preload != null)
            {
                preload.SaveToDisk(saveFile);
            }
        }

        // Functions used to save and load settings from disk. These are used
        // to save RTU configuration data to the harddrive for later upload if need be
        public void LoadFromDisk(IniFile loadFile)
        {
            // Missing keys fall back to these defaults, so an old or partial INI file still loads.
            _ethernetProperties.IPAddress =
                loadFile.IniReadValue(Category, "IP Address", "192.168.0.0");

            _ethernetProperties.NetMask =
                loadFile.IniReadValue(Category, "Net Mask", "255.255.255.0");

            _ethernetProperties.Gateway =
                loadFile.IniReadValue(Category, "Gateway", "192.168.0.0");

            _ethernetProperties.TCPPort =
                loadFile.IniReadInt(Category, "TCP Port", 20000);

            _ethernetProperties.RemoteIP =
                loadFile.IniReadValue(Category, "Remote IP", "0.0.0.0");

            _ethernetProperties.RemotePort =
                loadFile.IniReadInt(Category, "Remote Port", 20000);

            _ethernetProperties.PortFunction =
                loadFile.IniReadValue(Category, "Device Type", "Not Configured");

            //new port function requires the property tree to be rebuilt
            BuildFunctionTree(false);

            // Load any port function specific settings
            portFnBase preload =
                _parent.PortFunctionFromName(_ethernetProperties.PortFunction);
            if (preload != null)
            {
                preload.LoadFromDisk(loadFile);
            }
        }
    }
}
