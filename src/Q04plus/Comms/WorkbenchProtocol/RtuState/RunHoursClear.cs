/*
 * Sends the clearRunHours request with no parameters and turns its reply into a numeric result.
 * The base class's response handling runs first and any error it reports is passed back as it is;
 * otherwise the returned value must be numeric and is passed on as a double.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
    public class RunHoursClear : JsonRPC.Request
    {
        //-----------------------------------------------------
        // constants
        //
        private const string C_MethodName = "clearRunHours";

        /// <summary>
        /// The request carries no parameters; the callback receives the response built by
        /// OnResponse.
        /// </summary>
        public RunHoursClear(HandleResponseDelegate callback) :
            base(callback, C_MethodName, null)
        {
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // The base handler runs first, so a transport or JSON-RPC error is already in
            // response.Result before the payload is checked.
            response = base.OnResponse(response, requestState);

            if (response.Result.IsError())
                return response;

            JsonRPC.Response rpcResponse = response as JsonRPC.Response;
            object valueReturned = rpcResponse.ReturnValue;

            // A successful clear must return a number, read as double or, when whole, as long;
            // anything else becomes a JsonApplication error.
            if (valueReturned == null || !(valueReturned is double || valueReturned is long))
            {
                return new Response(new Result(Result.ErrorCode.JsonApplication,
                    "RunHoursClear.OnResponse: data is null or not a number"));
            }

            // Both accepted forms are widened to double, so callers see one type; for example a
            // long 12 becomes 12.0.
            return new Response(new Result(), System.Convert.ToDouble(valueReturned));
        }
    }
}
