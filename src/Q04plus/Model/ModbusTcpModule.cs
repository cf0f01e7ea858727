using System.Collections.Generic;

using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// Represents an Modbus Tcp(server) object.
    /// </summary>
    public class ModbusTcpModule: ModbusModule
    {
        public const string CKeySelf = "modbus server";

        public const string CKeyIpAddress = "address";
        public const string CKeyTcpPort = "tcp port";
        public const string CKeyUid = "uid";

        private string m_ipAddress = "0.0.0.0";
        private int m_tcpPort = 502;

        public ModbusTcpModule(Settings.Settings settings, Schema.Schema schema, Model owner) : base(settings, schema, owner, "Modbus Tcp") {}

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        /// <summary>
        /// Without this override the base class would write the integer address under "address",
        /// and the IP string written later would overwrite it.
        /// </summary>
        protected override string AddressKey { get { return CKeyUid; } }

        public string IpAddress { get { return m_ipAddress; } set { m_ipAddress = value; } }
        public int TcpPort { get { return m_tcpPort; } set { m_tcpPort = value; } }

        public override bool Validate()
        {
            return true;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            var hash = base.ToObject(version);
            // Written after the base dictionary, under the same text as CKeyIpAddress.
            hash["address"] = IpAddress;
            hash[CKeyTcpPort] = TcpPort;
            return hash;
        }

        public override bool FromObject(object obj, float version)
        {
            var b = base.FromObject(obj, version);

            JObject jobj = obj as JObject;
            // The value is read as a string. A missing key keeps the current IP, and the same
            // applies to the port below.
            if (jobj["address"] != null) { m_ipAddress = (string)jobj["address"]; }
            if (jobj[CKeyTcpPort] != null) { m_tcpPort = (int)jobj[CKeyTcpPort]; }

            return b;
        }
    }
}
