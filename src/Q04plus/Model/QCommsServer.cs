/*
 * Keeps the QComms server settings: the base server fields plus change of state reporting and a
 * keep-alive interval. The constructor takes each value from the schema defaults, with fixed
 * fallbacks. ToObject writes the two extra keys beside the base ones, and FromObject reads them
 * back only when they are present.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// QComms server task: the RTU answers a QComms base station over Ethernet, with change of
    /// state reporting and a keep-alive interval (in milliseconds).
    /// </summary>
    public class QCommsServer : Server
    {
        public const string CKeySelf = "qcomms server";
        public const string CKeyCoSEnabled = "cos enabled";
        public const string CKeyKeepaliveInterval = "keepalive interval";

        /// <summary>
        /// The field defaults of true and 60000 match the constructor's fallbacks.
        /// </summary>
        private bool m_cosEnabled = true;
        public bool CoSEnabled { get { return m_cosEnabled; } set { m_cosEnabled = value; } }

        private int m_keepaliveInterval = 60000;
        public int KeepaliveInterval { get { return m_keepaliveInterval; } set { m_keepaliveInterval = value; } }

        public QCommsServer(Settings.Settings settings, Schema.Schema schema)
            : base(settings, schema, CCommsTypeQComms)
        {
            // GetDefaultValue is called without a type argument, so the type is inferred from the
            // fallback: bool for the two flags, int for address, port and interval.
            Enabled = GetDefaultValue(schema, CKeyEnabled, false);
            Address = GetDefaultValue(schema, CKeyAddress, 1);
            TcpPort = GetDefaultValue(schema, CKeyTcpPort, 4000);
            CoSEnabled = GetDefaultValue(schema, CKeyCoSEnabled, true);
            KeepaliveInterval = GetDefaultValue(schema, CKeyKeepaliveInterval, 60000);
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override bool Validate()
        {
            return true;
        }

        public override Dictionary<string, object> ToObject(Single version)
        {
            Dictionary<string, object> obj = base.ToObject(version);
            obj[CKeyCoSEnabled] = CoSEnabled;
            obj[CKeyKeepaliveInterval] = KeepaliveInterval;
            return obj;
        }

        public override bool FromObject(object obj, Single version)
        {
            bool result = base.FromObject(obj, version);
            JObject jObj = obj as JObject;

            // An absent key keeps the value already held. A present key is converted with an
            // explicit JToken cast to bool or int.
            if (jObj[CKeyCoSEnabled] != null) { m_cosEnabled = (bool)jObj[CKeyCoSEnabled]; }
            if (jObj[CKeyKeepaliveInterval] != null) { m_keepaliveInterval = (int)jObj[CKeyKeepaliveInterval]; }

            return result;
        }
    }
}
