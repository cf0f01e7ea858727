/*
 * Constants for bulk transfer: the resource name and segment size limits, the result codes, and
 * the read and write sub-commands (start, data and stop), numbered 1 to 6.
 */
#pragma warning disable 1591 

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    public class Definitions
    {
        public const int MaxResourceNameLength = 32;
        public const ushort MaxSegmentSize = 244;

        public enum Error
        {
            Success             = 0x00,
            CmdNotSupported     = 0x01,
            FileDoesntExist     = 0x02,
            FileAccess          = 0x03,
        }

        public enum SubCommand
        {
            ReadStart  = 0x01,
            Read       = 0x02,
            ReadStop   = 0x03,
            WriteStart = 0x04,
            Write      = 0x05,
            WriteStop  = 0x06,
        }
    }
}
