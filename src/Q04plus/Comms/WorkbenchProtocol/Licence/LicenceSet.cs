/*
 * Sends the "setLicence" JSON-RPC request with the caller's licence object as its parameters.
 * Errors from the base handling are passed on unchanged, and a null return value counts as
 * success.
 */
#region Using Directives

using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

#endregion // Using Directives

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.Licence
{
  public class LicenceSet : JsonRPC.Request
  {
    private const string C_MethodName = "setLicence";

    public LicenceSet (HandleResponseDelegate callback, object licenceInfo)
      : base(callback, C_MethodName, licenceInfo)
    {   }

    public override Response OnResponse(Response response, RequestState requestState)
    {
      response = base.OnResponse(response, requestState);

      if (response.Result.IsError()) { return response; }

      JsonRPC.Response jsonRPCResponse = response as JsonRPC.Response;
      object value = jsonRPCResponse.ReturnValue;
      // A non-null return value of any type becomes a JsonApplication error, whatever the value
      // holds.
      if (value != null) { return new Response(new Result(Result.ErrorCode.JsonApplication, "LicenceSet.OnResponse: data is null or not a string")); }
      return new Response(new Result(), value);
    }
  }
}
