/*
 * Binds an RS232A port settings object to a property grid, moves those settings between the grid,
 * an INI file and the RTU over the packet handler, and can verify a GPRS link. BuildFunctionTree
 * rebuilds the grid from the selected port function, and the matching port function object adds
 * its own properties and gets every property change passed on to it. RTU reads are asynchronous:
 * LoadRTUData sends a request and the reply event fills the properties and rebuilds the tree.
 * Writes to the RTU go out only while the parent is online. During LoadFromDisk a flag makes grid
 * change events return early.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VellaZa.Controls;
using Comms.Base;
using Comms.XL4;
using Workbench.HandlerBase;
using WorkshopPropertyGrid;
using VisualHint.SmartPropertyGrid;
using Workbench.Controls;

namespace Workbench.XL4
{
    public partial class sheetRS232A : CustomSheetBase
    {
        /// <summary>
        /// INI section name used for every key this sheet reads and writes, apart from the
        /// text-based flow control lookup in LoadFromDisk.
        /// </summary>
        private const string Category = "RS232";
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        private sheetRS232AProperties _rs232AProperties;
        private VellaZa.Controls.frmPleaseWait _frmPleaseWait;
        /// <summary>
        /// The address and port are captured when verification starts, so the result message names
        /// the endpoint that was actually tested even if the grid is edited while waiting.
        /// </summary>
        private int _verifyTCPPort = 0;
        private String _verifyIPAddr = "";
        /// <summary>
        /// Set only for the duration of LoadFromDisk; pgSettings_PropertyChanged returns at once
        /// while it is true.
        /// </summary>
        private Boolean _loadingFromDisk = false;

        /// <summary>
        /// Candidate entries for the Port Function dropdown; pgSettings_DisplayedValuesNeeded keeps
        /// those the parent reports as available, in this order.
        /// </summary>
        XL4PacketHandler.PortDeviceType[] _validPortFunctions = new XL4PacketHandler.PortDeviceType[] 
        { 
            XL4PacketHandler.PortDeviceType.NOTCNFG,
            XL4PacketHandler.PortDeviceType.BASECOMS,
            XL4PacketHandler.PortDeviceType.PLCMOD,
            XL4PacketHandler.PortDeviceType.DNP3,
            XL4PacketHandler.PortDeviceType.MODBUS,
            XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP,
            XL4PacketHandler.PortDeviceType.TAIT_FFSK_DATA,
            XL4PacketHandler.PortDeviceType.RADIO_RS232A,
            XL4PacketHandler.PortDeviceType.Q71_RADIO,
            XL4PacketHandler.PortDeviceType.SLAVERADIO,
            XL4PacketHandler.PortDeviceType.MODEM,
            XL4PacketHandler.PortDeviceType.EM770W,
            XL4PacketHandler.PortDeviceType.VELLAZA_TELIT,
            XL4PacketHandler.PortDeviceType.SDI12
        };

 
        /// <summary>
        /// The settings reply handler is attached here once for the life of the sheet, so any later
        /// LoadRTUData reply lands in _packetHandler_PacketReadRS232ASettingsReply.
        /// </summary>
        public sheetRS232A(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            _rs232AProperties = new sheetRS232AProperties();

            _parent = Parent;
            _packetHandler = pktHandler;
            pnlInstruction.Visible = false;
            pnlInstruction.Initialise(this);

            _packetHandler.PacketReadRS232ASettingsReply += new PacketReadRS232ASettingsReplyDelegate(_packetHandler_PacketReadRS232ASettingsReply);

            pgSettings.SelectedObject = _rs232AProperties;
            pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(pgSettings_PropertyChanged);
            pgSettings.DisplayedValuesNeeded += new VisualHint.SmartPropertyGrid.PropertyGrid.DisplayedValuesNeededEventHandler(pgSettings_DisplayedValuesNeeded);
        }

        /// <summary>
        /// Returns the bare function name when the port is not configured; otherwise function, baud
        /// and parity, where a parity description of "None" becomes "No" so the text ends ", No
        /// Parity".
        /// </summary>
        public String GetPortStatus()
        {
            if(_rs232AProperties.PortFunction == _parent.PortFunctionNameFromId(XL4PacketHandler.PortDeviceType.NOTCNFG)) 
            {
                return _rs232AProperties.PortFunction;
            } 
            else 
            {
                String P = EnumDescription(_rs232AProperties.Parity);
                if (P == "None") P = "No";
                return String.Format("{0} - {1}, {2} Parity", _rs232AProperties.PortFunction, EnumDescription(_rs232AProperties.BaudRate),P );
            }
        }

        /// <summary>
        /// Rebuilds the grid each time the sheet is shown, asking for an RTU load (which
        /// BuildFunctionTree drops when offline), and enables the RTU buttons only when online.
        /// </summary>
        public override void SheetSelected()
        {
            BuildFunctionTree(true);
            btnUpdate.Enabled = _parent.IsOnline;
            btnDiagnostics.Enabled = _parent.IsOnline;
        }

        public override void SheetDeselected()
        {
            pnlInstruction.Visible = false;
        }

        public override void ConnectionTerminated()
        {
            btnUpdate.Enabled = false;
            btnDiagnostics.Enabled = false;
        }

        /// <summary>
        /// Ids start at 500, so the root category takes 500 and Port Function takes 501; the next
        /// id, 502, is passed by ref to the function-specific loader, which can advance it as it
        /// appends properties.
        /// </summary>
        private void BuildFunctionTree(Boolean loadFromRTU)
        {
            // Offline there is no RTU to read from, so callers asking for an RTU load get a
            // local-only rebuild.
            if (_parent.IsOnline == false) loadFromRTU = false;
            pgSettings.SelectedObject = _rs232AProperties;
            int id = 500;
            PropertyEnumerator cat = pgSettings.AppendRootCategory(id++, "Port Functionality");
            PropertyEnumerator p = pgSettings.AppendProperty(cat, id++, "Port Function", _rs232AProperties, "PortFunction", "This list provides the selection of functions that port can be used for.");
            p.Property.Feel = pgSettings.GetRegisteredFeel("list");

            // Add the specific port function properties depending on which has been selected
            portFnBase pfn = _parent.PortFunctionFromName(_rs232AProperties.PortFunction);
            pfn.LoadDeviceFunctionSpecificProperties(pgSettings, cat, ref id, loadFromRTU);
            // The verify button is shown only when online with the VELLAZA_TELIT function
            // selected, and is hidden in every other case.
            btnVerify.Visible = false;
            if (_parent.IsOnline)
            {
                XL4PacketHandler.PortDeviceType DevType = _parent.PortFunctionIdFromName(_rs232AProperties.PortFunction);
                if(DevType == XL4PacketHandler.PortDeviceType.VELLAZA_TELIT) 
                {
                    btnVerify.Visible = true;
                }
            }
            lblPortUsage.Text = String.Format("RS232A: {0}",pfn.PortFunctionName);

            // Property 5 is enabled only while FlowControl is FlowRTSDelay; the same rule is
            // reapplied in pgSettings_PropertyChanged when property 4 changes.
            PropertyEnumerator pD = pgSettings.FindProperty(5);
            pgSettings.EnableProperty(pD, (_rs232AProperties.FlowControl == XL4PacketHandler.RS232FlowControl.FlowRTSDelay));
        }

        /// <summary>
        /// Handles grid edits by id: 501 is the Port Function entry created in BuildFunctionTree.
        /// After the switch, every change, including those ids, is also passed to the current port
        /// function object.
        /// </summary>
        void pgSettings_PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            if (_loadingFromDisk == true) return;
            portFnBase pfn = _parent.PortFunctionFromName(_rs232AProperties.PortFunction);
            switch (e.PropertyEnum.Property.Id)
            {
                // Changing the function re-enables properties 1 to 4, rebuilds the tree, applies
                // the function's default baud, parity and flow control, then writes to the RTU,
                // which WriteRS232Settings skips when offline.
                case 501:
                    pgSettings.EnableProperty(pgSettings.FindProperty(1), true);
                    pgSettings.EnableProperty(pgSettings.FindProperty(2), true);
                    pgSettings.EnableProperty(pgSettings.FindProperty(3), true);
                    pgSettings.EnableProperty(pgSettings.FindProperty(4), true);
                    // A slave radio gets its defaults reset and a local-only rebuild; every other
                    // function rebuilds with an RTU load.
                    if (pfn is portFnSlaveRadio) 
                    {
                        pfn.DefaultSettings();
                        BuildFunctionTree(false);
                    } 
                    else 
                    {
                        BuildFunctionTree(true);
                    }
                    SetPortDefaults();
                    // Any function other than Modbus slave passes null for the MODBUS_SLAVE_SETUP
                    // module to the parent.
                    if (!(pfn is portFnModbusSlave))
                    {
                        // Make sure modbus slave settings tab is hidden
                        _parent.UpdateIPBModules(XL4PacketHandler.XL4JalvevikDataDeviceType.MODBUS_SLAVE_SETUP, null);
                    }
                    WriteRS232Settings();
               break;

                case 4:
                    PropertyEnumerator pD = pgSettings.FindProperty(5);
                    pgSettings.EnableProperty(pD, (_rs232AProperties.FlowControl == XL4PacketHandler.RS232FlowControl.FlowRTSDelay));
                    break;

                // 502 is the first id handed to the function-specific loader; for SDI12 its change
                // needs the tree rebuilt without an RTU read.
                case 502:
                    if(pfn is portFnSDI12) 
                    {
                        // Re-layout property tree for the new frame type
                        BuildFunctionTree(false);
                    }
                    break;

            }
            
            pfn.PropertyChanged(e.PropertyEnum.Property.Id);

        }

        /// <summary>
        /// Overwrites baud, parity and flow control with the chosen function's defaults, so user
        /// values for these are lost on a function change.
        /// </summary>
        private void SetPortDefaults()
        {
            portFnBase pfn = _parent.PortFunctionFromName(_rs232AProperties.PortFunction);
            _rs232AProperties.BaudRate = pfn.PortBaudRate;
            _rs232AProperties.Parity = pfn.PortParity;
            _rs232AProperties.FlowControl = pfn.PortFlowControl;
            // For the Q71 radio, the RADIO_CONFIG function's SettleTime is raised to at least 200
            // and saved: 150 becomes 200, while 250 is left alone and not saved again.
            if (_rs232AProperties.PortFunction == _parent.PortFunctionNameFromId(XL4PacketHandler.PortDeviceType.Q71_RADIO))
            {
                portFnRadioConfig pf = _parent.PortFunctionFromName(_parent.PortFunctionNameFromId(XL4PacketHandler.PortDeviceType.RADIO_CONFIG)) as portFnRadioConfig;
                if (pf.SettleTime < 200)
                {
                    pf.SettleTime = 200;
                    pf.SaveDeviceFunctionSpecificProperties();
                }
            }      
        }

        /// <summary>
        /// Supplies the Port Function dropdown choices; the list can be empty if the parent reports
        /// no function as available.
        /// </summary>
        void pgSettings_DisplayedValuesNeeded(object sender, DisplayedValuesNeededEventArgs e)
        {
            switch(e.PropertyEnum.Property.Id) {
                case 501:
                    ArrayList devTyps = new ArrayList();

                    for(int i=0;i<_validPortFunctions.GetLength(0);i++) 
                    {
                        if(_parent.PortFunctionAvailable(_validPortFunctions[i]) == true) 
                        {
                            devTyps.Add(_parent.PortFunctionNameFromId(_validPortFunctions[i]));
                        }
                    }
                    e.DisplayedValues = devTyps.ToArray(typeof(string)) as string[];
                    break;
            }

        }

        public string PortFunction
        {
            get { return _rs232AProperties.PortFunction; }
        }

        /// <summary>
        /// Only sends the read request and returns 1; the settings arrive later through the reply
        /// event wired in the constructor.
        /// </summary>
        public int LoadRTUData()
        {
            _packetHandler.SendReadRS232ASettings();
            return 1;
        }

        /// <summary>
        /// Same steps as the Update RTU button: write the port settings, then let the current
        /// function save its own properties.
        /// </summary>
        public int SaveRTUData()
        {
            WriteRS232Settings();
            portFnBase pfn = _parent.PortFunctionFromName(_rs232AProperties.PortFunction);
            pfn.SaveDeviceFunctionSpecificProperties();
            return 1;
        }

        /// <summary>
        /// Copies the RTU's reply into the bound properties, notifies the parent, then rebuilds the
        /// grid with an RTU load so the function-specific properties are fetched too.
        /// </summary>
        void _packetHandler_PacketReadRS232ASettingsReply(XL4PacketHandler.PortDeviceType deviceType, XL4PacketHandler.RS232BaudRates baud, XL4PacketHandler.RS232Parity parity, XL4PacketHandler.RS232StopBits stopBits, XL4PacketHandler.RS232FlowControl flow, int retries, int rtsDelay, int intercharTimeout)
        {
            _rs232AProperties.PortFunction = _parent.PortFunctionNameFromId(deviceType);
            _rs232AProperties.BaudRate = baud;
            _rs232AProperties.Parity = parity;
            _rs232AProperties.FlowControl = flow;
            _rs232AProperties.StopBits = stopBits;
            _rs232AProperties.RTSDelay = rtsDelay;
            _rs232AProperties.NumRetries = retries;
            _parent.PacketReceived();
            BuildFunctionTree(true);
        }

        /// <summary>
        /// The intercharacter timeout sent with the port settings is taken from the PACKET_CONFIG
        /// port function, not from this sheet's properties.
        /// </summary>
        void WriteRS232Settings()
        {
            if (_parent.IsOnline == true)
            {
                portFnPacketConfig pf = _parent.PortFunctionFromName(_parent.PortFunctionNameFromId(XL4PacketHandler.PortDeviceType.PACKET_CONFIG)) as portFnPacketConfig;
                XL4PacketHandler.PortDeviceType port = _parent.PortFunctionIdFromName(_rs232AProperties.PortFunction);
                _packetHandler.SendWriteRS232ASettings(port, _rs232AProperties.BaudRate, _rs232AProperties.Parity, _rs232AProperties.StopBits, _rs232AProperties.FlowControl, _rs232AProperties.NumRetries, _rs232AProperties.RTSDelay,pf.IntercharTimeout);
            }
        }


        private void btnUpdate_Click(object sender, EventArgs e)
        {
            WriteRS232Settings();
            portFnBase pfn = _parent.PortFunctionFromName(_rs232AProperties.PortFunction);
            pfn.SaveDeviceFunctionSpecificProperties();
       }

        private void btnDiagnostics_Click(object sender, EventArgs e)
        {
            _parent.ShowDiagnostics(frmDiagnostics.PacketDiagnostics.RS232A);
        }

        /// <summary>
        /// Acts only for a GPRS port function and only when no verification is pending, which the
        /// non-null wait form marks. The reply, failure and disconnect handlers are attached before
        /// the request is sent, so an early reply is not missed. ShowDialog blocks until
        /// VerifyTidyUp closes the form, and the using block then disposes it.
        /// </summary>
        private void btnVerify_Click(object sender, EventArgs e)
        {
            portFnBase pfn = _parent.PortFunctionFromName(_rs232AProperties.PortFunction);
            if (pfn is portFnGPRS) 
            {
                if (_frmPleaseWait == null) 
                {
                    portFnGPRS pf = pfn as portFnGPRS;
                    _packetHandler.PacketVerifyGPRSSettingsReply += new PacketVerifyGPRSSettingsReplyDelegate(_packetHandler_PacketVerifyGPRSSettingsReply);
                    _packetHandler.PacketReplyFailure += new PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);
                    _packetHandler.USBDisconnected += new USBDisconnectedDelegate(_packetHandler_USBDisconnected);
                    _verifyIPAddr = pf.IPAddress;
                    _verifyTCPPort = pf.TCPPort;
                    _packetHandler.SendVerifyGPRS(_verifyIPAddr, (ushort)_verifyTCPPort);
                    _frmPleaseWait = new frmPleaseWait();
                    _frmPleaseWait.SetTitle("Verifying IP Address");
                    using (_frmPleaseWait)
                        _frmPleaseWait.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Tidies up first so the handlers are detached and the wait dialog closes before the
        /// result panel is shown.
        /// </summary>
        void _packetHandler_PacketVerifyGPRSSettingsReply(bool success)
        {
            VerifyTidyUp();
            lblInstrTitle.Text = "Verify GRPS Connection";
            lblInstr.Text = String.Format("The attempt to connect to {0}:{1} {2}", _verifyIPAddr, _verifyTCPPort, (success == true) ? "was successful" : "failed!");
            pnlInstruction.ShowPanel();
        }

        private void btnInstrOK_Click(object sender, EventArgs e)
        {
           pnlInstruction.HidePanel();
        }

        /// <summary>
        /// Disconnect and reply failure both end a pending verification without showing a result.
        /// </summary>
        void _packetHandler_USBDisconnected()
        {
            VerifyTidyUp();
        }

        void _packetHandler_PacketReplyFailure(string Reason)
        {
            VerifyTidyUp();
        }

        /// <summary>
        /// The null check makes repeat calls harmless: only the first event after a verify detaches
        /// the handlers and closes the form. Removing a new delegate instance works because C#
        /// delegates compare equal by target and method.
        /// </summary>
        private void VerifyTidyUp()
        {
            if (_frmPleaseWait != null)
            {
                _packetHandler.PacketReplyFailure -= new PacketReplyFailureDelegate(_packetHandler_PacketReplyFailure);
                _packetHandler.USBDisconnected -= new USBDisconnectedDelegate(_packetHandler_USBDisconnected);
                _packetHandler.PacketVerifyGPRSSettingsReply -= new PacketVerifyGPRSSettingsReplyDelegate(_packetHandler_PacketVerifyGPRSSettingsReply);
                _frmPleaseWait.Close();
                _frmPleaseWait = null;
            }
        }

        #region Save & Load settings

        /// <summary>
        /// Writes this sheet's keys under the RS232 section, then lets the port function add its
        /// own settings if the name resolves to one.
        /// </summary>
        public void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "Device Type", _rs232AProperties.PortFunction);
            saveFile.IniWriteEnum(Category, "Baud Rate", _rs232AProperties.BaudRate);
            saveFile.IniWriteEnum(Category, "Parity", _rs232AProperties.Parity);
            saveFile.IniWriteEnum(Category, "StopBits", _rs232AProperties.StopBits);
            saveFile.IniWriteEnum(Category, "Flow Control", _rs232AProperties.FlowControl);
            saveFile.IniWriteValue(Category, "RTS Delay", _rs232AProperties.RTSDelay.ToString());
            saveFile.IniWriteValue(Category, "Retries", _rs232AProperties.NumRetries.ToString());
            saveFile.IniWriteValue(Category, "Retry Delay", _rs232AProperties.RetryDelay.ToString());

            portFnBase pfn = _parent.PortFunctionFromName(_rs232AProperties.PortFunction);
            if (pfn != null)
            {
                pfn.SaveToDisk(saveFile);
            }

        }

        /// <summary>
        /// Reads the function first so its default baud can serve as the fallback, or 9600 if the
        /// name does not resolve. The flag is cleared in finally so an exception cannot leave grid
        /// change handling switched off.
        /// </summary>
        public void LoadFromDisk(IniFile loadFile)
        {
            try
            {
                _loadingFromDisk = true;
                _rs232AProperties.PortFunction = ConvertLegacyPortFunctionNames(_parent,loadFile.IniReadValue(Category, "Device Type", "Not Configured"));
                XL4PacketHandler.RS232BaudRates DefaultBaud = XL4PacketHandler.RS232BaudRates.Baud9600;
                portFnBase pfn = _parent.PortFunctionFromName(_rs232AProperties.PortFunction);
                if (pfn != null)
                {
                    DefaultBaud = pfn.PortBaudRate;
                }
                _rs232AProperties.BaudRate = loadFile.IniReadEnum<XL4PacketHandler.RS232BaudRates>(Category, "Baud Rate", DefaultBaud);
                _rs232AProperties.Parity = loadFile.IniReadEnum<XL4PacketHandler.RS232Parity>(Category, "Parity", XL4PacketHandler.RS232Parity.ParityNone);
                _rs232AProperties.StopBits = loadFile.IniReadEnum<XL4PacketHandler.RS232StopBits>(Category, "StopBits", XL4PacketHandler.RS232StopBits.StopBits1);
                _rs232AProperties.NumRetries = loadFile.IniReadInt(Category, "Retries", 5);
                _rs232AProperties.RetryDelay = loadFile.IniReadInt(Category, "Retry Delay", 10);

                // 9999 is the default used when the key is absent; a present RTS Delay key means
                // flow control is stored as an enum under the RS232 section.
                int Temp = loadFile.IniReadInt(Category, "RTS Delay", 9999);
                if (Temp != 9999)
                {
                    _rs232AProperties.RTSDelay = Temp;
                    _rs232AProperties.FlowControl = loadFile.IniReadEnum<XL4PacketHandler.RS232FlowControl>(Category, "Flow Control", XL4PacketHandler.RS232FlowControl.FlowNone);
                }
                else
                {
                    // Without an RTS Delay key, flow control is read as text from key "RTS/CTS" in
                    // the "Flow Control" section and matched ignoring case.
                    string sTemp = loadFile.IniReadValue("Flow Control", "RTS/CTS", "Not Used");
                    switch (sTemp.ToLower())
                    {
                        case "not used":
                            _rs232AProperties.FlowControl = XL4PacketHandler.RS232FlowControl.FlowNone;
                            break;
                        case "rts/cts":
                            _rs232AProperties.FlowControl = XL4PacketHandler.RS232FlowControl.FlowRTSCTS;
                            break;
                        // Any other text is treated as an RTS delay whose number is the leading
                        // digits: "50ms" splits on non-digits to "50", giving 50, while text
                        // starting with a non-digit gives an empty first part, TryParse fails and
                        // the delay is 0.
                        default:
                            _rs232AProperties.FlowControl = XL4PacketHandler.RS232FlowControl.FlowRTSDelay;
                            Temp = 0;
                            int.TryParse(Regex.Split(sTemp, @"[^\d]")[0], out Temp);
                            _rs232AProperties.RTSDelay = Temp;
                            break;
                    }
                }
                // The grid is rebuilt before the function loads its own settings, and with no RTU
                // read, so the file's values are not replaced by RTU data.
                BuildFunctionTree(false);
                if (pfn != null)
                {
                    pfn.LoadFromDisk(loadFile);
                }
            }
            finally
            {
                _loadingFromDisk = false;
            }
        }

        #endregion

    }
}
