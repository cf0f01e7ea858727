/*
 * Builds the parameterless "enableDLP" JSON-RPC request and checks its reply. Errors from the base
 * response handling are passed on unchanged.
 */
#region Using Directives

using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

#endregion // Using Directives

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.DLP
{
  public class Enable : JsonRPC.Request
  {
    private const string C_MethodName = "enableDLP";

    public Enable (HandleResponseDelegate callback)
      : base(callback, C_MethodName, null)
    {   }

    public override Response OnResponse(Response response, RequestState requestState)
    {
      response = base.OnResponse(response, requestState);

      if (response.Result.IsError()) { return response; }

      JsonRPC.Response jsonRPCResponse = response as JsonRPC.Response;
      object value = jsonRPCResponse.ReturnValue;
      // A null return value means success. Any returned data becomes a JsonApplication error, so
      // callers get null data only on success.
      if (value != null) { return new Response(new Result(Result.ErrorCode.JsonApplication, "DLP.Enable.OnResponse: data is not null as expected as a successful result")); }
      return new Response(new Result(), value);
    }
  }
}
