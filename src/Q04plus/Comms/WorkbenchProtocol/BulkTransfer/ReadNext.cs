/*
 * Requests the next segment of a bulk read and validates the unit's reply. PackPayload sends
 * sub-command 2, the resource id and the segment number. OnResponse checks the echoed sub-command,
 * the result byte, the resource id and the segment against the shared ReadState held in the
 * RequestState, then checks the overall length. Only after all of that does it add the segment's
 * data length to BytesSoFar. SegmentNumber is not changed here; moving to the next segment is left
 * to whoever handles the returned progress response.
 */
using System;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    internal class ReadNext : Request
    {
        private const byte SubCommand       = 2;

        private ushort m_resourceId;
        private ushort m_segmentNumber;
        private ushort m_totalSegments;

        public ReadNext(ushort resourceId, ushort segmentNumber, ushort totalSegments, HandleResponseDelegate callback) : base(callback)
        {
            m_resourceId = resourceId;
            m_segmentNumber = segmentNumber;
            m_totalSegments = totalSegments;
        }

        public override bool PackPayload(Frame frame)
        {
            // Five bytes: the sub-command at 0, the resource id at 1..2 and the segment number at
            // 3..4. The offset is reset to 3 before the second word, so the layout does not depend
            // on how far WriteUInt16 moves start.
            int seqLen = 1 + 2 + 2;

            byte[] data = new byte[seqLen];

            data[0] = SubCommand;

            int start = 1;
            Frame.WriteUInt16(data, ref start, m_resourceId);

            start = 3;
            Frame.WriteUInt16(data, ref start, m_segmentNumber);
            
            return frame.Payload(data);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // Transport or earlier failures are returned unchanged, without reading any reply
            // bytes.
            if (response.Result.IsError())
            {
                return response;
            }

            try
            {
                byte[] responseData = (byte[])response.Data;

                // The fields are read with GetByte and GetWord in wire order: sub-command, result,
                // resource id, segment, data length.
                byte subCmd = response.GetByte();
                if (subCmd != SubCommand)
                {
                    Result result = new Result(
                        Result.ErrorCode.ValidationErrorMismatchingSubCommand,
                        String.Format("ReadNext.OnResponse - mismatching sub command: expected {0}, found {1} instead", SubCommand, subCmd)
                        );

                    return new Response(result);
                }

                byte errorCode = response.GetByte();
                // A non-zero result byte is cast straight to Result.ErrorCode, so the unit's own
                // code is what reaches the caller.
                if (errorCode != 0)
                {
                    Result result = new Result(
                        (Result.ErrorCode) errorCode,
                        String.Format("ReadNext.OnResponse - the RTU could not read the file (error code {0})", errorCode
                        ));

                    return new Response(result);
                }

                // The checks below use the shared ReadState, not the values this request was built
                // with.
                ReadState state = (requestState.State as ReadState);
                if (state == null)
                {
                    return new Response(new Result(Result.ErrorCode.Unknown, "BulkTransfer.ReadNext - ERROR: state is not a ReadState or is null"));
                }

                //-------------------------
                // Check resourceId
                //-------------------------
                ushort resourceId = response.GetWord();
                if (resourceId != state.ResourceId)
                {
                    Result result = new Result(
						Result.ErrorCode.ValidationErrorMismatchingResourceId,
                        String.Format("ReadNext.OnResponse - mismatching file resource Id: expected {0}, found {1} instead", 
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
                        String.Format("ReadNext.OnResponse - mismatching segment: expected {0}, found {1} instead", 
						state.SegmentNumber, segmentNumber));

                    return new Response(result);
                }

                // The reply must be exactly 8 fixed bytes plus dataLength. For example, a 244-byte
                // segment needs a 252-byte reply; any extra or missing byte rejects the segment.
                ushort dataLength = response.GetWord();

                // SubCmdId + Result + ResourceId + Segment number + Data length + Data
                if (responseData.Length != 1 + 1 + 2 + 2 + 2 + dataLength)
                {
                    String strError = String.Format("ReadNext.OnResponse: expected {0} byte response (found {1} instead)", 8 + dataLength, responseData.Length );
                    return new Response(new Result(Result.ErrorCode.ValidationErrorWrongLength, strError));
                }

                // OK, mark bytes received...
                state.BytesSoFar += dataLength;

                // On success the response carries SuccessProgress as its code and the segment
                // number as its data.
                return new Response(new Result(Result.ErrorCode.SuccessProgress, "ReadNext"), state.SegmentNumber);
            }
            catch (Exception e)
            {
                // Any exception, such as Data not being a byte array, becomes a DataTypeMismatch
                // result instead of propagating.
                string strError = String.Format("ReadNext.OnResponse: error while handling the response.\n{0}", e.Message);
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, strError));
            }
        }
    }
}
