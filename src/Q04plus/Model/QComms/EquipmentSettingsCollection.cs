/*
 * Holds one EquipmentSettings per equipment name. The constructor walks the schema's "equipment
 * option" enum and builds an entry for each name from its node under "equipment settings",
 * skipping any name whose node or settings fail to build. ToObject writes each entry under its
 * dictionary key. FromObject throws away the existing entries and rebuilds them from the JSON
 * properties, keeping only those that load. GetSettings looks entries up by the lower-cased name.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Workbench.Q04plus.Model.QComms;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model.QComms
{
    public class EquipmentSettingsCollection : Model
    {
        public const string CKeySelf = "equipment settings";

        private Dictionary<string, EquipmentSettings> m_equipmentSettings;


        public EquipmentSettingsCollection(Settings.Settings settings, Schema.Schema schema)
            : base(settings, schema)
        {
            m_equipmentSettings = new Dictionary<string, EquipmentSettings>();

            var equipmentOptions = schema.GetEnumProperty(new string[] { "equipment option" });
            foreach (var item in equipmentOptions.Enum)
            {
                string equipmentName = item.ToString();
                try
                {
                    // Get Schema
                    var eqpSchema = schema.GetNode(new string[] { EquipmentSettingsCollection.CKeySelf, equipmentName });
                    var eqpSettings = new EquipmentSettings(equipmentName, settings, eqpSchema);

                    // Entries are keyed by the settings' KeyName rather than by the enum text, and
                    // GetSettings expects that key to be lower case.
                    m_equipmentSettings[eqpSettings.KeyName] = eqpSettings;
                }
                catch (System.Exception)
                {
                    // Known exception. Continue.
                    continue;
                }
            }
        }


        #region - (To/From) Object Methods -

        public Dictionary<string, EquipmentSettings> EquipmentSettings { get { return m_equipmentSettings; } set { m_equipmentSettings = value; } }

        public override string GetKeyString() { return CKeySelf; }

        public override bool Validate()
        {
            return false;
        }

        public EquipmentSettings GetSettings(string equipment)
        {
            // A null name throws here, and a name with no entry returns null rather than throwing.
            string strEqp = equipment.ToLower();

            if (m_equipmentSettings.ContainsKey(strEqp))
                return m_equipmentSettings[strEqp];

            return null;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            // Only the per-equipment objects are returned; the dictionary built by the base call
            // is not part of the result.
            base.ToObject(version);

            Dictionary<string, object> innerObject = new Dictionary<string, object>();

            foreach (var sets in m_equipmentSettings)
                innerObject[sets.Key] = sets.Value.ToObject(version);

            return innerObject;
        }

        public override bool FromObject(object obj, float version)
        {
            bool bOK = base.FromObject(obj, version);

            // The collection is replaced before loading, so any equipment that is absent from obj,
            // or that fails to load, ends up with no entry.
            m_equipmentSettings = new Dictionary<string, EquipmentSettings>();

            // obj must be a JObject; any other value makes the loop throw.
            JObject jsEqpSettings = obj as JObject;
            foreach (var property in jsEqpSettings.Properties())
            {
                string equipmentName = property.Name;

                // Get Schema
                var eqpSchema = this.Schema.GetNode(new string[] { EquipmentSettingsCollection.CKeySelf, equipmentName });
                var eqpSettings = new EquipmentSettings(equipmentName, this.Settings, eqpSchema);

                // Once one entry fails, bOK stays false, but each entry that loads correctly is
                // still kept.
                bool bEqpOK = eqpSettings.FromObject(property.Value, version);
                bOK &= bEqpOK;

                if (bEqpOK)
                    m_equipmentSettings[property.Name] = eqpSettings;
            }

            return bOK;
        }

        #endregion (To/From) Object Methods

    }
}
