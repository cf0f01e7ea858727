/*
 * Abstract IO module with an integer protocol address that starts at 1. It is saved and loaded
 * under the key named by AddressKey, so a subclass can store it under another name while the base
 * module fields are handled first.
 */
using System.Collections.Generic;
using IOModel = Workbench.Q04plus.Model.IOModule;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    public abstract class CommsIOModule : IOModule
    {
        public const string CKeyAddress = "address";

        private int m_address = 1;

        public CommsIOModule(Settings.Settings settings, Schema.Schema schema, Model owner, bool dynamic, string type) : base(settings, schema, owner, dynamic, type) { }

        public int Address { get { return m_address; } set { m_address = value; } }

        /// <summary>
        /// ModbusTcpModule overrides this to "uid", which leaves "address" free for its IP string.
        /// </summary>
        protected virtual string AddressKey { get { return CKeyAddress;  } }

        public override Dictionary<string, object> ToObject(float version)
        {
            var hash = base.ToObject(version);
            hash[AddressKey] = Address;
            return hash;
        }

        public override bool FromObject(object obj, float version)
        {
             // Base fields are read first. A missing address key keeps the current address, and
             // the base result is returned unchanged.
             var b = base.FromObject(obj, version);
            JObject jobj = obj as JObject;
            if (jobj[AddressKey] != null) { m_address = (int) jobj[AddressKey]; }

            return b;
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
