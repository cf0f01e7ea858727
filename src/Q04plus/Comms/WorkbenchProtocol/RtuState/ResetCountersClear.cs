/*
 * Sends the clearResetCounters JSON-RPC call with no parameters and then judges the reply. Errors
 * from the base handling pass through unchanged, a null return value counts as success, and any
 * other return value becomes a JsonApplication error.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
    public class ResetCountersClear : JsonRPC.Request
    {
        private const string C_MethodName = "clearResetCounters";

        public ResetCountersClear(HandleResponseDelegate callback) : base(callback, C_MethodName, null)
        {
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // Sanity checks.
            response = base.OnResponse(response, requestState);
            if(response.Result.IsError())
            {
                return response;
            }

            JsonRPC.Response jRpcResponse = response as JsonRPC.Response;
            object data = jRpcResponse.ReturnValue;
            // Success is signalled by an empty result, so any returned data means the device
            // replied in an unexpected way.
            if(data != null)
            {
                return new Response(new Result(Result.ErrorCode.JsonApplication, $"ResetCountersClear.OnResponse: data is not null as expected as a successful result"));
            }
            return new Response(new Result(), data);
        }
    }
}
