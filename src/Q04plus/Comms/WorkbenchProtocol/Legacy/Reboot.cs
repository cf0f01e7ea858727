/*
 * Asks the RTU to reboot using the RemoteReboot protocol command with an empty payload, and reads
 * the one-byte reply. Nak becomes CommandFailed, and any other byte is a success that returns the
 * reply bytes unchanged. Replies that are not a one-byte array, and any exception while checking
 * them, are reported as DataTypeMismatch.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol.Legacy
{
    public class Reboot : Request
    {
        /// <remarks>The default callback can be null in case the caller is not interested in the response</remarks>
        public Reboot(HandleResponseDelegate callback)
            : base(callback)
        {
        }

        public override byte GetProtocolCommand()
        {
            return (byte)ProtocolCommand.RemoteReboot;
        }

        public override bool PackPayload(Frame frame)
        {
            // The command byte alone carries the request, so no payload bytes are sent.
            byte[] payload = new byte[0];

            return frame.Payload(payload);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            if (response.Result.IsError()) {
                return response;
            }

            // A reboot response consists of a single byte. A 0x15 (nak) means that
            // the reboot request was not successful; any other value is a success.
            try {
                // If Data is null, the is-test fails and the GetType call throws, which the catch
                // below turns into DataTypeMismatch.
                if (!(response.Data is byte[])) {
                    string message = string.Format("Reboot.OnResponse: expected a byte[] (found {0} instead)",
                        response.Data.GetType().ToString());
                    return new Response(new Result(Result.ErrorCode.DataTypeMismatch, message));
                }
                byte[] data = (byte[])response.Data;
                if (data.Length != 1) {
                    string message = string.Format("Reboot.OnResponse: expected one byte response (found {0} instead)",
                        data.Length);
                    return new Response(new Result(Result.ErrorCode.DataTypeMismatch, message));
                }
                else {
                    byte protocolCommand = data[0];
                    if (protocolCommand == (byte)ProtocolCommand.Nak) {
                        return new Response(new Result(Result.ErrorCode.CommandFailed, "The command has been executed on the RTU but it was not successful"));
                    }
                    else
                    {
                        // Success hands back the original reply bytes, so callers can still see
                        // which byte was returned.
                        return new Response(new Result(), response.Data);
                    }
                }
            }
            catch (System.Exception e) {
                string message = string.Format("Reboot.OnResponse: error while handling the response.\n{0}", e.Message);
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, message));
            }
        }
    }
}
