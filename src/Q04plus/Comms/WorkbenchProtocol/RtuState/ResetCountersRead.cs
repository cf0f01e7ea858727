/*
 * Sends a "readResetCounters" request with no parameters and turns the reply into a CResetCounters
 * object. Errors already set by the base layer are passed through unchanged. A reply without a
 * "resets" field becomes a JsonApplication error.
 */
using Newtonsoft.Json.Linq;
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
  public class ResetCountersRead : JsonRPC.Request
  {
    const string C_MethodName = @"readResetCounters";

    public ResetCountersRead( HandleResponseDelegate callback )
      : base( callback, C_MethodName, null )
    {
    }

    public override Response OnResponse( Response response, RequestState requestState )
    {
      // Chain to the base to see if we have processed an error condition at this layer
      response = base.OnResponse( response, requestState );

      if ( response.Result.IsError() )
        return response;

      // Read the reset counters value
      JsonRPC.Response workbenchResponse = response as JsonRPC.Response;

      bool haveReadData = true;
      // "as JToken" yields null when the return value is not a JToken, and the next check treats
      // that as missing data.
      JToken responseData = workbenchResponse.ReturnValue as JToken;
      // The null test comes first so the indexer is never called on a null token.
      if ( (null == responseData) || ( responseData["resets"] == null ) )
        haveReadData = false;

      if ( !haveReadData )
        return new Response( new Result( Result.ErrorCode.JsonApplication, "ResetCountersRead.OnResponse: data is null or does not contain all the required fields (software, watchdog, power)" ) );

      // The explicit JToken-to-int conversion reads "resets" as a whole number, and only that
      // field is copied into the result.
      Workbench.Q04plus.RtuState.SystemData.CResetCounters resetCounters = new Workbench.Q04plus.RtuState.SystemData.CResetCounters
      {
        Resets = (int)responseData["resets"]
      };

      // The error-free Result is paired with the counters object as the response's return value.
      return new Response( new Result(), resetCounters );
    }
  }
}
