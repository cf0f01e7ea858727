/*
 * An empty view-model class with only a parameterless constructor and no state or behaviour.
 */
using VisualHint.SmartPropertyGrid;
using System.Windows.Forms;

using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class BaseStation
    {
        public BaseStation()
        {
        }
    }
}
