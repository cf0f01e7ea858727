/*
 * Abstract base for a master task that owns an ordered list of IO modules and saves and loads them
 * under one JSON key, "slaves" unless a subclass overrides GetModulesCollectionKey. Adding a
 * module by type asks the subclass to create it, fills in a default order, gives comms modules the
 * next free address and sets the module's index to its list position. Loading hands each JSON
 * module object to DeserializeIOModule, which subclasses override to build and add the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    public abstract class Master : Task
    {
        public const string CKeyIOModules = "slaves";
        /// <summary>
        /// AddIOModule(string, int) throws once the list holds this many modules.
        /// </summary>
        private const int C_MaxNumModules = 32767;

        protected List<IOModule> m_ioModules;

        public Master(Settings.Settings settings, Schema.Schema schema, string commsType)
            : base(settings, schema, commsType)
        {
            this.m_ioModules = new List<IOModule>();
        }

        public override string GetDescription()
        {
            return CommsType + " Master";
        }

        public List<IOModule> IOModules
        {
            get { return m_ioModules; }
            set
            {
                m_ioModules = value;
                foreach (IOModule module in m_ioModules)
                {
                }
            }
        }
        public abstract IOModule CreateIOModule(string moduleType);

        protected virtual string GetModulesCollectionKey()
        {
            return CKeyIOModules;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> jsObject = base.ToObject(version);
            // The module list is written under the key from GetModulesCollectionKey, alongside the
            // base task fields.
            jsObject[GetModulesCollectionKey()] = SerializeIOModules(version);
            return jsObject;
        }

        public override bool FromObject(object obj, float version)
        {
            bool result = base.FromObject(obj, version);

            JObject jsObject = obj as JObject;
            // A missing key gives null from the JObject indexer, which DeserializeIOModules treats
            // as nothing to load.
            result &= DeserializeIOModules(jsObject[GetModulesCollectionKey()], version);

            return result;
        }

        private object SerializeIOModules(float version)
        {
            List<object> ioModulesJs = new List<object>();
            foreach (IOModule module in m_ioModules)
            {
                ioModulesJs.Add(module.ToObject(version));
                 }

            return ioModulesJs;
        }

        private bool DeserializeIOModules(object obj, float version)
        {
            if (obj == null) return true;

            bool result = true;

            JContainer jsModules = obj as JContainer;
            foreach (JToken jsModule in jsModules)
            {
                // Entries that are not JSON objects are passed on as null.
                JObject jsMod = jsModule as JObject;
                result &= DeserializeIOModule(jsMod, version);
            }

            return true;

        }

        /// <summary>
        /// The base version creates nothing and reports failure; subclasses override it to build,
        /// load and add one module.
        /// </summary>
        protected virtual bool DeserializeIOModule(object obj, float version)
        {
            return false;
        }

        public IOModule AddIOModule(string moduleType, int defaultOrder)
        {
            if (this.m_ioModules.Count == C_MaxNumModules)
                throw new Exception(string.Format("The maximum allowed number of IO modules for the RTU task has been reached (the maximum number is {0}).", C_MaxNumModules));

            IOModule module = CreateIOModule(moduleType);

            // An order of -1 means the created module has none yet.
            if (module.Order == -1)
                module.Order = defaultOrder;

            if (module is CommsIOModule)
            {
                CommsIOModule commsModule = module as CommsIOModule;
                commsModule.Address = GetNextAddress();
            }

            AddIOModule(module);

            return module;
        }

        public override void AddIOModule(IOModule module)
        {
            // The index is the count before adding, so indexes run 0, 1, 2 in the order modules
            // are added.
            module.Index = GetOwnModulesCount();
            this.m_ioModules.Add(module);
        }

        public override int GetOwnModulesCount()
        {
            return this.m_ioModules.Count;
        }

        /// <summary>
        /// Returns one more than the highest address among comms modules: addresses 1 and 4 give 5,
        /// and no comms modules give 1.
        /// </summary>
        protected virtual int GetNextAddress()
        {
            int maxAddress = 0;

            foreach (IOModule module in this.m_ioModules)
            {
                if (module is CommsIOModule)
                {
                    CommsIOModule commsIOModule = module as CommsIOModule;
                    if (commsIOModule != null)
                    {
                        maxAddress = Math.Max(maxAddress, commsIOModule.Address);
                    }
                    
                }
            }

            return maxAddress + 1;

        }

        public override List<IOModule> GetOwnModules()
        {
            // Returns the live list, so changes made by callers affect this master.
            return m_ioModules;
        }
    }
}
