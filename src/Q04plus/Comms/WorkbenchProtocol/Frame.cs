using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
	#region Frame

    /// <summary>
    /// Manage the underlying frame.
    ///
    /// <para>
    /// <c>Byte[0]</c> = Sync
    /// </para>
    /// <para>
    /// <c>Byte[1]</c> = Command
    /// </para>
    /// <para>
    /// <c>Byte[2]</c> = Length
    /// </para>
    /// <para>
    /// <c>Byte[2]</c> != 0xFF, then <c>Byte[3]</c> = Payload Start
    /// </para>
    /// <para>
    /// <c>Byte[2]</c> = 0xFF, then <c>Byte[3]</c> = Length MSB, <c>Byte[4]</c> = Length LSB and <c>Byte[5]</c> = Payload Start
    /// </para>
    ///
    /// the next byte after the payload (<c>Payload Start + Payload Length</c>) is the checksum
    /// </summary>
    ///
    public class Frame
    {
        /// <summary>
        /// Max payload
        /// </summary>
        public const int C_MaxPayloadLenght = 2048;

        /// <summary>
        /// Header size including sync.
        /// </summary>
        private const int C_HeaderLenght = 3;

        /// <summary>
        /// Checksum at the end
        /// </summary>
        private const int C_ChecksumLenght = 1;

        // Buffer size
        private const int C_BufferSize = C_POS_EXT_PAYLOAD + C_MaxPayloadLenght + C_ChecksumLenght;

        /// <summary>
        /// Sync.
        /// </summary>
        private const byte C_SYNC_BYTE = 0xA5;

        /// <summary>
        /// Fixed offsets for a short frame, whose length byte holds the payload length directly.
        /// </summary>
        private const int C_POS_SYNC = 0;
        private const int C_POS_COMMAND = 1;
        private const int C_POS_LENGTH = 2;
        private const int C_POS_PAYLOAD_START = 3;

        /// <summary>
        /// Offsets used when the length byte is 0xFF: a big-endian 16-bit length follows, and the
        /// payload starts two bytes later.
        /// </summary>
        private const int C_POS_EXT_LEN_MSB = 3;
        private const int C_POS_EXT_LEN_LSB = 4;
        private const int C_POS_EXT_PAYLOAD = 5;

        /// <summary>
        /// A length byte of 0xFF marks the extended form, so a short frame carries at most 254
        /// payload bytes.
        /// </summary>
        private const byte C_EXT_LENGTH_FLAG = 0xFF;
        /// <summary>
        /// Returned by the payload readers when the buffer is too short to hold the length field.
        /// </summary>
        private const int C_NOT_ENOUGH_DATA = -1;

        /// <summary>
        /// The memory allocated, this member must be allocated first because it is used on the constructors
        /// </summary>
        private PayloadBuffer m_bufferNew;

        /// <summary>
        /// Underlying buffer.
        /// </summary>
        private byte[] m_buffer = new byte[C_BufferSize];

        /// <summary>
        /// Constructor. Starts a frame with the sync byte and the given command.
        /// </summary>
        /// <param name="command"></param>
        public Frame(byte command)
        {
            // the memory allocated, this member must be allocated first because it is used on the constructors
            m_bufferNew = new PayloadBuffer(C_MaxPayloadLenght);

            // Force memset 0 (may not be needed due C# "standards")
            Array.Clear(m_buffer, 0, C_BufferSize);

            // The buffer is sized for the largest payload, and the sync and command bytes are
            // written first so that Payload only has to add the length, the data and the checksum.
            m_buffer[C_POS_SYNC] = C_SYNC_BYTE;
            m_buffer[C_POS_COMMAND] = command;
        }

        /// <summary>
        /// Getter for the underlying content.
        /// </summary>
        public byte[] Bytes
        {
            get { return m_buffer; }
        }

        /// <summary>
        /// Get a copy of the payload.
        /// </summary>
        /// <returns>the payload, or null if there is not enough data</returns>
        public byte[] GetPayload()
        {
            // The length is read before the start because both depend on the same length byte;
            // either one failing means the frame cannot be read.
            int payloadLength = GetPayloadLength();
            if (payloadLength == C_NOT_ENOUGH_DATA)
            {
                return null;
            }

            int payloadPosition = GetPayloadStart();
            if (payloadPosition == C_NOT_ENOUGH_DATA)
            {
                return null;
            }

            // Assumes the buffer holds the whole payload; a truncated buffer makes Array.Copy
            // throw rather than return null.
            byte[] returner = new byte[payloadLength];
            Array.Copy(m_buffer, payloadPosition, returner, 0, returner.Length);

            return returner;
        }

        /// <summary>
        /// Copy the payload into the frame
        /// </summary>
        /// <param name="payload"></param>
        /// <returns>true if succeded</returns>
        public bool Payload(string payload)
        {
            // Sanity check
            if (payload.Length > m_bufferNew.Length)
            {
                // Rejected before anything is written, so the frame keeps its full-size buffer and
                // can be filled again.
                return false;
            }

            // Any failure, including PayloadTooLarge or an index error, is reported as false
            // instead of an exception.
            try
            {
                // Set the length
                int pos = SetPayloadLenght(ref m_buffer, C_POS_LENGTH, payload.Length);

                // Copy the content
                ASCIIEncoding ascii = new ASCIIEncoding();

                // There is a neat way to copy the data from the string to the byte array
                ascii.GetBytes(payload, 0, payload.Length, m_buffer, pos);

                // Calculate the chksum and append it to the payload
                int start = C_POS_COMMAND;
                // The checksum covers everything from the command byte through the end of the
                // payload, but not the sync byte. For example, with 10 payload bytes and pos 3, it
                // covers 12 bytes starting at index 1.
                m_buffer[pos + payload.Length] = CalcChecksum(ref m_buffer, start, (payload.Length + pos - start));

                // Clear the unused buffer
                Array.Resize(ref m_buffer, (pos + payload.Length + C_ChecksumLenght));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copy the payload into the frame
        /// </summary>
        /// <param name="payload"></param>
        /// <returns>true if succeded</returns>
        public bool Payload(byte[] payload)
        {
            // Sanity check
            if (payload.Length > m_bufferNew.Length)
            {
                // Same limit as the string overload, checked against the capacity of m_bufferNew.
                return false;
            }

            // After a successful call the buffer is cut down to the frame's real size, so the
            // frame is built once per payload.
            try
            {
                // Set the length
                int pos = SetPayloadLenght(ref m_buffer, C_POS_LENGTH, payload.Length);

                // Copy the content
                if (payload.Length > 0)
                {
                    // An empty payload still gets a length byte of 0 and a checksum over the
                    // command and length bytes only.
                    payload.CopyTo(m_buffer, pos);
                }

                // Calculate the chksum and append it to the payload
                int start = C_POS_COMMAND;
                // The checksum byte sits straight after the payload, at pos plus the payload
                // length.
                m_buffer[pos + payload.Length] = CalcChecksum(ref m_buffer, start, (payload.Length + pos - start));

                // Clear the unused buffer
                Array.Resize(ref m_buffer, (pos + payload.Length + C_ChecksumLenght));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set the payload length in the frame. It can update the position the payload should start
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="position"></param>
        /// <param name="payloadLength"></param>
        /// <returns></returns>
        private static int SetPayloadLenght(ref byte[] buffer, int position, int payloadLength)
        {
            // The extended form has only 16 bits for the length, so anything above 65535 cannot be
            // encoded.
            if (payloadLength > ushort.MaxValue)
            {
                // This cannot be supported
                throw new FrameException(FrameException.ExceptionCode.PayloadTooLarge);
            }

            // Set the payload
            if (payloadLength < C_EXT_LENGTH_FLAG)
            {
                // Lengths 0 to 254 take one byte; 255 itself must use the extended form, because
                // that value is the flag.
                buffer[position++] = (byte)payloadLength;
            }
            else
            {
                // Flag byte first, then the length big-endian. For example, 300 becomes FF 01 2C,
                // and the payload starts at offset 5.
                buffer[position++] = C_EXT_LENGTH_FLAG;
                WriteUInt16(buffer, ref position, (ushort)payloadLength);
            }

            // Returns the offset where the payload starts, which is 3 or 5.
            return position;
        }

        /// <summary>
        /// Get the position in the frame where the payload starts
        /// </summary>
        /// <returns>the position</returns>
        private int GetPayloadStart()
        {
            // check if  the buffer has the enought length
            if (m_buffer.Length <= C_POS_LENGTH)
            {
                // Without the length byte at index 2 there is no way to tell where the payload
                // starts.
                return C_NOT_ENOUGH_DATA;
            }

            switch (m_buffer[C_POS_LENGTH])
            {
                case C_EXT_LENGTH_FLAG:
                    // Extended frames put the payload after the two extra length bytes.
                    return C_POS_EXT_PAYLOAD;
                default:
                    return C_POS_PAYLOAD_START;
            }
        }

        /// <summary>
        /// Get the length of the payload
        /// </summary>
        /// <returns>the length</returns>
        private int GetPayloadLength()
        {
            // check if  the buffer has the enought length
            if (m_buffer.Length <= C_POS_LENGTH)
            {
                // The same guard as in GetPayloadStart, so both readers agree on when a frame is
                // too short.
                return C_NOT_ENOUGH_DATA;
            }

            int length = m_buffer[C_POS_LENGTH];
            if (length != C_EXT_LENGTH_FLAG)
            {
                // Normal payload
                return length;
            }

            // ensure the buffer is large enough for an extended payload
            if (m_buffer.Length <= C_POS_EXT_LEN_LSB)
            {
                // Both extended length bytes, at indexes 3 and 4, must be present before they are
                // read.
                return C_NOT_ENOUGH_DATA;
            }

            // Extended payload
            length = (m_buffer[C_POS_EXT_LEN_MSB] << 8) + m_buffer[C_POS_EXT_LEN_LSB];
            // For example, MSB 0x01 and LSB 0x2C give 256 + 44 = 300.
            return length;
        }

        /// <summary>
        /// Calculate the proper checksum for the buffer
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns>the checksum</returns>
        public static byte CalcChecksum(ref byte[] bytes, int offset, int count)
        {
            // A byte accumulator, so the sum wraps modulo 256.
            byte chk = 0;

            for (int i = offset; i < (offset + count); i++)
            {
                chk += bytes[i];
            }

            // Two's complement of the sum, so the covered bytes plus the checksum add up to 0
            // modulo 256. For example, a sum of 0x34 gives 0xCB + 1 = 0xCC.
            return (byte)((chk ^ 0xFF) + 1);
        }

        /// <summary>
        /// Writes T value into the buffer (Big Endian) starting at pos and updates pos accordingly
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="pos"></param>
        /// <param name="val"></param>
        public static void WriteUInt16(byte[] buffer, ref int pos, UInt16 val)
        {
            // Frame fields are big-endian unless told otherwise.
            WriteUInt16(buffer, ref pos, val, Endiannes.BigEndian);
        }

        /// <summary>
        /// Writes T value into the buffer (Big/Little Endian) starting at pos and updates pos accordingly
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="pos"></param>
        /// <param name="val"></param>
        /// <param name="end"></param>
        public static void WriteUInt16(byte[] buffer, ref int pos, UInt16 val, Endiannes end)
        {
            if (end == Endiannes.BigEndian)
            {
                // Big endian coding
                buffer[pos] = (byte)((val >> 8) & 0xFF);
                buffer[pos + 1] = (byte)(val & 0xFF);
            }
            else
            {
                // Little endian coding
                buffer[pos] = (byte)(val & 0xFF);
                buffer[pos + 1] = (byte)((val >> 8) & 0xFF);
            }

            // Advances pos so that calls can be chained through a buffer.
            pos = pos + 2;
        }

        /// <summary>
        /// Reads the value as an 2 byte unsigned int (Big Endian) from the buffer starting at pos and updates pos accordingly
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static UInt16 ReadUInt16(byte[] buffer, ref int pos)
        {
            return ReadUInt16(buffer, ref pos, Endiannes.BigEndian);
        }

        /// <summary>
        /// Reads the value as an 2 byte unsigned int (Big/Little Endian) from the buffer starting at pos and updates pos accordingly
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static UInt16 ReadUInt16(byte[] buffer, ref int pos, Endiannes end)
        {
            // The byte order is swapped here so that the shared combine step below always treats
            // b1 as the high byte.
            byte b1 = end == Endiannes.BigEndian ? buffer[pos] : buffer[pos + 1];
            byte b2 = end == Endiannes.BigEndian ? buffer[pos + 1] : buffer[pos];
            // pos moves on by 2 whichever byte order is used.
            pos = pos + 2;

            // start with MSB, i.e. i is bitshifted left by 8 bits
            return (UInt16)((b1 << 8) + b2);
        }

        /// <summary>
        /// Writes the UInt32 value into the buffer starting at pos (Big Endian) and updates pos accordingly
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="pos"></param>
        /// <param name="val"></param>
        public static void WriteUInt32(byte[] buffer, ref int pos, UInt32 val)
        {
            // Big endian coding
            buffer[pos + 0] = (byte)((val >> 24) & 0xFF);
            buffer[pos + 1] = (byte)((val >> 16) & 0xFF);
            buffer[pos + 2] = (byte)((val >> 8) & 0xFF);
            buffer[pos + 3] = (byte)(val & 0xFF);

            // Writes 4 bytes, most significant first. For example, 0x01020304 becomes 01 02 03 04.
            pos = pos + 4;
        }

        /// <summary>
        /// Reads the value as an UInt32 (Big Endian) from the buffer starting at pos and updates pos accordingly
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static UInt32 ReadUInt32(byte[] buffer, ref int pos)
        {
            byte b1 = buffer[pos + 0];
            byte b2 = buffer[pos + 1];
            byte b3 = buffer[pos + 2];
            byte b4 = buffer[pos + 3];
            // pos moves on by 4 so the next field can be read straight after this one.
            pos = pos + 4;

            // start with MSB, i.e. i is bitshifted left by 24 bits
            return (UInt32)((b1 << 24) + (b2 << 16) + (b3 << 8) + b4);
        }
    }
	#endregion

    /// <summary>
    /// Thrown by SetPayloadLenght; the Payload methods catch it and return false.
    /// </summary>
    public class FrameException : Exception
    {
        public enum ExceptionCode
        {
            None = 0,
            PayloadTooLarge
        }

        private ExceptionCode m_exceptionCode;

        public FrameException(ExceptionCode ec)
        {
            // The stored code is always PayloadTooLarge, whatever code is passed in.
            m_exceptionCode = ExceptionCode.PayloadTooLarge;
        }
    }

}
