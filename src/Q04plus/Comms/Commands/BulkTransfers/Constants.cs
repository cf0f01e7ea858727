/*
 * Defines the numeric vocabulary for bulk file transfers to the unit: result codes, the operation
 * kind, expected reply payload sizes, sub-command ids and byte offsets of reply fields. It also
 * defines CommandState, a mutable record of one transfer. CommandState carries the resource name
 * and buffer needed to resend a command, the transfer counters, and a private machine state paired
 * with a result. Every transition writes both the state and the result, so the result always
 * describes the latest state change.
 */
using System;
using System.Linq;

using Workbench.Q04plus.Comms.WorkbenchProtocol;
using Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer;

namespace Workbench.Q04plus.Comms.Commands.BulkTransfers
{
    /// <summary>
    /// Values after None are implicit and consecutive: Ok is 0, ErrorCmdNotSupported is 1, and so
    /// on. Inserting or reordering a member renumbers every member below it, which matters wherever
    /// these values are converted to or from integers.
    /// </summary>
    public enum Error
    {
        // Success codes
        None = -1,
        Ok,

        // Transport errors
        ErrorCmdNotSupported,

        // Command errors
        ErrorFileDoesntExist,
        ErrorFileAccess,

        // Communication problems
        CouldNotSend,

        // Transaction errors
        NoResponse,

        // Protocol errors
        ValidationErrorFirst,

        ValidationErrorResourceNameTooLong,
        ValidationErrorUnexpectedSubCmd,
        ValidationErrorNoPayloadHeader,

        ValidationErrorMismatchingSubCommand,
        ValidationErrorMismatchingResourceId,
        ValidationErrorMismatchingSegment,

        ValidationErrorSegmentCountOverflow,

        ValidationErrorChunkTooLarge,

        ValidationErrorBufferOverflow,
        ValidationErrorSegmentSizeTooLarge,

        ValidationErrorReadStartReplyPayloadTooShort,
        ValidationErrorReadNextReplyPayloadTooShort,
        ValidationErrorReadStopReplyPayloadTooShort,

        ValidationErrorWriteStartReplyPayloadTooShort,
        ValidationErrorWriteNextReplyPayloadTooShort,
        ValidationErrorWriteStopReplyPayloadTooShort,

        // Implementation errors
        ImplementationErrorCannotAllocateBuffer,

        RequestStillPending,
    }

    public enum BTOperation
    {
        None,
        Read,
        Write
    }

    /// <summary>
    /// Expected reply payload lengths in bytes for each sub-command and outcome, mostly built from
    /// sizeof so that each total is visible. ReadNextOk is 8, the fixed part that
    /// ReadNext.OnResponse checks before it adds the data length.
    /// </summary>
    enum PayloadSize
    {
        Header = 2,
        ReadStartOk = 12,
        ReadStartErr = sizeof(byte) + sizeof(byte),  //  CmdId + SubCmdId = 2

        ReadNextOk = sizeof(byte) + sizeof(byte) + sizeof(ushort) + sizeof(ushort) + sizeof(ushort), // SubCmdId + Result + ResourceId + Segment + DataLength = 8
        ReadNextErr = 4,

        ReadStopOk = sizeof(byte) + sizeof(byte) + sizeof(ushort), //  CmdId + SubCmdId + ResourceId = 4
        ReadStopErr = sizeof(byte) + sizeof(byte) + sizeof(ushort),  // CmdId + SubCmdId + ResourceId = 4

        WriteStartOk = 6,
        WriteStartErr = sizeof(byte) + sizeof(byte),  // CmdId + SubCmdId

        WriteNextOk =  sizeof(byte) + sizeof(byte) + sizeof(ushort) + sizeof(ushort), //  CmdId + SubCmdId + ResourceId + Segment = 6
        WriteNextErr = 6,

        WriteStopOk = sizeof(byte) + sizeof(byte) + sizeof(ushort), // CmdId + SubCmdId + ResourceId = 4
        WriteStopErr = sizeof(byte) + sizeof(byte),  // CmdId + SubCmdId = 2
    }

    enum SubCommand {
        None = 0,
        ReadStart = 1,
        ReadNext  = 2,
        ReadStop  = 3,
        WriteStart = 4,
        WriteNext = 5,
        WriteStop = 6,
    }

    enum FieldSize
    {
        FileSize  = sizeof(uint),
        ResourceId = sizeof(ushort),
    }

    /// <summary>
    /// Byte offsets of the fields in a reply frame. ResourceId and SubCmdPaylodPos share the value
    /// 5, so converting 5 back to a member name cannot tell them apart. Each later field follows
    /// the previous two-byte word: 5, then 7, then 9, with data at 11.
    /// </summary>
    enum FramingPos
    {
        SubCmd          = 3,

        Result          = 4,
        
        SubCmdPaylodPos = 5,

        ResourceId      = 5, // Cmd + Marker + SubCmd + ResourceId
        Segment         = 7, //                               Segment
        DataLength      = 9, //                               Data length

        Data            = 11 // <=!NOTE - same for both Read and Write segment
    }

    /// <summary>
    /// The write-side offsets live in a separate enum, so their Data of 10 does not clash with
    /// FramingPos.Data of 11.
    /// </summary>
    enum WriteFramingPos
    {
        SegmentSize     = 7, //                                       ... + Segment Size

        Data            = 10 // Overrides value above
    }

    internal class Constants
    {
        public const byte Command           = 96;   // (XDATA_ADDR_BULK_TS = 0x6000 & 0xff00) | 96

        public const int MaxResourceNameLength = 32;
        /// <summary>
        /// Largest segment size, 0xf4 or 244 bytes.
        /// </summary>
        public const UInt16 MaxSegmentSize = 0xf4;        
    }

    internal class CommandState
    {
        // Command data...required to retry commands
        public string ResourceName;
        public byte[] Buffer;

        // Operation
        public BTOperation Operation;
        public int Retries = 0;

        // State Machine
        private MachineState MState;

        // Used only to hold the command received from the unit
        public SubCommand SubCmd;

        public ushort ResourceId;

        public uint TotalSize;
        public UInt16 SegmentSize;
        public UInt16 segment;
        public UInt16 TotalSegments;
        public UInt16 Sent;

        // Used to calculate the progress of the transfer.
        public int BytesSoFar;

        public int Attempts = 0;
        
        public CommandState(string resourceName, BTOperation operation)
        {
            ResourceName = resourceName;

            MState = MachineState.None;

            Operation = operation;
        }

        public MachineState GetState()
        {
            return MState;
        }

        /// <summary>
        /// Moves to the state and also resets the stored result to Error.None, so a result set by
        /// an earlier terminate or done call is lost.
        /// </summary>
        public void StateMachineTransitionTo(MachineState state)
        {
            StateMachineTransitionTo(state, Error.None);
        }

        public void StateMachineTransitionTo(MachineState state, Error errCode)
        {
            MState = state;

            Result = errCode;
        }

        /// <summary>
        /// Ends the machine in ErrorEnd; GetResult then returns errCode.
        /// </summary>
        public void StateMachineTerminate(Error errCode)
        {
            StateMachineTransitionTo(MachineState.ErrorEnd, errCode);
        }

        /// <summary>
        /// Ends the machine in Done with Error.Ok, the shortcut for recording success.
        /// </summary>
        public void StateMachineDone()
        {
            StateMachineTransitionTo(MachineState.Done, Error.Ok);
        }

        /// <summary>
        /// Has the same members as ESMState, except that ESMState adds ReadDone after
        /// ReadStopConfirmed. From Done onward the numbers therefore differ by one between the two
        /// enums, and casting between them by value maps to the wrong states.
        /// </summary>
        public enum MachineState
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

        // Result of the execution of the command
        private Error Result = Error.None; // Error message
        public Error GetResult()
        {
            return Result;
        }
    }
}
