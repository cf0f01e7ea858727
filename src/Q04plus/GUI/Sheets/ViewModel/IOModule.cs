/*
 * View-model wrappers that show IO module model objects in a property grid. Attributes set each
 * row's category, order, id, editor and validation. Every property reads and writes straight
 * through a Data property, which casts the shared m_model field to the matching model type. The
 * chain IOModule, CommsIOModule, ModbusModule adds a name and four point counts, then a protocol
 * address, then four read-only point-count summary strings.
 */
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;
using System.ComponentModel;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    /// <summary>
    /// Grid view of a basic IO module: a name in Configuration and four editable point counts in
    /// the Telemetry Point Count category.
    /// </summary>
    public class IOModule: ViewModel
    {

        /// <summary>
        /// Sort key for the point-count category. Configuration uses 1, so this category is placed
        /// after it.
        /// </summary>
        public const int IdCategoryIO = 1000;
        public const int POrd_Points = 1000;
        /// <summary>
        /// Ids 1001 to 1004 tag the DI, DO, AI and AO count rows so grid code can find them by id.
        /// </summary>
        public const int IdIODI = 1001;
        public const int IdIODO = 1002;
        public const int IdIOAI = 1003;
        public const int IdIOAO = 1004;

        /// <summary>
        /// Used by both Category and SortedCategory on the four count rows. The two strings must
        /// match exactly for the rows to share one sorted category.
        /// </summary>
        public const string PointCountCategoryName = "Telemetry Point Count";

        public IOModule() { }
        /// <summary>
        /// m_model must hold a Model.IOModule. Otherwise the cast yields null, and every property
        /// getter or setter below throws NullReferenceException.
        /// </summary>
        [Browsable(false)]
        public Model.IOModule Data { get { return m_model as Model.IOModule; } set { m_model = value; } }

        /// <summary>
        /// The leading tab is part of the category name. Every attribute that refers to this
        /// category must include it.
        /// </summary>
        [SortedCategory("\tConfiguration", 1)]
        [Category("\tConfiguration")]
        [Description("A name for the module (friendly name, mnemonic etc.).")]
        [DisplayName("Name")]
        [PropertyFeel("edit")]
        [SortedProperty(1)]
        public string Name { get { return Data.Name; } set { Data.Name = value; } }

        [PropertyFeel("edit")]
        [PropertyId(IdIODI)]
        [Category(PointCountCategoryName)]
        [Description("Specifies the number of digital inputs.")]
        [DisplayName("Digital Inputs")]
        [SortedCategory(PointCountCategoryName,IdCategoryIO)]
        [SortedProperty(5)]
        public int DigitalInputs
        {
            get
            {
                return Data.DI;
            }
            set
            {
                Data.DI = value;
            }
        }

        [PropertyFeel("edit")]
        [SortedProperty(6)]
        [PropertyId(IdIODO)]
        [Category(PointCountCategoryName)]
        [Description("Specifies the number of digital outputs.")]
        [DisplayName("Digital Outputs")]
        [SortedCategory(PointCountCategoryName, IdCategoryIO)]
        public int DigitalOutputs
        {
            get
            {
                return Data.DO;
            }
            set
            {
                Data.DO = value;
            }
        }

        [SortedProperty(7)]
        [SortedCategory(PointCountCategoryName, IdCategoryIO)]
        [PropertyId(IdIOAI)]
        [Category(PointCountCategoryName)]
        [Description("Specifies the number of analogue inputs.")]
        [DisplayName("Analogue Inputs")]
        [PropertyFeel("edit")]
        public int AnalogueInputs
        {
            get
            {
                return Data.AI;
            }
            set
            {
                Data.AI = value;
            }
        }

        [Description("Specifies the number of analogue outputs.")]
        [PropertyId(IdIOAO)]
        [Category(PointCountCategoryName)]
        [DisplayName("Analogue Outputs")]
        [SortedProperty(8)]
        [SortedCategory(PointCountCategoryName, IdCategoryIO)]
        [PropertyFeel("edit")]
        public int AnalogueOutputs
        {
            get
            {
                return Data.AO;
            }
            set
            {
                Data.AO = value;
            }
        }


    }

    /// <summary>
    /// Adds the remote RTU's protocol address to the Configuration category.
    /// </summary>
    public class CommsIOModule : IOModule
    {
        // Field names used in the grid
        public const string CPropertyNameAddress = "Address";
        /// <summary>
        /// Grid field names. "Address" matches the DisplayName of the Address row.
        /// </summary>
        public const string CPropertyNameDeviceAddress = "Device Address";
        public const string CPropertyNameUid = "Uid";

        /// <summary>
        /// Also used as the SortedProperty of Address, so it sorts after Name (1) within
        /// Configuration.
        /// </summary>
        public const int AddressPropertyId = 4;
        public const int TypePropertyId = 5;

        public CommsIOModule() { }
        /// <summary>
        /// Casts the same m_model to Model.CommsIOModule. The inherited Data still returns the
        /// object typed as the base model.
        /// </summary>
        [Browsable(false)]
        public Model.CommsIOModule Data { get { return m_model as Model.CommsIOModule; } set { m_model = value; } }

        [SortedProperty(AddressPropertyId)]
        [PropertyFeel("maskededit")]
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 239)]
        [Category("\tConfiguration")]
        [DisplayName("Address")]
        [SortedCategory("\tConfiguration", 1)]
        [Description("Specifies the remote RTU's protocol address.")]
        public int Address
        {
            get
            {
                return Data.Address;
            }
            set
            {
                Data.Address = value;
            }
        }
    }

        /// <summary>
        /// Modbus view that adds read-only text rows summarising point counts in their own
        /// category.
        /// </summary>
        public class ModbusModule: CommsIOModule
        {

        /// <summary>
        /// Each id from 101 to 104 is used both as the PropertyId and as the sort order of one
        /// summary row.
        /// </summary>
        public const int CSummaryPCDI = 101;
        public const int CSummaryPCDO = 102;
        public const int CSummaryPCAI = 103;
        public const int CSummaryPCAO = 104;

        public ModbusModule() { }
        [Browsable(false)]
        public new Model.ModbusModule Data { get { return m_model as Model.ModbusModule; } set { m_model = value; } }


        [ReadOnly(true)]
        [PropertyFeel("edit")]
        [SortedProperty(CSummaryPCDI)]
        [Category("\tRanges Point Count Summary")]
        [Description("Tthe number of digital inputs.")]
        [DisplayName("Digital Inputs")]
        [PropertyId(CSummaryPCDI)]
        public string DigitalInputsSummary { get { return m_SummaryDIs; } }
        /// <summary>
        /// Public backing strings that start as "n/a". The getter-only properties plus
        /// ReadOnly(true) stop grid edits, so these rows show whatever was last assigned to the
        /// fields.
        /// </summary>
        public string m_SummaryDIs = "n/a";


        [SortedProperty(CSummaryPCDO)]
        [Description("Shows the number of digital outputs.")]
        [PropertyId(CSummaryPCDO)]
        [DisplayName("Digital Outputs")]
        [Category("\tRanges Point Count Summary")]
        [PropertyFeel("edit")]
        [ReadOnly(true)]
        public string DigitalOutputsSummary { get { return m_SummaryDOs; } }
        public string m_SummaryDOs = "n/a";


        [Description("Shows the number of analogue inputs.")]
        [Category("\tRanges Point Count Summary")]
        [PropertyId(CSummaryPCAI)]
        [DisplayName("Analogue Inputs")]
        [PropertyFeel("edit")]
        [ReadOnly(true)]
        [SortedProperty(CSummaryPCAI)]
        public string AnalogueInputsSummary { get { return m_SummaryAIs; } }
        public string m_SummaryAIs = "n/a";

        [SortedProperty(CSummaryPCAO)]
        [Description("Shows the number of analogue outputs.")]
        [PropertyId(CSummaryPCAO)]
        [DisplayName("Analogue Outputs")]
        [PropertyFeel("edit")]
        [ReadOnly(true)]
        [Category("\tRanges Point Count Summary")]
        public string AnalogueOutputsSummary { get { return m_SummaryAOs; } }
        public string m_SummaryAOs = "n/a";

        }
}
