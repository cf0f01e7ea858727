namespace Workbench.Q04plus.Comms.WorkbenchProtocol.Legacy
{
    /// <summary>
    /// Asks the RTU to load its default configuration. Like Reboot, it has no payload and the
    /// RTU answers with one byte, NAK when the command failed.
    /// </summary>
    public class LoadDefaults : Request
    {
        public LoadDefaults(HandleResponseDelegate callback)
            : base(callback)
        {
        }

        public override byte GetProtocolCommand()
        {
            return (byte)ProtocolCommand.LoadDefaults;
        }

        public override bool PackPayload(Frame frame)
        {
            return frame.Payload(new byte[0]);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            if (response.Result.IsError())
                return response;

            byte[] data = response.Data as byte[];
            if (data == null || data.Length != 1)
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, "LoadDefaults.OnResponse: expected a one byte response"));

            if (data[0] == (byte)ProtocolCommand.Nak)
                return new Response(new Result(Result.ErrorCode.CommandFailed, "The command has been executed on the RTU but it was not successful"));

            return new Response(new Result(), data);
        }
    }
}
