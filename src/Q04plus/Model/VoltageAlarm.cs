/*
 * Models a voltage alarm as an alarm voltage and delay plus a return voltage and delay, seeded at
 * construction from the schema with fallbacks of 11.5, 10, 10.5 and 30. ToObject adds the four
 * values to the base dictionary under their keys. FromObject runs the base loader first, then
 * overwrites only the fields whose keys are present, and returns the base loader's result.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    public class VoltageAlarm : Model
    {
        #region Constants

        public const string CKeySelf = "voltage alarm";
        public const string CKeyAlmVoltage = "alm voltage";
        public const string CKeyAlmDelay = "alm delay";
        public const string CKeyRtnVoltage = "rtn voltage";
        public const string CKeyRtnDelay = "rtn delay";

        #endregion

        #region Fields

        private double m_almVoltage;
        private int m_almDelay;
        private double m_rtnVoltage;
        private int m_rtnDelay;

        #endregion

        #region Constructors

        public VoltageAlarm(Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
        {
            // Each key here is the same one used by ToObject and FromObject, so the schema default
            // and the stored value refer to the same setting.
            AlmVoltage = GetDefaultValue(schema, CKeyAlmVoltage, 11.5);
            AlmDelay = GetDefaultValue(schema, CKeyAlmDelay, 10);
            RtnVoltage = GetDefaultValue(schema, CKeyRtnVoltage, 10.5);
            RtnDelay = GetDefaultValue(schema, CKeyRtnDelay, 30);
        }

        #endregion

        #region Properties

        public double AlmVoltage { get { return m_almVoltage; } set { m_almVoltage = value; } }
        public int AlmDelay { get { return m_almDelay; } set { m_almDelay = value; } }
        public double RtnVoltage { get { return m_rtnVoltage; } set { m_rtnVoltage = value; } }
        public int RtnDelay { get { return m_rtnDelay; } set { m_rtnDelay = value; } }

        #endregion

        #region Base overrides

        public override string GetDescription()
        {
            return "Voltage Alarm";
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> obj = base.ToObject(version);

            obj[CKeyAlmVoltage] = m_almVoltage;
            obj[CKeyAlmDelay] = m_almDelay;
            obj[CKeyRtnVoltage] = m_rtnVoltage;
            obj[CKeyRtnDelay] = m_rtnDelay;

            return obj;
        }

        public override bool FromObject(object obj, float version)
        {
            // For example, input holding only "alm delay": 20 sets AlmDelay to 20, while the other
            // three keep their constructor values. The return value still comes from the base
            // loader alone.
            bool foundAll = base.FromObject(obj, version);
            JObject jobj = obj as JObject;
            if (jobj[CKeyAlmVoltage] != null)
            {
                // The explicit JToken casts throw if a value cannot be converted, such as text in
                // place of a number.
                m_almVoltage = (double)jobj[CKeyAlmVoltage];
            }
            if (jobj[CKeyAlmDelay] != null)
            {
                m_almDelay = (int)jobj[CKeyAlmDelay];
            }
            if (jobj[CKeyRtnVoltage] != null)
            {
                m_rtnVoltage = (double)jobj[CKeyRtnVoltage];
            }
            if (jobj[CKeyRtnDelay] != null)
            {
                m_rtnDelay = (int)jobj[CKeyRtnDelay];
            }
            return foundAll;
        }

        #endregion

        /// <summary>
        /// Always passes; no check relates the alarm voltage to the return voltage.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
