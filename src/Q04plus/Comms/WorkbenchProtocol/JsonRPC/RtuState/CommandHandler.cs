using Workbench.Q04plus;

using Workbench.Q04plus.Comms.WorkbenchProtocol;
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC.RtuState
{
    /// <summary>
    /// JSON-RPC handler for RTU state requests, differing from its base only in the name it
    /// reports.
    /// </summary>
    public class CommandHandler : Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC.CommandHandler
    {
        public CommandHandler(Q04PlusPacketHandler protocolStack) : base(protocolStack) { }

        /// <summary>
        /// Returns the name of the command handler
        /// </summary>
        /// <returns>the name of the command handler</returns>
        #region GetName
        public override string GetName()
        {
            // Name used to tell this handler apart when debugging.
            return "JsonRPC.RtuState.CommandHandler";
        }
        #endregion
    }
}
