/*
 * Two JSON-RPC requests with no parameters: one reads the RTU serial number and one reads its
 * real-time clock. Each one runs the base OnResponse first and passes its errors through
 * unchanged. It then checks the return value: the serial must be a string, and the clock must be a
 * JSON object with all six date and time fields. Bad data is reported as JsonApplication. On
 * success the Response carries the string, or a DateTime built from the six fields.
 */
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState {
    public class SerialNumberRead : JsonRPC.Request {
        #region  Constants 

        private const string C_MethodName = "readSerial";

        #endregion Constants

        public SerialNumberRead(HandleResponseDelegate callback) : base(callback, C_MethodName, null) {
        }

        public override Response OnResponse(Response response, RequestState requestState) {
            // The base handling runs first and produces the JsonRPC.Response whose ReturnValue is
            // read below.
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError())
                return response;
            var jsonResponse = response as JsonRPC.Response;
            object returnValue = jsonResponse.ReturnValue;
            // The `is string` test already rejects null. A string is handed back as the Response
            // data with a default Result.
            if (returnValue == null || !(returnValue is string))
                return new Response(new Result(Result.ErrorCode.JsonApplication,
                                               "SerialNumberRead.OnResponse: data is null or not a string"));
            return new Response(new Result(), returnValue);
        }
    }


    public class RTCTimeRead : JsonRPC.Request {
        #region  Constants 

        private const string C_MethodName = "readRTC";

        #endregion Constants

        public RTCTimeRead(HandleResponseDelegate callback) : base(callback, C_MethodName, null) {
        }

        public override Response OnResponse(Response response, RequestState requestState) {
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError())
                return response;
            var jsonResponse = response as JsonRPC.Response;
            // The `as JToken` cast turns a return value that is not a JSON token into null, so it
            // gets the same "data is null" error.
            var returnValue = jsonResponse.ReturnValue as JToken;
            if (returnValue == null)
                return new Response(new Result(Result.ErrorCode.JsonApplication,
                                               "RTCTimeRead.OnResponse: data is null"));
            //do we have all the date/time info?
            bool valid = response != null &&
                         returnValue["day"] != null &&
                         returnValue["month"] != null &&
                         returnValue["year"] != null &&
                         returnValue["hour"] != null &&
                         returnValue["minute"] != null &&
                         returnValue["second"] != null;
            if (!valid)
                return new Response(new Result(Result.ErrorCode.JsonApplication,
                                               "RTCTimeRead.OnResponse: data is null or does not contain all the required fields (year, month, day, hour, minutes, seconds)"));
            // Presence of each field was checked above; here each one is converted with the
            // explicit JToken-to-int conversion.
            int day = (int) returnValue["day"];
            int month = (int) returnValue["month"];
            int year = (int) returnValue["year"];
            int hour = (int) returnValue["hour"];
            int minute = (int) returnValue["minute"];
            int second = (int) returnValue["second"];
            // No range check is made on the fields, so a month of 13 or a day of 31 in February
            // is caught here and returned in a Result.
            System.DateTime ts;
            try {
                ts = new System.DateTime(year, month, day, hour, minute, second);
            } catch (System.ArgumentOutOfRangeException) {
                return new Response(new Result(Result.ErrorCode.JsonApplication,
                                               "RTCTimeRead.OnResponse: date/time fields are out of range"));
            }
            // The DateTime is built with Kind Unspecified; no time zone conversion is applied to
            // the RTU's values.
            return new Response(new Result(), ts);
        }
    }
}
