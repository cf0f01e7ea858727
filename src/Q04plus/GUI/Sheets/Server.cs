using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.GUI.Sheets
{
    /// <summary>
    /// Shared base for server task sheets. A server listens on Ethernet, so the communication
    /// port and its serial settings are hidden once the view model is bound.
    /// </summary>
    public abstract class Server : Base
    {
        public Server(Q04plus owner, Schema schema) : base(owner, schema)
        {
        }

        public override void SheetSelected(object data)
        {
            HideCommPortSettings();
            base.SheetSelected(data);
        }
    }
}
