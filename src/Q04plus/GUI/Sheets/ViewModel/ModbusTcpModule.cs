/*
 * Adds the Modbus TCP server's IP address and port rows to the rows inherited from ModbusModule,
 * both in the Configuration category. Each row is stored straight on the Model.ModbusTcpModule
 * that Data casts from m_model.
 */
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;
using System.ComponentModel;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    /// <summary>
    /// Modbus TCP server module view: the Modbus module rows plus the server's IP address and TCP
    /// port. The sheet shows the inherited Address row as "Uid".
    /// </summary>
    public class ModbusTcpModule : ModbusModule
    {
        /// <summary>
        /// Ids 9 and 10 set where these two rows sort among the Configuration rows.
        /// </summary>
        public const int IpAddressPropertyId = 9;
        public const int TcpPortPropertyId = 10;

        public ModbusTcpModule() { }

        [Browsable(false)]
        public new Model.ModbusTcpModule Data { get { return m_model as Model.ModbusTcpModule; } set { m_model = value; } }

        [SortedProperty(IpAddressPropertyId)]
        [PropertyId(IpAddressPropertyId)]
        [PropertyFeel("FeelIpAddress")]
        [Category("\tConfiguration")]
        [DisplayName("IP Address")]
        [SortedCategory("\tConfiguration", 1)]
        [Description("Specifies the IP address of the Modbus TCP server.")]
        public string IpAddress
        {
            // The address is kept as a string and passed to the model unchanged.
            get { return Data.IpAddress; }
            set { Data.IpAddress = value; }
        }

        /// <summary>
        /// The range validator is given 1 and 65535 as the bounds for the port, so 0 falls outside
        /// it.
        /// </summary>
        [SortedProperty(TcpPortPropertyId)]
        [PropertyId(TcpPortPropertyId)]
        [PropertyFeel("maskededit")]
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 65535)]
        [Category("\tConfiguration")]
        [DisplayName("TCP Port")]
        [SortedCategory("\tConfiguration", 1)]
        [Description("Specifies the TCP port of the Modbus TCP server.")]
        public int TcpPort
        {
            get { return Data.TcpPort; }
            set { Data.TcpPort = value; }
        }
    }
}
