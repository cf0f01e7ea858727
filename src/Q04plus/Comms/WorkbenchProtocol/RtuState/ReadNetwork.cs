/*
 * Sends the readNetwork JSON-RPC call with no parameters and turns the reply into a CNetworkInfo.
 * The base OnResponse parses the frame and checks version, id and error. This override then
 * requires the return value to be a JSON token holding address, netmask, gateway and name, and
 * copies each one as a string.
 */
using Newtonsoft.Json.Linq;
using static Workbench.Q04plus.RtuState.SystemData;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
    /// <summary>
    /// This class provides the communication methods for performing an 'readNetwork' JsonRPC request
    /// </summary>
    public class ReadNetwork : JsonRPC.Request
    {
        private const string C_MethodName = "readNetwork";

        // Response names
        private const string C_ResponseValueName_Address = "address";
        private const string C_ResponseValueName_Netmask = "netmask";
        private const string C_ResponseValueName_Gateway = "gateway";
        private const string C_ResponseValueName_Hostname = "name";

        public ReadNetwork( HandleResponseDelegate callback )
            : base( callback, C_MethodName, null )
        {
        }

        public override Response OnResponse( Response response, RequestState requestState )
        {
            response = base.OnResponse( response, requestState );

            if( response.Result.IsError() )
            {
                return response;
            }

            JsonRPC.Response jsonRpcResponse = ( response as JsonRPC.Response );

            // The as cast leaves data null when ReturnValue is not a JToken, and the check below
            // reports that as an error.
            JToken data = jsonRpcResponse.ReturnValue as JToken;

            // All four keys must be present. A key whose value is JSON null still counts as
            // present, and the string cast below then yields null for that field.
            var isDataValid = ( response != null ) &&
                              ( data != null ) &&
                              ( data[ C_ResponseValueName_Address ] != null ) &&
                              ( data[ C_ResponseValueName_Netmask ] != null ) &&
                              ( data[ C_ResponseValueName_Gateway ] != null ) &&
                              ( data[ C_ResponseValueName_Hostname ] != null );
            if( !isDataValid )
            {
                return new Response( new Result( Result.ErrorCode.JsonApplication, "ReadNetwork.OnResponse: data is null or does not contain all the required fields (address, netmask, gateway, name)" ) );
            }
            else
            {
                var contents = new CNetworkInfo
                {
                    Address = ( string )data[ C_ResponseValueName_Address ],
                    Netmask = ( string )data[ C_ResponseValueName_Netmask ],
                    Gateway = ( string )data[ C_ResponseValueName_Gateway ],
                    Hostname = ( string )data[ C_ResponseValueName_Hostname ]
                };

                // The successful response carries the CNetworkInfo as its data in place of the raw
                // JSON.
                return new Response( new Result(), contents );
            }
        }
    }
}
