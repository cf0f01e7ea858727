// Stand-in for Json.NET Schema's JSchema (the package of that name is AGPL or paid): a JSON schema
// read from its JSON text, giving the keywords the Q04plus model reads (properties, default, enum,
// minimum, maximum, multipleOf and the other top-level data such as "definitions"). Validation is
// handed on to NJsonSchema (see SchemaExtensions.cs).
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Schema
{
    public class JSchema
    {
        // Keywords of JSON Schema that are read as schema; anything else at a level is extension data.
        static readonly HashSet<string> s_keywords = new HashSet<string>
        {
            "$schema", "$id", "id", "$ref", "$comment", "title", "description", "type", "default", "enum", "const",
            "properties", "patternProperties", "additionalProperties", "required", "items", "additionalItems",
            "minimum", "maximum", "exclusiveMinimum", "exclusiveMaximum", "multipleOf",
            "minLength", "maxLength", "pattern", "format", "minItems", "maxItems", "uniqueItems",
            "minProperties", "maxProperties", "dependencies", "allOf", "anyOf", "oneOf", "not",
            "readOnly", "writeOnly", "examples", "contentEncoding", "contentMediaType"
        };

        readonly JObject _json;
        readonly JSchema _root;
        IDictionary<string, JSchema> _properties;
        NJsonSchema.JsonSchema _validator;

        public JSchema() : this(new JObject(), null)
        {
        }

        JSchema(JObject json, JSchema root)
        {
            _json = json;
            _root = root ?? this;
        }

        public static JSchema Parse(string json)
        {
            return new JSchema(JObject.Parse(json), null);
        }

        public static explicit operator JSchema(JToken token)
        {
            JObject json = token as JObject;
            if (json == null)
                throw new JsonException("A schema must be a JSON object: " + token);
            return new JSchema(json, null);
        }

        /// <summary>The NJsonSchema form of this schema, read once.</summary>
        internal NJsonSchema.JsonSchema Validator
        {
            get
            {
                if (_validator == null)
                {
                    string json = ToValidationJson();
                    // Run off the caller's thread so that no UI synchronisation context waits on itself.
                    _validator = Task.Run(() => NJsonSchema.JsonSchema.FromJsonAsync(json)).Result;
                }
                return _validator;
            }
        }

        /// <summary>The schema as JSON, with the root's definitions when this is a sub-schema.</summary>
        string ToValidationJson()
        {
            if (_root == this)
                return _json.ToString();
            // A sub-schema's "$ref" points into the root document, so the root's extension data goes along.
            JObject copy = (JObject)_json.DeepClone();
            foreach (KeyValuePair<string, JToken> extra in _root.ExtensionData)
            {
                if (copy[extra.Key] == null)
                    copy[extra.Key] = extra.Value.DeepClone();
            }
            return copy.ToString();
        }

        public IDictionary<string, JSchema> Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new Dictionary<string, JSchema>();
                    JObject properties = _json["properties"] as JObject;
                    if (properties != null)
                    {
                        foreach (JProperty property in properties.Properties())
                            _properties[property.Name] = new JSchema((JObject)property.Value, _root);
                    }
                }
                return _properties;
            }
        }

        public JToken Default
        {
            get { return _json["default"]; }
        }

        public IList<JToken> Enum
        {
            get
            {
                JArray values = _json["enum"] as JArray;
                return values != null ? new List<JToken>(values) : new List<JToken>();
            }
        }

        public double? Minimum
        {
            get { return Number("minimum"); }
        }

        public double? Maximum
        {
            get { return Number("maximum"); }
        }

        public double? MultipleOf
        {
            get { return Number("multipleOf"); }
        }

        public IDictionary<string, JToken> ExtensionData
        {
            get
            {
                Dictionary<string, JToken> extra = new Dictionary<string, JToken>();
                foreach (JProperty property in _json.Properties())
                {
                    if (!s_keywords.Contains(property.Name))
                        extra[property.Name] = property.Value;
                }
                return extra;
            }
        }

        double? Number(string keyword)
        {
            JToken value = _json[keyword];
            if (value == null || (value.Type != JTokenType.Integer && value.Type != JTokenType.Float))
                return null;
            return value.Value<double>();
        }
    }
}
