/*
 * Sends a JSON-RPC method with no parameters. The reply is accepted only when the base handling
 * reports no error and the return value is null.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC
{
    /// <summary>
    /// A JSON-RPC command without parameters whose successful result is null (e.g. enableDLP).
    /// </summary>
    public class SimpleCommandRequest : Request
    {
        public SimpleCommandRequest(string method, HandleResponseDelegate callback)
            : base(callback, method, null)
        {
        }

        public override WorkbenchProtocol.Response OnResponse(WorkbenchProtocol.Response response, RequestState requestState)
        {
            // The base handling runs first, and its errors are passed back unchanged.
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError())
                return response;

            object value = (response as Response).ReturnValue;
            if (value != null)
                return new Response(new Result(Result.ErrorCode.JsonApplication,
                    string.Format("{0}.OnResponse: data is not null as expected as a successful result", m_methodName)));

            // value is always null here, so the success response carries no data.
            return new Response(new Result(), value);
        }
    }
}
