/*
 * Sets up and checks a request that asks the RTU to stop a read of the resource with a given id.
 * It also holds WriteData, a plain record of a resource name, a segment count and a byte total.
 * The request payload is three bytes: sub command 0x03, then the 16-bit resource id. OnResponse
 * checks the reply in a fixed order: an error already set on the response, then the sub command,
 * then the device error code, then the ReadState, then the resource id. Only when every check
 * passes does it report Progress, built from the read state.
 */
using System;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer {
    public class WriteData {
        public string ResourceName = "";
        public ushort TotalSegments;
        public uint TotalBytes;

        public WriteData(string resourceName, ushort totalSegments, uint totalBytes) {
            ResourceName = resourceName;
            TotalSegments = totalSegments;
            TotalBytes = totalBytes;
        }
    }

    public class ReadStop : Request {
        #region Constants

        /// <summary>
        /// Written as byte 0 of the payload and expected as byte 0 of the reply. A reply that
        /// starts with any other value is rejected before anything else in it is read.
        /// </summary>
        private const byte SubCommand = 0x03;

        private const int ResponseLength = 2 /* error code*/+ 2 /* resource Id*/;
        #endregion Constants

        #region Private fields

        private readonly ushort m_resourceId;

        #endregion Private fields

        public ReadStop(ushort resourceId, HandleResponseDelegate callback) : base(callback) {
            m_resourceId = resourceId;
        }

        #region Packing/Unpacking

        public override bool PackPayload(Frame frame) {
            // 1 byte of sub command plus 2 bytes of id gives 3 bytes. Frame.WriteUInt16 fills
            // bytes 1 and 2 and moves offset from 1 to 3.
            const int payloadLength = 1 /* subCommand */+ 2 /* resourceId */;
            var payload = new byte[payloadLength];

            payload[0] = SubCommand;
            int offset = 1;
            Frame.WriteUInt16(payload, ref offset, m_resourceId);

            // The packing result is whatever frame.Payload reports for this buffer.
            return frame.Payload(payload);
        }

        /*
         *   Payload: 
         *       - B sub command = 0x03
         *       - 2B Resource Id                                                                
         *   Reply: 
         *       - B sub command = 0x03
         *       - B error code: success = 0x00
         *       - 2B Resource Id                                                                <Frame payload>
         *
        */

        public override Response OnResponse(Response response, RequestState requestState) {
            // An error already set on the response is passed back unchanged, before any reply
            // bytes are read.
            if (response.Result.IsError())
                return response;

            try {
                var responseData = (byte[])response.Data;
                // The reads follow the reply layout in the block comment above: sub command byte,
                // error code byte, then the 2-byte resource id.
                byte subCommand = response.GetByte();
                if (subCommand != SubCommand)
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingSubCommand,
                                                   string.Format(
                                                                 "ReadStop.OnResponse - mismatching sub command: expected {0}, found {1} instead",
                                                                 SubCommand, subCommand)));

                byte errorCode = response.GetByte();
                // Zero means success. Any other code is turned into a Result through StatusCode,
                // and the raw number is kept in the message.
                if (errorCode != 0)
                    return new Response(new Result(StatusCode(errorCode),
                                                   string.Format(
                                                                 "ReadStop.OnResponse - the RTU could not read the file (error code {0})",
                                                                 errorCode)));

                // The state is checked after the device error code but before the id is read. A
                // null state, or a state of another type, ends with an Unknown error.
                var holder = requestState.State as ReadState;
                if (holder == null)
                    return
                        new Response(new Result(Result.ErrorCode.Unknown,
                                                "BulkTransfer.ReadStop - ERROR: state is not a ReadState or is null"));

                ushort resourceId = response.GetWord();
                // The id is compared with the one stored in the ReadState, not with m_resourceId
                // that this request packed.
                if (resourceId != holder.ResourceId)
                    return new Response(new Result(Result.ErrorCode.ValidationErrorMismatchingResourceId,
                                                   string.Format(
                                                                 "ReadStop.OnResponse - mismatching file resource Id: expected {0}, found {1} instead",
                                                                 holder.ResourceId, resourceId)));
                // A clean reply is reported as Progress, not as plain success. Its ProgressData
                // carries the state's segment number, total segments, bytes so far and the length
                // of the state's Data buffer.
                return new Response(new Result(Result.ErrorCode.Progress, "ReadStop"),
                                    new ProgressData(holder.SegmentNumber, holder.TotalSegments, holder.BytesSoFar,
                                                     (uint) holder.Data.Length));
            }
            catch (Exception ex) {
                // Any exception thrown while parsing, such as a failed byte[] cast of
                // response.Data or a failed field read, becomes a DataTypeMismatch result carrying
                // the exception message.
                string det = string.Format("ReadStop.OnResponse: error while handling the response.\n{0}",
                                           ex.Message);
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, det));
            }
        }

        #endregion Packing/Unpacking
    }
}
