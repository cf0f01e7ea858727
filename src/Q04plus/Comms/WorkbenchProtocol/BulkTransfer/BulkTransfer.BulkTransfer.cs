/*
 * Builds and checks two bulk-transfer messages: Write sends one segment of a byte buffer, and
 * ReadStart asks for a named resource to be opened for reading. Each one packs its payload into a
 * Frame. When the reply arrives, OnResponse reads it back field by field with GetByte, GetWord and
 * GetQWord, in wire order. Both take the transfer state from RequestState: Write checks the echoed
 * resource id and segment against a WriteState and records the chunk size, while ReadStart fills a
 * ReadState with the sizes the RTU reports and sizes its buffer. Success comes back as a Progress
 * result carrying ProgressData, not as a final result.
 */
using System;
using System.Text;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    /// <summary>
    /// One request carries one segment; m_data holds the whole buffer, and the segment number times
    /// the segment size picks out the slice this request sends.
    /// </summary>
    internal class Write : Request
    {
        private const byte SubCommand = 0x05;
        /// <summary>
        /// The reply is sub-command (1) + status (1) + resource id (2) + segment number (2) = 6
        /// bytes.
        /// </summary>
        private const int ResponseLength = 6;

        private ushort m_resourceId;
        private ushort m_segmentNumber;
        private byte[] m_data;
        private ushort m_segmentSize;

        public Write(ushort resourceId, ushort segmentNumber, ushort segmentSize, byte[] data, HandleResponseDelegate callback) : base(callback)
        {
            m_resourceId = resourceId;
            m_segmentNumber = segmentNumber;
            m_segmentSize = segmentSize;
            m_data = data;
        }
        public override string GetDescription()
        {
            return string.Format("BulkTransfer.Write: segment {0} ({1} bytes)",
                m_segmentNumber+1, m_segmentSize, m_data.Length);
        }

        /// <summary>
        /// Gives the bytes this segment carries: the full segment size, or the remainder for the
        /// last segment. Example: 1000 bytes in 256-byte segments; segment 3 starts at 768, so 232
        /// are left and 232 is returned, while segment 0 has 1000 left and returns 256.
        /// </summary>
        public ushort ChunkSize()
        {
            int leftToSend = m_data.Length - m_segmentNumber * m_segmentSize;
            if (leftToSend <= m_segmentSize)
            {
                return (ushort)leftToSend;
            }
            return m_segmentSize;
        }

        public override bool PackPayload(Frame frame)
        {
            ushort size = ChunkSize();
            // The layout is sub-command at 0, resource id at 1, segment number at 3, chunk length
            // at 5 and data from 7, so a 232-byte chunk makes a 239-byte payload. The index is
            // reset before each write so that every field lands at its fixed offset.
            int dataStartIndex = 7;
            int dataLen = dataStartIndex + size;
            byte[] data = new byte[dataLen];
            // This is the same value as SubCommand, and the reply must echo it back.
            data[0] = 0x05;

            int index = 1;
            Frame.WriteUInt16(data, ref index, m_resourceId);
            index = 3;
            Frame.WriteUInt16(data, ref index, m_segmentNumber);
            index = 5;
            Frame.WriteUInt16(data, ref index, size);
            index = 7;
            // Copies the same slice that ChunkSize measured, starting at this segment's offset in
            // the whole buffer.
            System.Buffer.BlockCopy(m_data, m_segmentNumber * m_segmentSize, data, index, size);

            return frame.Payload(data);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // Errors already set by lower layers are passed on unchanged.
            if (response.Result.IsError())
            {
                return response;
            }

            // unpack the result
            Workbench.Q04plus.Comms.WorkbenchProtocol.Response r = response;

            // Bytes  value
            // 01     status
            //        00 OK
            //        33 ERR_TIMEOUT
            //        24 ERR_EOP
            //        0a ERR_OPEN
            //        13 ERR_NETWORK_IO
            //        12 ERR_INVALID_TYPE
            //        35 ERR_ACCESS
            // 0206   file resource Id
            // 0212   segment number
            // Total: 6
            const int C_statusOk = 0x00;
            try
            {
                // The raw bytes are only used for the length check below; the fields themselves
                // come from the response's own read position.
                byte[] data = (byte[])r.Data;

                // The reads must follow wire order: sub-command, status, resource id, then segment
                // number.
                byte subCommand = response.GetByte();
                if (subCommand != SubCommand)
                {
                    var m = string.Format("Write.OnResponse - mismatching sub command: expected {0}, found {1} instead", SubCommand, subCommand);
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingSubCommand, m));
                }

                byte status = response.GetByte();
                if(status != C_statusOk)
                {
                    var m = string.Format("Write.OnResponse - the RTU could not write the file (error code {0})", status);
                    // StatusCode maps the RTU status byte to a Result error code, and the raw
                    // value is kept in the message.
                    return new Response(new Result(StatusCode(status), m));
                }

                WriteState writeState = requestState.State as WriteState;

                if (writeState == null)
                {
                    return new Response(new Result(Result.ErrorCode.Unknown, "BulkTransfer.Write - ERROR: state is not a WriteState or is null"));
                }

                // The echoed id is compared against the state that the transfer keeps, not against
                // this request's own fields.
                ushort rx = response.GetWord();
                if (rx != writeState.ResourceId)
                {
                    var m = string.Format("Write.OnResponse - mismatching file resource Id: expected {0}, found {1} instead", writeState.ResourceId, rx);
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingResourceId, m));
                }

                ushort segmentNumber = response.GetWord();
                if(segmentNumber != writeState.SegmentNumber)
                {
                    var m = string.Format("Write.OnResponse - mismatching segment: expected {0}, found {1} instead", writeState.SegmentNumber, segmentNumber);
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingSegment, m));
                }

                if (data.Length != ResponseLength)
                {
                    var m = string.Format("Write.OnResponse: expected {0} byte response (found {1} instead)", ResponseLength, data.Length);
                    return new Response(new Result(Result.ErrorCode.ValidationErrorWrongLength, m ));
                }

                // update state so far
                writeState.ChunkSize = ChunkSize();
                
                return new Response(
                    new Result(Result.ErrorCode.Progress, "Write"),
                    new ProgressData(writeState.SegmentNumber, writeState.TotalSegments, writeState.BytesSoFar, (uint)writeState.Data.Length));
            }
            catch (Exception e)
            {
                // Any exception from reading or casting the reply, such as a Data value that is
                // not a byte array, becomes a DataTypeMismatch result and does not propagate.
                var error = string.Format("Write.OnResponse: error while handling the response.\n{0}", e.Message);
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, error));
            }
        }

        public class WriteData
        {
            public ushort SegmentNumber;
            public ushort SegmentSize;
            public WriteData(ushort segmentNumber, ushort segmentSize)
            {
                SegmentNumber = segmentNumber;
                SegmentSize = segmentSize;
            }
        }
    }

    internal class ReadStart : Request
    {
        private const byte SubCommand = 0x01;
        private const int ResponseLength = 12;
        string m_resourceName = "";

        public ReadStart(string resourceName, HandleResponseDelegate callback)
            : base(callback)
        {
            m_resourceName = resourceName;
        }

        public override bool PackPayload(Frame frame)
        {
            // name is encoded as ascii and should be followed by a null
            int len = 1 + m_resourceName.Length + 1;
            // The length is one sub-command byte, one byte per name character and a terminating
            // zero, so "log.txt" gives 9 bytes. ASCII encoding yields exactly one byte per
            // character, so copying Length bytes covers the whole name.
            byte[] b = new byte[len];
            // read file is 0x01
            b[0] = SubCommand;

            System.Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(m_resourceName), 0, b, 1, m_resourceName.Length);
            b[len - 1] = 0x00;

            return frame.Payload(b);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            if (response.Result.IsError())
            {
                return response;
            }

            // unpack the result
            try
            {
                byte command = response.GetByte();
                if (command != SubCommand)
                {
                    var m = string.Format("ReadStart.OnResponse - mismatching sub command: expected {0}, found {1} instead", SubCommand, command);
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingSubCommand, m));
                }
                byte status = response.GetByte();
                if (status != 0x00)
                {
                    var m = string.Format("ReadStart.OnResponse - the RTU could not read the file (error code {0})", status);
                    // StatusCode turns the RTU status byte into a Result error code; the raw value
                    // is kept in the message.
                    return new Response(new Result(StatusCode(status), m));
                }
                ReadState rs = requestState.State as ReadState;
                if (rs == null)
                {
                    return new Response(new Result(Result.ErrorCode.Unknown, "BulkTransfer.ReadStart - ERROR: state is not a ReadState or is null"));
                }
                // The fields are read in wire order: resource id, total size, segment size and
                // segment count. The receive buffer is then sized from the total before progress
                // is reported.
                rs.ResourceId = response.GetWord();
                rs.TotalSize = response.GetQWord();
                rs.SegmentSize = response.GetWord();
                rs.TotalSegments = response.GetWord();
                rs.InitBuffer(rs.TotalSize);

                // state.BytesSoFar should be 0
                return new Response(
                    new Result(Result.ErrorCode.Progress, "ReadStart"),
                    new ProgressData(rs.SegmentNumber, rs.TotalSegments, rs.BytesSoFar, (uint)rs.Data.Length));
            }
            catch (Exception e)
            {
                var error = String.Format("BulkTransfer.ReadStart.OnResponse: error while handling the response.\n{0}", e.Message);
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, error));
            }
        }
    }
}
