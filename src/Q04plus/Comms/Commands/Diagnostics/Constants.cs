/*
 * Command code 101 for diagnostics requests; the class has no other members.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.Commands.Diagnostics
{
    internal class Constants
    {
        public const byte Command = 101;    // (XDATA_ADDR_DIAG = 0x6500 & 0xFF00) | 101
    }
}
