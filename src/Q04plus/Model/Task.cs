/*
 * Abstract task model that carries an enabled flag, a comms type string, a com port option and a
 * ComPortSettings object. The constructor takes the default port option and port settings from the
 * schema and ignores any exception thrown while doing so. ToObject always writes "enabled", and
 * writes the port option and port settings for every type except QCommsServer and ModbusClient.
 * FromObject reads the port settings only when the port option key is also present.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    public abstract class Task: Model
    {
        public const string CKeyEnabled = "enabled";
        public const string CKeyComPort = "com port option";
        public const string CValueComPortNone = "none";
        public const string CValueComPortEthernet = "ethernet";

        private string m_commsType = "";
        private bool m_enabled;
        protected string m_commPort = CValueComPortNone;
        public string CommsType { get { return m_commsType; } set { m_commsType = value; } }
        public bool Enabled { get { return m_enabled; } set { m_enabled = value; } }
        /// <summary>
        /// Reads go through the virtual GetCommPort, so a subclass can return a derived value.
        /// Writes store the value directly.
        /// </summary>
        public string CommPort { get { return GetCommPort(); } set { m_commPort = value; } }
        public virtual string GetCommPort() { return m_commPort; }

        protected ComPortSettings m_commsPortSettings;
        public ComPortSettings CommPortSettings { get { return m_commsPortSettings; } set { m_commsPortSettings = value; } }


        public Task(Settings.Settings settings, Schema.Schema schema, string commsType):base(settings, schema)
        {
            // GetKeyString is virtual and runs here before any subclass constructor body, so an
            // override must not rely on fields that the subclass constructor sets.
            Name = GetKeyString();

            m_commsType = commsType;

            var cschema = schema;
            // If the schema lookup or the settings construction throws, the exception is dropped.
            // Whatever was assigned before the throw stays, so the port may remain "none" and the
            // settings object may be null.
            try
            {
                m_commPort = cschema.GetDefaultValue<string>(CKeyComPort, "");
                m_commsPortSettings = new ComPortSettings(settings, cschema);
            }
            catch (Exception)
            {

            }

            SetupDefaults(cschema);
        }

        private void SetupDefaults(Schema.Schema schema)
        {
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            var hash = base.ToObject(version);
            hash[CKeyEnabled] = Enabled;
            // These two task types write neither the port option nor the port settings.
            if (! (this is QCommsServer) && !(this is ModbusClient) )
            {
                hash[CKeyComPort] = m_commPort;
                hash["com port settings"] = m_commsPortSettings.ToObject(version);
            }

            return hash;
        }

        public override bool FromObject(object obj, float version)
        {
            var b = base.FromObject(obj, version);

            JObject jobj = obj as JObject;
            if (jobj[CKeyEnabled] != null)
            {
                m_enabled = (bool)jobj[CKeyEnabled];
            }

            if (jobj[CKeyComPort] != null)
            {
                m_commPort = (string)jobj[CKeyComPort];

                // Port settings are read only when nested alongside a port option key. Their
                // success flag is folded into the overall result.
                if (jobj["com port settings"] != null)
                {
                    b &= DeserializeComPortSettings(m_commPort, jobj["com port settings"], version);
                }

            }

            return b;
        }



        protected bool DeserializeComPortSettings(string comType, object obj, float version)
        {
            comType.ToLower();
            // The settings are parsed into a new object, which replaces the current one only if
            // parsing succeeds.
            ComPortSettings cps = new ComPortSettings(Settings, Schema);
            bool success = cps.FromObject(obj, version);
            if (success)
            {
                m_commsPortSettings = cps;
            }
            return success;
        }
    }
}
