/*
 * Model of a QComms master task: its frame and link options, a collection of per-equipment
 * settings keyed by lower-cased equipment name, a notional point count and its QComms modules.
 * Defaults come from the schema on construction. ToObject and FromObject add these fields to the
 * base JSON, writing MaxAttempts, PollInterval and AckTimeout only for versions below 2.0. Version
 * 0.0 uses a legacy layout, which LoadEquipmentSettingsOldVersions moves into the matching
 * equipment entry on load. After loading, Refresh copies the selected equipment's port name and
 * port settings into the master's own port fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.QComms;
using Workbench.Q04plus.Model.Settings;
using _QComms = Workbench.Q04plus.Model.QComms;

namespace Workbench.Q04plus.Model
{
    public class QCommsMaster : Master
    {
        /// <summary>
        /// Equipment name as given; lookups in the settings collection use its lower-cased form.
        /// </summary>
        private string m_equipment = "";

        public const string CKeySelf = "qcomms master"; 

        public const string CKeyEquipment = "equipment option";
        public const string CKeyHeadBytes = "head bytes";
        public const string CKeyTailBytes = "tail bytes";
        public const string CKeyMaxAttempts = "max attempts";
        public const string CKeyPollInterval = "polling interval";
        public const string CKeyAckTimeout = "ack timeout";
        public const string CKeyRTUAckCOS = "rtu acks cos";
        public const string CKeyRTUControlsOutput = "rtu controls outputs";
        public const string CKeyNotionalPointCount = "notional point count";


        public string Equipment { get { return this.m_equipment; } set { this.m_equipment = value; } }
        private QComms.EquipmentSettingsCollection m_equipmentSettings;
        public int HeadBytes { get; set; }
        public int TailBytes { get; set; }

        /// <summary>
        /// Not set from schema defaults, so these stay 0 unless read from a file older than version
        /// 2.0.
        /// </summary>
        public int MaxAttempts { get; set; }
        public int PollInterval { get; set; }
        public int AckTimeout { get; set; }
        

        public bool RTUAckCOS { get; set; }
        public bool RTUControlsOutput { get; set; }
        public QComms.EquipmentSettingsCollection EquipmentSettings { get { return this.m_equipmentSettings; } set { this.m_equipmentSettings = value; } }
        public PointCount NotionalPointCount { get; set; }

        public QCommsMaster(Settings.Settings settings, Schema.Schema schema)
            : base(settings, schema, CCommsTypeQComms)
        {
            Schema.Schema qSchema = schema;
            // The equipment collection and point count are built from the same schema before the
            // defaults are applied.
            this.m_equipmentSettings = new QComms.EquipmentSettingsCollection(settings, qSchema);
            this.NotionalPointCount = new PointCount(settings, schema);
            
            SetupDefaults(qSchema);
        }

        private void SetupDefaults(Schema.Schema schema)
        {
            this.Enabled = Model.GetDefaultValue<bool>(schema, CKeyEnabled, false);
            this.Equipment = Model.GetDefaultValue<string>(schema, CKeyEquipment, "");
            this.HeadBytes = Model.GetDefaultValue<int>(schema, CKeyHeadBytes, 2);
            this.TailBytes = Model.GetDefaultValue<int>(schema, CKeyTailBytes, 1);
            this.RTUAckCOS = Model.GetDefaultValue<bool>(schema, CKeyRTUAckCOS, false);
            this.RTUControlsOutput = Model.GetDefaultValue<bool>(schema, CKeyRTUControlsOutput, false);

            // Port settings and port name come from the schema node of the default equipment, so
            // Equipment must be set first.
            this.m_commsPortSettings = new ComPortSettings(this.Settings, schema.GetNode("equipment settings", Equipment));
            Schema.Schema equipmentSchemaNode = schema.GetNode("equipment settings", Equipment);
            this.CommPort = Model.GetDefaultValue<string>(equipmentSchemaNode, CKeyComPort, "");
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override string[] SupportedModules()
        {
            return new string[] { CCommsTypeQComms };
        }

        public override IOModule CreateIOModule(string moduleType)
        {
            // The module type is ignored; every created module is a QCommsModule owned by this
            // master.
            return new QCommsModule(this.Settings, this.Schema, this);
        }

        public override void AddIOModule(IOModule module)
        {
            // Other module types are ignored without error, so they get no index and are not
            // stored.
            if (!(module is QCommsModule))
                return;

            base.AddIOModule(module);
        }

        public override bool Validate()
        {
            //Validating the base causes problems when validating the master but not caring about the modules on that master - i.e. all modules being deleted
            return true;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> jsObject = base.ToObject(version);

            jsObject[CKeyEquipment] = this.Equipment;
            jsObject[CKeyHeadBytes] = this.HeadBytes;
            jsObject[CKeyTailBytes] = this.TailBytes;
           
            // Files below version 2.0 also carry the polling and retry timing fields.
            if (version < 2.0f)
            {
                jsObject[CKeyMaxAttempts] = this.MaxAttempts;
                jsObject[CKeyPollInterval] = this.PollInterval;
                jsObject[CKeyAckTimeout] = this.AckTimeout;
            }

            jsObject[CKeyRTUAckCOS] = this.RTUAckCOS;
            jsObject[CKeyRTUControlsOutput] = this.RTUControlsOutput;

            // Version 0.0 stores only the selected equipment's settings, under "<lower-cased name>
            // settings", and nothing if no equipment is chosen. Later versions write the whole
            // collection and drop any com port keys the base wrote, since each equipment entry
            // carries its own.
            if (version == 0.0f)
            {
                if (this.Equipment != "")
                {
                    EquipmentSettingsCollection_0_0 legacy_esc = new EquipmentSettingsCollection_0_0(this.Settings, this.Schema);
                    string equipment = this.Equipment.ToLower();
                    EquipmentSettings es = this.m_equipmentSettings.EquipmentSettings[equipment];

                    jsObject[equipment + " settings"] = legacy_esc.ToObject(version, this.Equipment);
                }
            }
            else
            {
                jsObject["equipment settings"] = this.m_equipmentSettings.ToObject(version);
                if (jsObject.ContainsKey(CKeyComPort)) jsObject.Remove(CKeyComPort);
                if (jsObject.ContainsKey("com port settings")) jsObject.Remove("com port settings");
            }
            jsObject[CKeyNotionalPointCount] = this.NotionalPointCount.ToObject(version);
            return jsObject;
        }

        public override bool FromObject(object obj, float version)
        {
            base.FromObject(obj, version);

            JObject jsObject = obj as JObject;
            // Missing keys leave the current values, which on a new instance are the schema
            // defaults.
            if (jsObject[CKeyEquipment] != null)
                this.m_equipment = (string)jsObject[CKeyEquipment];
            if (jsObject[CKeyHeadBytes] != null)
                this.HeadBytes = (int)jsObject[CKeyHeadBytes];
            if (jsObject[CKeyTailBytes] != null)
                this.TailBytes = (int)jsObject[CKeyTailBytes];

            if (version < 2.0f)
            {
                if (jsObject[CKeyMaxAttempts] != null)
                    this.MaxAttempts = (int)jsObject[CKeyMaxAttempts];
                if (jsObject[CKeyPollInterval] != null)
                    this.PollInterval = (int)jsObject[CKeyPollInterval];
                if (jsObject[CKeyAckTimeout] != null)
                    this.AckTimeout = (int)jsObject[CKeyAckTimeout];
            }

            if (jsObject[CKeyRTUAckCOS] != null)
                this.RTUAckCOS = (bool)jsObject[CKeyRTUAckCOS];
            if (jsObject[CKeyRTUControlsOutput] != null)
                this.RTUControlsOutput = (bool)jsObject[CKeyRTUControlsOutput];
            // Equipment is read above, before the legacy loader needs it.
            if (version == 0.0f)
            {
                LoadEquipmentSettingsOldVersions(jsObject, this.Equipment, version);
            }
            else
            {
                if (jsObject["equipment settings"] != null)
                {
                    this.m_equipmentSettings.FromObject(jsObject["equipment settings"], version);
                }
            }
            if (jsObject[CKeyNotionalPointCount] != null)
            {
                this.NotionalPointCount.FromObject(jsObject[CKeyNotionalPointCount], version);
            }

            // Pushes the loaded equipment's port settings into the master's port fields.
            this.Refresh();

            return true;
        }

        public override void Refresh()
        {
            // Refresh lower-cases the equipment name, as the legacy loader does.
            string eqLower = m_equipment.ToLower();
            // If the selected equipment has no entry, the master's port fields are left as they
            // were. Example: Equipment "Radio" looks up the key "radio".
            if (!m_equipmentSettings.EquipmentSettings.ContainsKey(eqLower)) return;

            EquipmentSettings equipmentSettings = m_equipmentSettings.EquipmentSettings[eqLower];
            m_commPort = equipmentSettings.CommPort;
            m_commsPortSettings.CopyFrom(equipmentSettings.CommPortSettings);
        }

        #region Backwards compatibility

        /// <summary>
        /// In version 0.0 the com port settings and port name sat on the master itself; they are
        /// moved into the selected equipment's entry, and the port settings are replaced only when
        /// they parse. The equipment's own legacy block under "&lt;name&gt; settings" is then read
        /// through EquipmentSettingsCollection_0_0 and converted with FromOldVersion. Any missing
        /// piece ends the migration early, keeping what was already applied.
        /// </summary>
        private void LoadEquipmentSettingsOldVersions(JObject jsOldVerObject, string equipment, float version)
        {
            if (version == 0.0f)
            {
                string eqLower = equipment.ToLower();
                if (!m_equipmentSettings.EquipmentSettings.ContainsKey(eqLower))
                {
                    return;
                }
                EquipmentSettings equipSettings = m_equipmentSettings.EquipmentSettings[eqLower];
                if (jsOldVerObject["com port settings"] != null)
                {
                    ComPortSettings comPortSettings = new ComPortSettings(this.Settings, this.Schema);
                    bool readComSettingsSuccess = comPortSettings.FromObject(jsOldVerObject["com port settings"], version);
                    if (readComSettingsSuccess)
                    {
                        equipSettings.CommPortSettings = comPortSettings;
                    }
                }
                if (jsOldVerObject[CKeyComPort] != null)
                {
                    equipSettings.CommPort = (string)jsOldVerObject[CKeyComPort];
                }

                if (jsOldVerObject[eqLower + " settings"] == null)
                {
                    return;
                }
                EquipmentSettingsCollection_0_0 legacy_esc = new EquipmentSettingsCollection_0_0(this.Settings, this.Schema);
                legacy_esc.FromObject(jsOldVerObject[eqLower + " settings"], version, eqLower);
                if (!legacy_esc.Settings.ContainsKey(eqLower))
                {
                    return;
                }
                equipSettings.FromOldVersion(legacy_esc.Settings[eqLower], version);
            }
        }

        #endregion

        /// <summary>
        /// Each module is built with this master as owner, loaded, and added through AddIOModule so
        /// it gets the next index. It is added even when loading fails, and the load result is
        /// returned.
        /// </summary>
        protected override bool DeserializeIOModule(object obj, float version)
        {
            QCommsModule module = new QCommsModule(this.Settings, this.Schema, this);
            bool result = module.FromObject(obj, version);
            this.AddIOModule(module);
            return result;
        }
    }
}
