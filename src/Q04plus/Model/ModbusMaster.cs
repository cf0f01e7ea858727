/*
 * Models a Modbus master in the Q04plus configuration. Its defaults come from the schema node
 * keyed "modbus master", its settings are written to a dictionary on save and read from a JObject
 * on load, and it accepts only ModbusModule children. Create picks that schema node and hands it
 * to the constructor, which runs SetupDefaults after the base constructor. ToObject and FromObject
 * both add their keys on top of the base class's result. Both also gate the four comms timing keys
 * on version 4.0 or later, so older files carry only address and mode.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    public class ModbusMaster : Master
    {
        /// <summary>
        /// Key of this master's node in the schema, and also the value GetKeyString returns.
        /// </summary>
        public const string CKeySelf = "modbus master";

        /// <summary>
        /// JSON keys used by ToObject and FromObject; the same strings name the schema defaults
        /// read in SetupDefaults.
        /// </summary>
        public const string CKeyAddress = "address";
        public const string CKeyMode = "mode";
        public const string CKeyPollingInterval = "polling interval";
        public const string CKeyRequestTimeout = "request timeout";
        public const string CKeyRequestGap = "request gap";
        public const string CKeyMaxAttempts = "max attempts";

        public string Mode { get { return m_mode; } set { m_mode = value; } }
        private string m_mode = "";

        private int m_address;
        public int Address { get { return m_address; } set { m_address = value; } }

        /// <summary>
        /// The field initialisers hold the same numbers that SetupDefaults passes as its last
        /// argument, so the values agree before and after the constructor body runs.
        /// </summary>
        private int m_pollingInterval = 1000;
        public int PollingInterval { get { return this.m_pollingInterval; } set { this.m_pollingInterval = value; } }
        
        private int m_requestTimeout = 2000;
        public int RequestTimeout { get { return this.m_requestTimeout; } set { this.m_requestTimeout = value; } }

        private int m_requestGap = 100;
        public int RequestGap { get { return this.m_requestGap; } set { this.m_requestGap = value; } }

        private int m_maxAttempts = 3;
        public int MaxAttempts { get { return this.m_maxAttempts; } set { this.m_maxAttempts = value; } }

        public ModbusMaster(Settings.Settings settings, Schema.Schema schema) : base(settings, schema, "Modbus")
        {
            SetupDefaults(schema);
        }

        /// <summary>
        /// Runs once, from the constructor. Each line hands the schema, a key and a literal to
        /// Model.GetDefaultValue and stores the result through the public setter. Enabled and
        /// CKeyEnabled come from the base class.
        /// </summary>
        private void SetupDefaults(Schema.Schema schema)
        {
            Enabled = Model.GetDefaultValue<bool>(schema, CKeyEnabled, false);
            Address = Model.GetDefaultValue<int>(schema, CKeyAddress, 1);
            Mode = Model.GetDefaultValue<string>(schema, CKeyMode, "RTU");

            PollingInterval = Model.GetDefaultValue<int>(schema, CKeyPollingInterval, 1000);
            RequestTimeout = Model.GetDefaultValue<int>(schema, CKeyRequestTimeout, 2000);
            RequestGap = Model.GetDefaultValue<int>(schema, CKeyRequestGap, 100);
            MaxAttempts = Model.GetDefaultValue<int>(schema, CKeyMaxAttempts, 3);
        }

        /// <summary>
        /// Narrows the full schema to its "modbus master" node before construction, so the
        /// constructor and SetupDefaults receive that node rather than the root.
        /// </summary>
        public static ModbusMaster Create(Settings.Settings settings, Schema.Schema schema)
        {
            var masterSchema = schema.GetNode(CKeySelf);
            var modbusMaster = new ModbusMaster(settings, masterSchema);

            return modbusMaster;
        }                

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override string[] SupportedModules()
        {
            return new string[] { CCommsTypeModbus };
        }

        /// <summary>
        /// moduleType is not consulted: every call builds a ModbusModule bound to this master,
        /// matching the single entry returned by SupportedModules.
        /// </summary>
        public override IOModule CreateIOModule(string moduleType)
        {
            return new ModbusModule(Settings, Schema, this);
        }

        /// <summary>
        /// Other module types are dropped without error, so only ModbusModule instances reach the
        /// base list.
        /// </summary>
        public override void AddIOModule(IOModule module)
        {
            if (!(module is ModbusModule))
                return;

            base.AddIOModule(module);
        }

        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Starts from the base class's dictionary and adds keys to it. Example: version 3.5 yields
        /// the base keys plus address and mode, while 4.0 also adds polling interval, request
        /// timeout, request gap and max attempts.
        /// </summary>
        public override Dictionary<string, object> ToObject(float version)
        {
            var obj = base.ToObject(version);

            obj[CKeyAddress] = this.Address;
            obj[CKeyMode] = this.Mode;

            if (version >= 4.0f)
            {
                // Communications
                obj[CKeyPollingInterval] = this.PollingInterval;
                obj[CKeyRequestTimeout] = this.RequestTimeout;
                obj[CKeyRequestGap] = this.RequestGap;
                obj[CKeyMaxAttempts] = this.MaxAttempts;
            }

            return obj;
        }

        /// <summary>
        /// Each key is applied only when present, so a missing key keeps the value already set by
        /// the defaults or by an earlier load. Fields are written directly. The (int) and (string)
        /// casts use Newtonsoft's explicit JToken conversions, which throw when the token can't be
        /// converted. The base result is returned unchanged by these keys.
        /// </summary>
        public override bool FromObject(object obj, float version)
        {
            var result = base.FromObject(obj, version);
            var modbusObj = obj as JObject;

            if (modbusObj[CKeyAddress] != null)
            {
                this.m_address = (int)modbusObj[CKeyAddress];
            }

            if (modbusObj[CKeyMode] != null)
            {
                this.m_mode = (string)modbusObj[CKeyMode];
            }

            // Below version 4.0 these keys are ignored even if present, which matches ToObject
            // writing them only from 4.0.
            if (version >= 4.0f)
            {
                if (modbusObj[CKeyPollingInterval] != null)
                {
                    this.m_pollingInterval = (int)modbusObj[CKeyPollingInterval];
                }

                if (modbusObj[CKeyRequestTimeout] != null)
                {
                    this.m_requestTimeout = (int)modbusObj[CKeyRequestTimeout];
                }

                if (modbusObj[CKeyRequestGap] != null)
                {
                    this.m_requestGap = (int)modbusObj[CKeyRequestGap];
                }

                if (modbusObj[CKeyMaxAttempts] != null)
                {
                    this.m_maxAttempts = (int)modbusObj[CKeyMaxAttempts];
                }
            }

            return result;
        }

        /// <summary>
        /// The module is built, loaded and then passed through AddIOModule. It is added even when
        /// its FromObject returns false, and that false is passed back to the caller.
        /// </summary>
        protected override bool DeserializeIOModule(object obj, float version)
        {
            ModbusModule module = new ModbusModule(this.Settings, this.Schema, this);

            bool result = module.FromObject(obj, version);
            this.AddIOModule(module);

            return result;
        }
    }
}
