/*
 * Holds a Modbus TCP client's timing settings and its list of ModbusTcpModule servers, and
 * converts them to and from the dictionary and JSON forms used for storage. Field initializers
 * give starting values, and the constructor replaces them with schema defaults. FromObject then
 * overwrites only the keys present in the JSON. ToObject adds the four timing keys to whatever the
 * base class writes. Loading a module always builds a ModbusTcpModule.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// Modbus TCP client model: polls ModbusTcpModule servers ("modbus server" in the data table).
    /// </summary>
    public class ModbusClient : Client
    {
        public const string CKeySelf = "modbus client";

        public const string CKeyPollingInterval = "polling interval";
        public const string CKeyRequestTimeout = "request timeout";
        public const string CKeyRequestGap = "request gap";
        public const string CKeyMaxAttempts = "max attempts";

        /// <summary>
        /// These starting values equal the fallbacks that the constructor passes to
        /// GetDefaultValue.
        /// </summary>
        private int m_pollingInterval = 1000;
        public int PollingInterval { get { return this.m_pollingInterval; } set { this.m_pollingInterval = value; } }

        private int m_requestTimeout = 2000;
        public int RequestTimeout { get { return this.m_requestTimeout; } set { this.m_requestTimeout = value; } }

        private int m_requestGap = 100;
        public int RequestGap { get { return this.m_requestGap; } set { this.m_requestGap = value; } }

        private int m_maxAttempts = 3;
        public int MaxAttempts { get { return this.m_maxAttempts; } set { this.m_maxAttempts = value; } }

        public ModbusClient(Settings.Settings settings, Schema.Schema schema) : base(settings, schema, CCommsTypeModbusTcp)
        {
            Enabled = Model.GetDefaultValue<bool>(schema, CKeyEnabled, false);
            PollingInterval = Model.GetDefaultValue<int>(schema, CKeyPollingInterval, 1000);
            RequestTimeout = Model.GetDefaultValue<int>(schema, CKeyRequestTimeout, 2000);
            RequestGap = Model.GetDefaultValue<int>(schema, CKeyRequestGap, 100);
            MaxAttempts = Model.GetDefaultValue<int>(schema, CKeyMaxAttempts, 3);
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override string[] SupportedModules()
        {
            return new string[] { CCommsTypeModbusTcp };
        }

        public override IOModule CreateIOModule(string moduleType)
        {
            // moduleType is ignored, and every module created here is a ModbusTcpModule owned by
            // this client.
            return new ModbusTcpModule(Settings, Schema, this);
        }

        public override void AddIOModule(IOModule module)
        {
            // Any other module type is dropped without an error, so this method adds only
            // ModbusTcpModule instances.
            if (!(module is ModbusTcpModule))
                return;

            base.AddIOModule(module);
        }

        public override bool Validate()
        {
            return true;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            var obj = base.ToObject(version);
            obj[CKeyPollingInterval] = this.PollingInterval;
            obj[CKeyRequestTimeout] = this.RequestTimeout;
            obj[CKeyRequestGap] = this.RequestGap;
            obj[CKeyMaxAttempts] = this.MaxAttempts;
            return obj;
        }

        public override bool FromObject(object obj, float version)
        {
            var result = base.FromObject(obj, version);
            var jobj = obj as JObject;

            // A missing key leaves the current value in place. A present key is converted with an
            // explicit JToken cast to int.
            if (jobj[CKeyPollingInterval] != null) { this.m_pollingInterval = (int)jobj[CKeyPollingInterval]; }
            if (jobj[CKeyRequestTimeout] != null) { this.m_requestTimeout = (int)jobj[CKeyRequestTimeout]; }
            if (jobj[CKeyRequestGap] != null) { this.m_requestGap = (int)jobj[CKeyRequestGap]; }
            if (jobj[CKeyMaxAttempts] != null) { this.m_maxAttempts = (int)jobj[CKeyMaxAttempts]; }

            // Only the base class result is returned, so reading the four settings does not affect
            // it.
            return result;
        }

        protected override bool DeserializeIOModule(object obj, float version)
        {
            // The module is added even when FromObject reports failure, and that failure is passed
            // back to the caller.
            ModbusTcpModule module = new ModbusTcpModule(this.Settings, this.Schema, this);
            bool result = module.FromObject(obj, version);
            this.AddIOModule(module);
            return result;
        }
    }
}
