/*
 * Sends the readDiagnostics JSON-RPC call with no parameters and turns its reply into a
 * CDiagnosticsCategory holding two string lists, enabled and saved. The base class parses the
 * JSON-RPC reply first, and only a successful result is read further.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;
using Newtonsoft.Json.Linq;
using static Workbench.Q04plus.RtuState.SystemData;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
    public class DiagnosticsRead : JsonRPC.Request
    {
        private const string C_MethodName = "readDiagnostics";
        private const string C_KeyCategory = "category";
        private const string C_KeyEnabled = "enabled";
        private const string C_KeySaved = "saved";

        public DiagnosticsRead(HandleResponseDelegate callback)
            : base(callback, C_MethodName, null)
        {
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // If the base parsing returns an error, that error is passed back unchanged.
            response = base.OnResponse(response, requestState);

            if (response.Result.IsError())
            {
                return response;
            }

            JsonRPC.Response jsonResponse = response as JsonRPC.Response;
            JContainer readResponse = jsonResponse.ReturnValue as JContainer;

            // Both keys must be present on the returned container; otherwise a JsonApplication
            // error replaces the response.
            bool valid = (null != readResponse) && (null != readResponse[C_KeyEnabled]) && (null != readResponse[C_KeySaved]);
            if (false == valid)
            {
                return new Response(new Result(Result.ErrorCode.JsonApplication, "DiagnosticsRead.OnResponse: data is null or not an array of objects"));
            }

            JToken enabledData = readResponse[C_KeyEnabled];

            if (null != enabledData)
            {
                enabledData = enabledData as JArray;
            }

            JToken savedData = readResponse[C_KeySaved];

            if (null != savedData)
            {
                savedData = savedData as JArray;
            }

            CDiagnosticsCategory cat = new CDiagnosticsCategory();

            // Each element is cast to string and appended in reply order, and the saved list below
            // is filled the same way.
            foreach (JToken enabled in enabledData)
            {
                cat.enabled.Add((string)enabled);
            }

            foreach (JToken saved in savedData)
            {
                cat.saved.Add((string)saved);
            }

            // The new response carries the category object as its data, with a fresh Result.
            response = new Response(new Result(), cat);

            return response;
        }
    }
}
