namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    /// <summary>
    /// What a bulk read or write shares: the resource name, its data, the resource id and segment
    /// layout given by the RTU, and how far the transfer has gone.
    /// </summary>
    public class State
    {
        protected byte[] m_buffer;

        public string ResourceName;
        public ushort ResourceId;
        public ushort SegmentSize;
        public ushort SegmentNumber;
        public ushort TotalSegments;
        public uint BytesSoFar;

        public State(string resourceName)
            : this(resourceName, new byte[0])
        {
        }

        public State(string resourceName, byte[] data)
        {
            ResourceName = resourceName;
            m_buffer = data;
        }

        public byte[] Data
        {
            get { return m_buffer; }
        }
    }
}
