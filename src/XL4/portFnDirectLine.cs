/*
 * Presents the RTU's communications address and a transmitter-keying switch as property-grid
 * entries, and chains every load and save to the "Radio Config" and "Packet Config" port functions
 * that the parent supplies. The grid entries, the INI file and the device all feed the same
 * address field. A read request sent while loading is answered through the packet handler's reply
 * event, which stores the address and refreshes the grid. Saving writes the address to the device
 * and to the parent, then lets the two chained functions save their own settings in the same order
 * as loading.
 */
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;

namespace Workbench.XL4
{
    public class portFnDirectLine : portFnBase
    {
        private const string _portFnName = "Direct Line";
        /// <summary>
        /// Section name under which the address is written in SaveToDisk and read back in
        /// LoadFromDisk, so both must keep using the same value.
        /// </summary>
        private const string Category = "Module";

        public override string PortFunctionName { get { return _portFnName; } }

        #region Private Members
        /// <summary>
        /// Starts at 1 and is then overwritten by grid edits, the INI file or a device reply,
        /// whichever comes last.
        /// </summary>
        private int _rtuAddress = 1;
        private bool _setTxLevel;
        /// <summary>
        /// Stays null until LoadDeviceFunctionSpecificProperties runs, which is why the address
        /// reply handler checks it before refreshing.
        /// </summary>
        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;
        private Comms.XL4.XL4PacketHandler _packetHandler;
        private guiXL4 _parent;
        private portFnRadioConfig _radioConfig;
        private portFnPacketConfig _packetConfig;
        #endregion

        /// <summary>
        /// The parent must already hold the "Radio Config" and "Packet Config" functions; otherwise
        /// the as-casts give null and the later Load/Save/Disk calls on them throw
        /// NullReferenceException.
        /// </summary>
        public portFnDirectLine(guiXL4 parent, Comms.XL4.XL4PacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
            _parent = parent;
            _radioConfig = _parent.PortFunctionFromName("Radio Config") as portFnRadioConfig;
            _packetConfig = _parent.PortFunctionFromName("Packet Config") as portFnPacketConfig;
            _packetHandler.PacketReadBaseCommsAddressReply += new Comms.XL4.PacketReadBaseCommsAddressReplyDelegate(_packetHandler_PacketReadBaseCommsAddressReply);
        }

        #region Public Properties

        /// <summary>
        /// Direct line always runs at 1200 baud, regardless of any setting.
        /// </summary>
        public override Comms.XL4.XL4PacketHandler.RS232BaudRates PortBaudRate { get { return Comms.XL4.XL4PacketHandler.RS232BaudRates.Baud1200; } }
           

        /// <summary>
        /// The 1 to 250 range is applied by the grid when editing; the setter itself accepts any
        /// value, as do LoadFromDisk and the device reply.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 250)]
        public int RTUAddress
        {
            get { return _rtuAddress; }
            set { _rtuAddress = value; }
        }

        [PropertyFeel("checkbox")]
        [PropertyValueDisplayedAs(new string[] { "Transmitter Keyed On", "Transmitter Off" })]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool SetTxLevel
        {
            get { return _setTxLevel; }
            set
            {
                // Every assignment, including each checkbox toggle in the grid, sends the keying
                // command to the device immediately.
                _setTxLevel = value;
                _packetHandler.SendSetTxLevel(value);
            }
        }

        #endregion

        /// <summary>
        /// id is passed by ref and incremented once per appended property, so the radio and packet
        /// functions continue the numbering after this function's two entries.
        /// </summary>
        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, VisualHint.SmartPropertyGrid.PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
            _wpgSettings = wpgSettings;
            _wpgSettings.AppendProperty(rootEnum, id++, "RTU Address", this, "RTUAddress", "Specifies the RTUs communications address as used for connectivity with DATRAN (range 1 to 250)");
            _wpgSettings.AppendProperty(rootEnum, id++, "Set Tx Level", this, "SetTxLevel", "Will key on the radio's transmitter to allow for transmit calibration");

            _radioConfig.LoadDeviceFunctionSpecificProperties(wpgSettings, rootEnum, ref id, loadFromRTU);
            _packetConfig.LoadDeviceFunctionSpecificProperties(wpgSettings, rootEnum, ref id, loadFromRTU);

            // The address arrives later through _packetHandler_PacketReadBaseCommsAddressReply
            // rather than being returned here.
            if (loadFromRTU)
            {
                _packetHandler.SendReadBaseCommsAddress();
            }
        }

        /// <summary>
        /// The address goes to the device first, then to the parent, before the chained functions
        /// save.
        /// </summary>
        public override void SaveDeviceFunctionSpecificProperties()
        {
            _packetHandler.SendWriteBaseCommsAddress(_rtuAddress);
            _parent.UpdateMasterAddress(_rtuAddress);

            _radioConfig.SaveDeviceFunctionSpecificProperties();
            _packetConfig.SaveDeviceFunctionSpecificProperties();
        }

        void _packetHandler_PacketReadBaseCommsAddressReply(int address)
        {
            // Writes the field directly, so the grid's 1 to 250 validator is not applied to the
            // device's value.
            _rtuAddress = address;
            if (_wpgSettings != null) _wpgSettings.Refresh();
        }

        public override void LoadFromDisk(VellaZa.Controls.IniFile loadFile){
            // Assigns through the property, with 1 passed as the default when the key is absent.
            RTUAddress = loadFile.IniReadInt(Category, "Address", 1);

            _radioConfig.LoadFromDisk(loadFile);
            _packetConfig.LoadFromDisk(loadFile);
        }
        /// <summary>
        /// The address is saved under the "Module" category that LoadFromDisk reads, then the
        /// radio and packet settings.
        /// </summary>
        public override void SaveToDisk(VellaZa.Controls.IniFile saveFile){
            saveFile.IniWriteValue(Category, "Address", _rtuAddress.ToString());
            _radioConfig.SaveToDisk(saveFile);
            _packetConfig.SaveToDisk(saveFile);
        }
    }
}
