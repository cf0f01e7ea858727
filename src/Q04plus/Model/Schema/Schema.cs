/*
 * Wraps a Newtonsoft JSchema and answers lookups by path of property names. GetInternalNode looks
 * up the first name in the root's properties, or in the merged extension-data definitions, then
 * follows nested Properties, throwing SchemaException with the path walked so far. The public
 * getters turn the node it finds into a default value, enum or range options, a property map, or a
 * sub-Schema wrapping that node, so later lookups are relative to it. Validate parses JSON text,
 * checks it against the schema and adds each error to the caller's list.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;
using System.IO;

namespace Workbench.Q04plus.Model.Schema
{
    public class SchemaException : Exception
    {
        public SchemaException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Handle the Schema and validation of Json files
    /// </summary>
    public class Schema
    {
        /// <summary>
        /// Chooses where the first path name is looked up; every later name is always looked up in
        /// Properties.
        /// </summary>
        public enum FirstNodeSubTree { 
            Properties, ExtensionData 
        };
        #region Json keys

        public const string CEquipmentOption = "equipment option";
        public const string CEquipmentSettings = "equipment settings";

        public const string CComPortOption = "com port option";
        public const string CComPortSettings = "com port settings";
        public const string CBaudRate = "baud rate";
        public const string CParity = "parity";
        public const string CDataBits = "data bits";
        public const string CStopBits = "stop bits";
        public const string CMode = "mode";

        public const string CPointCount = "point count";
        public const string CDigitalInputs = "digital inputs";
        public const string CDigitalOutputs = "digital outputs";
        public const string CAnalogueInputs = "analogue inputs";
        public const string CAnalogueOutputs = "analogue outputs";

        // AO
        public const string CAnalogueOptions = "analogue options";
        public const string CRange = "range";

        #endregion


        protected JSchema m_schema;

        public Schema()
        {
            m_schema = new JSchema();
        }

        private Schema(JSchema jSchema)
        {
            m_schema = jSchema;
        }

        public JSchema JSchema { get { return m_schema; } }

        /// <summary>
        /// Replaces the wrapped schema with the parsed file; read and parse exceptions propagate to
        /// the caller.
        /// </summary>
        public void Load(string filepath)
        {
            string text = "";

            using (StreamReader sr = new StreamReader(filepath)) { text = sr.ReadToEnd(); }

            m_schema = JSchema.Parse(text);
        }

        /// <summary>
        /// Looks at the top-level properties only and throws SchemaException when taskName is
        /// missing.
        /// </summary>
        protected JSchema GetTask(string taskName)
        {
            if (!m_schema.Properties.ContainsKey(taskName))
                throw new SchemaException(String.Format("Schema doesn't have an entry for task \"{0}\"", taskName));

            var schema = m_schema.Properties[taskName];


            return schema;
        }

        private JSchema GetInternalNode(String[] path)
        {
            return GetInternalNode (path, FirstNodeSubTree.Properties);
        }

        private IDictionary<string, JSchema> GetChildSpecial(FirstNodeSubTree branch)
        {
            switch (branch) {
                case FirstNodeSubTree.Properties :
                    return m_schema.Properties;
                case FirstNodeSubTree.ExtensionData :
                    return GetDefinitions (m_schema.ExtensionData.Values);
            }
            return null;
        }

        /// <summary>
        /// Merges the properties of every extension-data value into one dictionary, with a later
        /// duplicate name overwriting an earlier one; each value must be a JSON object for the
        /// JProperty loop.
        /// </summary>
        private IDictionary<string, JSchema> GetDefinitions(ICollection<JToken> extensionData) 
        {
            Dictionary<string, JSchema> define = new Dictionary<string, JSchema> ();

            string strName;
            JToken token;
            foreach (JToken valueToken in extensionData) {
                foreach (JProperty jToken in valueToken) {
                    strName = jToken.Name;
                    token = jToken.Value;
                    define [strName] = (JSchema)token;
                }
            }
            return define;
        }


        /// <summary>
        /// For path {"equipment settings", "x"}, "equipment settings" is found in the branch
        /// dictionary, the walk moves into its Properties, and "x" is returned. If "x" is missing,
        /// the message names "equipment settings/x".
        /// </summary>
        private JSchema GetInternalNode(String[] path, FirstNodeSubTree branch)
        {
            if (path.Length == 0)
                throw new SchemaException(string.Format("Empty path"));

            List<string> pathSoFar = new List<string>();

            IDictionary<string, JSchema> properties = GetChildSpecial(branch);

            string name = "";

            for (UInt16 iter = 0; iter < path.Length; iter++)
            {
                name = path[iter];

                pathSoFar.Add(name);

                if (!properties.ContainsKey(name))
                    throw new SchemaException(String.Format("Schema doesn't have a \"{0}\" entry",
                                                             String.Join("/", pathSoFar.ToArray())));

                // The loop stops at the last name so that properties still holds the dictionary
                // that contains the target.
                if (iter == path.Length - 1)
                    break;

                properties = properties[name].Properties;
            }


            var schema = properties[name];


            return schema;
        }

        /// <summary>
        /// A missing path throws rather than returning defaultValue; the fallback is used only when
        /// the node exists but has no default.
        /// </summary>
        public T GetDefaultValue<T>(string[] path, T defaultValue)
        {
            JSchema schema = GetInternalNode(path);

            if (schema.Default != null)
                return schema.Default.ToObject<T>();
            else
                return defaultValue;
        }

        public T GetDefaultValue<T>(string path, T defaultValue)
        {
            return GetDefaultValue<T>(new string[] { path }, defaultValue);
        }

        /// <summary>
        /// Copies each allowed value as a plain object and keeps the default both as an object and
        /// as a JToken.
        /// </summary>
        public EnumOption GetEnumProperty(params string[] path)
        {
            JSchema schema = GetInternalNode(path);

            var enumOption = new EnumOption() { Enum = new List<object>(), Default = schema.Default, JDefault = schema.Default };

            foreach (var item in schema.Enum)
                enumOption.Enum.Add(item.ToObject<object>());

            return enumOption;
        }

        /// <summary>
        /// Same as GetEnumProperty, but the first name is looked up in the extension-data
        /// definitions.
        /// </summary>
        public EnumOption GetEnumDefinition(params string[] path)
        {
            JSchema schema = GetInternalNode(path, FirstNodeSubTree.ExtensionData);

            var enumOption = new EnumOption() { Enum = new List<object>(), Default = schema.Default, JDefault = schema.Default };

            foreach (var item in schema.Enum)
                enumOption.Enum.Add(item.ToObject<object>());

            return enumOption;
        }


        /// <summary>
        /// When the schema has no multipleOf the step is 1. Min and Max are left null when the
        /// schema sets no bound.
        /// </summary>
        public RangeOption GetDiscreteRangeProperty(params string[] path)
        {
            JSchema schema = GetInternalNode(path);

            var rangeOption = new RangeOption()
            {
                Min = schema.Minimum,
                Max = schema.Maximum,
                MultipleOf = schema.MultipleOf.HasValue ? schema.MultipleOf : 1,
                Default = schema.Default
            };

            return rangeOption;
        }
        /// <summary>
        /// Same as GetDiscreteRangeProperty, but the first name is looked up in the extension-data
        /// definitions.
        /// </summary>
        public RangeOption GetDiscreteRangeDefinition(params string[] path)
        {
            JSchema schema = GetInternalNode(path, FirstNodeSubTree.ExtensionData);

            var rangeOption = new RangeOption()
            {
                Min = schema.Minimum,
                Max = schema.Maximum,
                MultipleOf = schema.MultipleOf.HasValue ? schema.MultipleOf : 1,
                Default = schema.Default
            };

            return rangeOption;
        }

        /// <summary>
        /// Each value is the child's JSchema boxed as an object, keyed by property name.
        /// </summary>
        public Dictionary<string, object> GetProperties(params string[] path)
        {
            JSchema schema = GetInternalNode(path);

            Dictionary<string, object> properties = new Dictionary<string, object>();

            foreach (var item in schema.Properties)
                properties[item.Key] = item.Value;

            return properties;
        }

        /// <summary>
        /// The returned Schema wraps the found node as its root, so its lookups start from that
        /// node's properties.
        /// </summary>
        public Schema GetNode(params string[] path)
        {
            JSchema schema = GetInternalNode(path);

            Schema subSchema = new Schema(schema);

            return subSchema;
        }

        public Schema GetNode(string path)
        {
            return GetNode(new string[] { path });
        }


        /// <summary>
        /// Returns false and adds one entry per schema error, formatted as "path (Line: n, Column:
        /// m)". A parse failure or other exception adds a single entry built from the exception.
        /// errors must not be null.
        /// </summary>
        public bool Validate(string jsonAsString, ref List<ValidationError> errors)
        {
            bool result = true;
            
            try
            {
                JObject jsonObject = JObject.Parse(jsonAsString);
                IList<Newtonsoft.Json.Schema.ValidationError> schemaErrors = null;

                result = jsonObject.IsValid(m_schema, out schemaErrors);

                if (!result)
                {
                    foreach (var schemaError in schemaErrors)
                    {
                        errors.Add(new ValidationError() { Source = string.Format("{0} (Line: {1}, Column: {2})", schemaError.Path, schemaError.LineNumber, schemaError.LinePosition), Message = schemaError.Message });
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                errors.Add(new ValidationError() { Source = ex.Source, Message = ex.Message });
                return false;
            }
        }
    }
}
