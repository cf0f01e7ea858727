using Newtonsoft.Json.Linq;
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;
using static Workbench.Q04plus.RtuState.SystemData;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
    public class RunHoursRead : JsonRPC.Request
    {
        const string C_MethodName = "readRunHours";

        public RunHoursRead(HandleResponseDelegate callback)
            : base(callback, C_MethodName, null)
        {
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // Chain to the base to see if we have processed an error condition at this layer
            response = base.OnResponse(response, requestState);

            // Errors already found by the base layer are passed back unchanged.
            if (response.Result.IsError())
                return response;

            // Read the run hours value
            JsonRPC.Response workbenchResponse = response as JsonRPC.Response;

            bool have_read_run_hours = true;
            // A JSON number read as double or, when whole, as long is accepted.
            if (!(workbenchResponse.ReturnValue is double || workbenchResponse.ReturnValue is long))
                have_read_run_hours = false;

            if (!have_read_run_hours)
                return new Response(new Result(Result.ErrorCode.JsonApplication, "RunHoursRead.OnResponse: data is null or does not contain all the required fields (min, max, current)"));

            double run_hours = System.Convert.ToDouble(workbenchResponse.ReturnValue);

            return new Response(new Result(), run_hours);
        }
    }
}
