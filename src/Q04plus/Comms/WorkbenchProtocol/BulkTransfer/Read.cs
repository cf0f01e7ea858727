/*
 * Sends a bulk-transfer read for one segment of a resource and checks the RTU's reply before
 * copying that segment into a shared buffer. PackPayload writes the sub-command, resource id and
 * segment number. OnResponse checks the reply in a fixed order and returns at the first failure:
 * transport error, echoed sub-command, RTU result byte, resource id, segment, then total length.
 * On success the bytes go into the ReadState's Data at the segment's offset, BytesSoFar grows, and
 * a Progress result carries the counts back to the caller.
 */
using System;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    internal class Read : Request
    {
        ushort m_resourceId;
        ushort m_segmentNumber;
        ushort m_totalSegments;
        const byte SubCommand = (byte)Definitions.SubCommand.Read;

        public Read(ushort resourceId, ushort segmentNumber, ushort totalSegments, HandleResponseDelegate callback)
            : base(callback)
        {
            m_resourceId = resourceId;
            m_segmentNumber = segmentNumber;
            m_totalSegments = totalSegments;
        }

        public override bool PackPayload(Frame frame)
        {
            // Five bytes: one sub-command byte, then two 16-bit words, with the resource id at
            // offset 1 and the segment number at offset 3.
            const int payloadLen = 5;
            byte[] payload = new byte[payloadLen];

            payload[0] = SubCommand;
            int i = 1;
            Frame.WriteUInt16(payload, ref i, m_resourceId);
            // The index is set explicitly so the segment number always lands at offset 3, whatever
            // WriteUInt16 left in i.
            i = 3;
            Frame.WriteUInt16(payload, ref i, m_segmentNumber);

            return frame.Payload(payload);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // Transport or earlier errors pass through unchanged.
            if (response.Result.IsError())
            {
                return response;
            }

            try
            {
                // The raw payload is kept for the length check and the copy. The Get calls below
                // take the header fields one after another, so their order must match the reply
                // layout.
                byte[] replyPayload = (byte[])response.Data;
                byte subCmd = response.GetByte();

                if (subCmd != SubCommand)
                {
                    string message = string.Format("Read.OnResponse - mismatching sub command: expected {0}, found {1} instead",
                        SubCommand, subCmd);
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingSubCommand, message));
                }

                // Single byte indicating the success or failure of the reading operation
                byte result = response.GetByte();
                // Any non-zero RTU result is turned into an error code by StatusCode.
                if(result != (byte)Result.ErrorCode.Success)
                {
                    string message = string.Format("Read.OnResponse - the RTU could not read the file (error code {0})",
                        result);
                    return new Response(new Result(StatusCode(result), message));
                }

                // A null here means the request state was missing or of another type.
                ReadState state = requestState.State as ReadState;
                if (state == null) {
                    return new Response(new Result(Result.ErrorCode.Unknown,
                        "BulkTransfer.Read - ERROR: state is not a ReadState or is null"));
                }

                ushort receivedResourceId = response.GetWord();
                if (receivedResourceId != state.ResourceId)
                {
                    string message = string.Format("Read.OnResponse - mismatching file resource Id: expected {0}, found {1} instead",
                        state.ResourceId, receivedResourceId);
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingResourceId, message));
                }

                ushort segment = response.GetWord();
                if (segment != state.SegmentNumber)
                {
                    string message = string.Format("Read.OnResponse - mismatching segment: expected {0}, found {1} instead",
                        state.SegmentNumber, segment);
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingSegment, message));
                }

                ushort payloadLength = response.GetWord();
                // Eight header bytes: sub-command, result, then three 16-bit words for resource
                // id, segment and length. A 512-byte segment therefore needs a 520-byte reply.
                const int respMetadataOverhead = 8;
                if (replyPayload.Length != respMetadataOverhead + payloadLength)
                {
                    string message = string.Format("Read.OnResponse: expected {0} byte response (found {1} instead)",
                        respMetadataOverhead + payloadLength, replyPayload.Length);
                    return new Response(new Result(Result.ErrorCode.ValidationErrorWrongLength, message));
                }
                else
                {
                    // DataIterator now points just past the header. With SegmentSize 256 and
                    // segment 3, the bytes land at offset 768 of Data.
                    System.Buffer.BlockCopy(replyPayload, response.DataIterator, state.Data, segment * state.SegmentSize, payloadLength);
                    
                    state.BytesSoFar += payloadLength;
                    return new Response(new Result(Result.ErrorCode.Progress, "Read"),
                                new ProgressData(state.SegmentNumber, state.TotalSegments, state.BytesSoFar, 
                                                (uint)state.Data.Length));
                }
            }
            catch (System.Exception e)
            {
                // Any exception, such as a failed cast or an out-of-range copy, becomes an Unknown
                // result instead of escaping to the caller.
                string message = string.Format("BulkTransfer.Read.OnResponse: error while handling the response.\n{0}", e.Message);
                return new Response(new Result(Result.ErrorCode.Unknown, message));
            }
        }
    }
}
