/*
 * Holds per-command state for RTU IO requests: the data type, start and count being requested, a
 * buffer, retry and attempt counters, and a private machine state paired with a result. Every
 * transition writes both the state and the result, so GetResult describes the latest change.
 */
using System;

using Workbench.Q04plus.Comms.WorkbenchProtocol;


namespace Workbench.Q04plus.Comms.Commands.RtuIO
{
    internal class Constants
    {
    }

    internal class CommandState
    {
        // State Machine
        public enum MachineState
        {
            None,
            CommandSent,
            CommandTimedOut,
            CommandConfirmed,
            Done,
            Error,
            ErrorEnd,
            OtherErrors,
        };

        public WorkbenchProtocol.DataType Type;
        public ushort Start;
        public ushort Count;
        public byte[] Buffer;

        public int Retries = 0;

        private MachineState MState;

        public CommandState()
        {
            MState = MachineState.None;
        }

        public MachineState GetState()
        {
            return MState;
        }

        /// <summary>
        /// Also resets the result to Error.None, so when a result must be kept, Terminate or Done
        /// has to be the last call.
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

        public void StateMachineTerminate(Error errCode)
        {
            StateMachineTransitionTo(MachineState.ErrorEnd, errCode);
        }

        public void StateMachineDone()
        {
            StateMachineTransitionTo(MachineState.Done, Error.Ok);
        }


        // Result of the execution of the command
        private Error Result = Error.None; // Error message
        public Error GetResult()
        {
            return Result;
        }

        public int Attempts = 0;
    }
}
