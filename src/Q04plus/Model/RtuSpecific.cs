/*
 * Models the per-RTU calibration record: serial number, RTC and voltage calibration, and one
 * AIOPointCalibration per remote analogue input and output. ToObject and ToJson flatten it into a
 * dictionary stamped with the file version and a fixed device type. FromObject copies calibration
 * values from a parsed JObject into the lists already built, and ValidateJson checks the
 * serialized form against the schema. The lists must be sized by the counting constructor before
 * loading, because deserialization fills existing slots rather than adding new ones.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    public class RtuSpecific : Model
    {
        const float CCurrentVersion = 1.0f;

        const string CKeyVersion = "file version";
        const string CKeyDeviceType = "device type";
        public const string CKeySerialNumber = "serial";
        public const string CKeyRTCCalibration = "rtc calibration";
        public const string CKeyVoltageCalibration = "voltage calibration";
        public const string CKeyRAICalibration = "rai calibration";
        public const string CKeyRAOCalibration = "rao calibration";

        private float m_version = CCurrentVersion;
        
        private string m_serialNumber = "";

        private int m_rtcCalibration;

        /// <summary>
        /// After loading this holds whatever token the file had; the initial plain object is
        /// written out as an empty JSON object.
        /// </summary>
        private object m_voltageCalibration = new object();

        private List<IOPointConfiguration> m_RAICalibration;
        private List<IOPointConfiguration> m_RAOCalibration;

        public RtuSpecific(Settings.Settings settings, Schema.Schema schema) : base (settings, schema)
        {
            m_RAICalibration = new List<IOPointConfiguration>();
            m_RAOCalibration = new List<IOPointConfiguration>();
        }

        /// <summary>
        /// Creates AIs input and AOs output calibration entries; a zero or negative count leaves
        /// that list empty.
        /// </summary>
        public RtuSpecific(int AIs, int AOs, Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
        {
            m_RAICalibration = new List<IOPointConfiguration>();
            for (int i = 0; i < AIs; ++i)
            {
                m_RAICalibration.Add(new AIOPointCalibration(settings, schema));
            }

            m_RAOCalibration = new List<IOPointConfiguration>();
            for (int i = 0; i < AOs; ++i)
            {
                m_RAOCalibration.Add(new AIOPointCalibration(settings, schema));
            }

        }

        public List<IOPointConfiguration> RAICalibration { get { return m_RAICalibration; } }

        public List<IOPointConfiguration> RAOCalibration { get { return m_RAOCalibration; } }

        public string SerialNumber { get { return m_serialNumber; } set { m_serialNumber = value; } }

        public override string GetKeyString() { return ""; }

        public string ToJson()
        {
            float version = CCurrentVersion;
            var obj = ToObject(version);
            // Json.NET serializes the nested dictionaries and object arrays with indentation and
            // default settings.
            string json = JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings { });
            return json;
        }

        public Dictionary<string, object> ToObject()
        {
            return ToObject(m_version);
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> rtuSpecific = base.ToObject(version);
            rtuSpecific[CKeyVersion] = version;
            // The device type is a fixed string, written regardless of what a loaded file
            // contained.
            rtuSpecific[CKeyDeviceType] = "XL4";
            rtuSpecific[CKeySerialNumber] = m_serialNumber;
            rtuSpecific[CKeyRAICalibration] = SerializeIO(m_RAICalibration, version);
            rtuSpecific[CKeyRAOCalibration] = SerializeIO(m_RAOCalibration, version);
            rtuSpecific[CKeyRTCCalibration] = m_rtcCalibration;

            rtuSpecific[CKeyVoltageCalibration] = m_voltageCalibration;

            return rtuSpecific;
        }

        public bool FromObject(object obj)
        {
            return FromObject(obj, CCurrentVersion);
        }

        public override bool FromObject(object obj, float version)
        {
            JObject rtu = (JObject)obj;
            if (rtu[CKeySerialNumber] != null)
            {
                string serial = (string)rtu[CKeySerialNumber];
            }
            if (rtu[CKeyRAICalibration] != null) DeserializeIOCalibration(rtu[CKeyRAICalibration], version, m_RAICalibration);
            if (rtu[CKeyRAOCalibration] != null) DeserializeIOCalibration(rtu[CKeyRAOCalibration], version, m_RAOCalibration);
            // A value that is present but not an integer makes this cast throw out of FromObject.
            if (rtu[CKeyRTCCalibration] != null) m_rtcCalibration = (int)rtu[CKeyRTCCalibration];
            // The token is kept as read, and ToJson serializes it back as JSON.
            if (rtu[CKeyVoltageCalibration] != null) m_voltageCalibration = rtu[CKeyVoltageCalibration];

            return true;
        }

        private object SerializeIO(List<IOPointConfiguration> ios, float version)
        {
            // Keeps the list order, so slot n in the output is entry n of the list.
            object[] configs = new object[ios.Count];
            int index = 0;

            foreach (var ioConfig in ios)
            {
                configs[index++] = ioConfig.ToObject(version);
            }

            return configs;
        }

        private void DeserializeIOCalibration(object obj, float version, List<IOPointConfiguration> container)
        {
            int index = 0;  // The number of configurations read out of the file.
            JArray io = (JArray)obj;
            foreach (JToken i in io)
            {
                AIOPointCalibration config = new AIOPointCalibration(Settings, Schema);
                config.FromObject(i, version);

                // Only as many entries as the list already holds are copied, in order. With three
                // entries in the file and two in the list, the third is parsed and dropped. A slot
                // that is not an AIOPointCalibration stops further copying, since index then no
                // longer advances.
                if (index < container.Count && container[index] is AIOPointCalibration)
                {
                    (container[index] as AIOPointCalibration).Copy(config);
                    ++index;
                }
            }
        }

        public override bool Validate()
        {
            return true;
        }

        public override bool Validate(ref List<ValidationError> errors)
        {
            return true;
        }

        public bool ValidateJson(ref List<ValidationError> errors)
        {
            // ToJson always uses the current version. Problems are reported only through errors,
            // because true is returned regardless.
            string json = ToJson();
            Schema.Validate(json, ref errors);
            return true;
        }

    }
    
}
