using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.Model.QComms
{
    /// <summary>
    /// Settings for TAIT radio equipment. All serialisation is left to the base class.
    /// CValueEquipment is the equipment name handed to the base constructor.
    /// </summary>
    public class TaitRadioSettings_0_0 : EquipmentSettings_0_0
    {

        #region public constants

        /// <value>
        /// Json string key number of this object.
        /// </value>
        public const string CKeySelf = "TAIT settings";
        public const string CValueEquipment = "TAIT";

        #endregion

        #region private data

        /// <summary>
        /// Backs SampleProperty. It is not written by ToObject or read by FromObject, so it lives
        /// only in memory.
        /// </summary>
        private string m_aProperty = "";

        #endregion

        #region private constants

        /// <value>
        /// JSON key string.
        /// </value>
        private const string CKeySampleProperty = "a property";

        #endregion

        #region public data

        public string SampleProperty
        {
            get { return m_aProperty; }
            set { m_aProperty = value; }
        }

        #endregion

        #region public overrides

        /// <summary>
        /// For JSON serialisation.
        /// Load data from the serialised item so it can be restored.
        /// </summary>
        /// <param name="obj">
        /// Dictionary of data.
        /// </param>
        /// <param name="version">
        /// Data version specified in <see cref="Q04plus">Q04plus.CDataVersion</see>.
        /// </param>
        /// <returns></returns>
        public override bool FromObject(Object obj, float version)
		{
			// Nothing beyond the base fields is read, so SampleProperty keeps its current value.
			bool result = base.FromObject(obj, version);

            return result;
		}

        /// <summary>
		/// For JSON serialisation.
        /// Save items so they are serialised.
		/// </summary>
		/// <param name="version">
		/// Data version specified in <see cref="Q04plus">Q04plus.CDataVersion</see>.
		/// </param>
		/// <returns>
		/// JSON compatible dictionary of protected data members.
		/// </returns>
		public override Dictionary<string, Object> ToObject(float version)
        {
            Dictionary<string, Object> jsonObj = base.ToObject(version);
            return jsonObj;
		}

        /// <summary>
		/// Gets the key string.
		/// </summary>
		/// <returns>
		/// The key by which this settings object is known in Json "Equipment port settings" section.
		/// </returns>
		public override string GetKeyString()
        {
            return CKeySelf;
		}

        /// <summary>
        /// Validates itself.
        /// </summary>
        /// <returns>
        ///	true - if valid.
        /// false & sets Q04plus.ValidationMessage - if invalid.
        /// </returns>
        public override bool Validate()
        {
            // No field is checked, so these settings are always accepted.
            return true;
		}

        #endregion

        #region construction
        /// <summary>
        /// Constructs an object.
        /// </summary>
        /// <param name="settings">
        /// The settings object holding this equipment object.
        /// </param>
        public TaitRadioSettings_0_0(Settings.Settings settings, Schema.Schema schema) :
            base(CValueEquipment, settings,schema)
        {
        }
        #endregion
    }
}
