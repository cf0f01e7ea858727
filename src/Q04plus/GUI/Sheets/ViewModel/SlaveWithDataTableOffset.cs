/*
 * Shows four data-table offsets, for digital and analogue inputs and outputs, as editable
 * property-grid entries under the Data Offset category. Each property reads and writes the
 * matching field of Data.DataTableOffset, so edits go straight into the model. Each also has a
 * public id constant (1001 to 1004) so its grid entry can be looked up by id. All four validators
 * are given the range 0 to 65535.
 */
namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    using System.ComponentModel;
    using VisualHint.SmartPropertyGrid;

    /// <summary>
    /// Base class for slaves that can be configured to map their data table
    /// to any location in the master's data table.
    /// </summary>
    public class SlaveWithDataTableOffset : Slave
    {
        public SlaveWithDataTableOffset()
            : base()
        {
        }

        public const int IdIODI = 1001;

        /// <summary>
        /// The digital offsets pass 8 as a third validator argument, where the analogue ones pass
        /// 1.
        /// </summary>
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange),
                            new object[] { 0, 65535, 8 })]
        [PropertyFeel("edit")]
        [SortedProperty(5)]
        [PropertyId(IdIODI)]
        [Category("Data Offset")]
        [Description("Specifies the offset for digital inputs.")]
        [DisplayName("Digital Inputs")]
        public int DigitalInputs
        {
            get
            {
                // Data here binds at compile time to the base class's Data, not to a hiding Data
                // declared in a derived class such as ModbusSlave.
                return Data.DataTableOffset.DI;
            }
            set
            {
                Data.DataTableOffset.DI = value;
            }
        }

        public const int IdIODO = 1002;

        [Category("Data Offset")]
        [Description("Specifies the offset for digital outputs.")]
        [DisplayName("Digital Outputs")]
        [PropertyId(IdIODO)]
        [PropertyFeel("edit")]
        [SortedProperty(6)]
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange),
                            new object[] { 0, 65535, 8 })]
        public int DigitalOutputs
        {
            get
            {
                return Data.DataTableOffset.DO;
            }
            set
            {
                Data.DataTableOffset.DO = value;
            }
        }

        public const int IdIOAI = 1003;

        [SortedProperty(7)]
        [Category("Data Offset")]
        [Description("Specifies the offset for analogue inputs.")]
        [DisplayName("Analogue Inputs")]
        [PropertyFeel("edit")]
        [PropertyId(IdIOAI)]
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange),
                            new object[] { 0, 65535, 1 })]
        public int AnalogueInputs
        {
            get
            {
                return Data.DataTableOffset.AI;
            }
            set
            {
                Data.DataTableOffset.AI = value;
            }
        }

        public const int IdIOAO = 1004;

        [DisplayName("Analogue Outputs")]
        [PropertyId(IdIOAO)]
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange),
                            new object[] { 0, 65535, 1 })]
        [Description("Specifies the offset for analogue outputs.")]
        [Category("Data Offset")]
        [PropertyFeel("edit")]
        [SortedProperty(8)]
        public int AnalogueOutputs
        {
            get
            {
                return Data.DataTableOffset.AO;
            }
            set
            {
                Data.DataTableOffset.AO = value;
            }
        }
    }
}
