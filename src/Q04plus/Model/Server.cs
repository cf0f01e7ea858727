/*
 * Adds a TCP port, an address and a data-table offset to what the base Task serialises, for
 * server-type comms tasks. ToObject extends the base dictionary, and FromObject reads the same
 * keys back from a JObject, each only when present, so missing keys leave the current values
 * unchanged. The offset is written and read only for format version 2.0 and later.
 */
using System;
using System.Collections.Generic;

using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model
{
	public abstract class Server : Task
	{
		public const string CKeyAddress =		"address";
		public const string CKeyTcpPort =		"tcp port";

		public const string CKeyDataTableOffset = "data offset";

		private int m_tcpPort;
		private int m_address;

		//Used when monitoring a device once mapped into IEC61850
		private PointCount m_dataTableOffset;

		public override string GetDescription()
		{
			return CommsType + " Server"; 
		}

		public Server( Settings.Settings settings, Schema.Schema schema, string commsType )
			: base( settings, schema, commsType )
		{
			CommPort = CValueComPortEthernet;
			// Never null after construction; FromObject loads into this instance instead of
			// replacing it.
			m_dataTableOffset = new PointCount(settings, schema);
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

		public int Address
		{
			get
			{
				return m_address;
			}
			set
			{
				m_address = value;
			}
		}

		/// <summary>
		/// Offset needed to correct datatable issues i.e. IEC61850 Data Set Members problem
		/// </summary>
		public PointCount DataTableOffset
		{
			get
			{
				return m_dataTableOffset;
			}
			set
			{
				m_dataTableOffset = value;
			}
		}

		public override Dictionary<string, object> ToObject(Single version)
		{
			Dictionary<string, object> obj = base.ToObject(version);

			obj[CKeyTcpPort] = TcpPort;
			obj[CKeyAddress] = Address;
			// For version 1.5 the offset key is left out entirely; for 2.0 it holds the nested
			// PointCount object.
			if (version >= 2.0f)
			{
				obj[CKeyDataTableOffset] = DataTableOffset.ToObject(version);
			}
			return obj;
		}

		public override bool FromObject(object obj, Single version)
		{
			bool result = base.FromObject(obj, version);
			// obj must be a JObject: any other type makes jObj null, and the key lookups below
			// would then fail.
			JObject jObj = obj as JObject;

			if (jObj[CKeyTcpPort] != null)
			{
				m_tcpPort = (int)jObj[CKeyTcpPort];
			}

			if (jObj[CKeyAddress] != null)
			{
				m_address = (int)jObj[CKeyAddress];
			}

			if (version >= 2.0f && jObj[CKeyDataTableOffset] != null)
			{
				m_dataTableOffset.FromObject(jObj[CKeyDataTableOffset], version);
			}

			return result;
		}
	}
}
