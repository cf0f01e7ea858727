using System;

using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.DLP
{
  /// <summary>
  /// Request the RTU to reload the DLP
  /// </summary>
  public class Reload : JsonRPC.Request
  {
    private const string C_MethodName = "reloadDLP";

    public Reload(HandleResponseDelegate callback)
      : base(callback, C_MethodName, null/*no parameters for this request*/)
    {
    }

    public override Response OnResponse(Response response, RequestState requestState)
    {
      // If the response is an error, return it upwards without further examination
      response = base.OnResponse(response, requestState);
      if (response.Result.IsError())
        return response;

      // Convert the response to JSON for simpler processing stages
      Comms.WorkbenchProtocol.JsonRPC.Response jsonResponse = response as Comms.WorkbenchProtocol.JsonRPC.Response;

      // The JSON response should contain a null return value if the protocol is correct
      Object returnValue = jsonResponse.ReturnValue as Object;
      // Success means a null return value; anything else is reported as a JSON application error.
      bool expectedDataMissing = returnValue == null;
      if (!expectedDataMissing)
        return new Response(new Result(Result.ErrorCode.JsonApplication, @"DLP.Reload.OnResponse: data is not null as expected as a successful result"));
      else
        return new Response(new Result(), returnValue);
    }
  }
}
