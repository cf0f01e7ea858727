/*
 * A port function that runs an XL4 serial port as a Modbus master, holding a poll period and a
 * protocol variant. The values reach a property grid through the two public properties, are
 * requested from and written to the device through the packet handler, and are saved to and loaded
 * from an INI file. Device replies arrive through an event subscribed in the constructor; the
 * reply handler overwrites both fields and refreshes the grid cached by the last load.
 */
using System;
using System.Windows.Forms;
using VellaZa.Controls;
using WorkshopPropertyGrid;
using Comms.XL4;
using VisualHint.SmartPropertyGrid;
using System.ComponentModel;
using Workbench.HandlerBase;

namespace Workbench.XL4
{
	#region portFnModbusMaster

	public class portFnModbusMaster : portFnBase
	{
		private const string _portFnName = "Modbus (RTU as Master)";
        const string Category = "Modbus";

        private XL4PacketHandler.ModbusProtocol _protocolMode = XL4PacketHandler.ModbusProtocol.RTU;
		private XL4PacketHandler.PollingPeriods _modbusPollingPeriod = XL4PacketHandler.PollingPeriods.sec5;

        private XL4PacketHandler _packetHandler;
		private guiXL4 _parent;

		/// <summary>
		/// Set each time the properties are loaded; until then, a device reply only updates the
		/// fields.
		/// </summary>
		WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings = null;    // cache reference while active

        public override string PortFunctionName
        {
            get { return _portFnName; }
        }

        public portFnModbusMaster(guiXL4 parent, XL4PacketHandler packetHandler)
		{
			_packetHandler = packetHandler;
			_parent = parent;
			_packetHandler.PacketReadModbusMasterSettingsReply += new PacketReadModbusMasterSettingsReplyDelegate(_packetHandler_PacketReadModbusMasterSettingsReply);
		}

		/// <summary>
		/// These are fixed values; neither depends on any setting held in this class.
		/// </summary>
		public override XL4PacketHandler.RS232BaudRates PortBaudRate
		{
			get { return XL4PacketHandler.RS232BaudRates.Baud9600; }
		}

		public override XL4PacketHandler.RS232Parity PortParity
		{
			get { return XL4PacketHandler.RS232Parity.ParityEven; }
		}



		public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
		{
			_wpgSettings = wpgSettings;

            // The strings ModbusPollPeriod and ModbusProtocol name the properties at the end of
            // this class, and id moves on by one for each row added.
            wpgSettings.AppendProperty(rootEnum, id++, "Modbus Poll Period", this, "ModbusPollPeriod",  "The time between consecutive polls of the Modbus Slave.");
            wpgSettings.AppendProperty(rootEnum, id++, "Modbus Protocol", this, "ModbusProtocol", "Specifies which variant of Modbus to use.");

            // With loadFromRTU set, the grid first shows the current field values; the device
            // values replace them when the reply handler runs.
            if (loadFromRTU)
				_packetHandler.SendReadModbusMasterSettings();
		 }

		public override void SaveDeviceFunctionSpecificProperties()
		{
			_packetHandler.SendWriteModbusMasterSettings(_modbusPollingPeriod, _protocolMode);
		}

		private void _packetHandler_PacketReadModbusMasterSettingsReply(XL4PacketHandler.PollingPeriods modbusPollRate, XL4PacketHandler.ModbusProtocol modbusProtocol)
		{
			_modbusPollingPeriod = modbusPollRate;
			_protocolMode = modbusProtocol;
			if (_wpgSettings != null) _wpgSettings.Refresh();
		}


		public override void LoadFromDisk(IniFile loadFile)
		{
            // Falls back to sec5 when the key is absent.
            _modbusPollingPeriod = loadFile.IniReadEnum(Category, "Modbus Poll Period", XL4PacketHandler.PollingPeriods.sec5);

            // Convert the old settings to use the new protocol variable.
            var strAscii = loadFile.IniReadValue(Category, "Modbus Protocol", "None");
            // Older files lack this key. For those, "Use TCP" set to True gives TCP, otherwise
            // "Use ASCII" set to True gives ASCII, otherwise RTU. A file with both flags True
            // loads as TCP, and any value other than exactly "True" counts as false.
            if (strAscii != "None")
            {
                ModbusProtocol = loadFile.IniReadEnum(Category, "Modbus Protocol", XL4PacketHandler.ModbusProtocol.RTU);
            }
            else
            {
                var bTcp = loadFile.IniReadValue(Category, "Use TCP", "None");
                if (bTcp == "True")
                {
                    ModbusProtocol = XL4PacketHandler.ModbusProtocol.TCP;
                }
                else
                {
                    var bAscii = loadFile.IniReadValue(Category, "Use ASCII", "None");
                    if (bAscii == "True")
                    {
                        ModbusProtocol = XL4PacketHandler.ModbusProtocol.ASCII;
                    }
                    else
                    {
                        ModbusProtocol = XL4PacketHandler.ModbusProtocol.RTU;
                    }
                }
            }
		}

		public override void SaveToDisk(IniFile saveFile)
		{
            saveFile.IniWriteEnum(Category, "Modbus Poll Period", _modbusPollingPeriod);
            // Only the newer key is written, so a file saved here takes the first branch of
            // LoadFromDisk when it is read back.
            saveFile.IniWriteEnum(Category, "Modbus Protocol", ModbusProtocol);
		}

        // ------> WPG properties

        [ TypeConverter ( typeof(EnumDescriptionTypeConverter) ) ]
		public XL4PacketHandler.PollingPeriods ModbusPollPeriod
		{
			get { return _modbusPollingPeriod; }
			set { _modbusPollingPeriod = value; }
		}


		public XL4PacketHandler.ModbusProtocol ModbusProtocol
		{
			get { return _protocolMode; }
			set { _protocolMode = value; }
		}
	}
	#endregion
}
