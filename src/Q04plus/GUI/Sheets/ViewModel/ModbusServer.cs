/*
 * Exposes a Modbus slave model to a property grid. Data casts the base m_model to
 * Model.ModbusSlave, and Address, TcpPort and Mode read and write straight through it. A model of
 * any other type makes Data null, so those three properties then throw.
 */
using System.ComponentModel;

using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;

using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Modbus;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class ModbusServer : SlaveWithDataTableOffset
    {
        /// <summary>
        /// Hidden from the grid; only the wrapped properties are shown.
        /// </summary>
        [Browsable(false)]
        public Model.ModbusSlave Data
        {
            get { return (m_model as Model.ModbusSlave); }
		    set
		    {
				m_model = value;
		    }
        }

        /// <summary>
        /// The range validator limits Address to 1..255. The category text includes a leading tab
        /// and must match exactly for the properties to share one category.
        /// </summary>
        [SortedCategory("\tConfiguration", 1)]
        [Category("\tConfiguration")]
        [Description("Specifies the RTU's address (1..255).")]
        [DisplayName("Address"),
        PropertyFeel("maskededit"),
        PropertyValidator(typeof(PropertyValidatorRange), 1, 255)]
        public int Address
        {
            get { return Data.Address; }
		    set
		    {
				Data.Address = value;
			}
        }

        /// <summary>
        /// The validator accepts values from 1 to 65535.
        /// </summary>
        [SortedCategory("\tConfiguration", 1)]
        [Category("\tConfiguration")]
        [Description("Specifies the TCP Port that the RTU will listen on (1024 .. 65535).")]
        [DisplayName("TCP Port"),
        PropertyFeel("maskededit"),
        PropertyValidator(typeof(PropertyValidatorRange), 1, 65535)]
        public int TcpPort
        {
            get { return Data.TcpPort; }
		    set
		    {
				Data.TcpPort = value;
			}
        }

        [SortedProperty(5)]
        [SortedCategory("\tConfiguration", 1)]
        [Category("\tConfiguration")]
        [Description("Specifies the modbus protocol type.")]
        [DisplayName("Mode"),
        PropertyFeel("list")]
        public string Mode
        {
            get { return Data.Mode; }
		    set
		    {
				Data.Mode = value;
			}
        }
    }
}
