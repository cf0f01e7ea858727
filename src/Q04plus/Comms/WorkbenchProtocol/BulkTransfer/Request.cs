using System;
using System.Text;
using System.Windows.Forms;
using Workbench.Q04plus;

using Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    /// <summary>
    /// This request handles a Workbench BulkTransferInitiate request
    /// </summary>
    public abstract class Request : Workbench.Q04plus.Comms.WorkbenchProtocol.Request
    {
        public Request(HandleResponseDelegate callback) : base(callback) { }

        public override byte GetProtocolCommand()
        {
            // Every bulk transfer request uses the backtick character as its protocol command
            // byte.
            return (byte)'`';
        }

        /// <summary>
        /// The Result code for a non-zero RTU status. Status 1 (command not supported) would be
        /// read as Progress, so it is reported as UnsupportedCommand.
        /// </summary>
        protected static Result.ErrorCode StatusCode(byte status)
        {
            if (status == (byte)Definitions.Error.CmdNotSupported)
            {
                return Result.ErrorCode.UnsupportedCommand;
            }
            return (Result.ErrorCode)status;
        }
    }


    /// <summary>
    /// This request handles a Workbench BulkTransferInitiate request
    /// </summary>
    internal class WriteStart : Request
    {
        /// <summary>
        /// Sub command 4 starts a write; the reply must echo this value.
        /// </summary>
        private const byte SubCommand = 4;
        private const int ResponseLength = 6;

        private string m_resourceName = "";
        private uint m_filesize = 0;

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="resourceName">name of the resource to write</param>
        /// <param name="filesize">size of the file to write</param>
        /// <param name="callback">callback for the result of the request</param>
        public WriteStart(string resourceName, uint filesize, HandleResponseDelegate callback)
            : base(callback)
        {
            m_resourceName = resourceName;
            m_filesize = filesize;
        }
        #endregion

        #region PackPayload
        /// <summary>
        /// Pack the response's arguments into a frame.
        /// </summary>
        /// <param name="frame">the frame in which to write the arguments</param>
        /// <returns>true if everything went well, false otherwise</returns>
        public override bool PackPayload(Frame frame)
        {
            // Length counts characters, so the resource name is expected to be single-byte ASCII;
            // e.g. "cfg" gives 1 + 3 + 1 + 4 = 9 bytes.
            int payloadLen = 1 + m_resourceName.Length + 1 + 4; // sub cmd + resource name + 0 + (file length)
            byte[] payload = new byte[payloadLen];
            int index = 0;

            // Sub Command (1 byte)
            payload[index++] = SubCommand;

            // Object ID (n bytes)
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(m_resourceName), 0, payload, 1, m_resourceName.Length);
            // The name is copied at offset 1 directly after the sub command, so index and the copy
            // offset agree.
            index += m_resourceName.Length;

            // Object ID terminator
            payload[index++] = 0x00;

            // file size
            Frame.WriteUInt32(payload, ref index, m_filesize);

            return frame.Payload(payload);
        }
        #endregion

        /// <summary>
        /// Handle the response back from the node. This is a shortcut for the user, to allow them to handle
        /// specific responses here, withou having to register a callback.
        /// </summary>
        /// <param name="response">the response from the node</param>
        /// <param name="requestState">request state describing the data transfer</param>
        #region HandleResponse
        public override Response OnResponse(Response response, RequestState requestState)
        {
            // ignore this response data if there is an error code that flows in
            if (response.Result.IsError())
            {
                // Error results are passed through untouched, without reading any payload.
                return response;
            }
            
            // the handler is the WriteState, as WriteStart is the first method to be called
            try
            {
                bool validSubCommand = false;

                // Reply layout read in order: sub command, error code, then two little-endian
                // words for resource id and segment size.
                byte reqSubCommandResponse = response.GetByte();

                // validSubCommand is always false here, so only the sub command comparison
                // decides.
                if (reqSubCommandResponse != SubCommand || validSubCommand)
                {
                    return new Response(new Result (Result.ErrorCode.ValidationErrorMismatchingSubCommand,
                        string.Format("WriteStart.OnResponse - mismatching sub command: expected {0}, found {1} instead", SubCommand, reqSubCommandResponse)));
                }

                byte reqErrorCode = response.GetByte();

                if (reqErrorCode != 0)
                {
                    // A nonzero RTU error code is cast directly into the Result error code.
                    return new Response(new Result(StatusCode(reqErrorCode),
                        string.Format("WriteStart.OnResponse - the RTU could not write the file (error code {0})", reqErrorCode)));
                }

                // The caller must supply a WriteState in the RequestState, since resource id and
                // segment size are stored there for the later transfer steps.
                WriteState commandHandlerState = requestState.State as WriteState;
                if (commandHandlerState == null)
                {
                    return new Response(new Result(Result.ErrorCode.Unknown, "BulkTransfer.WriteStart - ERROR: state is not a WriteState or is null"));
                }                

                // Resource Id (in LSB order -- little endian) (2 bytes)
                commandHandlerState.ResourceId = response.GetWord();

                // Segment Size (in LSB order -- little endian) (2 bytes)
                commandHandlerState.SegmentSize = response.GetWord();

                // Progress, not success, is returned with the segment size as data, because the
                // upload continues after this step.
                return new Response(new Result(Result.ErrorCode.Progress, "WriteStart"), commandHandlerState.SegmentSize);
            }
            catch (Exception exp)
            {
                // Any failure while reading the reply, such as a payload that is too short, is
                // reported as DataTypeMismatch.
                string msg = string.Format("BulkTransfer.WriteStart.OnResponse: error while handling the response.\n{0}", exp.Message);
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, msg));
            }          
        }
        #endregion
    }
}
