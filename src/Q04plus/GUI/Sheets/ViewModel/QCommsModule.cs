/*
 * Exposes a Model.QCommsModule to the property grid, adding polling and timing settings and the
 * four notional point counts on top of the inherited comms module properties. Every masking
 * property reads and writes straight through Data to the model, so the grid edits the model in
 * place with no copy to commit. Timing values are shown in whole seconds and stored in
 * milliseconds. Attribute ids and sort numbers fix where each row appears in the grid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Workbench.Q04plus.Model;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class QCommsModule : CommsIOModule
    {
        #region Construction
        public QCommsModule() { }
        #endregion

        #region external properties
        /// <summary>
        /// Hidden from the grid because it is the backing model and not a setting to edit.
        /// </summary>
        [Browsable(false)]
        public Workbench.Q04plus.Model.QCommsModule Data
        {
            set { m_model = value; }

            // Yields null when m_model is not a Model.QCommsModule, so a model of that type must
            // be assigned before the grid reads any property below, since every getter
            // dereferences Data.
            get { return m_model as Model.QCommsModule; }
        }
        #endregion
        #region Masking properties
        [DisplayName("Poll Enabled")]
        [Category("Timing Settings")]
        [SortedCategoryAttribute("Timing Settings", 2)]
        [SortedProperty(53)]
        [Description("Enables polling the remote RTU.")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool PollEnabled
        {
            get { return Data.PollEnabled; }
            set { Data.PollEnabled = value; }
        }

        /// <summary>
        /// Supplies the "s" unit text that the unit look shows beside Poll Interval.
        /// </summary>
        [ValueAddedToProperty("unit", "PollInterval")]
        public string PollIntervalUnit { get { return @"s"; } }

        [DisplayName("Poll Interval")]
        [Category("Timing Settings")]
        [SortedCategoryAttribute("Timing Settings", 2)]
        [SortedProperty(54)]
        [Description("Configures the polling rate for this slave.")]
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 86400)]
        [PropertyFeel("editunit")]
        [PropertyLook(typeof(PropertyUnitLook))]
        public int PollInterval
        {
            // Shown in seconds: 2500 ms reads as 2, because integer division drops the remainder.
            get { return Data.PollInterval / 1000; }
            // Entering 30 stores 30000. The validator caps input at 86400, so the stored value
            // peaks at 86,400,000 and stays within Int32.
            set { Data.PollInterval = value * 1000; }
        }

        [DisplayName("Maximum Attempts")]
        [Category("Timing Settings")]
        [SortedCategoryAttribute("Timing Settings", 2)]
        [SortedProperty(55)]
        [PropertyFeel("maskededit")]
        [Description("Configures the number of attempts when communicating with the remote RTU.")]
        public int MaxAttempts
        {
            get { return Data.MaxAttempts; }
            set { Data.MaxAttempts = value; }
        }

        /// <summary>
        /// Supplies the "s" unit text shown beside Ack Timeout.
        /// </summary>
        [ValueAddedToProperty("unit", "AckTimeout")]
        public string AckTimeoutUnit { get { return @"s"; } }

        [DisplayName("Ack Timeout")]
        [Category("Timing Settings")]
        [SortedCategoryAttribute("Timing Settings", 2)]
        [SortedProperty(56)]
        [Description("Configures the timeout for the acknowledge.")]
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 10)]
        [PropertyFeel("editunit")]
        [PropertyLook(typeof(PropertyUnitLook))]
        public int AckTimeout
        {
            // The same milliseconds-to-seconds scaling as PollInterval. The validator allows 1 to
            // 10 seconds, which the setter stores as 1000 to 10000 ms.
            get { return Data.AckTimeout / 1000; }
            set { Data.AckTimeout = value * 1000; }
        }

        #endregion

        #region Notionals Properties

        // be sure to increment the remaining pids when adding new items to the masked list 

        // Notionals ids must be static, or the order they appear in the PropertyGrid will be affected
        // be sure to use a constant PID if reordering the properties using the SortedProperty attribute  
        public const Int32 POrd_Notionals = 2000;
        /// <summary>
        /// Each PID is used both as the PropertyId and as the SortedProperty value, so the notional
        /// rows keep their order however the other properties are rearranged.
        /// </summary>
        public const Int32 PID_Notionals = 2000;
        public const Int32 PID_NDI = 2001;
        public const Int32 PID_NDO = 2002;
        public const Int32 PID_NAI = 2003;
        public const Int32 PID_NAO = 2004;          

        /// <summary>
        /// Shared by the Category and SortedCategory attributes so all four rows fall in one
        /// category, ordered by POrd_Notionals.
        /// </summary>
        private const String CNotionalsLabel = "Notional Point Count";

        [SortedCategoryAttribute(CNotionalsLabel, POrd_Notionals)]
        [PropertyId(PID_NDI)]
        [Category(CNotionalsLabel)]
        [DisplayName("Digital Inputs")]
        [Description("Specifies the number of notional digital inputs.")]
        [PropertyFeel("edit")]
        [SortedProperty(PID_NDI)]
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 65535, 8)]
        public Int32 PCDigitalInputs
        {
            // Reads and writes the DI field of the model's NotionalPointCount object directly,
            // with no check beyond the grid's 0 to 65535 range.
            get { return Data.NotionalPointCount.DI; }
            set { Data.NotionalPointCount.DI = value; }
        }

        [SortedCategoryAttribute(CNotionalsLabel, POrd_Notionals)]
        [PropertyId(PID_NDO)]
        [Category(CNotionalsLabel)]
        [DisplayName("Digital Outputs")]
        [Description("Specifies the number of notional digital outputs.")]
        [PropertyFeel("edit")]
        [SortedProperty(PID_NDO)]
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 65535, 8)]
        public Int32 PCDigitalOutputs
        {
            // Same pattern as the other notional counts, going through to NotionalPointCount.DO.
            get { return Data.NotionalPointCount.DO; }
            set { Data.NotionalPointCount.DO = value; }
        }

        [SortedCategoryAttribute(CNotionalsLabel, POrd_Notionals)]
        [PropertyId(PID_NAI)]
        [Category(CNotionalsLabel)]
        [DisplayName("Analogue Inputs")]
        [Description("Specifies the number of notional analogue inputs.")]
        [PropertyFeel("edit")]
        [SortedProperty(PID_NAI)]
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 65535, 1)]
        public Int32 PCAnalogueInputs
        {
            // The analogue counts use the same 0 to 65535 range as the digital counts but a
            // different last validator argument.
            get { return Data.NotionalPointCount.AI; }
            set { Data.NotionalPointCount.AI = value; }
        }

        [SortedCategoryAttribute(CNotionalsLabel, POrd_Notionals)]
        [PropertyId(PID_NAO)]
        [Category(CNotionalsLabel)]
        [DisplayName("Analogue Outputs")]
        [Description("Specifies the number of notional analogue outputs.")]
        [PropertyFeel("edit")]
        [SortedProperty(PID_NAO)]
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 65535, 1)]
        public Int32 PCAnalogueOutputs
        {
            // Goes through to NotionalPointCount.AO. The model object must exist before the grid
            // reads this row.
            get { return Data.NotionalPointCount.AO; }
            set { Data.NotionalPointCount.AO = value; }
        }
        #endregion
    }
}
