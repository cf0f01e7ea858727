/*
 * Property-grid view model for an expansion module. It adds one list-edited type row to
 * CommsIOModule and forwards it to Model.IPBModule through Data. Data is null, and IPBType throws,
 * when m_model holds another model type.
 */
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class IPBModule : CommsIOModule
    {
        /// <summary>
        /// A public constant used as the row's DisplayName, so other code can refer to the same
        /// label text.
        /// </summary>
        public const string CIPBTypeLabel = "Expansion Module Type";

        #region Model

        [Browsable(false)]
        public Model.IPBModule Data
        {
            get { return m_model as Model.IPBModule; }
            set { m_model = value; }
        }

        #endregion

        /// <summary>
        /// The module type sets the point counts; the sheet fills the list from the "ipb modules"
        /// options.
        /// </summary>
        [SortedProperty(TypePropertyId)]
        [PropertyFeel("list")]
        [Category("\tConfiguration")]
        [DisplayName(CIPBTypeLabel)]
        [SortedCategory("\tConfiguration", 1)]
        [Description("Specifies the type of the expansion module, which sets its point counts.")]
        public string IPBType
        {
            get { return Data.IPBType; }
            set { Data.IPBType = value; }
        }
    }

   
}
