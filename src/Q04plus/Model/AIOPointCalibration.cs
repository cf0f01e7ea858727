/*
 * Holds two raw calibration readings for an analogue point and moves them to and from the JSON
 * object model under the keys "raw 10%" and "raw 90%". ToObject adds the readings to the base
 * class's dictionary, and FromObject reads them back from a JObject.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// An analogue IO point calibration
    /// </summary>
    public class AIOPointCalibration : IOPointCalibration
    {
        #region Constructor(s)

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="schema"></param>
        public AIOPointCalibration(
            Settings.Settings settings,
            Schema.Schema schema) : base(settings, schema)
        {     
        }

        #endregion
        #region Public Static Methods

        #endregion
        #region Public Properties

        /// <summary>
        /// Point calibration value for 10% of scale
        /// </summary>
        public int Value1
        {
            get { return (m_value1); }
            set { m_value1 = value; }
        }

        /// <summary>
        /// Point calibration value for 90% of scale
        /// </summary>
        public int Value2
        {
            get { return (m_value2); }
            set { m_value2 = value; }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Returns description
        /// </summary>
        /// <returns></returns>
        public override string GetDescription()
        {
            return("Analogue IO Point Calibration Values");
        }

        /// <summary>
        /// Determines whether the point configuration is valid
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // Accepts any pair of values, including zeros or a Value1 above Value2.
            return (true);
        }

        public void Copy(AIOPointCalibration src)
        {
            // Copies only the two readings; state held by the base classes stays as it was on this
            // instance.
            m_value1 = src.m_value1;
            m_value2 = src.m_value2;
        }

        /// <summary>
        /// Returns the key of the instance
        /// </summary>
        /// <returns></returns>
        public override string GetKeyString()
        {
            // Every instance returns the same fixed key, so the key cannot tell two calibrations
            // apart.
            return ("KeyLess");
        }

        public override Dictionary<string, Object> ToObject(float version)
        {
            // The base dictionary is built first, and the readings are added to it, overwriting
            // any entries already under these keys.
            Dictionary<string, Object> obj = base.ToObject(version);

            obj[CKeyValue1] = m_value1;
            obj[CKeyValue2] = m_value2;

            return (obj);
        }

        public override bool FromObject(Object obj, float version)
        {
            JObject jObj = obj as JObject;

            // A missing key leaves the current reading unchanged, which is 0 for a new instance.
            // The version argument plays no part in what is read.
            if (jObj[CKeyValue1] != null)
            {
                m_value1 = (int)jObj[CKeyValue1];
            }
            if (jObj[CKeyValue2] != null)
            {
                m_value2 = (int)jObj[CKeyValue2];
            }

            // Returns true whether or not either key was present.
            return (true);
        }
        #endregion

        #region Constants

        public const string CKeyValue1 = "raw 10%";
        public const string CKeyValue2 = "raw 90%";

        #endregion

        #region Private Data

        private int m_value1;
        private int m_value2;

        #endregion
    }
}
