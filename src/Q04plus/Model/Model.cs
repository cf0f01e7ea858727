/*
 * Base for the configuration models: each instance holds the settings and schema it was built
 * with, a display Name, and a KeyName. Subclasses supply GetKeyString and Validate, and extend
 * ToObject and FromObject while calling the base versions, so the name gets read and their own
 * keys are added to the base dictionary. The module members are hooks that return empty results
 * here, and DeleteIOModule works on whatever list GetOwnModules hands back.
 */
using System;
using System.Collections.Generic;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;


namespace Workbench.Q04plus.Model
{
    public abstract class Model
    {
        public const string CKeyName = "name";

        public const string CCommsTypeNone = "None";

        public const string CCommsTypeNative = "Native";
        public const string CCommsTypePlaceHolder = "Place Holder";
        public const string CCommsTypeModbus = "Modbus";
        public const string CCommsTypeModbusTcp = "Modbus Tcp";
        public const string CCommsTypeQComms = "QComms";
        public const string CCommsTypeIPB = "IPB";
        public const string CCommsTypeDNP3 = "DNP3";
        public const string CCommsTypeDF1 = "DF1";

        private Settings.Settings m_settings;
        private Schema.Schema m_schema;
        private string m_name = "";
        private string m_keyName = "";

        /// <summary>
        /// Calls the virtual GetKeyString before any subclass constructor body has run, so an
        /// override must not depend on fields the subclass sets in its own constructor;
        /// ComPortSettings returns a constant.
        /// </summary>
        public Model(Settings.Settings settings, Schema.Schema schema)
        {
            m_settings = settings;
            m_schema = schema;
            m_keyName = GetKeyString();
        }

        /// <summary>
        /// Takes the key name as given instead of asking GetKeyString.
        /// </summary>
        public Model(string name, Settings.Settings settings, Schema.Schema schema)
        {
            m_settings = settings;
            m_schema = schema;
            m_keyName = name;
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string KeyName
        {
            get { return m_keyName; }
            set { m_keyName = value; }
        }

        public Settings.Settings Settings
        {
            get { return m_settings; }
        }

        public Schema.Schema Schema
        {
            get { return m_schema; }
        }

        public abstract string GetKeyString();

        public virtual string GetDescription()
        {
            return "Base Model";
        }

        public abstract bool Validate();

        public virtual bool Validate(ref List<ValidationError> errors)
        {
            return true;
        }

        /// <summary>
        /// Returns a new empty dictionary and does not write Name; subclasses add their own keys to
        /// it.
        /// </summary>
        public virtual Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> obj = new Dictionary<string, object>();
            return obj;
        }

        /// <summary>
        /// Reads only "name", and Name keeps its current value when that key is absent. The result
        /// here is always true.
        /// </summary>
        public virtual bool FromObject(object obj, float version)
        {
            bool success = true;
            Newtonsoft.Json.Linq.JObject model = obj as Newtonsoft.Json.Linq.JObject;

            if (model[CKeyName] != null)
            {
                m_name = (string)model[CKeyName];
            }

            return success;
        }

        public virtual void Refresh()
        {
        }

        public virtual string[] SupportedModules()
        {
            return new string[] { };
        }

        /// <summary>
        /// Closes the gap in ordering before removing the module. With orders 0, 1, 2, 3 and the
        /// module at 1 deleted, the modules at 2 and 3 become 1 and 2. The renumbering runs before
        /// Remove, so it also happens when the module is not in the list and Remove returns false.
        /// When GetOwnModules gives null, as it does in this base class, the method returns false
        /// and changes nothing.
        /// </summary>
        public bool DeleteIOModule(IOModule ioModule)
        {
            List<IOModule> modules = GetOwnModules();
            if (modules == null) return false;

            int order = ioModule.Order;

            foreach (IOModule module in modules)
            {
                if (module.Order > order)
                {
                    module.Order--;
                }
            }

            return modules.Remove(ioModule);
        }

        public virtual List<IOModule> GetOwnModules()
        {
            return null;
        }

        public virtual void AddIOModule(IOModule module)
        {
        }

        public virtual int GetOwnModulesCount()
        {
            return 0;
        }

        /// <summary>
        /// Wraps the schema lookup with a one-element path; if the lookup throws, the caller's
        /// defaultValue is returned unchanged.
        /// </summary>
        protected static T GetDefaultValue<T>(Schema.Schema schema, string propertyName, T defaultValue)
        {
            try
            {
                defaultValue = schema.GetDefaultValue<T>(new string[] { propertyName }, defaultValue);
            }
            catch (Exception)
            {
                //do nothing, it just means that a node is not in the schema file, in which case the default value is used.
            }

            return defaultValue;
        }        
    }


    #region PortSettings

    /// <summary>
    /// Adds nothing beyond passing settings and schema to Model; it gives port settings models a
    /// common type.
    /// </summary>
    public abstract class PortSettings : Model
    {
        public PortSettings(Settings.Settings settings, Schema.Schema schema) : base (settings, schema)
        {
        }
    }

    #endregion


}
