/*
 * Tracks one bulk write of a named resource whose data goes to the base class: a state stepped
 * from Idle through start, write and stop phases, each sent then confirmed, set through State.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    public class WriteState : State
    {
        public enum EState
        {
            None,
            Idle,
            WriteStart,
            WriteStartSent,
            WriteStartConfirmed,
            Write,
            WriteSent,
            WriteConfirmed,
            WriteStop,
            WriteStopSent,
            WriteStopConfirmed,
            
        }
        /// <summary>
        /// The constructor leaves this at 0 until it is assigned, and as a ushort it cannot exceed
        /// 65535.
        /// </summary>
        public ushort ChunkSize;
        private EState m_state;
     
        public WriteState(string resourceName, byte[] data) : base(resourceName, data)
    {
        m_state = EState.Idle; 
    }

    public EState State
    {
        get { return m_state; }
        set { m_state = value; }
    }

    }
}
