using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Schema;

namespace Workbench.Q04plus.Model.Licence
{
    /** class that contains all the information of the 'licence' section of the RTU configuraiton file
     */

    public class Info : Model
    {
        /* keys that live in the licence section of the cfg file
         */
        public const string CKeySelf = "licence";
        public const string CKeySerial = "serial";
        public const string CKeyCode = "code";
        public const string CKeyFeatures = "features";

        public string SerialNumber { get { return m_serialNumber; } set { m_serialNumber = value; } }
        public string Code { get { return m_code; } set { m_code = value; } }
        public Dictionary<string, Feature> Features { get { return m_features; } }

        private string m_serialNumber = "";
        private string m_code = "";
        private Dictionary<string, Feature> m_features = new Dictionary<string, Feature>();

        /* constructor populates the features dictionary with the possible features the RTU has to offer
         * from the schema, every feature 

            "invert digital inputs": {
              "title": "Invert Digital Inputs",
              "type": "boolean",
              "default": false
            },  
         */
        public Info(Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
        {
            Dictionary<string, object> tmp = schema.GetProperties(CKeySelf, CKeyFeatures);
            foreach (var kvp in tmp)
            {
                JSchema feature = kvp.Value as JSchema;
                // Throws when a feature schema is not a JSchema or has no default. The order
                // passed is 0, so Order stays unset.
                m_features[kvp.Key] = new Feature(kvp.Key, feature.Default.ToObject<bool>(), 0);
            }
        }

        /* implement abstract virtual function
         */
        public override string GetKeyString() { return CKeySelf; }

        /* convert the object to a dictionary (the licence has no file version)
         */
        public Dictionary<string, object> ToObject()
        {
            return ToObject(0.0f);
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> ret = base.ToObject(version);
            Dictionary<string, object> licence = new Dictionary<string, object>();

            licence[CKeySerial] = m_serialNumber;
            licence[CKeyCode] = m_code;
            licence[CKeyFeatures] = SerializeFeatures(m_features);
            ret[CKeySelf] = licence;
            return ret;
        }

        /* extra function to serialise a specific sub-object
         * for the licence this is features
         */
        private object SerializeFeatures(Dictionary<string, Feature> features)
        {
            Dictionary<string, bool> ret = new Dictionary<string, bool>();
            foreach (var feature in features)
            {
                ret[feature.Key] = feature.Value.Enabled;
            }
            return ret;
        }

        /* convert everything back from the file
         */
        public override bool FromObject(object obj, float version)
        {
            bool retVal = base.FromObject(obj, version);
            JObject licence = (JObject)obj;
            // Returns false without reading anything when the section is missing, even if the base
            // read succeeded.
            if (licence[CKeySelf] == null)
            {
                return false;
            }
            JToken val = licence[CKeySelf];
            if (val[CKeySerial] != null)
            {
                m_serialNumber = (string)val[CKeySerial];
            }
            if (val[CKeyCode] != null)
            {
                m_code = (string)val[CKeyCode];
            }
            if (val[CKeyFeatures] != null)
            {
                // Replaces the whole dictionary, so features from the schema that are missing from
                // the file are dropped, not kept at their defaults.
                m_features = val[CKeyFeatures].ToObject<Dictionary<string, bool>>()
                    .ToDictionary(f => f.Key, f => new Feature(f.Key, f.Value));
            }
            return retVal;
        }

        /* this function deserializes not the whole file but just the section for the features
         * at the moment it returns an empty dictionary
         */
        private Dictionary<string, Feature> DeserializeFeatures(object features)
        {
            Dictionary<string, Feature> ret = new Dictionary<string, Feature>();
            return ret;
        }

        /* validate the licence information
         */
        public override bool Validate()
        {
            if (ValidateSerialNumber() != ValidationResult.Success) return false;

            return true;
        }

        /* the serial number consists of exactly four digits
         */
        public ValidationResult ValidateSerialNumber()
        {
            if (m_serialNumber == "") return ValidationResult.Empty;
            if (m_serialNumber.Length != 4) return ValidationResult.InvalidLenght;
            // Only ASCII digits pass; other Unicode digits are rejected.
            if (!m_serialNumber.All(c => c >= '0' && c <= '9')) return ValidationResult.InvalidCharacter;
            return ValidationResult.Success;
        }

        /* check whether any key is in the dictionary and only return true if so
         * otherwise return false
         */
        public bool FeatureIsEnabled(string key)
        {
            if (!m_features.ContainsKey(key)) return false;
            return m_features[key].Enabled;
        }

        /* enable or disable a feature, adding it when it is not known yet
         */
        public void FeatureEnable(string key, bool enabled)
        {
            if (m_features.ContainsKey(key))
            {
                m_features[key].Enabled = enabled;
                return;
            }
            // Order -1 is ignored by the constructor, so added features keep Order 0.
            m_features[key] = new Feature(key, enabled, -1);
        }

        /* class holds information for the individual features for the licence
         */

        public class Feature
        {
            public bool Enabled;
            private int Order;
            public string Name = "";
            
            /* two constructors, one with and one without the 'Order'
             */
            public Feature(string name, bool enabled)
            {
                Name = name;
                Enabled = enabled;
            }

            public Feature(string name, bool enabled, int order)
            {
                Name = name;
                Enabled = enabled;
                // Zero and negative orders leave Order at its default of 0.
                if (order > 0) Order = order;
            }
        }

        /* spell out the exact type to not have to worry abuout conversions
         */
        public enum ValidationResult
        {
            Success,
            Empty,
            InvalidLenght,
            InvalidCharacter
        }
    }
}
