/*
 * Holds the Identify command code 0x10, its result codes and the product id offset of 3 in the
 * reply. It also has a minimal state that only records whether the request has been sent.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.Commands.Identify
{
    public enum Result
    {
        None,
        Ok,
        ErrorCmdNotSupported = 2,
    }

    enum FramingPos
    {
        ProductId = 3, //  Cmd + Marker + SubCmd + ProductId
    }



    internal class Constants
    {
        public const byte Command           = 0x10; // (XDATA_ADDR_IDENTIFY & 0xFF00) | 16
    }

    internal class CommandState
    {
        // State Machine
        public MachineState MState;

        public CommandState()
        {
            MState = MachineState.None;
        }

        public enum MachineState
        {
            None,
            Sent,
        };
    }
}
