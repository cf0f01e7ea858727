/*
 * Forwards owner and schema to Base; only subclasses can construct it.
 */
using WorkshopPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class Master : Sheets.Base
    {
        protected Master(Q04plus owner, Model.Schema.Schema schema)
            : base(owner, schema)
        {
        }
    }
}
