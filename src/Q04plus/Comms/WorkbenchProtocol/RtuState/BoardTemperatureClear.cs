/*
 * Calls the JSON-RPC method clearBoardTemperature with no parameters. After the base class has
 * parsed the reply, only a null return value counts as success; any other return value becomes a
 * JsonApplication error.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
    using Newtonsoft.Json.Linq;
    using Workbench.Q04plus.Model;

    public class BoardTemperatureClear : JsonRPC.Request
    {
        private const string C_MethodName = "clearBoardTemperature";

        public BoardTemperatureClear(HandleResponseDelegate callback)
            : base(callback, C_MethodName,  null)
        {
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // Base handling runs first, so transport and JSON-level errors are returned before the
            // return value is examined.
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError())
            {
                return response;
            }

            var workbenchResponse = response as JsonRPC.Response;
            var returnValue = workbenchResponse.ReturnValue;

            bool isNull = (returnValue == null);
            if (!isNull)
            {
            return new Response(new Result(Result.ErrorCode.JsonApplication, "BoardTemperatureClear.OnResponse: data is null or not a string"));
            }    

         return new Response(new Result(), returnValue);

        }
    }
}
