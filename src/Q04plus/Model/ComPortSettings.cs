/*
 * Keeps a serial port's baud rate, parity, data bits and stop bits as a PortSettings model, and
 * moves them to and from a key/value form. The constructor looks up the schema node under "com
 * port settings" and seeds all four values from it, so the field initializers only last until the
 * constructor body runs. ToObject adds the four keys to whatever the base dictionary holds.
 * FromObject lets the base read its own keys first, then overwrites only the values whose keys are
 * present.
 */
using System.Collections.Generic;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
    public class ComPortSettings : PortSettings
    {
        public const string CKeySelf = "com port settings";
        public const string CKeyBaudRate = "baud rate";
        public const string CKeyParity = "parity";
        public const string CKeyDataBits = "data bits";
        public const string CKeyStopBits = "stop bits";
        public const string CValueParityNone = "none";
        public const string CValueParityOdd = "odd";
                
        /// <summary>
        /// SetupDefaults overwrites all four of these before the constructor returns.
        /// </summary>
        private int m_baudRate = 1200;
        private string m_parity = "";
        private int m_stopBits = 1;
        private int m_dataBits = 8;

        public int BaudRate
        {
            get { return m_baudRate; }
            set { m_baudRate = value; }
        }

        public string Parity
        {
            get { return m_parity; }
            set { m_parity = value; }
        }

        public int DataBits
        {
            get { return m_dataBits; }
            set { m_dataBits = value; }
        }

        public int StopBits
        {
            get { return m_stopBits; }
            set { m_stopBits = value; }
        }

        public ComPortSettings(Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
        {
            SetupDefaults(schema.GetNode(CKeySelf));
        }

        /// <summary>
        /// Copies all four port values from the argument dest into this instance; Name and KeyName
        /// are left unchanged.
        /// </summary>
        public void CopyFrom(ComPortSettings dest)
        {
            BaudRate = dest.BaudRate;
            Parity = dest.Parity;
            DataBits = dest.DataBits;
            StopBits = dest.StopBits;
        }

        /// <summary>
        /// Receives the child node for this model, not the whole schema. Each read passes the key
        /// and a literal second value, such as 2400 for the baud rate, 8 for data bits and 1 for
        /// stop bits.
        /// </summary>
        private void SetupDefaults(Schema.Schema schema)
        {
            BaudRate = schema.GetDefaultValue<int>(CKeyBaudRate, 2400);
            DataBits = schema.GetDefaultValue<int>(CKeyDataBits, 8);
            Parity = schema.GetDefaultValue<string>(CKeyParity, "");
            StopBits = schema.GetDefaultValue<int>(CKeyStopBits, 1);
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// The base Model returns an empty dictionary, so here the result holds just these four
        /// keys. The version is passed to the base and is not otherwise used.
        /// </summary>
        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> settings = base.ToObject(version);
            settings[CKeyBaudRate] = BaudRate;
            settings[CKeyParity] = Parity;
            settings[CKeyDataBits] = DataBits;
            settings[CKeyStopBits] = StopBits;
            return settings;
        }

        /// <summary>
        /// Missing keys leave the current values in place, so an object that only has "baud rate"
        /// keeps the schema defaults for parity, data bits and stop bits. The success flag comes
        /// only from the base, which reads "name". The explicit casts convert the JSON tokens to
        /// int or string.
        /// </summary>
        public override bool FromObject(object obj, float version)
        {
            bool success = base.FromObject(obj, version);
            JObject settings = obj as JObject;

            if (settings[CKeyBaudRate] != null)
            {
                m_baudRate = (int)settings[CKeyBaudRate];

            }

            if (settings[CKeyParity] != null)
            {
                m_parity = (string)settings[CKeyParity];
            }

            if (settings[CKeyDataBits] != null)
            {
                m_dataBits = (int)settings[CKeyDataBits];
            }

            if (settings[CKeyStopBits] != null)
            {
                m_stopBits = (int)settings[CKeyStopBits];
            }

            return success;
        }
    }

}
