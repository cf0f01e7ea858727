/*
 * Sends the JSON-RPC method readBoardTemperature with no parameters and turns its result into a
 * BoardTemperature holding the min, max and current readings.
 */
using Newtonsoft.Json.Linq;
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
    public class BoardTemperatureRead : JsonRPC.Request
    {
        private const string C_MethodName = "readBoardTemperature";

        public BoardTemperatureRead(HandleResponseDelegate callback)
            : base(callback, C_MethodName, null)
        { }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // first check if JSON request was processed correctly
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError())
            {
                return response;
            }

            // unpack result
            var r = response as JsonRPC.Response;
            JToken resultData = r.ReturnValue as JToken;

            // Casting to object makes each test a plain reference check. Only the presence of the
            // three keys is checked here, not whether their values convert to float.
            bool containsRequiredFields = (object)resultData != null && (object)resultData["min"] != null && (object)resultData["max"] != null && (object)resultData["current"] != null;
            if (containsRequiredFields == false)
            {
                return new Response(new Result(Result.ErrorCode.JsonApplication, $"{nameof(BoardTemperatureRead)}.{nameof(OnResponse)}: data is null or does not contain all the required fields (min, max, current)"));
            }

            var data = new Workbench.Q04plus.RtuState.SystemData.BoardTemperature()
            {
                Min = (float) resultData["min"],
                Max = (float) resultData["max"],
                Current = (float) resultData["current"]
            };

            // Success is returned with a default Result, and the BoardTemperature is attached as
            // the response data.
            return new Response(new Result(), data);
        }
    }

}
