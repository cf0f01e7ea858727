/*
 * Holds an equipment's communication settings: a selected com port name, a ComPortSettings object
 * and, when it can be built, a ConnectionSettings object, all created from the shared settings and
 * schema. The constructor builds the sub-objects, then sets the port name from the schema's
 * default. ToObject adds these under fixed keys to the base dictionary. FromObject reads the same
 * keys back, skipping any absent key so its current value stays.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Schema;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;
using Newtonsoft.Json.Linq;


namespace Workbench.Q04plus.Model.QComms
{
    public class EquipmentSettings : Model
    {
        public String CommPort
        {
            get
            {
                return m_commPort;
            }

            set
            {
                m_commPort = value;
            }
        }
        public ComPortSettings CommPortSettings
        {
            get
            {
                return m_commsPortSettings;
            }

            set
            {
                m_commsPortSettings = value;
            }
        }

        public const string CKeyComPortOption = "com port option";
        private ConnectionSettings m_connectionSettings;
        private ComPortSettings m_commsPortSettings;
        private String m_commPort;

        public ConnectionSettings ConnectionSettings 
        {
            get
            {
                return m_connectionSettings;
            }
            set
            {
                m_connectionSettings = value;
            }
        }
        public EquipmentSettings(string name, Settings.Settings settings, Schema.Schema schema)
            : base(name, settings, schema)
        {
            m_commsPortSettings = new ComPortSettings(Settings, schema);
            try
            {
                // If this constructor throws, the exception is swallowed and m_connectionSettings
                // stays null, which ToObject checks for.
                m_connectionSettings = new ConnectionSettings(Settings, schema);
            }
            catch (Exception )
            {
                //resolve error if settings data is null  
            }
            // Runs last, so the schema default sets the port name on every new instance until
            // FromObject loads a saved one.
            SetupDefaults(schema);
        }

        void SetupDefaults(Schema.Schema schema)
        {
            CommPort = schema.GetDefaultValue<string>(new string[] { CKeyComPortOption }, "");
           
        }

        public override string GetKeyString()
        {
            return KeyName;
        }

        public override bool Validate()
        {
            return true;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> dataMap = base.ToObject(version) as Dictionary<string, object>;
            // These assignments overwrite any entry the base dictionary already had under the same
            // key.
            dataMap[CKeyComPortOption] = CommPort;
            dataMap["com port settings"] = CommPortSettings.ToObject(version);
            if (m_connectionSettings != null)
            {
                dataMap["connection settings"] = ConnectionSettings.ToObject(version);
            }
                return dataMap;
        }
        public override bool FromObject(object obj, float version)
        {
            // Only the base result is returned; the sub-objects' FromObject results are not
            // combined with it.
            bool result = base.FromObject(obj, version);
            JObject jObj = obj as JObject;
            if (jObj[CKeyComPortOption] != null)
            {
                m_commPort = (String)jObj[CKeyComPortOption];
            }
            if (jObj["com port settings"] != null)
            {
                m_commsPortSettings.FromObject(jObj["com port settings"], version);
            }
            if (jObj["connection settings"] != null)
            {
                m_connectionSettings.FromObject(jObj["connection settings"], version);
            }
            return result;
        }

        /// <summary>
        /// Both old-version hooks return true without reading or changing anything, and derived
        /// classes may override them.
        /// </summary>
        public virtual bool FromOldVersion( EquipmentSettings_0_0 oldEquipmentSetting, float version)
        {
            return true;
        }

        public virtual bool ToOldVersion(ref EquipmentSettings_0_0 oldEquipmentSetting, float version)
        {
            return true;
        }
    }
}
