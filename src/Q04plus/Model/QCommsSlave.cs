/*
 * Model of a QComms slave. It stores the chosen equipment, the change-of-state flag, head and tail
 * byte counts, retry attempts and delays, and an EquipmentSettingsCollection holding port details
 * for every equipment type. The constructor builds the collection and then fills each field from
 * schema defaults. ToObject and FromObject switch on version: 0.0 uses a layout in which only the
 * active equipment's settings sit under "<equipment> settings" next to top-level port keys, and
 * other versions store the whole collection. After loading, Refresh copies the active equipment's
 * port name and port settings into the slave's own fields.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.QComms;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.Model
{
    public class QCommsSlave : Slave
    {
        #region Json Keys

        public const string CKeySelf = "qcomms slave";
        public const string CKeyEquipment = "equipment option";
        public const string CKeyCoSEnabled = "cos enabled";
        public const string CKeyHeadBytes = "head bytes";
        public const string CKeyTailBytes = "tail bytes";
        public const string CKeyMaxAttempts = "max attempts";
        public const string CKeyShortRetryDelay = "short retry delay";
        public const string CKeyLongRetryDelay = "long retry delay";

        public const string CSettingsKeyQCommsSlaveEquipment = "equipment";

        #endregion Json Keys


        #region - Properties -


        public string Equipment { get { return m_equipment; } set { m_equipment = value; } }
        public bool CoSEnabled { get { return m_CoSEnabled; } set { m_CoSEnabled = value; } }
        public int HeadBytes { get { return m_headBytes; } set { m_headBytes = value; } }
        public int TailBytes { get { return m_tailBytes; } set { m_tailBytes = value; } }
        public int MaxAttempts { get { return m_maxAttempts; } set { m_maxAttempts = value; } }
        public int ShortRetryDelay { get { return m_shortRetryDelay; } set { m_shortRetryDelay = value; } }
        public int LongRetryDelay { get { return m_longRetryDelay; } set { m_longRetryDelay = value; } }
        public EquipmentSettingsCollection EquipmentSettings { get { return m_equipmentSettings; } set { m_equipmentSettings = value; } }

        #endregion Properties

        #region - Attributes -

        private string m_equipment = "";
        private bool m_CoSEnabled;
        private int m_headBytes;
        private int m_tailBytes;
        private int m_maxAttempts;
        /// <summary>
        /// The two retry delays start at 3000 and 300000, and SetupDefaults uses the same numbers
        /// as fallbacks when the schema gives no default.
        /// </summary>
        private int m_shortRetryDelay = 3000;
        private int m_longRetryDelay = 300000;

        private EquipmentSettingsCollection m_equipmentSettings = null;

        #endregion Attributes

        public QCommsSlave(Settings.Settings settings, Schema.Schema schema)
            : base(settings, schema, "QComms")
        {
            Schema.Schema schemaSettings = schema;

            // The collection is built from the same schema, with one entry per equipment option
            // that has a node under "equipment settings".
            m_equipmentSettings = new EquipmentSettingsCollection(settings, schemaSettings);

            SetupDefaults(schemaSettings);
        }

        /// <summary>
        /// Each field takes GetDefaultValue for its key, with the literal as the fallback value.
        /// </summary>
        private void SetupDefaults(Schema.Schema schema)
        {
            Enabled = GetDefaultValue(schema, CKeyEnabled, true);
            Address = GetDefaultValue(schema, CKeyAddress, 1);
            Equipment = GetDefaultValue(schema, CKeyEquipment, "");
            CoSEnabled = GetDefaultValue(schema, CKeyCoSEnabled, true);
            HeadBytes = GetDefaultValue(schema, CKeyHeadBytes, 2);
            TailBytes = GetDefaultValue(schema, CKeyTailBytes, 1);
            MaxAttempts = GetDefaultValue(schema, CKeyMaxAttempts, 5);
            ShortRetryDelay = GetDefaultValue(schema, CKeyShortRetryDelay, 3000);
            LongRetryDelay = GetDefaultValue(schema, CKeyLongRetryDelay, 300000);
            // The schema must have a node under "equipment settings" for the default equipment;
            // otherwise GetNode throws and construction fails.
            m_commsPortSettings = new ComPortSettings(Settings, schema.GetNode(new string[] { EquipmentSettingsCollection.CKeySelf, m_equipment }));

            var localschema = schema.GetNode(new string[] { EquipmentSettingsCollection.CKeySelf, Equipment });
            CommPort = GetDefaultValue(localschema, CKeyComPort, "");
        }

        #region - Persistence - (To/From) Object Methods

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override bool Validate()
        {
            return false;
        }

        /// <summary>
        /// Returns null when the current equipment name, once lower-cased, has no entry in the
        /// collection.
        /// </summary>
        public EquipmentSettings GetActiveEquipmentSettings()
        {
            return EquipmentSettings.GetSettings(Equipment);
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> dictVersionSpecific = base.ToObject(version);

            // The equipment name is saved lower-cased, matching the keys FromObject and Refresh
            // use.
            string sEquipmentOption = m_equipment.ToLower();
            dictVersionSpecific[CKeyEquipment] = sEquipmentOption;

            dictVersionSpecific[CKeyCoSEnabled] = CoSEnabled;
            dictVersionSpecific[CKeyHeadBytes] = HeadBytes;
            dictVersionSpecific[CKeyTailBytes] = TailBytes;
            dictVersionSpecific[CKeyMaxAttempts] = MaxAttempts;
            dictVersionSpecific[CKeyShortRetryDelay] = ShortRetryDelay;
            dictVersionSpecific[CKeyLongRetryDelay] = LongRetryDelay;

            //////// equipment settings
            if (version == 0.0f)
            {
                if (m_equipment != null && m_equipment != "")
                {
                    // The 0.0 layout saves only the active equipment's settings, converted by the
                    // old-format collection; indexing the collection throws if that equipment has
                    // no entry.
                    var collOldVersion = new EquipmentSettingsCollection_0_0(Settings, Schema);
                    string key = m_equipment.ToLower();
                    var sets = m_equipmentSettings.EquipmentSettings[key];
                    // The key uses the lower-cased equipment name, matching the key the loader
                    // looks up.
                    dictVersionSpecific[key + " settings"] = collOldVersion.ToObject(version, key);
                }
            }
            else
            {
                dictVersionSpecific[EquipmentSettingsCollection.CKeySelf] = m_equipmentSettings.ToObject(version);
                // In later versions the port name and port settings live inside each equipment
                // entry, so any top-level copies are removed.
                if (dictVersionSpecific.ContainsKey(CKeyComPort))
                    dictVersionSpecific.Remove (CKeyComPort);
                if (dictVersionSpecific.ContainsKey("com port settings"))
                    dictVersionSpecific.Remove("com port settings");
            }

            return dictVersionSpecific;
        }

        public override bool FromObject(object obj, float version)
        {
            // The base result is ignored, and the method returns true even when loading the
            // equipment settings fails.
            base.FromObject(obj, version);

            JObject jsThisObject = obj as JObject;
            // The name is lower-cased so it matches the collection keys in Refresh and in the
            // old-version loader.
            if (jsThisObject[CKeyEquipment] != null)
                m_equipment = ((string)jsThisObject[CKeyEquipment]).ToLower();

            if (jsThisObject[CKeyCoSEnabled] != null)
                m_CoSEnabled = (bool)jsThisObject[CKeyCoSEnabled];

            // These direct casts throw if the stored JSON value cannot be converted to the field's
            // type.
            if (jsThisObject[CKeyHeadBytes] != null)
                m_headBytes = (int)jsThisObject[CKeyHeadBytes];

            if (jsThisObject[CKeyTailBytes] != null)
                m_tailBytes = (int)jsThisObject[CKeyTailBytes];

            if (jsThisObject[CKeyMaxAttempts] != null)
                m_maxAttempts = (int)jsThisObject[CKeyMaxAttempts];

            if (jsThisObject[CKeyShortRetryDelay] != null)
                m_shortRetryDelay = (int)jsThisObject[CKeyShortRetryDelay];

            if (jsThisObject[CKeyLongRetryDelay] != null)
                m_longRetryDelay = (int)jsThisObject[CKeyLongRetryDelay];

            // we want to set the generic equipments type according to current version
            if (version == 0.0f)
            {
                LoadEquipmentSettingsOldVersions(jsThisObject, m_equipment, version);
            }
            else
            {
                // If the collection key is missing, the entries built from the schema in the
                // constructor are left as they are.
                if (jsThisObject[EquipmentSettingsCollection.CKeySelf] != null)
                    m_equipmentSettings.FromObject(jsThisObject[EquipmentSettingsCollection.CKeySelf], version);
            }

            // Refresh must run after the equipment settings load, because it copies from them.
            Refresh();

            return true;
        }

        /// <summary>
        /// When the active equipment has no entry, the slave's port name and port settings keep
        /// their old values.
        /// </summary>
        public override void Refresh()
        {
            if (!m_equipmentSettings.EquipmentSettings.ContainsKey(m_equipment))
                return;

            EquipmentSettings eqpSettings = m_equipmentSettings.EquipmentSettings[m_equipment];

            m_commPort = eqpSettings.CommPort;
            m_commsPortSettings.CopyFrom(eqpSettings.CommPortSettings);
        }

        #region Load old version
        /// <summary>
        /// For version 0.0, applies the file's top-level port settings and port name to the active
        /// equipment's entry. It then reads "&lt;equipment&gt; settings" through the old-format
        /// collection and passes the result to FromOldVersion. It returns early at each step whose
        /// data or entry is missing.
        /// </summary>
        private void LoadEquipmentSettingsOldVersions(JObject jsOldVerObject, string equipment, float version)
        {
            if (version == 0.0f)
            {
                /// <summary>
                /// version and its equipment validation
                /// </summary>

                string key = equipment.ToLower();
                if (!m_equipmentSettings.EquipmentSettings.ContainsKey(key))
                    return;

                EquipmentSettings sets = m_equipmentSettings.EquipmentSettings[key];

                /// <summary>
                /// new version
                /// </summary>
                if (jsOldVerObject["com port settings"] != null)
                {
                    ComPortSettings comSetting = new ComPortSettings(Settings, Schema);
                    // The port settings are replaced only if they load successfully; otherwise the
                    // entry keeps its current settings.
                    if (comSetting.FromObject(jsOldVerObject["com port settings"], version))
                        sets.CommPortSettings = comSetting;
                }

                /// <summary>
                /// old version
                /// </summary>
                if (jsOldVerObject[CKeyComPort] != null)
                    sets.CommPort = (string)jsOldVerObject[CKeyComPort];

                /// <summary>
                /// version specific
                /// </summary>
                if (jsOldVerObject[key + " settings"] == null)
                    return;

                var collOldVersion = new EquipmentSettingsCollection_0_0(Settings, Schema);
                collOldVersion.FromObject(jsOldVerObject[key + " settings"], version, key);

                if (!collOldVersion.Settings.ContainsKey(key))
                    return;

                sets.FromOldVersion(collOldVersion.Settings[key], version);
            }
        }
        #endregion

        #endregion Persistence - (To/From) Object Methods

    }
}
