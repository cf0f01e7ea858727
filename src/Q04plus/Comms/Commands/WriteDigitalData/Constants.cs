/*
 * Command code 98 for digital writes, plus the ASCII Enq, Ack and Nak control byte values 5, 6 and
 * 21.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.Commands.WriteDigitalData
{
    internal class Constants
    {

        public const byte Command   = 98;

        public const byte Enq       = 5;
        public const byte Ack       = 6;
        public const byte Nak       = 21;
    }
}
