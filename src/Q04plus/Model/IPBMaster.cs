/*
 * Holds the IPB master's configuration (address, module gap, polling gap and timeout) on top of
 * the shared Master state. The constructor seeds these from schema defaults, and ToObject writes
 * them under fixed keys into the base dictionary. FromObject overwrites only the keys present in
 * the file, so missing ones keep their defaults. Child modules are IPBModule instances, created by
 * type name or from a serialized object and attached through AddIOModule.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    public class IPBMaster : Master
    {
        public const string CKeySelf = "ipb master";
        public const string CKeyAddress = "address";
        public const string CKeyModuleGap = "module gap";
        public const string CKeyPollingGap = "polling gap";
        public const string CKeyTimeout = "timeout";

        private int m_address;

        public int Address { get { return m_address; } set { m_address = value; } }
        private int m_moduleGap = 200;
        public int ModuleGap { get { return m_moduleGap; } set { m_moduleGap = value; } }
        private int m_pollingGap = 200;
        public int PollingGap { get { return m_pollingGap; } set { m_pollingGap = value; } }
        private int m_timeout = 300;
        public int Timeout { get { return m_timeout; } set { m_timeout = value; } }


        public IPBMaster(Settings.Settings settings, Schema.Schema schema) : base(settings, schema, "IPB")
        {
            SetupDefaults(schema);
        }

        private void SetupDefaults(Schema.Schema schema)
        {
            // Replaces the field initializers; the numbers passed here are the same ones used
            // there.
            Enabled = GetDefaultValue(schema, CKeyEnabled, false);
            Address = GetDefaultValue(schema, CKeyAddress, 1);
            ModuleGap = GetDefaultValue(schema, CKeyModuleGap, 200);
            PollingGap = GetDefaultValue(schema, CKeyPollingGap, 200);
            Timeout = GetDefaultValue(schema, CKeyTimeout, 300);
        }

        public override string GetKeyString() { return CKeySelf; }

        public override string[] SupportedModules()
        {
            Settings.Options options = Settings.GetOptions("ipb modules");

            // Returns each entry's Value from the "ipb modules" options as text, in the
            // dictionary's enumeration order.
            return options.Entries.Select(ipbMod => ipbMod.Value.Value.ToString()).ToList().ToArray();
        }

        public override IOModule CreateIOModule(string moduleType)
        {
            return new IPBModule(Settings, Schema, this) { IPBType = moduleType };
        }

        public override void AddIOModule(IOModule module)
        {
            // Modules of any other type are dropped without error, so only IPBModule children are
            // kept.
            if (!(module is IPBModule)) return;
            base.AddIOModule(module);

        }

        public override bool Validate()
        {
            // This master adds no constraints of its own, so validation succeeds.
            return true;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> ipbmaster = base.ToObject(version);

            ipbmaster[CKeyAddress] = Address;
            ipbmaster[CKeyModuleGap] = ModuleGap;
            ipbmaster[CKeyPollingGap] = PollingGap;
            ipbmaster[CKeyTimeout] = Timeout;

            return ipbmaster;
        }

        public override bool FromObject(object obj, float version)
        {
            base.FromObject(obj, version);

            // Throws InvalidCastException if obj is not a JObject, and an int cast throws if a
            // present value cannot convert. The base result is not used, so true comes back
            // whenever nothing throws.
            JObject io = (JObject)obj;
            if (io[CKeyAddress] != null) m_address = (int)io[CKeyAddress];
            if (io[CKeyModuleGap] != null) m_moduleGap = (int)io[CKeyModuleGap];
            if (io[CKeyPollingGap] != null) m_pollingGap = (int)io[CKeyPollingGap];
            if (io[CKeyTimeout] != null) m_timeout = (int)io[CKeyTimeout];
            return true;
        }

        protected override bool DeserializeIOModule(object obj, float version)
        {
            // The module is given this master and is attached even when FromObject reports false;
            // that result goes back to the caller.
            IPBModule newModule = new IPBModule(Settings, Schema, this);
            var retVal = newModule.FromObject(obj, version);
            AddIOModule(newModule);
            return retVal;
        }
    }

}
