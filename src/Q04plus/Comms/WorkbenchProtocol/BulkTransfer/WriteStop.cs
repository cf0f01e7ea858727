/*
 * Builds the request that ends a bulk write and checks the reply to it. PackPayload sends the sub
 * command byte and then the 16-bit resource id. OnResponse reads the reply in the same layout and
 * needs a WriteState in the request state to compare the id against. A reply that passes every
 * check becomes a Progress result that carries the segment and byte counters held in that state.
 */
using System;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    /// <summary>
    /// Ends a bulk write of one resource; the reply echoes the sub command, a status and the
    /// resource id, as for ReadStop.
    /// </summary>
    public class WriteStop : Request
    {
        private const byte SubCommand = 0x06;
        private const int ResponseLength = 4;

        private readonly ushort m_resourceId;

        public WriteStop(ushort resourceId, HandleResponseDelegate callback) : base(callback)
        {
            m_resourceId = resourceId;
        }

        public override bool PackPayload(Frame frame)
        {
            // The first byte holds the sub command and the two after it hold the resource id, so
            // offset starts at 1.
            var payload = new byte[3];
            payload[0] = SubCommand;
            int offset = 1;
            Frame.WriteUInt16(payload, ref offset, m_resourceId);

            return frame.Payload(payload);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            if (response.Result.IsError())
                return response;

            try
            {
                var responseData = (byte[])response.Data;
                // The reads follow the reply layout in order: sub command, status byte, then the
                // resource id.
                byte subCommand = response.GetByte();
                if (subCommand != SubCommand)
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingSubCommand,
                        string.Format("WriteStop.OnResponse - mismatching sub command: expected {0}, found {1} instead", SubCommand, subCommand)));

                byte errorCode = response.GetByte();
                // A non-zero status is mapped to a result code through StatusCode, and handling
                // stops here.
                if (errorCode != 0)
                    return new Response(new Result(StatusCode(errorCode),
                        string.Format("WriteStop.OnResponse - the RTU could not write the file (error code {0})", errorCode)));

                var holder = requestState.State as WriteState;
                if (holder == null)
                    return new Response(new Result(Result.ErrorCode.Unknown, "BulkTransfer.WriteStop - ERROR: state is not a WriteState or is null"));

                // The length is checked only before the resource id is read. Four bytes cover the
                // sub command, the status and the two-byte id.
                if (responseData.Length < ResponseLength)
                    return new Response(new Result(Result.ErrorCode.ValidationErrorWriteStopReplyPayloadTooShort,
                        string.Format("WriteStop.OnResponse: expected {0} byte response (found {1} instead)", ResponseLength, responseData.Length)));

                ushort resourceId = response.GetWord();
                if (resourceId != holder.ResourceId)
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingResourceId,
                        string.Format("WriteStop.OnResponse - mismatching file resource Id: expected {0}, found {1} instead", holder.ResourceId, resourceId)));

                // The result is Progress rather than plain success. Its last argument, the full
                // length of the written data, is the byte total.
                return new Response(new Result(Result.ErrorCode.Progress, "WriteStop"),
                                    new ProgressData(holder.SegmentNumber, holder.TotalSegments, holder.BytesSoFar, (uint)holder.Data.Length));
            }
            catch (Exception ex)
            {
                string det = string.Format("WriteStop.OnResponse: error while handling the response.\n{0}", ex.Message);
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, det));
            }
        }
    }
}
