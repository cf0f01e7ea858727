/*
 * Port function for an FSK radio on an XL4 RTU. It fixes the serial port at 1200 baud with odd
 * parity, holds the RTU comms address and a transmitter-key flag, and hands radio and packet
 * settings to the "Radio Config" and "Packet Config" port functions, which it fetches from the
 * parent by name. Loading from the RTU sends a request for the address, and the reply event stores
 * it and refreshes the grid. Saving writes the address to the RTU and to the parent before the two
 * delegates save.
 */
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.SpgSfpeAdapter;

using Comms.XL4;
using WorkshopPropertyGrid;
using VellaZa.Controls;

namespace Workbench.XL4
{
    public class portFnQ71FSDKRadio : portFnBase
    {
        private const string _portFnName = "Q71 FSK Radio";
        private const string Category = "Module";

        private int _rtuAddress = 1;
        private bool _setTxLevel = false;

        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings = null;
        private XL4PacketHandler _packetHandler = null;
        private guiXL4 _parent = null;

        private portFnRadioConfig _radioConfig = null;
        private portFnPacketConfig _packetConfig = null;

        public override string PortFunctionName
        {
            get { return _portFnName; }
        }

        public portFnQ71FSDKRadio(guiXL4 parent, XL4PacketHandler packetHandler)
            : base()
        {
            _packetHandler = packetHandler;
            _parent = parent;
            // Both lookups expect the parent to hold these functions already; otherwise the field
            // is null, and the later Load, Save and disk calls throw.
            _radioConfig = _parent.PortFunctionFromName("Radio Config") as portFnRadioConfig;
            _packetConfig = _parent.PortFunctionFromName("Packet Config") as portFnPacketConfig;

            // The reply to the request sent in LoadDeviceFunctionSpecificProperties arrives
            // through this event.
            _packetHandler.PacketReadBaseCommsAddressReply += new PacketReadBaseCommsAddressReplyDelegate(_packetHandler_PacketReadBaseCommsAddressReply);
        }

        public override XL4PacketHandler.RS232BaudRates PortBaudRate
        {
            get { return XL4PacketHandler.RS232BaudRates.Baud1200; }
        }

        public override XL4PacketHandler.RS232Parity PortParity
        {
            get { return XL4PacketHandler.RS232Parity.ParityOdd; }
        }

        void _packetHandler_PacketReadBaseCommsAddressReply(int address)
        {
            // Stored without a range check, and the grid is refreshed only once one has been
            // supplied.
            _rtuAddress = address;

            if (_wpgSettings != null)
                _wpgSettings.Refresh();
        }

        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
            _wpgSettings = wpgSettings;

            // These two rows take their ids before the delegates append theirs, and the shared ref
            // id keeps all ids consecutive.
            _wpgSettings.AppendProperty(rootEnum, id++, "RTU Address", this, "RTUAddress", "Specifies the RTUs communications address as used for connectivity with DATRAN (range 1 to 250)");
            _wpgSettings.AppendProperty(rootEnum, id++, "Set Tx Level", this, "SetTxLevel", "Will key on the radio's transmitter to allow for transmit calibration");

            _radioConfig.LoadDeviceFunctionSpecificProperties(wpgSettings, rootEnum, ref id, loadFromRTU);
            _packetConfig.LoadDeviceFunctionSpecificProperties(wpgSettings, rootEnum, ref id, loadFromRTU);

            // When the values do not come from the RTU, the settle time is raised to at least 200:
            // 150 becomes 200 and 250 stays as it is.
            if (loadFromRTU)
            {
                _packetHandler.SendReadBaseCommsAddress();
            }
            else
            {
                if (_radioConfig.SettleTime < 200)
                    _radioConfig.SettleTime = 200;
            }
        }

        public override void SaveDeviceFunctionSpecificProperties()
        {
            // The address goes to the RTU first and then to the parent as master address, before
            // the radio and packet settings are saved.
            _packetHandler.SendWriteBaseCommsAddress(_rtuAddress);
            _parent.UpdateMasterAddress(_rtuAddress);

            _radioConfig.SaveDeviceFunctionSpecificProperties();
            _packetConfig.SaveDeviceFunctionSpecificProperties();
        }

        public override void LoadFromDisk(IniFile loadFile)
        {
            // Goes through the property; a missing key gives address 1.
            this.RTUAddress = loadFile.IniReadInt(Category, "Address", 1);

            _radioConfig.LoadFromDisk(loadFile);
            _packetConfig.LoadFromDisk(loadFile);
        }

        /// <summary>
        /// The "Address" key that LoadFromDisk reads is written here, then the radio and packet
        /// settings.
        /// </summary>
        public override void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "Address", _rtuAddress.ToString());
            _radioConfig.SaveToDisk(saveFile);
            _packetConfig.SaveToDisk(saveFile);
        }

        /// <summary>
        /// The 1 to 250 check applies only to grid edits; values from disk or from the RTU reply
        /// are stored as they are.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 250)]
        public int RTUAddress
        {
            get { return _rtuAddress; }
            set
            {
                _rtuAddress = value;
            }
        }

        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs("Transmitter Keyed On", "Transmitter Off")]
        public bool SetTxLevel
        {
            get { return _setTxLevel; }
            set
            {
                _setTxLevel = value;
                // Each assignment sends a command, including false or an unchanged value, so
                // ticking the box in the grid keys the transmitter at once.
                _packetHandler.SendSetTxLevel(value);
            }
        }
    }
}
