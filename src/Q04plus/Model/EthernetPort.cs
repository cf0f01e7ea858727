using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;



namespace Workbench.Q04plus.Model
{
	/// <summary>
	/// Ethernet port item in Port Settings.
	/// </summary>
	public class EthernetPort : PortSettings
	{
		#region construction
		/// <summary>
		/// Defaults for all fields come from the initialisers below; nothing is read from settings
		/// here.
		/// </summary>
		public EthernetPort(Settings.Settings settings, Schema.Schema schema)
			: base(settings, schema)
		{
		}

		#endregion

		#region public methods
		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <returns>
		/// The item to appear on PortSettings tree.
		/// </returns>
		public override string GetDescription()
		{
			return "Ethernet Port Settings";
		}

		/// <summary>
		/// Gets the key string.
		/// </summary>
		/// <returns>
		/// The key by which this settings object is known in Json "Port settings" section.
		/// </returns>
		public override string GetKeyString()
		{
			return CKeySelf;
		}

		#endregion

		#region public overrides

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
			// Base class entries are written first, and the Ethernet keys are then added to the
			// same dictionary.
			Dictionary<string, Object> jsonObj = base.ToObject(version);
			
			jsonObj[CKeyAddress] = m_address;
			jsonObj[CKeyNetmask] = m_netmask;
			jsonObj[CKeyGateway] = m_gateway;
			jsonObj[CKeyHostname] = m_hostname;
			jsonObj[CKeyUseDHCP] = m_useDHCP;
			return jsonObj;
		}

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
			// The base class loads first. Keys missing from the object leave the current value,
			// except hostname, which resets to an empty string.
			bool result = base.FromObject(obj, version);
			JObject jsonObj = obj as JObject;

			// load data
			if (jsonObj[CKeyAddress] != null)
				m_address = (string)jsonObj[CKeyAddress];
			if (jsonObj[CKeyNetmask] != null)
				m_netmask = (string)jsonObj[CKeyNetmask];
			if (jsonObj[CKeyGateway] != null)
				m_gateway = (string)jsonObj[CKeyGateway];
			if (jsonObj[CKeyHostname] != null)
                m_hostname = (string)jsonObj[CKeyHostname];
            else
                m_hostname = "";
			if (jsonObj[CKeyUseDHCP] != null)
				m_useDHCP = (bool)jsonObj[CKeyUseDHCP];
			return result;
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
			// No field is checked, so address, netmask and gateway strings are accepted as they
			// are.
			return true;
		}

		#endregion

		#region protected data members

		/// <summary>
		/// These defaults stay in place when a loaded file lacks the matching key.
		/// </summary>
		string m_address = "0.0.0.0";
		string m_netmask = "255.255.255.0";
		string m_gateway = "127.0.0.1";
		string m_hostname = "";
		bool m_useDHCP;

		#endregion

		#region public data members

		public string Address
		{
			get { return m_address; }
			set { m_address = value; }
		}

		public string Netmask
		{
			get { return m_netmask; }
			set { m_netmask = value; }
		}

		public string Gateway
		{
			get { return m_gateway; }
			set { m_gateway = value; }
		}

        public string Hostname
        {
            get { return m_hostname; }
            set { m_hostname = value; }
        }

		public bool UseDHCP
		{
			get { return m_useDHCP; }
			set { m_useDHCP = value; }
		}

		#endregion

		#region keys
		public const string CKeySelf = "ethernet";
		public const string CKeyAddress = "address";
		public const string CKeyNetmask = "netmask";
		public const string CKeyGateway = "gateway";
        /// <summary>
        /// The JSON key for the hostname is "name", not "hostname".
        /// </summary>
        public const string CKeyHostname = "name";
		public const string CKeyUseDHCP = "use DHCP";

		#endregion
	}

}
