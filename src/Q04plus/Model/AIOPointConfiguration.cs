/*
 * Holds one analogue point's resolution and range as plain strings, which start at "16bit" and
 * "4-20mA". ToObject adds both to the base dictionary, and FromObject reads them back from a
 * JObject, keeping the current value for any key that is missing.
 */
using System;
using System.Collections.Generic;

using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    public class AIOPointConfiguration: IOPointOptions
    {
        public const string CKeyResolution = "resolution";
        public const string CKeyRange = "range";
        public const string CValueDefaultResolution = "16bit";
        public const string CValueDefaultRange = "4-20mA";

        private string m_resolution;
        private string m_range;

        public AIOPointConfiguration(Settings.Settings settings, Schema.Schema schema) : base(settings, schema) 
        {
            m_range = CValueDefaultRange;
            m_resolution = CValueDefaultResolution;
        
        }

        public string Resolution { get { return m_resolution; } set { m_resolution = value; } }
        public string Range { get { return m_range; } set { m_range = value; } }

        public override string GetDescription()
        {
            return "Analogue IO Point Configuration";
        }
        public override bool Validate()
        {
            return true;
        }
        public override string GetKeyString()
        {
            // Returns the same constant for every instance, whatever its settings.
            return "KeyLess";
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            // Starts from the base dictionary and then adds the two keys, so base entries are kept
            // unless they share a key name.
            var dict = base.ToObject(version);
            dict[CKeyResolution] = m_resolution;
            dict[CKeyRange] = m_range;
            return dict;
        }

        public override bool FromObject(object obj, float version)
        {
            // obj must be a JObject. Unlike ToObject this does not call the base, so only the
            // resolution and range keys are read.
            JObject jobj = obj as JObject;
            if (jobj[CKeyResolution] != null) { m_resolution = (string)jobj[CKeyResolution]; }
            if (jobj[CKeyRange] != null) { m_range = (string)jobj[CKeyRange]; }
            return true;
        }
    }
}
