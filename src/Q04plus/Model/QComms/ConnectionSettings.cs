/*
 * Holds the connection settings (address, TCP port, APN, credentials and wait time) as one node of
 * the settings model, and moves them to and from JSON-style objects. The constructor looks up its
 * own schema node under the "connection settings" key and fills every field from that node's
 * defaults. ToObject adds this node's keys to whatever dictionary the base class returns.
 * FromObject reads the keys back but changes only those present, so absent keys keep their schema
 * defaults.
 */
using System.Collections.Generic;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.Model.QComms
{
	public class ConnectionSettings : Model
	{
		public const string CKeySelf = "connection settings";
		private const string CKeyIpAddress = "address";
		private const string CKeyTcpPort = "tcp port";
		private const string CKeyAPN = "apn";
		private const string CKeyUsername = "username";
		private const string CKeyPassword = "password";
        private const string CKeyConnectionWaitTime = "connection wait time";

		/// <summary>
		/// The constructor's SetupDefaults call overwrites these initializers, so the effective
		/// port default is the schema value or 14000, not 4001.
		/// </summary>
		private string m_ipAddress = "192.168.0.0";
		private int m_tcpPort = 4001;
		private string m_apn = "";
		private string m_username = "";
        private string m_password = "";
        /// <summary>
        /// Has no initializer; SetupDefaults gives it the schema value or 10000.
        /// </summary>
        private int m_connectionWaitTime;

        
		public ConnectionSettings(Settings.Settings settings, Schema.Schema schema)
			: base(settings, schema)
		{
			Schema.Schema thisSchema = schema.GetNode(CKeySelf);
			SetupDefaults(thisSchema);
		}

		private void SetupDefaults(Schema.Schema schema)
		{
            IpAddress = schema.GetDefaultValue<string>(CKeyIpAddress, "192.168.0.0");
            TcpPort = schema.GetDefaultValue<int>(CKeyTcpPort, 14000);
			APN = schema.GetDefaultValue<string>(CKeyAPN, "");
			Username = schema.GetDefaultValue<string>(CKeyUsername, "");
            Password = schema.GetDefaultValue<string>(CKeyPassword, "");
            ConnectionWaitTime = schema.GetDefaultValue<int>(CKeyConnectionWaitTime, 10000);
		}

		public string IpAddress
		{
			get
			{
				return m_ipAddress;
			}
			set
			{
				m_ipAddress = value;
			}
		}

		public int TcpPort
		{
			get
			{
				return m_tcpPort;
			}
			set
			{
				m_tcpPort = value;
			}
		}

		public string APN
		{
			get
			{
				return m_apn;
			}
			set
			{
				m_apn = value;
			}
		}

		public string Username
		{
			get
			{
				return m_username;
			}
			set
			{
				m_username = value;
			}
		}

		public string Password
		{
			get
			{
				return m_password;
			}
			set
			{
				m_password = value;
			}
		}

        public int ConnectionWaitTime
        {
            get { return m_connectionWaitTime; }
            set { m_connectionWaitTime = value; }
        }

		public override string GetKeyString()
		{
			return CKeySelf;
		}

		/// <summary>
		/// Always reports valid; no field is checked.
		/// </summary>
		public override bool Validate()
		{
			return true;
		}

		public override Dictionary<string, object> ToObject(float version)
		{
			Dictionary<string, object> settingsObject = base.ToObject(version);

			settingsObject[CKeyIpAddress] = m_ipAddress;
			settingsObject[CKeyTcpPort] = m_tcpPort;
			settingsObject[CKeyAPN] = m_apn;
			settingsObject[CKeyUsername] = m_username;
            settingsObject[CKeyPassword] = m_password;
            settingsObject[CKeyConnectionWaitTime] = m_connectionWaitTime;

			return settingsObject;
		}

		/// <summary>
		/// Expects obj to be a JObject. Each cast throws if a stored token cannot convert, for
		/// example a port given as "abc". The return value reflects only the base class result.
		/// </summary>
		public override bool FromObject(object obj, float version)
		{
			bool success = base.FromObject(obj, version);

			Newtonsoft.Json.Linq.JObject jsonObject = obj as Newtonsoft.Json.Linq.JObject;

			if (jsonObject[CKeyIpAddress] != null)
			{
				m_ipAddress = (string)jsonObject[CKeyIpAddress];
			}

			if (jsonObject[CKeyTcpPort] != null)
			{
				m_tcpPort = (int)jsonObject[CKeyTcpPort];
			}

			if (jsonObject[CKeyAPN] != null)
			{
				m_apn = (string)jsonObject[CKeyAPN];
			}

			if (jsonObject[CKeyUsername] != null)
			{
				m_username = (string)jsonObject[CKeyUsername];
			}

			if (jsonObject[CKeyPassword] != null)
			{
				m_password = (string)jsonObject[CKeyPassword];
			}

            if (jsonObject[CKeyConnectionWaitTime] != null)
            {
                m_connectionWaitTime = (int)jsonObject[CKeyConnectionWaitTime];
            }

			return success;
		}
	}
}
