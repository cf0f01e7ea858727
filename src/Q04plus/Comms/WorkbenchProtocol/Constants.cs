/*
 * Holds the JSON-RPC 2.0 version string and the member names used to build and read protocol
 * messages, including the keys of the error object.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    public static class Constants
    {
        public static string C_Version = "2.0";

        public static string C_JsonRPC = "jsonrpc";
        public static string C_RequestId = "id";
        public static string C_Method = "method";
        public static string C_Params = "params";
        public static string C_Result = "result";

        public static string C_Error = "error";
        public static string C_ErrorCode = "code";
        public static string C_ErrorMessage = "message";
        public static string C_ErrorData = "data";
    }
}
