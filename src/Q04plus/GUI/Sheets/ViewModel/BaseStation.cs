using VisualHint.SmartPropertyGrid;
using System.Windows.Forms;

using Workbench.Framework;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Program;
using Workbench.Q04plus.Model.Reports;
using Workbench.Q04plus.GUI.Sheets.Renderer;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    /// <summary>
    /// Holds no state or behaviour of its own; its constructor does nothing.
    /// </summary>
    public class BaseStation
    {
        public BaseStation()
        {
        }
    }
}
