using System;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO
{
    /// <summary>
    /// Base for IO requests that name a data type, a start index and a quantity of values.
    /// </summary>
    public abstract class Request : WorkbenchProtocol.Request
    {
        #region Constants

        /// <summary>
        /// 1 type byte + 2 start bytes + 2 quantity bytes = 5, matching what InitPayloadBuffer
        /// writes.
        /// </summary>
        protected const int C_PayloadPrefixSize = 5;

        /// <summary>
        /// Number of digital values contained within each byte.
        /// </summary>
        protected const byte C_NumOfDigitalsPerByte = 8;

        /// <summary>
        /// Number of bytes required to contain a single analogue value.
        /// </summary>
        protected const byte C_NumOfBytesPerAnalogue = 2;

        /// <summary>
        /// For example, 16 digitals fit in 2 bytes, and 3 analogues take 6 bytes.
        /// </summary>
        public static byte NumOfDigitalsPerByte { get { return C_NumOfDigitalsPerByte; } }
        public static byte NumOfBytesPerAnalogue { get { return C_NumOfBytesPerAnalogue; } }

        #endregion

        #region Fields

        private DataType m_type;
        private ushort m_start;
        private ushort m_quantity;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the Request class.
        /// </summary>
        /// <param name="callback">A reference to one of the Comms.RespondingXXXXHandlers classes that will wrap around that Request class.</param>
        public Request(HandleResponseDelegate callback, DataType type, ushort start, ushort quantity) : base(callback)
        {
            m_type = type;
            m_start = start;
            m_quantity = quantity;
        }

        #endregion

        /// <summary>
        /// Virtual so a request carrying more than the prefix can report a larger size. The base
        /// counts the prefix only.
        /// </summary>
        protected virtual int GetPayloadSize()
        {
            return C_PayloadPrefixSize;
        }

        /// <summary>
        /// buffer must hold at least C_PayloadPrefixSize bytes. The return value (5) is the offset
        /// where any further payload starts.
        /// </summary>
        protected int InitPayloadBuffer(byte[] buffer)
        {
            int pos = 0;

            // Write in the type and then the starting position of the data to be sent back.
            buffer[pos++] = (byte)m_type;
            // The order is type, then start, then quantity. Changing it changes the layout the
            // receiver sees.
            Frame.WriteUInt16(buffer, ref pos, m_start);

            // Next write in the number of values being requested to be sent back.
            Frame.WriteUInt16(buffer, ref pos, m_quantity);

            return pos;
        }

        public override bool PackPayload(Frame frame)
        {
            return true;
        }

        public void ParsePayload(Result errCode, object data)
        {
        }

        public DataType Type { get { return m_type; } }
        public ushort Start { get { return m_start; } }
        public ushort Quantity { get { return m_quantity; } }
    }
}
