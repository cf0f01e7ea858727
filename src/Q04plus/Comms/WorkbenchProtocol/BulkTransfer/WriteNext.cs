/*
 * Sends one segment of a bulk write and validates the unit's acknowledgement. PackPayload lays out
 * sub-command 5, the resource id, the segment number, the data size and the data. OnResponse
 * checks the echoed sub-command, the result byte, the resource id and the segment against the
 * shared WriteState, and requires a fixed six-byte reply. It then adds the declared data size to
 * BytesSoFar. The segment number in WriteState is not advanced here.
 */
using System;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    internal class WriteNext : Request
    {
        private const byte SubCommand  = 5;
        private const int  ResponseLength = 6;	// SubCmd + Result + ResourceId + Segment

        private ushort m_resourceId;
        private ushort m_segmentNumber;
        private ushort m_dataSize;
        private byte[] m_data;

        public WriteNext(ushort resourceId, ushort segmentNumber, ushort dataSize, byte[] data, HandleResponseDelegate callback) : base(callback)
        {
            m_resourceId = resourceId;
            m_segmentNumber = segmentNumber;
            m_dataSize = dataSize;
            m_data = data;
        }

        public override bool PackPayload(Frame frame)
        {
            // Seven header bytes plus the data: the sub-command at 0, the resource id at 1..2, the
            // segment at 3..4, the data size at 5..6 and the data from 7. For a 244-byte segment
            // the payload is 251 bytes.
            int seqLen = 3 + 2 + 2 + m_dataSize;

            byte[] data = new byte[seqLen];

            data[0] = SubCommand;

            int start = 1;
            Frame.WriteUInt16(data, ref start, m_resourceId);

            start = 3;
            Frame.WriteUInt16(data, ref start, m_segmentNumber);

            start = 5;
            Frame.WriteUInt16(data, ref start, m_dataSize);

            // With null data the data area stays zero-filled. A shorter array is zero-padded up to
            // m_dataSize and a longer one is cut at m_dataSize, so the payload length always
            // follows m_dataSize.
            if (m_data != null)
            {
                Array.Copy(m_data, 0, data, 7, Math.Min(m_data.Length, m_dataSize));
            }

            return frame.Payload(data);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // Earlier failures are passed through untouched.
            if (response.Result.IsError())
            {
                return response;
            }
            
            try
            {
                byte[] responseData = (byte[])response.Data;

                byte subCmd = response.GetByte();
                if (subCmd != SubCommand)
                {
                    Result result = new Result(
                        Result.ErrorCode.ValidationErrorMismatchingSubCommand,
                        String.Format("WriteNext.OnResponse - mismatching sub command: expected {0}, found {1} instead", SubCommand, subCmd)
                        );

                    return new Response(result);
                }

                // A non-zero result byte is cast directly to Result.ErrorCode.
                byte errorCode = response.GetByte();
                if (errorCode != 0)
                {
                    Result result = new Result(
                        (Result.ErrorCode) errorCode,
                        String.Format("WriteNext.OnResponse - the RTU could not write the file (error code {0})", errorCode
                        ));

                    return new Response(result);
                }

                // The expected values come from the shared WriteState, not from this request's own
                // fields.
                WriteState state = (requestState.State as WriteState);
                if (state == null)
                {
                    return new Response(new Result(Result.ErrorCode.Unknown, "BulkTransfer.WriteNext - ERROR: state is not a WriteState or is null"));
                }
                
                //-------------------------
                // Check resourceId
                //-------------------------
                ushort resourceId = response.GetWord();
                if (resourceId != state.ResourceId)
                {
                    Result result = new Result(
						Result.ErrorCode.ValidationErrorMismatchingResourceId,
                        String.Format("WriteNext.OnResponse - mismatching file resource Id: expected {0}, found {1} instead", 
                        state.ResourceId, resourceId));

                    return new Response(result);
                }

                //-------------------------
                // Check segment
                //-------------------------
                ushort segmentNumber = response.GetWord();
                if (segmentNumber != state.SegmentNumber)
                {
                    Result result = new Result(
						Result.ErrorCode.ValidationErrorMismatchingSegment,
                        String.Format("WriteNext.OnResponse - mismatching segment: expected {0}, found {1} instead", 
                        state.SegmentNumber, segmentNumber));

                    return new Response(result);
                }

                // The length is checked after the fields are read. The reply carries no data, so
                // it must be exactly six bytes.
                if (responseData.Length != ResponseLength)
                {
                    String strError = String.Format("WriteNext.OnResponse: expected {0} byte response (found {1} instead)", ResponseLength, responseData.Length);
                    return new Response(new Result(Result.ErrorCode.ValidationErrorWrongLength, strError));
                }

                // OK, mark bytes sent...
                state.BytesSoFar += m_dataSize;

                // BytesSoFar has just been advanced by m_dataSize, the declared size, even when
                // the data array was shorter. Success returns SuccessProgress with the segment
                // number as its data.
                return new Response(new Result(Result.ErrorCode.SuccessProgress, "WriteNext"), state.SegmentNumber);
            }
            catch (Exception e)
            {
                // Exceptions, such as a failed cast of Data, are reported as DataTypeMismatch.
                string strError = String.Format("WriteNext.OnResponse: error while handling the response.\n{0}", e.Message);
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, strError));
            }
        }
    }
}
