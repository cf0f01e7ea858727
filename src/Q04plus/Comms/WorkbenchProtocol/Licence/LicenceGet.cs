/*
 * Fetches the device licence over JSON-RPC and turns the reply into a LicenceGet.Data holding a
 * serial, a code and a feature map. OnResponse lets the base request handle the reply first and
 * passes any error straight back. It then requires a "licence" object containing all three keys
 * before building the data. Any missing piece yields a JsonApplication error instead of data.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.Licence
{
    public class LicenceGet: JsonRPC.Request
    {
        private const string C_MethodName = "getLicence";

        const string CKeyLicence = "licence";
        const string CKeySerialNumber = "serial";
        const string CKeyCode = "code";
        const string CKeyFeatures = "features";

        /// <summary>
        /// The request is sent with null parameters, so the call carries only the method name.
        /// </summary>
        public LicenceGet(HandleResponseDelegate callback)
            : base(callback, C_MethodName, null)
        {
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // The base handling runs before the error check, so a transport or RPC error is
            // returned as-is and the fields are never read.
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError())
            {
                return response;
            }

            var rpcResponse = response as JsonRPC.Response;
            JToken data = rpcResponse.ReturnValue as JToken;
            bool valid = true;
            JToken credentials = null;

            if (data == null || data[CKeyLicence] == null)
            {
                valid = false;
            }
            else
            {
                credentials = data[CKeyLicence];
                // A key that is present with a JSON null value still counts as present here, and
                // the casts below then give null.
                if (credentials == null || credentials[CKeySerialNumber] == null || credentials[CKeyCode] == null || credentials[CKeyFeatures] == null)
                {
                    valid = false;
                }
            }
            if (!valid)
            {
                return new Response(new Result(Result.ErrorCode.JsonApplication, "LicenceGet.OnResponse: data is null or does not contain all the required fields (serial number, code, features)"));
            }

            var licence = new LicenceGet.Data
            {
                SerialNumber = (string)credentials[CKeySerialNumber],
                Code = (string)credentials[CKeyCode],
                Features = credentials[CKeyFeatures].ToObject<Dictionary<string, bool>>()
            };
            return new Response(new Result(), licence);
        }

        public class Data
        {
            public string SerialNumber = "";
            public string Code = "";
            public Dictionary<string, bool> Features = new Dictionary<string, bool>();
        };

        
    }
}
