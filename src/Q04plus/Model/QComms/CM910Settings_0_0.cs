/*
 * Stores the connection settings for one piece of equipment and moves them to and from a
 * dictionary and a JObject. The abstract base keeps an equipment key that each subclass fixes
 * through its constructor; CM910Settings_0_0 passes "cm910" and adds an address, TCP port, APN,
 * credentials and a connection wait time. Serialising extends the base Model dictionary. Loading
 * runs the base loader first and returns only its result, so a missing CM910 key leaves the
 * current value in place without changing the return value.
 */
using System.Collections.Generic;
using System.Windows.Forms;


using Newtonsoft.Json.Linq;


using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.Model.QComms
{
    public abstract class EquipmentSettings_0_0 : Model
    {
        #region Constants

        /// <summary>
        /// Placed after an equipment value, this gives the section key: "cm910" followed by this
        /// suffix is exactly CKeySelf.
        /// </summary>
        public const string CSettings = " settings";

        #endregion

        public EquipmentSettings_0_0(string equipmentKey, Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
        {
            // Equipment then holds whatever key the subclass passed to this constructor.
            m_equipment = equipmentKey;
        }

        #region Fields

        private string m_equipment = "";

        #endregion

        #region Properties

        public string Equipment { get { return m_equipment; } }

        #endregion
    }

    public class CM910Settings_0_0 : EquipmentSettings_0_0
    {
        #region Constants

        public const string CValueEquipment = "cm910";
        public const string CKeySelf = "cm910 settings";

        /// <summary>
        /// These private keys name the JSON properties that ToObject writes and FromObject reads.
        /// Changing one means data saved under the old name is no longer read back.
        /// </summary>
        private const string CKeyIpAddress = "address";
        private const string CKeyTcpPort = "tcp port";
        private const string CKeyAPN = "apn";
        private const string CKeyUsername = "username";
        private const string CKeyPassword = "password";
        private const string CKeyConnectionWaitTime = "connection wait time";

        #endregion

        #region Fields

        private string m_ipAddress = "192.168.0.0";
        private int m_tcpPort = 4001;
        private string m_apn = "";
        private string m_username = "";
        private string m_password = "";
        /// <summary>
        /// These initial values stand until FromObject finds the matching key.
        /// </summary>
        private int m_connectionWaitTime = 0;

        #endregion

        public CM910Settings_0_0(Settings.Settings settings, Schema.Schema schema) : base(CValueEquipment, settings, schema)
        {
        }

        #region Properties

        public string IpAddress { get { return m_ipAddress; } set { m_ipAddress = value; } }
        public int TcpPort { get { return m_tcpPort; } set { m_tcpPort = value; } }
        public string APN { get { return m_apn; } set { m_apn = value; } }
        public string Username { get { return m_username; } set { m_username = value; } }
        public string Password { get { return m_password; } set { m_password = value; } }
        public int ConnectionWaitTime { get { return m_connectionWaitTime; } set { m_connectionWaitTime = value; } }

        #endregion

        #region Base overrides

        public override string GetKeyString()
        {
            return CKeySelf;
        }

        public override bool Validate()
        {
            return true;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> obj = base.ToObject(version);
            obj[CKeyIpAddress] = m_ipAddress;
            obj[CKeyTcpPort] = m_tcpPort;
            obj[CKeyAPN] = m_apn;
            obj[CKeyUsername] = m_username;
            obj[CKeyPassword] = m_password;
            obj[CKeyConnectionWaitTime] = m_connectionWaitTime;
            return obj;
        }

        public override bool FromObject(object obj, float version)
        {
            // The base fields load first, and foundAll reflects only what the base loader found.
            bool foundAll = base.FromObject(obj, version);
            JObject jobj = obj as JObject;
            if (jobj[CKeyIpAddress] != null)
            {
                m_ipAddress = (string)jobj[CKeyIpAddress];
            }
            if (jobj[CKeyTcpPort] != null)
            {
                // The explicit JToken casts throw if a value has the wrong type, for example a
                // port stored as non-numeric text.
                m_tcpPort = (int)jobj[CKeyTcpPort];
            }
            if (jobj[CKeyAPN] != null)
            {
                m_apn = (string)jobj[CKeyAPN];
            }
            if (jobj[CKeyUsername] != null)
            {
                m_username = (string)jobj[CKeyUsername];
            }
            if (jobj[CKeyPassword] != null)
            {
                m_password = (string)jobj[CKeyPassword];
            }
            if (jobj[CKeyConnectionWaitTime] != null)
            {
                m_connectionWaitTime = (int)jobj[CKeyConnectionWaitTime];
            }
            return foundAll;
        }

        #endregion
    }
}
