/*
 * Abstract base for slave sheets that adds nothing beyond Base's constructor.
 */
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Workbench.Q04plus.GUI.Sheets.ViewModel;

using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets
{
    public abstract class Slave : Base
    {
        public Slave(Q04plus owner, Schema schema) : base(owner, schema)
        {
        }
    }
}
