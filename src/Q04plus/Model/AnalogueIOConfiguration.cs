/*
 * Holds the analogue IO settings saved under the "analogues" key: a sampling interval and two
 * lists of point configurations, one for remote analogue inputs and one for remote analogue
 * outputs. The count constructor fills both lists with default points. Clone rebuilds every point
 * as a new AIOPointConfiguration. ToObject writes each list as an array of point dictionaries, and
 * FromObject appends points read from JSON arrays to the existing lists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    public class AnalogueIOConfiguration: IOConfiguration
    {
        // Serialisation keys
        public const string CKeySelf = "analogues";
        public const string CKeySamplingInterval = "sampling interval";
        public const string CKeyRAIOptions = "rai options";
        public const string CKeyRAOOptions = "rao options";
        /// <summary>
        /// The initialiser applies to both constructors, so a new instance always starts at 100
        /// until a loaded value replaces it.
        /// </summary>
        private int m_samplingInterval = C_DefaultSamplingInterval;
        public int SamplingInterval { get { return m_samplingInterval;} set {m_samplingInterval = value;} }

        // Defaults
        const int C_DefaultSamplingInterval = 100;
        // Remote I/O Modules
        private List<IOPointConfiguration> m_RAIOptions;
        /// <summary>
        /// The lists are exposed by reference through getter-only properties. Callers can add or
        /// remove points but cannot swap in another list.
        /// </summary>
        private List<IOPointConfiguration> m_RAOOptions;
        public List<IOPointConfiguration> RAIOptions { get { return m_RAIOptions; } }
        public List<IOPointConfiguration> RAOOptions { get { return m_RAOOptions; } }

        public AnalogueIOConfiguration(Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
        {
            m_RAIOptions = new List<IOPointConfiguration>();
            m_RAOOptions = new List<IOPointConfiguration>();
        }


        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns>A new instance with all properties duplicated.</returns>
        public AnalogueIOConfiguration Clone(bool deep)
        {
            AnalogueIOConfiguration clone = new AnalogueIOConfiguration(this.Settings,this.Schema);
            clone.m_samplingInterval = m_samplingInterval;

            clone.m_RAIOptions = new List<IOPointConfiguration>();
            foreach (IOPointConfiguration item in m_RAIOptions)
            {
                AIOPointConfiguration p = item as AIOPointConfiguration;
                AIOPointConfiguration i = new AIOPointConfiguration(this.Settings, this.Schema);
                i.Range = p.Range;
                i.Resolution = p.Resolution;
                clone.m_RAIOptions.Add(i);
            }

            clone.m_RAOOptions = new List<IOPointConfiguration>();
            foreach (IOPointConfiguration item in m_RAOOptions)
            {
                AIOPointConfiguration p = item as AIOPointConfiguration;
                AIOPointConfiguration i = new AIOPointConfiguration(this.Settings, this.Schema);
                i.Range = p.Range;
                i.Resolution = p.Resolution;
                clone.m_RAOOptions.Add(i);
            }

            return clone;
        }

        /// <summary>
        /// Builds the requested number of default points (4-20mA, 16bit). For example, AIs = 2 and
        /// AOs = 0 gives two input points and an empty output list. A count of zero or below adds
        /// none.
        /// </summary>
        public AnalogueIOConfiguration(int AIs, int AOs, Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
        {
            m_RAIOptions = new List<IOPointConfiguration>();
            for (int i = 0; i < AIs; i++)
            {
                m_RAIOptions.Add(new AIOPointConfiguration(settings, schema));
            }

            m_RAOOptions = new List<IOPointConfiguration>();
            for (int i = 0; i < AOs; i++)
            {
                m_RAOOptions.Add(new AIOPointConfiguration(settings, schema));
            }
        }

        public override string GetDescription()
        {
            return "Analogue IO Configuration";
        }
        public override bool Validate()
        {
            return true;
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            var dict = base.ToObject(version);
            // Keys written: "sampling interval", then "rai options" and "rao options" as arrays of
            // point dictionaries.
            dict[CKeySamplingInterval] = m_samplingInterval;
            dict[CKeyRAIOptions] = SerializeIO(m_RAIOptions, version);
            dict[CKeyRAOOptions] = SerializeIO(m_RAOOptions, version);
            return dict;
        }

        public override bool FromObject(object obj, float version)
        {
            JObject jobj = obj as JObject;
            // Missing keys keep their current values. Points read from JSON are appended, not
            // swapped in: an instance built with AIs = 2 that loads three input entries ends up
            // with five.
            if (jobj[CKeySamplingInterval] != null) { m_samplingInterval = (int)jobj[CKeySamplingInterval]; }
            if (jobj[CKeyRAIOptions] != null) { DeserializeIO(jobj[CKeyRAIOptions], version, m_RAIOptions); }
            if (jobj[CKeyRAOOptions] != null) { DeserializeIO(jobj[CKeyRAOOptions], version, m_RAOOptions); }
            return true;
        }

        private object SerializeIO(List<IOPointConfiguration> ios, float version)
        {
            // The array is sized to the list, and each slot holds that point's own ToObject
            // dictionary, in list order.
            var gp = new object[ios.Count];
            int i = 0;
            foreach (var item in ios)
            {
                gp[i++] = item.ToObject(version);
            }
            return gp;
        }

        private void DeserializeIO(object obj, float version, List<IOPointConfiguration> container)
        {
            // obj must be a JArray. Each element becomes a new AIOPointConfiguration, and the bool
            // that FromObject returns is not checked.
            JArray jobj = obj as JArray;
            foreach (var item in jobj)
            {
                var gp = new AIOPointConfiguration(this.Settings, this.Schema);
                gp.FromObject(item, version);
                container.Add(gp);
            }
        }
    }
}
