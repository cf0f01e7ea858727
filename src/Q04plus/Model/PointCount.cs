using System;
using System.Collections.Generic;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// PointCount class holds point count info on number of digital inputs/outputs and analog inputs/outputs.
    /// </summary>
    public class PointCount : Model
    {
        /// <summary>
        /// These JSON keys are the saved file format. Renaming one stops older files from loading
        /// that count.
        /// </summary>
        public const string CKeySelf = @"point count";
        public const string CKeyDigitalInputs = @"digital inputs";
        public const string CKeyDigitalOutputs = @"digital outputs";
        public const string CKeyAnalogueInputs = @"analogue inputs";
        public const string CKeyAnalogueOutputs = @"analogue outputs";

        /// <summary>
        /// Counts default to 0 and stay 0 when their key is missing from the loaded data.
        /// </summary>
        public int DI = 0;
        public int DO = 0;
        public int AI = 0;
        public int AO = 0;

        public PointCount(Settings.Settings settings, Schema.Schema schema)
            : base(settings, schema)
        {
        }
        #region Overriden Methods

        public override string GetKeyString() { return CKeySelf; }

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

            obj[CKeyDigitalInputs] = DI;
            obj[CKeyDigitalOutputs] = DO;
            obj[CKeyAnalogueInputs] = AI;
            obj[CKeyAnalogueOutputs] = AO;

            return obj;
        }

        /// <summary>
        /// Inherited method that sets the Model from a Generic Collections.
        /// </summary>
        /// <param name="obj">The .Net Generic Collections that represents the model.</param>
        public override bool FromObject(object obj, float version)
        {
            bool bRet = base.FromObject(obj, version);
            // A non-JObject gives null here, and the indexing below then throws.
            JObject jObj = obj as JObject;

            if (null != jObj[CKeyDigitalInputs])
            {
                // The explicit cast throws if the token cannot be converted to an integer.
                DI = (Int32)jObj[CKeyDigitalInputs];
            }

            if (null != jObj[CKeyDigitalOutputs])
            {
                DO = (Int32)jObj[CKeyDigitalOutputs];
            }

            if (null != jObj[CKeyAnalogueInputs])
            {
                AI = (Int32)jObj[CKeyAnalogueInputs];
            }

            if (null != jObj[CKeyAnalogueOutputs])
            {
                AO = (Int32)jObj[CKeyAnalogueOutputs];
            }

            return bRet;
        }

        #endregion
    }
}
