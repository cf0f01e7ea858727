/*
 * Holds the settings that make the XL4 act as a Modbus slave on its RS232 port and moves them
 * between the unit, the property grid, an INI file and the parent's IPB module table. Loading the
 * grid appends the properties, optionally asks the unit for its protocol, then copies the address
 * and point counts from the IPB entry at a fixed address; the unit's reply later overwrites only
 * the protocol and refreshes the grid. Saving sends the protocol to the unit and then rewrites or
 * removes the IPB entry. Loading from disk ends by saving, so a loaded file is pushed straight to
 * the unit and the table.
 */
using System;
using System.Linq;
using System.Text;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;
using Newtonsoft.Json.Linq;
using Comms.XL4;


namespace Workbench.XL4
{
    /// <summary>
    /// This class implements the required functions for the XL4 device to appear as a Modbus Slave
    /// on its RS232 port. This allows it to appear as a Modbus Slave to, say, a Trio controller.
    /// </summary>
    public class portFnModbusSlave : portFnBase
    {
        private const string _portFnName = "Modbus (RTU as Slave)";
        /// <summary>
        /// Key for this function's entry in the parent's IPB module table; UpdateIBPTable also
        /// passes it as both addresses of the module it builds.
        /// </summary>
        private const byte _ipbAddress = 242;
        /// <summary>
        /// INI section name shared by LoadFromDisk and SaveToDisk, so key names in the two methods
        /// must stay matched.
        /// </summary>
        private const string Category = "Modbus";

        public override string PortFunctionName { get { return _portFnName; } }

        /// <summary>
        /// These defaults stay in force until the grid, the IPB table or a loaded file supplies
        /// values; with all four counts at zero no IPB entry is kept.
        /// </summary>
        private int _modbusAddress = 1;
        private int _numRDIs = 0;
        private int _numRDOs = 0;
        private int _numRAIs = 0;
        private int _numRAOs = 0;
        /// <summary>
        /// Only this setting is sent to the unit and read back from it; the address and counts go
        /// through the IPB table instead.
        /// </summary>
        private XL4PacketHandler.ModbusProtocol _protocolMode = XL4PacketHandler.ModbusProtocol.RTU;

        private XL4PacketHandler _packetHandler;
        private guiXL4 _parent;

        WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;

        public portFnModbusSlave(guiXL4 parent, XL4PacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
            _parent = parent;

            // Subscribed once per instance, so every read-settings reply on this handler updates
            // the protocol, even before any grid has been loaded.
            _packetHandler.PacketReadModbusSlaveSettingsReply += new Comms.XL4.PacketReadModbusSlaveSettingsReplyDelegate(_packetHandler_PacketReadModbusSlaveSettingsReply);
        }

        // Defaults. May be overidden.
        public override XL4PacketHandler.RS232BaudRates PortBaudRate
        {
            get { return XL4PacketHandler.RS232BaudRates.Baud9600; }
        }

        // Defaults. May be overidden.
        public override XL4PacketHandler.RS232Parity PortParity
        {
            get { return XL4PacketHandler.RS232Parity.ParityEven; }
        }

        /// <summary>
        /// The grid's range validator keeps each count within 0..255, the span of the byte it is
        /// cast to in UpdateIBPTable.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255, 8)]
        public int NumRDIs
        {
            get { return _numRDIs; }
            set { _numRDIs = value; }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255, 8)]
        public int NumRDOs
        {
            get { return _numRDOs; }
            set { _numRDOs = value; }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int NumRAIs
        {
            get { return _numRAIs; }
            set { _numRAIs = value; }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        public int NumRAOs
        {
            get { return _numRAOs; }
            set { _numRAOs = value; }
        }

        /// <summary>
        /// 1..247 also fits the byte that UpdateIBPTable stores in the module's comms address.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 247)]
        public int ModbusAddress
        {
            get { return _modbusAddress; }
            set { _modbusAddress = value; }
        }

        public XL4PacketHandler.ModbusProtocol ModbusProtocol
        {
            get { return _protocolMode; }
            set { _protocolMode = value; }
        }

        // Override the default.
        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
            // Kept so the settings reply, which arrives later, can refresh this same grid.
            _wpgSettings = wpgSettings;

            // ---------------------------
            _wpgSettings.AppendProperty(rootEnum, id++, "Modbus Address", this, "ModbusAddress", "The network address that this RTU will respond to. Range 1 to 247");
            _wpgSettings.AppendProperty(rootEnum, id++, "Modbus Protocol", this, "ModbusProtocol", "Specifies the variant of Modbus protocol that will be used to communicate with the Modbus Slave (RTU, Ascii or TCP).");

            // ---------------------------
            rootEnum = _wpgSettings.AppendRootCategory(id++, "Input / Output");
            _wpgSettings.AppendProperty(rootEnum, id++, "Num RDIs", this, "NumRDIs", "Specifies the number of digital inputs that the Modbus slave will report to have.");
            _wpgSettings.AppendProperty(rootEnum, id++, "Num RDOs", this, "NumRDOs", "Specifies the number of digital outputs that the Modbus slave will report to have.");
            _wpgSettings.AppendProperty(rootEnum, id++, "Num RAIs", this, "NumRAIs", "Specifies the number of analogue inputs that the Modbus slave will report to have.");
            _wpgSettings.AppendProperty(rootEnum, id++, "Num RAOs", this, "NumRAOs", "Specifies the number of analogue outputs that the Modbus slave will report to have.");

            // ---------------------------
            if (loadFromRTU)
            {
                // This only sends the request; the reply comes later through the subscribed
                // handler, after the IPB values below have already been applied.
                _packetHandler.SendReadModbusSlaveSetting();
            }

            // With no table entry the fields keep their current values, so the grid shows the
            // previous or default settings.
            IPBModule ipbMod = _parent.RetrieveIPBModule(_ipbAddress);
            if (ipbMod != null)
            {
                ModbusAddress = ipbMod.CommsAddr;
                NumRDIs = ipbMod.RDI;
                NumRDOs = ipbMod.RDO;
                NumRAIs = ipbMod.RAI;
                NumRAOs = ipbMod.RAO;
            }
        }

        public override void SaveDeviceFunctionSpecificProperties()
        {
            WriteModbusSettings();
            // The protocol goes to the unit first, then the IPB table is brought into line with
            // the address and counts.
            UpdateIBPTable();
        }

        /// <summary>
        /// Ensure the IPB table is in sync with what has been setup.
        /// </summary>
        private void UpdateIBPTable()
        {
            // A slave with no points at all is stored by removing the table entry; counts 0,0,0,0
            // pass null instead of an empty module.
            if (_numRDIs == 0 && _numRDOs == 0 && _numRAIs == 0 && _numRAOs == 0)
            {
                // Remove entry.
                _parent.UpdateIPBModules(_ipbAddress, null);
                return;
            }

            // For example, 16 RDIs, 8 RDOs, 2 RAIs and 0 RAOs at address 5 give a module with
            // those counts and comms address 5.
            IPBModule module = new IPBModule(_ipbAddress, _ipbAddress, (byte)_numRDIs, (byte)_numRDOs, (byte)_numRAIs, (byte)_numRAOs);
            module.CommsAddr = (byte)this._modbusAddress;
            _parent.UpdateIPBModules(_ipbAddress, module);
        }

        /// <summary>
        /// Handler When_WE_Receive_Read_Reply event to populate form settings.
        /// </summary>
        private void _packetHandler_PacketReadModbusSlaveSettingsReply(XL4PacketHandler.ModbusProtocol modbusProtocol)
        {
            // The property only stores the value; the refresh below is what makes the grid show
            // it.
            ModbusProtocol = modbusProtocol;

            if (null != _wpgSettings)
            {
                _wpgSettings.Refresh();
            }
        }

        private void WriteModbusSettings()
        {
            // Only the protocol is part of this packet; the address and counts are not sent here.
            _packetHandler.SendWriteModbusSlaveSetting(_protocolMode);
        }


        public override void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
            ModbusAddress = loadFile.IniReadInt(Category, "Modbus Address", 1);
            NumRDIs = loadFile.IniReadInt(Category, "RDI", 0);
            NumRDOs = loadFile.IniReadInt(Category, "RDO", 0);
            NumRAIs = loadFile.IniReadInt(Category, "RAI", 0);
            NumRAOs = loadFile.IniReadInt(Category, "RAO", 0);

            // The "None" default tells a missing key from a stored value, so files without this
            // key fall back to the flag keys below.
            string value = loadFile.IniReadValue(Category, "Modbus Protocol", "None");
            if (value != "None")
            {
                // Backwardly compatible with what is written out from v2.2.0
                ModbusProtocol = loadFile.IniReadEnum<XL4PacketHandler.ModbusProtocol>(Category, "Modbus Protocol", XL4PacketHandler.ModbusProtocol.RTU);
            }
            else if (loadFile.IniReadValue(Category, "Use TCP", "None") == "True")
            {
                // The flags are checked TCP first, so a file with both flags set loads as TCP;
                // with neither flag set the protocol is RTU.
                ModbusProtocol = XL4PacketHandler.ModbusProtocol.TCP;
            }
            else if (loadFile.IniReadValue(Category, "Use ASCII", "None") == "True")
            {
                ModbusProtocol = XL4PacketHandler.ModbusProtocol.ASCII;
            }
            else
            {
                ModbusProtocol = XL4PacketHandler.ModbusProtocol.RTU;
            }

            // Saving straight after loading sends the protocol and syncs the IPB table, so a
            // loaded file takes effect at once.
            SaveDeviceFunctionSpecificProperties();
        }

        public override void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "Modbus Address", ModbusAddress.ToString());
            saveFile.IniWriteValue(Category, "RDI", NumRDIs.ToString());
            saveFile.IniWriteValue(Category, "RDO", NumRDOs.ToString());
            saveFile.IniWriteValue(Category, "RAI", NumRAIs.ToString());
            saveFile.IniWriteValue(Category, "RAO", NumRAOs.ToString());
            // Only the single protocol key is written, so files saved here never carry the TCP or
            // ASCII flag keys.
            saveFile.IniWriteEnum(Category, "Modbus Protocol", ModbusProtocol);
        }
    }
}
