/*
 * Model types for IO modules. IOModule holds the four point counts, an optional order and its
 * owner, and converts them to and from JSON objects. ToObject runs the UpdateIO hook, then the
 * base fields, then adds the name and the "point count" block. FromObject needs that block, and
 * all four counts in it, to succeed. NativeIO is a fixed, non-deletable module that accepts either
 * a named object or the bare counts object. IOConfiguration is the abstract base for
 * configurations.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;
namespace Workbench.Q04plus.Model
{
    public abstract class IOModule : Model
    {
        #region JSON Terms
        public const string CKeyOrder = "order";

        public const string CKeyPointCount = "point count";
            public const string CKeyDigitalInputs = "digital inputs";
            public const string CKeyDigitalOutputs = "digital outputs";
            public const string CKeyAnalogueInputs = "analogue inputs";
            public const string CKeyAnalogueOutputs = "analogue outputs";
        #endregion

        #region Constants
        // Special order values used for the "order" property on model objects
        public const int OrderDontCare = -2;
        public const int OrderNotSet = -1;
        #endregion

        #region Protected Members
        private string m_type;
        private int m_idx;

        /// <summary>
        /// Fixed at construction, and decides whether Delete may remove the module.
        /// </summary>
        private bool m_isDynamic;
        private Model m_owner;

        private int m_DI;
        public int DI
        {
            get { return m_DI; }
            set { m_DI = value; }
        }

        private int m_DO;
        public int DO
        {
            get { return m_DO; }
            set { m_DO = value; }
        }

        private int m_AI;
        public int AI
        {
            get { return m_AI; }
            set { m_AI = value; }
        }

        private int m_AO;
        public int AO
        {
            get { return m_AO; }
            set { m_AO = value; }
        }
        // Order required by a given configuration
        private Int32 m_order = OrderNotSet;

        public int Index
        {
            get { return m_idx; }
            set { m_idx = value; }
        }
        public int Order
        {
            get { return m_order; }
            set { m_order = value; }
        }

        public bool IsDynamic
        {
            get { return m_isDynamic; }
        }
        public Model Owner
        {
            get { return m_owner; }
        }
        public string Type
        {
            get { return m_type; }
        }

        #endregion

        #region Public Functions
        public IOModule(Settings.Settings settings, Schema.Schema schema, Model owner, bool isDynamic, string type) : base(settings, schema)
        {
            m_owner = owner;
            m_type = type;
            m_isDynamic = isDynamic;
        }

        public override string GetDescription()
        {
            return Type + " Module";
        }
        /// <summary>
        /// For example, type "Native" and index 2 give "Native [2]".
        /// </summary>
        public virtual string GetDefaultName(int idx)
        {
            return Type + " [" + idx.ToString() + "]";
        }

        /// <summary>
        /// UpdateIO runs first so that subclasses can refresh the counts before they are written.
        /// The name is added only when the base left it out, while the point counts always replace
        /// that key.
        /// </summary>
        public override Dictionary<string, object> ToObject(float version)
        {
            UpdateIO();
            Dictionary<string, object> ret = base.ToObject(version);

            if(!ret.ContainsKey(CKeyName))
            {
                ret[CKeyName] = Name;
            }

            // Write the IO counts
            ret[CKeyPointCount] = IOToObject(version);

            return ret;
        }

        /// <summary>
        /// Writes the four counts under their JSON keys, such as {"digital inputs": 8, …}.
        /// </summary>
        protected Dictionary<string, object> IOToObject(float version)
        {
            Dictionary<string, object> retVal = new Dictionary<string, object>();

            retVal[CKeyDigitalInputs] = DI;
            retVal[CKeyDigitalOutputs] = DO;
            retVal[CKeyAnalogueInputs] = AI;
            retVal[CKeyAnalogueOutputs] = AO;

            return retVal;
        }

        /// <summary>
        /// The object must be a JObject. Order is read before the counts are checked, so a false
        /// return can still leave Order changed. The base result is returned only when the counts
        /// are read successfully.
        /// </summary>
        public override bool FromObject(object obj, float version)
        {
            bool ret = base.FromObject(obj, version);
            JObject jsonObj = obj as JObject;

            if(jsonObj[CKeyPointCount] == null)
            {
                return false;
            }

            JToken pointCounts = jsonObj[CKeyPointCount];

            // Start by reading all the optional values
            if(jsonObj[CKeyOrder] != null)
            {
                m_order = (int)jsonObj[CKeyOrder];
            }

            // Then read the mandatory values
            if(!DeserializePointCount(pointCounts, version))
            {
                return false;
            }

            return ret;
        }

        /// <summary>
        /// Needs all four keys. If any one is missing it returns false before assigning anything,
        /// so a partial block leaves every count unchanged.
        /// </summary>
        protected bool DeserializePointCount(object obj, float version)
        {
            JObject jsonObj = obj as JObject;
            if(jsonObj == null)
            {
                return false;
            }

            if(jsonObj[CKeyDigitalInputs] == null || jsonObj[CKeyDigitalOutputs] == null || jsonObj[CKeyAnalogueInputs] == null || jsonObj[CKeyAnalogueOutputs] == null)
                return false;

            if(jsonObj[CKeyDigitalInputs] != null)
            {
                m_DI = (int)jsonObj[CKeyDigitalInputs];
            }
            if(jsonObj[CKeyDigitalOutputs] != null)
            {
                m_DO = (int)jsonObj[CKeyDigitalOutputs];
            }
            if(jsonObj[CKeyAnalogueInputs] != null)
            {
                m_AI = (int)jsonObj[CKeyAnalogueInputs];
            }
            if(jsonObj[CKeyAnalogueOutputs] != null)
            {
                m_AO = (int)jsonObj[CKeyAnalogueOutputs];
            }

            return true;
        }

        public override bool Validate()
        {
            return true;
        }

        public virtual void UpdateIO()
        {
        }
        #endregion

        #region Virtual Functions
        /// <summary>
        /// Modules not created as dynamic are refused without asking the owner. Dynamic ones are
        /// removed through the owner.
        /// </summary>
        public virtual bool Delete()
        {
            // Cannot delete pre-fab or factory settings.
            if(!IsDynamic)
                return false;

            return m_owner.DeleteIOModule(this);
        }

        #endregion
    }


    /// <summary>
    /// Built with isDynamic false, so Delete always returns false for it.
    /// </summary>
    public class NativeIO : IOModule
    {
        public const string CKeySelf = "native";

        private Rtu m_owner;

        public NativeIO(Settings.Settings settings, Schema.Schema schema, Model owner) : base (settings, schema, owner, false, "Native")
        { }

        public override string GetDescription()
        {
            return "Native IO";
        }

        public override bool Validate()
        {
            return true;
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        /// <summary>
        /// Does not call the base FromObject, so base fields and Order are not read. With a "name"
        /// key, the counts come from the nested "point count" object, and a missing or non-object
        /// block gives false. Without one, the object itself is treated as the counts.
        /// </summary>
        public override bool FromObject(object obj, float version)
        {
            JObject jsonObj = obj as JObject;
            JObject ios = jsonObj;

            if(jsonObj[CKeyName] != null)
            {
                if(jsonObj[CKeyPointCount] == null)
                    return false;

                Name = (string)jsonObj[CKeyName];
                ios = jsonObj[CKeyPointCount] as JObject;
            }

            if(!DeserializePointCount(ios, version))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Backed by NativeIO's own field and set only through this setter, not by the
        /// constructor's owner. Code holding an IOModule reference still sees the constructor's
        /// owner.
        /// </summary>
        public new Rtu Owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }
    }

    /// <summary>
    /// Abstract base for IO configurations; validation here always succeeds.
    /// </summary>
    public abstract class IOConfiguration : Model
    {
        public IOConfiguration(Settings.Settings settings, Schema.Schema schema) : base (settings, schema)
        {
        }

        public override string GetDescription()
        {
            return "(Abstract) IO Configuration";
        }
        
        public override bool Validate()
        {
            return true;
        }
    }
}
