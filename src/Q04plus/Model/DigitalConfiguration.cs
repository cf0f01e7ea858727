/*
 * Holds the digital IO sampling interval and a fast rdi8 flag, writes them into the base class's
 * dictionary under their own keys, and reads them back from a JObject. The values start at 10 and
 * false, and each keeps its current value when its key is absent from the input.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    public class DigitalConfiguration : IOConfiguration
    {
        #region Constants

        public const string CKeySelf = "digitals";

        public const string CKeySamplingInterval = "sampling interval";
        public const string CKeyFastRDI8 = "fast rdi8";

        private const int C_DefaultSamplingInterval = 10;

        #endregion

        #region Fields

        private int m_samplingInterval = C_DefaultSamplingInterval;
        private bool m_fastRdi8 = false;

        #endregion

        #region Constructors

        public DigitalConfiguration(Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
        {
        }

        #endregion

        #region Properties

        public int SamplingInterval { get { return m_samplingInterval; } set { m_samplingInterval = value; } }
        public bool FastRDI8 { get { return m_fastRdi8; }  set { m_fastRdi8 = value;  } }

        #endregion

        #region Base overrides

        public override string GetDescription()
        {
            return "Digital IO Configuration";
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
            // The base dictionary is extended rather than replaced, so whatever the base class
            // puts in stays in the output alongside these two keys.
            Dictionary<string, object> obj = base.ToObject(version);
            obj[CKeySamplingInterval] = m_samplingInterval;
            obj[CKeyFastRDI8] = m_fastRdi8;
            return obj;
        }

        public override bool FromObject(object obj, float version)
        {
            // Only these two keys are read here, since base.FromObject is not called. The method
            // reports true whether or not either key was present.
            JObject jobj = obj as JObject;
            if (jobj[CKeySamplingInterval] != null)
            {
                // The explicit JToken conversion throws if the stored value cannot be turned into
                // an int.
                m_samplingInterval = (int)jobj[CKeySamplingInterval];
            }
            if (jobj[CKeyFastRDI8] != null)
            {
                m_fastRdi8 = (bool)jobj[CKeyFastRDI8];
            }
            return true;
        }

        #endregion
    }
}
