/*
 * Models one Modbus command range: a command name, a zero-based start, a quantity and a
 * description. Whenever Command is set, IOType and EntityNumber are looked up from the "modbus
 * commands" settings options. The constructor picks the first listed command, which runs that
 * lookup. FromObject restores the command, start and count from JSON, and ToObject writes them
 * back. GetEntityNumberStart and GetEntityNumberEnd turn the range into a span of entity numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.ComponentModel;


using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Model.Modbus
{
    /// <summary>
    /// Lets property grids expand a Range into its own properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
	public class Range : Model
	{
		//c Keys
		public const string CKeySettingsOption	= "modbus commands";
		public const string CKeyCommand         = "command"; 
		public const string CKeyStart           = "address"; 
		public const string CKeyQuantity        = "count"; 
        public const string CKeyIOType          = "iotype";
        public const string CKeyMBAddress       = "entitynumber";

		public const string CKeyCommandNone     = "none";

        private const string CIOTypeUnknown     = "unknown";

		//--------------------
		// Public interface
		//--------------------

        public Range(Settings.Settings settings, Schema.Schema schema) : base(settings, schema)
		{
            // m_settings must be set before Command, because the Command setter reads it.
            // Keys.First throws if no command options exist.
            m_settings = settings;

            Options options = m_settings.GetOptions(CKeySettingsOption);

            // use the first command in the list
            Command = (string)options.Entries.Keys.First();
        }

        public override string GetKeyString()
		{
			return "";
		}

		/// <summary>
		/// Start
		/// </summary>
        public int Start
		{
			get
			{
				return m_start;
			}

			set
			{
				m_start = value;
			}
		}

		/// <summary>
		/// Start for plc coding
		/// </summary>
        public int Offset
        {
            // A one-based view of the start: Offset 1 is Start 0, and setting Offset to 5 stores
            // 4.
            get
            {
                return m_start + 1;
            }

            set
            {
                m_start = value - 1;
            }
        }

		/// <summary>
		/// Quantity
		/// </summary>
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

        /// <summary>
        /// Command
        /// </summary>
        public string Command
        {
            get
            {
                return m_command;
            }

            set
            {
				m_command = value;

                // A missing io type option becomes "unknown". EntityNumber changes only when the
                // option exists and parses as a UInt16. A missing option, or a parse failure such
                // as text or a value above 65535, leaves the previous EntityNumber in place.
                string ioType =  GetSettingsDataOption(m_settings, m_command, CKeyIOType);
                IOType = ioType != "" ? ioType : CIOTypeUnknown;

                string entityNumber = GetSettingsDataOption(m_settings, m_command, CKeyMBAddress);
                if (entityNumber != "")
                {
                    try
                    {
                        EntityNumber = Convert.ToUInt16(entityNumber);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public string IOType    { get; set; }
        public int    EntityNumber    { get; set; }

		/// <summary>
		/// Description
		/// </summary>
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

        public override string  GetDescription()
        {
            return m_description;
        }

        public override bool Validate()
        {
            return true;
        }

        public override Dictionary<string, object> ToObject(float version)
        {
            Dictionary<string, object> rangeDict = base.ToObject(version);

            // Start is stored zero-based under "address"; the description is not saved.
            rangeDict[CKeyCommand] = Command;
            rangeDict[CKeyStart] = Start;
            rangeDict[CKeyQuantity] = Quantity;

            return rangeDict;
        }

        public override bool FromObject(object obj, float version)
        {
            // The base state is read first, and its result is what this method returns.
            bool ret = base.FromObject(obj, version);

            JObject json = obj as JObject;


            if (json[CKeyCommand] != null)
            {
                Command = (string)json[CKeyCommand];

                // Weird definition in workbench 1.4.445.0
                if (Command == "READ_HOLDING_REGISTERS")
                {
                    // Assigning through the setter again re-runs the option lookup for the renamed
                    // command.
                    Command = "READ_HOLDING_REGS";
                }
            }

            // Missing keys keep their current values.
            if (json[CKeyStart] != null)
            {
                Start = (int)json[CKeyStart];
            }

            if (json[CKeyQuantity] != null)
            {
                Quantity = (int)json[CKeyQuantity];
            }

            return ret;
        }

		//--------------
		// Internals
		//--------------
        public static string GetSettingsDataOption(Settings.Settings settings, string command, string option)
        {
            // Returns the option value as a string when the command's entry data is an
            // object-keyed dictionary that contains it, and an empty string otherwise. A value
            // that is not a string makes the cast throw.
            Options options = settings.GetOptions(CKeySettingsOption);
            Options.Entry entry = options.GetOption(command);

            Dictionary<object, object> entryDict = entry.Data as Dictionary<object, object>;

            if((entryDict != null) && (entryDict.ContainsKey(option)))
            {
                return (string)entryDict[option];
            }

            return "";
        }

        //--------------------
        // Public Interface
        //--------------------
        public int GetEntityNumberStart()
        {
            // The first entity of the range: EntityNumber 100 with Start 0 gives 101.
            return EntityNumber + Start + 1;
        }

        public int GetEntityNumberEnd()
        {
            // The last entity adds Quantity instead of 1: EntityNumber 100, Start 0 and Quantity
            // 10 give 110, and Quantity 1 makes the start and end equal.
            return EntityNumber + Start + Quantity;
        }

		private int     m_start     = 0;

        private string  m_command = CKeyCommandNone;
        private int     m_quantity  = 1;
        private string  m_description = null;

        private Settings.Settings m_settings = null;
    }
}
