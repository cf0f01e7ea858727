/*
 * States of the bulk transfer machine: sent, confirmed and timed-out steps for start, next and
 * stop in each direction, followed by the terminal states. It matches CommandState.MachineState
 * except for the added ReadDone, which shifts every later value up by one.
 */
using Workbench.Q04plus.Comms.Commands.BulkTransfers;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    #region Data
    public enum ESMState
    {
        None,
        ReadStartSent,
        ReadStartConfirmed,
        ReadStartTimedOut,

        ReadSent,
        ReadTimedOut,
        ReadConfirmed,

        ReadStopSent,
        ReadStopTimedOut,
        ReadStopConfirmed,
        ReadDone,

        WriteStartSent,
        WriteStartConfirmed,
        WriteStartTimedOut,

        WriteSent,
        WriteTimedOut,
        WriteConfirmed,

        WriteStopSent,
        WriteStopTimedOut,
        WriteStopConfirmed,

        Done,
        Error,

        ErrorEnd,

        OtherErrors,
    };
    #endregion
}
