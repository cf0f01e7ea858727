/*
 * Abstract base for every protocol request. It holds the response callback given at construction.
 * A subclass supplies three pieces: the command byte, packing its payload into a frame, and
 * turning a raw response into a result. The constants list the command byte values.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    public abstract class Request
    {
        protected event HandleResponseDelegate m_callback;

        public Request(HandleResponseDelegate callback)
        {
            m_callback = callback;
        }

        public virtual string GetDescription()
        {
            return "";
        }

        public abstract bool PackPayload(Frame frame);
        public abstract byte GetProtocolCommand();

        public abstract Response OnResponse(Response response, RequestState requestState);

        public string Method
        {
            // Uses the runtime type, so a ReadNetwork instance reports "ReadNetwork" rather than
            // its JSON-RPC method name "readNetwork".
            get { return GetType().Name; }
        }

        public HandleResponseDelegate Callback
        {
            get { return m_callback; }
        }

        public const byte CMD_REQ_REBOOT = (byte)17;
        public const byte CMD_LOAD_DEFAULT = (byte)18;

        public const byte CMD_BULK_TXFER = (byte)96;
        public const byte CMD_READ_DIG_DATA = (byte)97;
        public const byte CMD_WRITE_DIG_DATA = (byte)98;
        public const byte CMD_READ_ANL_DATA = (byte)99;
        public const byte CMD_WRITE_ANL_DATA = (byte)100;
        public const byte CMD_DIAGS_MSG = (byte)101;

        public const byte CMD_JSON_RPC = (byte)102;

        public const byte CMD_INVALID = (byte)255;
    }
}
