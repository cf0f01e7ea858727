namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    /// <summary>
    /// A request on its way through the protocol stack: the request itself, the callback of the
    /// client, the handler that processes the reply, a handler-specific state (EState, ReadState,
    /// WriteState) and the comms parameters (timeout, attempts).
    /// </summary>
    public class RequestState
    {
        public Request Request;
        public HandleResponseDelegate ResponseCallback;
        public object State;
        public CommsParams CommsParams;
        public CommandHandler Handler;
    }
}
