/*
 * Runs one named hardware self-test through the JSON-RPC method testHardware and turns the reply
 * into a CSelfTestTestResult. OnResponse first lets the base Request handle the reply and passes
 * its errors through unchanged. It then requires passed and message in the returned object, while
 * value is optional.
 */
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;
using static Workbench.Q04plus.RtuState.SystemData;

using System.Timers;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState 
{
    public class HardwareTest : JsonRPC.Request
    {
        // Method Name
        private const string C_MethodName = "testHardware";

        public static string C_Passed = "passed";
        public static string C_Message = "message";
        public static string C_Value = "value";

        /// <summary>
        /// The test name is sent as the only positional parameter.
        /// </summary>
        public HardwareTest(HandleResponseDelegate callback, string testName)
            : base(callback, C_MethodName, new object[] { testName })
        {
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError())
            {
                return response;
            }

            JsonRPC.Response rpcResponse = response as JsonRPC.Response;
            Newtonsoft.Json.Linq.JToken returnValue = rpcResponse.ReturnValue as Newtonsoft.Json.Linq.JToken;

            bool validData = true;

            // check the data has all the fields
            if (returnValue == null
                || returnValue[C_Passed] == null
                || returnValue[C_Message] == null
                )
            {
                validData = false;
            }

            if (validData == false)
            {
                // A null return value, or a missing passed or message field, becomes a
                // JsonApplication error with no data.
                return new Response(new Result(Result.ErrorCode.JsonApplication, "HardwareTest.OnResponse: data is null or does not contain all the required fields (passed, message)"));
            }

            // build the result
            CSelfTestTestResult testResult = new CSelfTestTestResult
            {
                Passed = (bool)returnValue[C_Passed],
                Message = (string)returnValue[C_Message],
                Value = (string)returnValue[C_Value]
            };

            // Value is read with a string cast, which Json.NET turns into null when the field is
            // absent. The result object travels as the response data with a success Result.
            return new Response(new Result(), testResult);
        }
    }
}
