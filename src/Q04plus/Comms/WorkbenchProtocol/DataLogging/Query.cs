using System;
using System.Collections.Generic;

using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;
using Workbench.Q04plus.RtuDataLogging;

using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.DataLogging
{
  /// <summary>
  /// Request any new records in the data log since the last poll
  /// </summary>
  public class Query : JsonRPC.Request
  {
    private const string C_MethodName = "datalogQuery";

    public Query(HandleResponseDelegate callback, DateTime start, DateTime stop, int max)
      : base(callback, C_MethodName, null)
    {
      // DateTime values are taken as they are, so their Kind is never checked against the epoch.
      int from;
      int to;

      // The RTU expects epoch timestamps, which are in seconds since 1970-01-01 00:00:00.
      TimeSpan epochDifferenceFrom = start - new DateTime(1970, 1, 1);
      // Converts to whole seconds, for example 1970-01-02 00:00:00 gives 86400. Dates after early
      // 2038 are too large for an int.
      from = (int)epochDifferenceFrom.TotalSeconds;
      to = (int)(stop - new DateTime(1970, 1, 1)).TotalSeconds;

      // Parameters are set here instead of through the base constructor, because they are only
      // known after the conversion.
      m_parameters = new System.Collections.Generic.Dictionary<string, Object>()
      {
        {"start", from},
        {"stop", to},
        {"max", max}
      };
    }

    public override Response OnResponse(Response response, RequestState requestState)
    {
      // If the response is an error, return it upwards without further examination
      response = base.OnResponse(response, requestState);
      if (response.Result.IsError())
        return response;

      // Convert the response to JSON for simpler processing stages
      Comms.WorkbenchProtocol.JsonRPC.Response jsonResponse = response as Comms.WorkbenchProtocol.JsonRPC.Response;
      // Any error was already returned above, so only a successful response reaches this point.
      JToken responseData = jsonResponse.ReturnValue as JToken;

      // The JSON return value should be an object containing "records" (mandatory) and "stats" (optional)
      bool expectedDataPresent = responseData != null &&
        responseData[@"records"] != null;
      if (!expectedDataPresent)
        return new Response(new Result(Result.ErrorCode.JsonApplication, @"DataLogging.Query.OnResponse: data is null or does not contain all the required fields (records, [stats])"));
      else
        return new Response(new Result(), (Object)responseData);
    }

    /// <summary>
    /// Helper to translate from the Query response format to a List
    /// </summary>
    /// <param name="dataLog">returnedValue from a DataLogging.Query request</param>
    /// <returns>A list of data log records</returns>
    static public List<Record> GetDataLogRecords(Object dataLog)
    {
      // Convert the response to JSON for simpler processing stages
      JToken jsonData = dataLog as JToken;
      // Returns null rather than an empty list when the data or the records array is missing, so
      // callers must check for null.
      if (jsonData == null)
        return null;

      // Get all the "records"
      JArray records = jsonData[@"records"] as JArray;
      if (records == null)
        return null;

      // Create a list of Records
      List<Record> resultList = new List<Record>();
      foreach (JToken item in records)
      {
        // A record that lacks a numeric field makes the cast throw, which fails the whole list.
        Record entry = new Record()
        {
          Type = (string)item[@"type"],
          Index = (int)item[@"index"],
          Value = (double)item[@"value"],
          Timestamp = (int)item[@"timestamp"]
        };

        resultList.Add(entry);
      }

      return resultList;
    }
  }
}
