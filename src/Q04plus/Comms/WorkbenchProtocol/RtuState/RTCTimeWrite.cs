using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
  /// <summary>
  /// Send new date/time values to the RTU
  /// </summary>
  public class RTCTimeWrite : JsonRPC.Request
  {
    private const string C_MethodName = "writeRTC";

    public RTCTimeWrite(HandleResponseDelegate callback, DateTime dateTime)
      : base(callback, C_MethodName, DateTimeToObject(dateTime))
    {
    }

    /// <summary>
    /// The date is sent as separate fields, for example 5 March 2024 14:07:09 gives day 5, month 3,
    /// year 2024, hour 14, minute 7, second 9.
    /// </summary>
    static private object DateTimeToObject(DateTime dateTime)
    {
      System.Collections.Generic.Dictionary<string, Object> theParameters = new System.Collections.Generic.Dictionary<string, Object>();

      theParameters["day"] = dateTime.Day;
      theParameters["month"] = dateTime.Month;
      theParameters["year"] = dateTime.Year;
      theParameters["hour"] = dateTime.Hour;
      theParameters["minute"] = dateTime.Minute;
      theParameters["second"] = dateTime.Second;

      return (object) theParameters;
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
      // A successful write returns no data, so any non-null value is treated as an application
      // error.
      bool expectedDataMissing = returnValue == null;
      if (!expectedDataMissing)
        return new Response(new Result(Result.ErrorCode.JsonApplication, @"RTCTimeWrite.OnResponse: data is not null as expected as a successful result"));
      else
        return new Response(new Result(), returnValue);
    }
  }
}
