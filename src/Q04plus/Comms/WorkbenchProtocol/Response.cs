using System;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    /// <summary>
    /// A reply as it comes back from the protocol stack: the result of the exchange and its data.
    /// When the data is the raw payload (a byte[]), GetByte, GetWord and GetQWord read it in
    /// order, big-endian like Frame.ReadUInt16, and DataIterator is the offset after those reads.
    /// </summary>
    public class Response
    {
        protected Result m_result;
        protected object m_data;
        private int m_dataIterator = 0;

        public Response(Result result)
            : this(result, null)
        {
        }

        public Response(Result result, object data)
        {
            m_result = result;
            m_data = data;
        }

        public Result Result
        {
            get { return m_result; }
        }

        public object Data
        {
            get { return m_data; }
        }

        public int DataIterator
        {
            get { return m_dataIterator; }
        }

        public byte GetByte()
        {
            byte[] data = (byte[])m_data;
            return data[m_dataIterator++];
        }

        public ushort GetWord()
        {
            return Frame.ReadUInt16((byte[])m_data, ref m_dataIterator);
        }

        public uint GetQWord()
        {
            return Frame.ReadUInt32((byte[])m_data, ref m_dataIterator);
        }
    }
}
