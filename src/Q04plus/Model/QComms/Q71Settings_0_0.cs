using System.Collections.Generic;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.Model.QComms
{
    /// <summary>
    /// Q71 equipment settings. It adds nothing to the serialised data beyond what the base class
    /// writes.
    /// </summary>
    public class Q71Settings_0_0 : EquipmentSettings_0_0
    {
        /// <summary>
        /// Q71 - Remote Telemetry Unit
        /// This class holds Q71 settings.
        /// </summary>
        public const string CValueEquipment = "Q71";
        public const string CKeySelf = "Q71 settings";
        private const string CKeySampleProperty = @"a property";

        #region Construction

        /// <summary>
        /// The base is given the literal "Q71", which matches CValueEquipment.
        /// </summary>
        public Q71Settings_0_0(Settings.Settings settings, Schema.Schema schema)
            : base("Q71", settings, schema)
        {
            
        }

        #endregion

        #region Properties

        /// <summary>
        /// SampleProperty is not written by ToObject or read by FromObject, so it is not saved.
        /// </summary>
        private string m_aProperty = @"";
        public string SampleProperty
        {
            get { return m_aProperty; }
            set { m_aProperty = value; }
        }
        #endregion

        public override string GetKeyString() { return CKeySelf; }

        /// <summary>
        /// Always valid, since there are no stored fields of its own to check.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Inherited method that serializes the Model.
        /// </summary>
        /// <returns>Returns the model represented by .Net Generic Collections.</returns>
        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> obj = base.ToObject(version);

            return obj;
        }

        /// <summary>
        /// Inherited method that sets the Model from a Generic Collections.
        /// </summary>
        /// <param name="obj">The .Net Generic Collections that represents the model.</param>
        public override bool FromObject(object obj, float version)
        {
            // The base result is returned unchanged, so a failure in the base class still reaches
            // the caller.
            bool bRet = base.FromObject(obj, version);

            return bRet;
        }
    }
}
