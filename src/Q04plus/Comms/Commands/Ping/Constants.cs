using Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.Commands.Ping
{
    internal class Constants
    {
        /// <summary>
        /// Ping shares the command byte 16 with Identify.
        /// </summary>
        public const byte Command           = 16;   // (XDATA_ADDR_IDENTIFY = 0 & 0xFF00) | 16

        /// <summary>
        /// Zero, because an Identify with sub-command None gets an empty reply.
        /// </summary>
        public const int  AnySubCmdMinLength = 0;   // Identify with SubCmd=None gives back an
                                                    //  empty answer
    }

    internal class CommandState
    {
    }
}
