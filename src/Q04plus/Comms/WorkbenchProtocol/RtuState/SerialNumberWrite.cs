/*
 * Sends the "writeSerial" JSON-RPC request with the serial number as its only parameter. Base
 * errors are passed on, a null return value means success, and any returned data becomes a
 * JsonApplication error.
 */
#region Using Directives

using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

#endregion // Using Directives

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
  public class SerialNumberWrite : JsonRPC.Request
  {
    private const string C_MethodName = "writeSerial";

    /// <summary>
    /// The string is wrapped in a one-element array so that it goes out as a positional parameter
    /// list.
    /// </summary>
    public SerialNumberWrite (HandleResponseDelegate callback, string serialNumber)
      : base(callback, C_MethodName, new object[] { serialNumber })
    {   }

    public override Response OnResponse(Response response, RequestState requestState)
    {
      response = base.OnResponse(response, requestState);

      if (response.Result.IsError()) { return response; }

      JsonRPC.Response jsonRPCResponse = response as JsonRPC.Response;
      object value = jsonRPCResponse.ReturnValue;
      if (value != null) { return new Response(new Result(Result.ErrorCode.JsonApplication, "SerialNumberWrite.OnResponse: data is null or not a string")); }
      return new Response(new Result(), value);
    }
  }
}
