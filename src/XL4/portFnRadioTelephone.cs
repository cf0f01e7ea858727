/*
 * Configures a port function that adds an RTU address and a transmitter on/off switch to two other
 * port functions, which it looks up on the parent by the names "Radio Config" and "Packet Config".
 * Each step handles the address first and then passes the same call to the radio config and then
 * the packet config: adding grid rows, writing to the device, and reading or writing the ini file.
 * The address is read back from the RTU through a request and a later reply event, which
 * overwrites the field and refreshes the grid kept from the last property load. The port is fixed
 * at 1200 baud with odd parity.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;
using Workbench.Controls;
using Comms.XL4;
using VellaZa.Controls;

namespace Workbench.XL4
{
    public class portFnRadioTelephone : portFnBase
    {
        const string _portFnName = "Radio Telephone";
        const string Category = "Module";
        /// <summary>
        /// Only records the last requested state so the checkbox can show it; the device is told in
        /// the setter.
        /// </summary>
        bool _setTxLevel = false;
        WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;
        XL4PacketHandler _packetHandler;
        guiXL4 _parent;
        portFnRadioConfig _radioConfig;
        portFnPacketConfig _packetConfig;


        public override string PortFunctionName
        {
            get { return _portFnName; }
        }
        #region RTUAddress
        int _rtuAddress = 1;

        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 250)]
        public int RTUAddress 
        { 
            get { return _rtuAddress; } 
            set { _rtuAddress = value; }
        }
        #endregion
        [PropertyValueDisplayedAs("Transmitter Keyed On", "Transmitter Off")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [PropertyFeel("checkbox")]
        public bool SetTxLevel
        {
            get { return _setTxLevel; }
            // The command is sent as soon as the grid changes the checkbox, without waiting for
            // SaveDeviceFunctionSpecificProperties.
            set { _setTxLevel = value; _packetHandler.SendSetTxLevel(value);}
        }
        
        public portFnRadioTelephone(guiXL4 parent, XL4PacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
            _parent = parent;
            // Both lookups need the parent to already hold functions with these names and types;
            // otherwise the as cast leaves the field null.
            _radioConfig = parent.PortFunctionFromName("Radio Config") as portFnRadioConfig;
            _packetConfig = parent.PortFunctionFromName("Packet Config") as portFnPacketConfig;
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


        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
            // Kept so the reply handler can refresh the grid later; until the first load it is
            // null and the handler skips the refresh.
            _wpgSettings = wpgSettings;
            _wpgSettings.AppendProperty(rootEnum, id++, "RTU Address", this, "RTUAddress", "Specifies the RTUs communications address as used for connectivity with DATRAN (range 1 to 250)");
            _wpgSettings.AppendProperty(rootEnum, id++, "Set Tx Level", this, "SetTxLevel", "Will key on the radio's transmitter to allow for transmit calibration");

            // The id is passed by ref so numbering continues: starting at 5, RTU Address gets 5,
            // Set Tx Level 6, and the radio config rows start at 7.
            _radioConfig.LoadDeviceFunctionSpecificProperties(wpgSettings, rootEnum, ref id, loadFromRTU);
            _packetConfig.LoadDeviceFunctionSpecificProperties(wpgSettings, rootEnum, ref id, loadFromRTU);

            if (loadFromRTU)
            {
                // Only sends the request; the address arrives later in the reply handler, and
                // until then the grid shows the stored value.
                _packetHandler.SendReadBaseCommsAddress();
            }
        }

        public override void SaveDeviceFunctionSpecificProperties()
        {
            _packetHandler.SendWriteBaseCommsAddress(_rtuAddress);
            _parent.UpdateMasterAddress(_rtuAddress);

            _radioConfig.SaveDeviceFunctionSpecificProperties();
            _packetConfig.SaveDeviceFunctionSpecificProperties();
        }

        void _packetHandler_PacketReadBaseCommsAddressReply(int address)
        {
            _rtuAddress = address;

            if (_wpgSettings != null)
            {
                _wpgSettings.Refresh();
            }
        }

        #region Save / Load from Disk
        public override void LoadFromDisk(IniFile loadFile)
        {
            RTUAddress = loadFile.IniReadInt(Category, "Address", 1);
            _radioConfig.LoadFromDisk(loadFile);
            _packetConfig.LoadFromDisk(loadFile);
        }
        public override void SaveToDisk(IniFile saveFile)
        {
            // Saved under the "Module" section with the same "Address" key that LoadFromDisk
            // reads, with 1 as the default when the key is missing.
            saveFile.IniWriteValue(Category, "Address", _rtuAddress.ToString());
            _radioConfig.SaveToDisk(saveFile);
            _packetConfig.SaveToDisk(saveFile);
        }
        #endregion
    }
}
