/*
 * Configures a port function that pairs an RTU address with the settings of the "Packet Config"
 * port function, which it finds on the parent by name. Each step handles the address first and
 * then passes the same call on to the packet config: adding grid rows, writing to the device, and
 * reading or writing the ini file. When the grid loads with loadFromRTU set, a read request is
 * sent; the reply event later overwrites the address and refreshes the grid kept from that load.
 * The baud rate is fixed at 2400, and parity is left to the base class.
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
    public class portFnTaitDataRadio : portFnBase    
    {
        const string _portFnName = "DATRAN via Tait Data Radio";
        const string Category = "Module";
        WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;
        XL4PacketHandler _packetHandler;
        guiXL4 _parent;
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

        public portFnTaitDataRadio(guiXL4 parent, XL4PacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
            _parent = parent;
            // Needs a "Packet Config" function of this type already on the parent; otherwise the
            // as cast leaves the field null.
            _packetConfig = parent.PortFunctionFromName("Packet Config") as portFnPacketConfig;
            _packetHandler.PacketReadBaseCommsAddressReply += new PacketReadBaseCommsAddressReplyDelegate(_packetHandler_PacketReadBaseCommsAddressReply);
        }

        public override XL4PacketHandler.RS232BaudRates PortBaudRate
        {
            get { return XL4PacketHandler.RS232BaudRates.Baud2400; }
        }


        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
            // Kept for the reply handler; while it is null, a reply still updates the address but
            // nothing is refreshed.
            _wpgSettings = wpgSettings;
            _wpgSettings.AppendProperty(rootEnum, id++, "RTU Address", this, "RTUAddress", "Specifies the RTUs communications address as used for connectivity with DATRAN (range 1 to 250)");

            // The id keeps rising across both classes, so the packet config rows follow the RTU
            // Address row.
            _packetConfig.LoadDeviceFunctionSpecificProperties(wpgSettings, rootEnum, ref id, loadFromRTU);

            if (loadFromRTU)
            {
                _packetHandler.SendReadBaseCommsAddress();
            }
        }

        public override void SaveDeviceFunctionSpecificProperties()
        {
            // Sends the address to the RTU and also passes it to the parent before the packet
            // config saves its own settings.
            _packetHandler.SendWriteBaseCommsAddress(_rtuAddress);
            _parent.UpdateMasterAddress(_rtuAddress);

            _packetConfig.SaveDeviceFunctionSpecificProperties();
        }

        void _packetHandler_PacketReadBaseCommsAddressReply(int address)
        {
            // Replaces whatever the user had typed, so a reply that arrives after an edit discards
            // that edit.
            _rtuAddress = address;

            if (_wpgSettings != null)
            {
                _wpgSettings.Refresh();
            }
        }

        #region Save / Load from Disk
        public override void LoadFromDisk(IniFile loadFile)
        {
            // Read back through the property from the "Module" section, with 1 used when the
            // "Address" key is missing.
            RTUAddress = loadFile.IniReadInt(Category, "Address", 1);
            _packetConfig.LoadFromDisk(loadFile);
        }
        public override void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "Address", _rtuAddress.ToString());
            _packetConfig.SaveToDisk(saveFile);
        }
        #endregion


    }
}
