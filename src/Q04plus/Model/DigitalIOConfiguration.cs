/*
 * Holds the digital IO settings, a sampling interval that defaults to 10 and a fast RDI8 flag, and
 * converts them to and from their persisted form. ToObject adds the two values under their keys to
 * the dictionary built by the base class. FromObject reads them back from a JObject.
 */
using System.Collections.Generic;

using System.Windows.Forms;


using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    public class DigitalIOConfiguration : IOConfiguration
    {
        public const string CKeySelf             = "digitals";
        public const string CKeySamplingInterval = "sampling interval";
        public const string CKeyFastRDI8         = "fast rdi8";
        
        private const int C_DefaultSamplingInterval = 10;
 
        private int  m_samplingInterval = C_DefaultSamplingInterval;

        private bool m_fastRdi8;
        
        public int SamplingInterval
        {
            get
            {
				return m_samplingInterval;
            }

            set
            {
				m_samplingInterval = value;
			}
        }

        public bool FastRDI8
        {
            get
            {
                return m_fastRdi8;
            }

            set
            {
                m_fastRdi8 = value;
            }
        }

        public DigitalIOConfiguration(Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
        {
        }

        public override string GetDescription()
        {
            return "Digital IO Configuration";
        }

        /// <summary>
        /// Always accepts; no range is enforced on the sampling interval.
        /// </summary>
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
            Dictionary<string, object> digitalVariableDict = base.ToObject(version);

            // Specific to digitals
            digitalVariableDict[CKeySamplingInterval] = m_samplingInterval;
            digitalVariableDict[CKeyFastRDI8]         = m_fastRdi8;

            return digitalVariableDict;
        }

        /// <summary>
        /// obj must be a JObject; anything else leaves json null, and the first indexer then
        /// throws. Each key is optional, and a missing key keeps the current value. The casts throw
        /// if a stored value cannot be converted to int or bool. The method returns true whenever
        /// it finishes.
        /// </summary>
        public override bool FromObject(object obj, float version)
        {
            JObject json = obj as JObject;

            if (json[CKeySamplingInterval] != null)
			{
				m_samplingInterval = (int)json[CKeySamplingInterval];
			}

            if (json[CKeyFastRDI8] != null)
            {
                m_fastRdi8 = (bool)(json[CKeyFastRDI8]);
            }
            
            return true;
        }
    }
}
