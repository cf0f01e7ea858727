/*
 * RtuIO command handler: it hands the packet handler to its base and overrides only GetName, which
 * returns a fixed identifying string.
 */
using ProtocolStack = Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO
{
    public class CommandHandler : Workbench.Q04plus.Comms.WorkbenchProtocol.CommandHandler
    {
        public CommandHandler(ProtocolStack.Q04PlusPacketHandler protocolStack) : base(protocolStack)
        {

        }

        public override string GetName()
        {
            return "RtuIO.CommandHandler";
        }

    }
}
