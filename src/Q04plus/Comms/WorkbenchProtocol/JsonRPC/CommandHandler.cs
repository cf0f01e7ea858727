using Workbench.Q04plus;
using Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC
{
    /// <summary>
    /// Adds JSON-RPC request ids, numbering each request before it goes out.
    /// </summary>
    public class CommandHandler : WorkbenchProtocol.CommandHandler
    {
        private static int C_MaxRequestId = 255;

        private int m_requestId = 0;

        public CommandHandler(Q04PlusPacketHandler protocolStack) : base(protocolStack) { }

        public override string GetName()
        {
            return "JsonRPC.CommandHandler";
        }

        /// <summary>
        /// JsonRPC requests need ids that are unique. We need a request RequestId generator,
        /// and assign a request id before sending it.
        /// 
        /// NOTE: even though we allow more than one outstanding requests, we do not
        /// permit two 'candelableTasks' to be executed in parallel (this is controlled
        /// at the protocol handling level).
        /// </summary>
        /// <param name="request">the request to send</param>
        /// <returns>the result of sending the request</returns>
        #region SendRequest

        public Result SendRequest(Request request, int timeout, int attempts)
        {
            // Only this overload assigns an id; the inherited SendRequest overloads send without
            // renumbering, and timeout and attempts are not used here.
            int requestId = GenerateNewId();
            request.SetId(requestId);

            return SendRequest(request);
        }

        #endregion

        /// <summary>
        /// Generates a new request id for this request.
        /// NOTE: thread-safety. All messaging goes through the CommandHandler, so it is guaranteed
        /// that at least this function is thread-safe. /!\ If at some point, a special shortcut
        /// is implemented in order to send certain commands without going through the CommandHandler,
        /// then the GenerateNewId method has to become thread-safe.
        /// </summary>
        /// <returns>an id to assign to a new request</returns>
        #region GenerateNewId
        private int GenerateNewId()
        {
            // Ids run 1 to 255 and then wrap to 1, so 0 is never handed out; after 255 requests an
            // id is reused.
            m_requestId++;
            if (m_requestId > C_MaxRequestId)
            { 
                // Wrap around.
                m_requestId = 1;
            }
            return m_requestId;
        }
        #endregion
    }
}
