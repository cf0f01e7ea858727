/*
 * Presents a Model.QCommsMaster to the property grid, mapping each shown property onto a field of
 * the model or of its NotionalPointCount. Attributes give each property its category, its order
 * within that category, its editor kind and its help text, and tie the four point counts to fixed
 * ids. Getters and setters pass values straight through, except Equipment, which shows an empty
 * model value as "none". Every property reads through Data, so the model must be assigned before
 * the grid binds the object.
 */
using System.ComponentModel;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class QCommsMaster : Master
    {
        /// <summary>
        /// These ids are attached to the notional point properties through PropertyId; IdIODI has
        /// the same value as in PointCount.
        /// </summary>
        public const int IdIODI = 1001;
        public const int IdIODO = 1002;
        public const int IdIOAI = 1003;
        public const int IdIOAO = 1004;

        /// <summary>
        /// Used in both Category and SortedCategory of the four notional point properties, so the
        /// group name and its sort entry stay identical.
        /// </summary>
        const string CMasterNotionalsLabel = "Notional Point Count";
        /// <summary>
        /// Category order passed with the notional group; Configuration uses 1 and Timing Settings
        /// uses 2.
        /// </summary>
        const int CMasterNotionalsCategoryOrder = 2000;

        public QCommsMaster() : base()
        {
        }

        [Browsable(false)]
        public Workbench.Q04plus.Model.QCommsMaster Data
        {
            // Null when m_model is not a Model.QCommsMaster.
            get { return this.m_model as Workbench.Q04plus.Model.QCommsMaster; }
            set { this.m_model = value; }
        }


        /// <summary>
        /// The Category and SortedCategory names both begin with a tab character and are written
        /// the same way.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedProperty(50 + 1)]
		[Category("\tConfiguration")]
        [DisplayName("Equipment")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("list")]
        [VisualHint.SmartPropertyGrid.SortedCategory("\tConfiguration", 1)]
        [Description("Specifies the equipment options for the port including radios, modems or set to transparent for a serial wireline connection.")]
        public string Equipment
        {
            // Trace: a model value of "" shows as "none", and choosing "none" stores "". Any other
            // text passes through unchanged in both directions.
            get { return (this.Data.Equipment == "" ? "none" : this.Data.Equipment); }
            set { this.Data.Equipment = (value == "none" ? "" : value); }
        }


        /// <summary>
        /// Order within Timing Settings comes from SortedProperty: 51 and 52 for the byte counts,
        /// then 56 and 57 for the two checkboxes.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedProperty(50 + 1)]
        [Category("Timing Settings")]
        [DisplayName("Lead-In Bytes")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("maskededit")]
        [VisualHint.SmartPropertyGrid.SortedCategory("Timing Settings", 2)]
        [Description("Configures the number of leading bytes.")]
        public int HeadBytes
        {
            get { return this.Data.HeadBytes; }
            set { this.Data.HeadBytes = value; }
        }

        [VisualHint.SmartPropertyGrid.SortedProperty(50 + 2)]
        [Category("Timing Settings")]
        [DisplayName("Lead-Out Bytes")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("maskededit")]
        [VisualHint.SmartPropertyGrid.SortedCategory("Timing Settings", 2)]
        [Description("Configures the number of trailing bytes.")]
        public int TailBytes
        {
            get { return this.Data.TailBytes; }
            set { this.Data.TailBytes = value; }
        }


        /// <summary>
        /// Shown as a checkbox through the PropertyFeel and PropertyLook pair; the value goes
        /// straight to the model.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedProperty(50 + 6)]
        [Category("Timing Settings")]
        [DisplayName("RTU ACKs COS")]
        [Description("For store and forward operations enable if it is required that the master RTU acknowledges the change of state from the slave instead of Datran.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("checkbox"), VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyCheckboxLook))]
        [VisualHint.SmartPropertyGrid.SortedCategory("Timing Settings", 2)]
        public bool RTUAckCOS
        {
            get { return this.Data.RTUAckCOS; }
            set { this.Data.RTUAckCOS = value; }
        }


        [VisualHint.SmartPropertyGrid.SortedProperty(50 + 7)]
        [Category("Timing Settings")]
        [DisplayName("RTU Controls Outputs")]
        [Description("Allow the master RTU to control the slaves outputs instead of Datran.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("checkbox"), VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyCheckboxLook))]
        [VisualHint.SmartPropertyGrid.SortedCategory("Timing Settings", 2)]
        public bool RTUControlsOutput
        {
            get { return this.Data.RTUControlsOutput; }
            set { this.Data.RTUControlsOutput = value; }
        }

        #region Notional Points

        /// <summary>
        /// The validator receives 0, 65535 and 8 for the digital counts, and 0, 0xffff (also 65535)
        /// and 1 for the analogue counts.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedProperty(4 + 1)]
        [Category(CMasterNotionalsLabel)]
        [DisplayName("Digital Inputs")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("edit")]
        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 0, 65535, 8 })]
        [VisualHint.SmartPropertyGrid.PropertyId(IdIODI)]
        [VisualHint.SmartPropertyGrid.SortedCategory(CMasterNotionalsLabel, CMasterNotionalsCategoryOrder)]
        [Description("Specifies the offset for digital inputs.")]
        public int DigitalInputs
        {
            // Reads through Data.NotionalPointCount, so the model and its NotionalPointCount must
            // both be non-null.
            get { return this.Data.NotionalPointCount.DI; }
            set { this.Data.NotionalPointCount.DI = value; }
        }

        [VisualHint.SmartPropertyGrid.SortedProperty(4 + 2)]
        [VisualHint.SmartPropertyGrid.PropertyFeel("edit")]
        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 0, 65535, 8 })]
        [VisualHint.SmartPropertyGrid.SortedCategory(CMasterNotionalsLabel, CMasterNotionalsCategoryOrder)]
        [Category(CMasterNotionalsLabel)]
        [DisplayName("Digital Outputs")]
        [VisualHint.SmartPropertyGrid.PropertyId(IdIODO)]
        [Description("Specifies the offset for digital outputs.")]
        public int DigitalOutputs
        {
            get { return this.Data.NotionalPointCount.DO; }
            // Each notional point property writes one field of the same NotionalPointCount: DI,
            // DO, AI or AO.
            set { this.Data.NotionalPointCount.DO = value; }
        }

        [VisualHint.SmartPropertyGrid.SortedProperty(4 + 3)]
        [VisualHint.SmartPropertyGrid.PropertyFeel("edit")]
        [VisualHint.SmartPropertyGrid.PropertyId(IdIOAI)]
        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 0, 0xffff, 1 })]
        [VisualHint.SmartPropertyGrid.SortedCategory(CMasterNotionalsLabel, CMasterNotionalsCategoryOrder)]
        [Category(CMasterNotionalsLabel)]
        [DisplayName("Analogue Inputs")]
        [Description("Specifies the offset for analogue inputs.")]
        public int AnalogueInputs
        {
            get { return this.Data.NotionalPointCount.AI; }
            set { this.Data.NotionalPointCount.AI = value; }
        }

        [VisualHint.SmartPropertyGrid.SortedProperty(4 + 4)]
        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 0, 0xffff, 1 })]
        [VisualHint.SmartPropertyGrid.PropertyFeel("edit")]
        [VisualHint.SmartPropertyGrid.PropertyId(IdIOAO)]
        [VisualHint.SmartPropertyGrid.SortedCategory(CMasterNotionalsLabel, CMasterNotionalsCategoryOrder)]
        [Category(CMasterNotionalsLabel)]
        [DisplayName("Analogue Outputs")]
        [Description("Specifies the offset for analogue outputs.")]
        public int AnalogueOutputs
        {
            get { return this.Data.NotionalPointCount.AO; }
            set { this.Data.NotionalPointCount.AO = value; }
        }

        #endregion
    }
}
