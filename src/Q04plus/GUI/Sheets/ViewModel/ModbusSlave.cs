/*
 * Presents a Modbus slave's settings in a property grid, where attributes set each entry's id,
 * category, order, editor and range. Mode and TcpPort read and write straight through to the
 * Model.ModbusSlave held in the base class's m_model. The communication port choice is kept only
 * in this view model's own field.
 */
namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    using System.ComponentModel;
    using System.IO.Ports;
    using Comms.WorkbenchProtocol;
    using VisualHint.SmartPropertyGrid;

    public class ModbusSlave : SlaveWithDataTableOffset
    {
        #region Constructor

        public ModbusSlave()
            : base()
        {
        }

        #endregion

        #region CommPort Management

        /// <summary>
        /// Public id so other code can find the communication port entry in the grid by PropertyId.
        /// </summary>
        public const int SlaveServerSelectorComPortId = 100;
        private string m_commPort;

        #endregion

        /// <summary>
        /// Hides the base Data with a typed view of the same m_model. If m_model holds another
        /// type, the getter returns null, and Mode and TcpPort then throw.
        /// </summary>
        [Browsable(false)]
        public new Model.ModbusSlave Data
        {
            get
            {
                return m_model as Model.ModbusSlave;
            }
            set
            {
                m_model = value;
            }
        }

        #region Public Attributes/Properties

        [Description("Specifies the modbus protocol type.")]
        [Category("\tConfiguration")]
        [DisplayName("Mode")]
        [PropertyFeel("list")]
        [SortedProperty(5)]
        [PropertyId(5)]
        [SortedCategory("\tConfiguration", 1)]
        public string Mode
        {
            get
            {
                return Data.Mode;
            }
            set
            {
                Data.Mode = value;
            }
        }

        /// <summary>
        /// Public id for the TCP port entry, distinct from the comm port selector's 100.
        /// </summary>
        public const int TcpPortPropertyId = 101;

        [PropertyId(TcpPortPropertyId)]
        [Description("Specifies the TCP Port that the RTU will listen on (1024 .. 65535).")]
        [DisplayName("TCP Port")]
        [PropertyFeel("maskededit")]
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange),
                            new object[] { 1, 65535 })]
        [SortedCategory("\tConfiguration", 1)]
        [Category("\tConfiguration")]
        public int TcpPort
        {
            get
            {
                return Data.TcpPort;
            }
            set
            {
                Data.TcpPort = value;
            }
        }

        /// <summary>
        /// The chosen port is stored in m_commPort only and is not written to the model.
        /// </summary>
        [SortedProperty(3)]
        [PropertyId(SlaveServerSelectorComPortId)]
        [Description("Specify the communication port on the RTU that the task will use.")]
        [Category("\tConfiguration")]
        [DisplayName("Communication Port")]
        [PropertyFeel("list")]
        [SortedCategory("\tConfiguration", 1)]
        public string DummyCommPortSelector
        {
            get
            {
                return m_commPort;
            }
            set
            {
                m_commPort = value;
            }
        }

        #endregion
    }
}
