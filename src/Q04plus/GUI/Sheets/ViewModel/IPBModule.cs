using System.ComponentModel;
using VisualHint.SmartPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    /// <summary>
    /// Exposes the held model typed as Model.IPBModule for the grid.
    /// </summary>
    public class IPBModule : CommsIOModule
    {
        public const string CIPBTypeLabel = "Expansion Module Type";

        #region Model

        [Browsable(false)]
        public Model.IPBModule Data
        {
            // Null when the model is of another type.
            get { return m_model as Model.IPBModule; }
            set { m_model = value; }
        }

        #endregion
    }

   
}
