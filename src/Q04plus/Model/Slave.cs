/*
 * Models a comms slave task and a Modbus form of it, and converts both to and from dictionary and
 * JSON entries keyed by the constants declared here. Slave adds a numeric address and a data table
 * offset to the base task's entries, and the offset is written or read only when the version is
 * 2.0 or later. ModbusSlave takes its starting enabled flag, address, mode and TCP port from
 * schema defaults, then adds mode and TCP port on top of Slave's entries. In TCP mode CommPort
 * holds an Ethernet value in memory. ToObject swaps that for the first COM port the schema lists
 * while the base builds its entries, then puts the Ethernet value back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// Subclasses pass a comms type string up to Task, and GetDescription then reports it with "
    /// Slave" appended, for example "Modbus Slave".
    /// </summary>
    public abstract class Slave : Task
    {
        public const string CKeyAddress = "address";
        public const string CKeyDataTableOffset = "data offset";

        private int m_address;
        private PointCount m_dataTableOffset;

        public Slave(Settings.Settings settings, Schema.Schema schema, string commsType) :
            base(settings, schema, commsType)
        {
            // The offset object is built from the same settings and schema, so it exists even when
            // no saved offset is ever loaded into it.
            m_dataTableOffset = new PointCount(settings, schema);
        }

        public override string GetDescription()
        {
            return CommsType + " Slave";
        }

        public int Address
        {
            get { return m_address; }
            set { m_address = value; }
        }

        public PointCount DataTableOffset
        {
            get { return m_dataTableOffset; }
            set { m_dataTableOffset = value; }
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> entries = base.ToObject(version);
            entries[CKeyAddress] = Address;

            // Version gate on the offset: a file written at version 1.5 gets only the address key,
            // and the "data offset" key is left out entirely.
            if(version >= 2.0f)
                entries[CKeyDataTableOffset] = DataTableOffset.ToObject(version);

            return entries;
        }

        public override bool FromObject(object obj, float version)
        {
            // The result is only the base's success flag, and any key missing from the object
            // leaves the current value unchanged, so constructor defaults survive a partial load.
            bool success = base.FromObject(obj, version);
            JObject o = obj as JObject;

            if (o[CKeyAddress] != null)
                m_address = (int)o[CKeyAddress];

            // A 2.0+ offset is loaded into the existing PointCount instance rather than replacing
            // it, so references already held to DataTableOffset stay current.
            if (version >= 2.0f && o[CKeyDataTableOffset] != null)
                m_dataTableOffset.FromObject(o[CKeyDataTableOffset], version);

            return success;
        }
    }

    public class ModbusSlave : Slave
    {
        public const string CKeySelf = "modbus slave";
        public const string CKeyMode = "mode";
        public const string CKeyTcpPort = "tcp port";

        public const string CSettingsKeyModbusSlaveMode = "modbus slave mode";
        public const string CKeyModbusModeRtu = "RTU";
        public const string CKeyModbusModeAscii = "ASCII";
        public const string CKeyModbusModeTcp = "TCP";

        private string m_mode = "";
        /// <summary>
        /// Starts at the standard Modbus TCP port, and the schema default can replace it in
        /// SetupDefaults.
        /// </summary>
        private int m_tcpPort = 502;

        public string Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        public int TcpPort
        {
            get { return m_tcpPort; }
            set { m_tcpPort = value; }
        }

        public ModbusSlave(Settings.Settings settings, Schema.Schema schema) : 
            base(settings, schema, "Modbus")
        {
            Schema.Schema modbus = schema;

            SetupDefaults(modbus);
        }

        private void SetupDefaults(Schema.Schema schema)
        {
            Enabled = Model.GetDefaultValue<bool>(schema, CKeyEnabled, false);
            Address = Model.GetDefaultValue<int>(schema, CKeyAddress, 1);
            // Each default falls back to the value given here when the schema supplies none, so
            // the mode becomes RTU and the address becomes 1.
            Mode = Model.GetDefaultValue<string>(schema, CKeyMode, CKeyModbusModeRtu);

            TcpPort = Model.GetDefaultValue<int>(schema, CKeyTcpPort, 502);

            // A schema whose default mode is TCP moves the task onto the Ethernet port value as
            // soon as it is constructed.
            if (Mode == CKeyModbusModeTcp)
                CommPort = CValueComPortEthernet;
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override bool Validate()
        {
            bool success = false;

            return success;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            // need to restore the legacy things we've updated in memory to adapt for Ethernet
            string portOrig = CommPort;
            // If the port is Ethernet, the base writes the first value of the schema's COM port
            // enum instead, so a file with two listed ports records the first one.
            EnumOption prop;
            if (CommPort == CValueComPortEthernet )
            {
                // restore the legacy port ownership to first port instead
                prop = Schema.GetEnumProperty(new string[] { Task.CKeyComPort });
                CommPort = (string)prop.Enum.First();
            }

            Dictionary<string, object> entries = base.ToObject(version);

            // remap back the original commport after it's got the legacy commport
            CommPort = portOrig;

            entries[CKeyMode] = Mode;

            // The TCP port is written only in TCP mode, and any copy the base produced is removed
            // otherwise, so RTU and ASCII entries never carry it.
            if (Mode == CKeyModbusModeTcp)
                entries[CKeyTcpPort] = TcpPort;
            else if(entries.ContainsKey(CKeyTcpPort))
                entries.Remove(CKeyTcpPort);

            return entries;
        }

        public override bool FromObject(object obj, float version)
        {
            bool success = base.FromObject(obj, version);
            JObject o = obj as JObject;

            // Mode and port are read only when present, so a missing key keeps the schema-derived
            // defaults set at construction.
            if (o[CKeyMode] != null)
                m_mode = (string)o[CKeyMode];
            if (o[CKeyTcpPort] != null)
                m_tcpPort = (int)o[CKeyTcpPort];

            FixCommPort();

            return success;
        }

        public void FixCommPort()
        {
        }
    }
}
