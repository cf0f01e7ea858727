using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.GUI.Sheets
{
    /// <summary>
    /// Shared base for server task sheets. It adds nothing to Base yet.
    /// </summary>
    public abstract class Server : Base
    {
        public Server(Q04plus owner, Schema schema) : base(owner, schema)
        {
        }
    }
}
