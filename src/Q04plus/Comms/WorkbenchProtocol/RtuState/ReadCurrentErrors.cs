/*
 * Defines two JSON-RPC requests. ReadCurrentErrors calls "readCurrentErrors" without parameters
 * and turns a reply object holding five boolean flags into a SystemData.CCurrentErrors.
 * DiagnosticsWrite sends a CDiagnosticsCategory as the parameters of "writeDiagnostics" and
 * expects an empty return value. Both first let the base Request handle the response and pass any
 * error it reports through unchanged, then report a malformed reply as a JsonApplication error.
 */
using Newtonsoft.Json.Linq;
using System;
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;
using Workbench.Q04plus.RtuState;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
    public class ReadCurrentErrors : JsonRPC.Request
    {
        /// <summary>
        /// Each name is both the JSON key read from the reply and the key of the Flags entry filled
        /// in, so renaming one changes both sides.
        /// </summary>
        public static String C_SupplyVoltage    = "supplyVoltage";
        public static String C_QCommsSlave      = "QCOMMSSlave";
        public static String C_IPBMaster        = "IPBMaster";
        public static String C_DLP              = "DLP";
        public static String C_MODBUSMaster     = "MODBUSMaster";
        
        private const string C_MethodName       = "readCurrentErrors";


        public ReadCurrentErrors(HandleResponseDelegate callback) : base(callback, C_MethodName, null) { }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError()) return response;

            var json = response as JsonRPC.Response;
            JToken payload = json.ReturnValue as JToken;     

            bool isPayloadValid = true;
            // The reply must be an object holding all five keys; the object indexer returns null
            // for a missing key, and a single missing key fails the whole reply.
            if (((payload == null) || (payload[C_SupplyVoltage] == null) || (payload[C_QCommsSlave] == null) || 
                (payload[C_IPBMaster] == null) || (payload[C_DLP] == null) || (payload[C_MODBUSMaster] == null) )) {
                isPayloadValid = false;                                    
            }

            if (!isPayloadValid) {
                return new Response(new Result(Result.ErrorCode.JsonApplication, "ReadCurrentErrors.OnResponse: data is null or does not contain all the required fields (SupplyVoltage, QCommsSlave, IPBMaster, DLP, MODBUSMaster)"));
            }
            
            var errors = new SystemData.CCurrentErrors();
            // A key that is present but holds a JSON null passes the check above, yet makes this
            // cast throw instead of producing an error result.
            errors.Flags[C_SupplyVoltage] = (bool)payload[C_SupplyVoltage];
            errors.Flags[C_QCommsSlave]   = (bool)payload[C_QCommsSlave]; 
            errors.Flags[C_IPBMaster]     = (bool)payload[C_IPBMaster];
            errors.Flags[C_DLP]           = (bool)payload[C_DLP];
            errors.Flags[C_MODBUSMaster]  = (bool)payload[C_MODBUSMaster];
            
            // The success result carries the filled flags object as its value.
            return new Response(new Result(), errors); 
       }
    }

    public class DiagnosticsWrite : JsonRPC.Request
    {
        private const string C_MethodName  = "writeDiagnostics";

        public DiagnosticsWrite(HandleResponseDelegate callback, SystemData.CDiagnosticsCategory categories) : base(callback, C_MethodName, categories) { }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError()) return response;

            var json = response as JsonRPC.Response;
            object payload = json.ReturnValue;

            // Success means the call returned nothing, so any return value is reported as an
            // error.
            if (payload != null) {
                return new Response(new Result(Result.ErrorCode.JsonApplication, "DiagnosticsWrite.OnResponse: data is not null as expected as a successful result"));
            }
            
            return new Response(new Result(), payload);
        }
    }
}
