/*
 * Port function for a cellular link to a base station. It holds the RTU address, the base station
 * IP address and TCP port, the PDP settings, and the read-only modem firmware and RSSI. The
 * constructor finds the parent's "Packet Config" port function and subscribes to two packet
 * handler replies. LoadDeviceFunctionSpecificProperties adds grid rows, hands off to the packet
 * config, and can ask the RTU for its values. The replies then overwrite the fields and refresh
 * the grid. Values are stored in an INI file and written to the RTU through the packet handler,
 * and the packet config is always handled after this class's own values.
 */
using System;
using System.Windows.Forms;
using VellaZa.Controls;
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.SpgSfpeAdapter;
using WorkshopPropertyGrid;

namespace Workbench.XL4 {
    /// <summary>
    /// Summary description for portFnGPRS.
    /// </summary>
    public class portFnGPRS : portFnBase {
        #region Constants

        /// <summary>
        /// Returned by PortFunctionName unless a subclass overrides it.
        /// </summary>
        private const string _portFnName = "Unknown";

        /// <summary>
        /// Category for property grid
        /// </summary>
        private const string Category = "GPRS";

        #endregion Constants

        #region Private fields

            // visible
            private int _rtuAddress = 1;
            /// <summary>
            /// These defaults hold until LoadFromDisk, a grid edit or an RTU reply replaces them.
            /// </summary>
            private string _ipAddress = "0.0.0.0";
            private int _tcpPort;

            private string _pdpAddress = "www.vodafone.net.nz";

            private string _pdpUserId = "";
            private string _pdpPassword = "";

            // private
            private Comms.XL4.XL4PacketHandler _packetHandler;
            /// <summary>
            /// Kept from the last LoadDeviceFunctionSpecificProperties call so that the reply
            /// handlers can refresh the grid. It stays null until then, and the handlers skip the
            /// refresh.
            /// </summary>
            private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;
            private guiXL4 _parent;
            private portFnPacketConfig _packetConfig;
            private string _modemFirmwareVer = "";
            private string _rssiValue = "";

            #endregion Private fields

        #region Constructor/Destructor

        /// <summary>
        /// Constructor - sets the default handlers
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="packetHandler"></param>
        public portFnGPRS(guiXL4 parent, Comms.XL4.XL4PacketHandler packetHandler) {
            _packetHandler = packetHandler;
            _parent = parent;

            // The `as` cast gives null if the parent has no port function by that name, or one of
            // another type. The load, save and write methods below would then throw when they hand
            // off to it.
            _packetConfig = _parent.PortFunctionFromName("Packet Config") as portFnPacketConfig;

            // add message handlers
            _packetHandler.PacketReadBaseCommsAddressReply +=
                _packetHandler_PacketReadBaseCommsAddressReply;
            // The handlers run whenever the packet handler raises these replies, and they
            // overwrite the fields directly.
            _packetHandler.PacketReadGPRSSettingsReply +=
                _packetHandler_PacketReadGPRSSettingsReply;
        }

        /// <summary>
        /// Gets a friendly named description for this port
        /// </summary>
        public override string PortFunctionName {
            get { return _portFnName; }
        }

        #endregion Constructor/Destructor

        #region Private functions

        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings,
                                                                    PropertyEnumerator rootEnum, ref int id, bool loadFromRTU) {
            // Function params
            _wpgSettings = wpgSettings;
            // The caller's counter is passed by ref and incremented once per row, so numbering
            // carries on across rows. For example, id 10 comes out as 13 after these three rows,
            // or 19 with all optional rows shown.
            _wpgSettings.AppendProperty(rootEnum, id++, "RTU Address", this, "RTUAddress",
                                            "Specifies the RTUs communications address as used for connectivity with DATRAN (range 1 to 250)");
            _wpgSettings.AppendProperty(rootEnum, id++, "Base station IP Address", this,
                                            "IPAddress",
                                            "A static IP Address that the base station will response to.");
            _wpgSettings.AppendProperty(rootEnum, id++, "Base station TCP Port", this, "TCPPort",
                                        "The TCP Port that base station is listening on. Must be in the range 1 to 65000.");

            // The three display flags default to true. A subclass constructor runs after this base
            // constructor and can clear them before any grid load, as the EM770W port function
            // does for all three.
            if (_displayPDPAddress) {
                _wpgSettings.AppendProperty(rootEnum, id++, "PDP Address", this, "PDPAddress",
                                            "The APN used to connect to the specific telco. Vodafone = www.vodafone.net.nz; Telecom = internet.telecom.co.nz; 2 Degrees = Internet");
                _wpgSettings.AppendProperty(rootEnum, id++, "PDP Username", this, "PDPUsername",
                                            "Leave blank unless connecting to a private network such as Telecom Office Anywhere");
                _wpgSettings.AppendProperty(rootEnum, id++, "PDP Password", this, "PDPPassword",
                                            "Leave blank unless connecting to a private network such as Telecom Office Anywhere");
            }

            if (_displayModemFirmwareVer) {
                _wpgSettings.AppendProperty(rootEnum, id++, "Modem Firmware Version", this, "ModemFirmwareVer",
                                            "The current version of the modem firmware");
            }

            if (_displayRSSIValue) {
                _wpgSettings.AppendProperty(rootEnum, id++, "Last Recorded RSSI", this, "RSSIValue",
                            "The cellular signal strength as recorded by the RTU. A value of -50dBm is excellent, -113dBM is bad");
            }

            // The packet config rows are appended after the GPRS rows and continue the same id
            // counter.
            _packetConfig.LoadDeviceFunctionSpecificProperties(wpgSettings, rootEnum, ref id, loadFromRTU);

            // The two reads are only sent when loading from the RTU. Their results arrive later
            // through the reply handlers, which refresh the grid.
            if (loadFromRTU) {
                _packetHandler.SendReadBaseCommsAddress();
                _packetHandler.SendReadGPRS();
            }
        }

        /// <summary>
        /// RTUAddress is read from the Module section, where SaveToDisk writes it.
        /// </summary>
        public override void LoadFromDisk(IniFile loadFile) {
            RTUAddress = loadFile.IniReadInt("Module", "Address", 1);

            // A missing key falls back to the default given here; for example, an absent "Base
            // Port" loads as 13002.
            IPAddress = loadFile.IniReadValue(Category, "Base IP Address", "10.0.0.1");
            TCPPort = loadFile.IniReadInt(Category, "Base Port", 13002);

            PDPAddress = loadFile.IniReadValue(Category, "PDP Address", "www.vodafone.co.nz");
            PDPUsername = loadFile.IniReadValue(Category, "PDP UserId", "");
            PDPPassword = loadFile.IniReadValue(Category, "PDP Password", "");

            _packetConfig.LoadFromDisk(loadFile);
        }

        public override void SaveToDisk(IniFile saveFile) {
            // The RTU address goes to the Module section, the same place LoadFromDisk reads it
            // from.
            saveFile.IniWriteValue("Module", "Address", _rtuAddress.ToString());
            saveFile.IniWriteValue(Category, "Base IP Address", IPAddress);
            saveFile.IniWriteValue(Category, "Base Port", TCPPort.ToString());

            saveFile.IniWriteValue(Category, "PDP Address", PDPAddress.ToString());
            saveFile.IniWriteValue(Category, "PDP UserId", PDPUsername.ToString());
            saveFile.IniWriteValue(Category, "PDP Password", PDPPassword.ToString());

            _packetConfig.SaveToDisk(saveFile);
        }

        /// <summary>
        /// Save the device function specific properties and saves them to the RTU
        /// </summary>
        public override void SaveDeviceFunctionSpecificProperties() {
            // The steps run in this order: write the address to the RTU, tell the parent the new
            // master address, write the GPRS settings, then let the packet config save its own
            // values.
            _packetHandler.SendWriteBaseCommsAddress(_rtuAddress);

            // The parent gets the new address at once, without waiting for any reply from the RTU.
            _parent.UpdateMasterAddress(_rtuAddress);

            WriteGPRSSettings();

            _packetConfig.SaveDeviceFunctionSpecificProperties();
        }

        #endregion Private functions

        #region Event handlers

        private void _packetHandler_PacketReadBaseCommsAddressReply(int address) {
            // A reply overwrites any grid edits that have not been saved yet.
            _rtuAddress = address;
            if (_wpgSettings != null)
                ((Control) _wpgSettings).Refresh();
        }

        private void _packetHandler_PacketReadGPRSSettingsReply(string ipAddress, ushort tcpPort,
                                                                    string pdpAddress, string pdpUserId, string pdpPassword, string rssiValue, string modemFirmwareVer)
         {
            _ipAddress = ipAddress;
            // The ushort port is widened to int, so values from the RTU always fall within 0 to
            // 65535.
            _tcpPort = tcpPort;
            _pdpAddress = pdpAddress;
            _pdpUserId = pdpUserId;
            _pdpPassword = pdpPassword;
            _modemFirmwareVer = modemFirmwareVer;
            // Firmware version and RSSI are set only here; their properties have no setters.
            _rssiValue = rssiValue;

            if (_wpgSettings != null)
                ((Control) _wpgSettings).Refresh();
        }

        private void WriteGPRSSettings() {
            // The cast to ushort wraps values above 65535; for example, 70000 is sent as 4464. The
            // grid validator keeps edited values within 1 to 65000.
            _packetHandler.SendWriteGPRS(IPAddress, (ushort) TCPPort, PDPAddress, PDPUsername, PDPPassword);
        }

        #endregion Event handlers

        #region Public properties

        /// <summary>
        /// The 1 to 250 range applies to grid edits only. LoadFromDisk and the address reply assign
        /// _rtuAddress without this check.
        /// </summary>
        [PropertyValidator(typeof (PropertyValidatorRange), 1, 250)]
        public int RTUAddress
        {
            get { return _rtuAddress; }
            set { _rtuAddress = value; }
        }

        [PropertyFeel("FeelIpAddress"), PropertyLook(typeof(PropertyIpAddressLook))]
        public string IPAddress {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        [PropertyValidator(typeof (PropertyValidatorRange), 1, 65000), System.ComponentModel.DisplayName("TCP Port")]
        public int TCPPort {
            get { return _tcpPort; }
            set { _tcpPort = value; }
        }

        public string PDPAddress {
            get { return _pdpAddress; }
            set { _pdpAddress = value; }
        }

        public string PDPUsername {
            get { return _pdpUserId; }
            set { _pdpUserId = value; }
        }

        public string PDPPassword {
            get { return _pdpPassword; }
            set { _pdpPassword = value; }
        }

        public string ModemFirmwareVer {
            get { return _modemFirmwareVer; }
        }

        public string RSSIValue {
            get { return _rssiValue; }
        }

        #endregion Public properties

        /// <summary>
        /// Subclasses clear these flags in their constructors to hide the PDP, firmware or RSSI
        /// rows that LoadDeviceFunctionSpecificProperties would otherwise add.
        /// </summary>
        protected bool _displayPDPAddress = true;
        protected bool _displayModemFirmwareVer = true;
        protected bool _displayRSSIValue = true;
    }
}
