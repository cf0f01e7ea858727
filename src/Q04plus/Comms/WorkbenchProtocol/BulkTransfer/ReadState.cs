/*
 * Tracks one bulk read of a named resource: a state stepped from Idle through start, read and stop
 * phases, each sent then confirmed, set from outside through the plain State property, plus a
 * total size.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    public class ReadState : State
    {
        public enum EState
        {
            None,
            Idle,
            ReadStart,
            ReadStartSent,
            ReadStartConfirmed,
            Read,
            ReadSent,
            ReadConfirmed,
            ReadStop,
            ReadStopSent,
            ReadStopConfirmed,
        }

        
        public uint TotalSize;
        private EState m_state;
        

        public ReadState(string resourceName) : base(resourceName)
        {
            m_state = EState.Idle;
        }

        public void InitBuffer(uint size)
        {
            // Replaces the inherited buffer with a new zero-filled array, so any earlier contents
            // are lost.
            m_buffer = new byte[size];
        }

        public EState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

    }
}
