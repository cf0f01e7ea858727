/*
 * Exposes the digital-input count of a Model.PointCount to the property grid as one editable
 * integer in a Points category.
 */
using VisualHint.SmartPropertyGrid;
using System.ComponentModel;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class PointCount : ViewModel
    {
        public const int IdIODI = 1001;

        public PointCount() : base()
        {
        }

        [Browsable(false)]
        public Workbench.Q04plus.Model.PointCount Data
        {
            // Returns null when m_model is not a Model.PointCount, and DigitalInputs reads through
            // it, so the model must be set before the grid reads it.
            get { return this.m_model as Workbench.Q04plus.Model.PointCount; }
            set { this.m_model = value; }
        }

        [Category("Points")]
        [VisualHint.SmartPropertyGrid.SortedProperty(1 + 4)]
        [DisplayName("Digital Inputs")]
        [VisualHint.SmartPropertyGrid.PropertyId(IdIODI)]
        [Description("Specifies the number of digital inputs.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("edit")]
        public int DigitalInputs
        {
            get { return this.Data.DI; }
            set { this.Data.DI = value; }
        }
    }
}
