/*
 * Base for IO module sheets. The title comes from the owner's display name for the bound IOModule.
 * Each time the sheet is selected, range validators for the four point-count properties are taken
 * from the schema's "point count" definitions and attached before the base selection logic runs.
 */
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;

using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model;
using System.ComponentModel;
using Workbench.Q04plus.Model.Schema;
using WorkshopPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class ModuleBase : Base
    {
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
        }
        #endregion

        protected ModuleBase(Q04plus owner, Schema schema) : base (owner, schema)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns "No Title" until a model is bound. A model that is not an IOModule reaches the
        /// owner as null through the `as` cast.
        /// </summary>
        protected override string GetSheetTitle()
        {
            if(ef == null || ef.Model == null)
            {
                return "No Title";
            }

            return ee.GetIOModuleDisplayName(ef.Model as Model.IOModule);
        }

        private Model.IOModule GetData()
        {
            Model.IOModule ret = ef.Model as Model.IOModule;

            return ret;
        }

        /// <summary>
        /// Validators are attached before the base refreshes the title and help. The grid must
        /// already be bound, so subclasses set SelectedObject before calling this.
        /// </summary>
        public override void SheetSelected(object data)
        {
            SetValidators();
            base.SheetSelected(data);
        }

        /// <summary>
        /// Does nothing when the id is absent from the grid. Otherwise the row's value is limited
        /// to min..max and to steps of `multiple`.
        /// </summary>
        protected virtual void AddPointCountValidator(int propId, string ioType, int min, int max, int multiple)
        {
            PropertyEnumerator pe = pgSettings.FindProperty(propId);
            if(pe != pe.RightBound)
            {
                pe.Property.Value.Validator = new PropertyValidatorRange(min,max,multiple);
            }

        }

        /// <summary>
        /// Grid ids 1001 to 1004 take the digital input, digital output, analogue input and
        /// analogue output limits. Each bound passes through double before the int cast, so
        /// fractional schema values are truncated.
        /// </summary>
        protected virtual void SetValidators()
        {
            RangeOption ro;
            ro = m_schema.GetDiscreteRangeDefinition(new string[2] { "point count", "digital inputs" });
            AddPointCountValidator(1001, "DI", (int)(double)ro.Min, (int)(double)ro.Max, (int)(double)ro.MultipleOf);

            ro = m_schema.GetDiscreteRangeDefinition(new string[2] { "point count", "digital outputs" });
            AddPointCountValidator(1002, "DO", (int)(double)ro.Min, (int)(double)ro.Max, (int)(double)ro.MultipleOf);

            ro = m_schema.GetDiscreteRangeDefinition(new string[2] { "point count", "analogue inputs" });
            AddPointCountValidator(1003, "AI", (int)(double)ro.Min, (int)(double)ro.Max, (int)(double)ro.MultipleOf);

            ro = m_schema.GetDiscreteRangeDefinition(new string[2] { "point count", "analogue outputs" });
            AddPointCountValidator(1004, "AO", (int)(double)ro.Min, (int)(double)ro.Max, (int)(double)ro.MultipleOf);
        }
    }
}
