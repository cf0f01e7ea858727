/*
 * Models one Modbus command entry: its command name, a zero-based offset and a quantity. Whenever
 * the command changes, the I/O type and base entity number are looked up from the "modbus
 * commands" settings options. It serialises to and from JSON objects under the keys command,
 * address and count, and derives the range of entity numbers it covers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.Model.Modbus
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Action : Model
	{
		public const string CKeySettingsOption = "modbus commands";
		public const string CKeyCommand = "command";
		public const string CKeyAddress = "address";
		public const string CKeyQuantity = "count";
		public const string CKeyIOType = "iotype";
		public const string CKeyMBAddress = "entitynumber";

		public const string CKeyCommandNone = "none";
		private const string CIOTypeUnknown = "unknown";

		private int m_offset;
		private int m_quantity = 1;
		private string m_command = CKeyCommandNone;
		private string m_description;

		private Settings.Settings m_settings;

		public Action(Settings.Settings settings, Schema.Schema schema)
			: base(settings, schema)
		{
			m_settings = settings;
			Options options = m_settings.GetOptions(CKeySettingsOption);

			// Set the command
			Command = (string)options.Entries.Keys.First();
		}

		public override string GetKeyString()
		{
			return "";
		}

		public int Offset
		{
			get
			{
				return m_offset;
			}
			set
			{
				m_offset = value;
			}
		}

		/// <summary>
		/// Start is the one-based form of Offset, so Start 1 is Offset 0.
		/// </summary>
		public int Start
		{
			get
			{
				return m_offset + 1;
			}
			set
			{
				m_offset = value - 1;
			}
		}

		public int Quantity
		{
			get
			{
				return m_quantity;
			}
			set
			{
				m_quantity = value;
			}
		}

		public string Command
		{
			get
			{
				return m_command;
			}
			set
			{
				m_command = value;
				// A missing iotype becomes "unknown". A missing or unparsable entitynumber, or one
				// above 65535, leaves EntityNumber at its previous value.
				string sStr = GetSettingsDataOption(m_settings, m_command, CKeyIOType);
				IOType = sStr != "" ? sStr : CIOTypeUnknown;
				string entityNumberStr = GetSettingsDataOption(m_settings, m_command, CKeyMBAddress);
				if (entityNumberStr != "")
				{
					try
					{
						EntityNumber = Convert.ToUInt16(entityNumberStr);
					}
					catch (Exception)
					{

					}
				}
			}
		}

		public string IOType { get; set; }
		public int EntityNumber { get; set; }

		public string Description
		{
			get
			{
				return m_description;
			}
			set
			{
				m_description = value;
			}
		}

		public override string GetDescription()
		{
			return m_description;
		}

		public override bool Validate()
		{
			return true;
		}

		public override Dictionary<string, object> ToObject(float version)
		{
			Dictionary<string, object> obj = base.ToObject(version);
			obj[CKeyCommand] = Command;
			// Offset, not Start, is written under "address", so the stored address is zero-based.
			obj[CKeyAddress] = Offset;
			obj[CKeyQuantity] = Quantity;
			return obj;
		}

		public override bool FromObject(object obj, float version)
		{
			bool result = base.FromObject(obj, version);
			JObject jobj = obj as JObject;
			// Keys absent from the JSON keep their current values. A command named
			// READ_HOLDING_REGISTERS is renamed READ_HOLDING_REGS, and both assignments run the
			// Command setter's lookups.
			if (jobj[CKeyCommand] != null)
			{
				Command = (string)jobj[CKeyCommand];
				if (Command == "READ_HOLDING_REGISTERS")
				{
					Command = "READ_HOLDING_REGS";
				}
				
			}
			if (jobj[CKeyAddress] != null)
			{
				Offset = (int)jobj[CKeyAddress];
			}
			if (jobj[CKeyQuantity] != null)
			{
				Quantity = (int)jobj[CKeyQuantity];
			}
			return result;
		}

		public static string GetSettingsDataOption(Settings.Settings settings, string command, string option)
		{
			Options options = settings.GetOptions(CKeySettingsOption);
			Options.Entry optionEntry = options.GetOption(command);
			// Returns an empty string when the entry's data is not a dictionary or lacks the
			// requested key.
			Dictionary<object, object> dic = (optionEntry.Data as Dictionary<object, object>);
			if (dic != null && dic.ContainsKey(option))
			{
				return (string)dic[option];
			}
			return "";
		}

		/// <summary>
		/// With EntityNumber 40000, Offset 9 and Quantity 3, the range runs from 40010 to 40012.
		/// </summary>
		public int GetEntityNumberStart()
		{
			return EntityNumber + 1 + Offset;
		}

		public int GetEntityNumberEnd()
		{
			return EntityNumber + Offset + Quantity;
		}
	}
}
