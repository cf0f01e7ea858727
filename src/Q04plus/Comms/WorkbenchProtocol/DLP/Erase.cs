/*
 * Sends the eraseDLP JSON-RPC call with no parameters. The base JsonRPC.Request.OnResponse first
 * parses the reply and checks its version, id and error field. This override then accepts a null
 * return value as the only success.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol.DLP
{
    /// <summary>
    /// This class provides the communication methods for performing an 'eraseDLP' JsonRPC request
    /// </summary>
    public class Erase : JsonRPC.Request
    {
        private const string C_MethodName = "eraseDLP";

        public Erase( HandleResponseDelegate callback )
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
            object data = jsonRpcResponse.ReturnValue;

            // The device reports success by returning null. Any non-null return value, even an
            // empty JSON object, is reported as a JsonApplication error.
            var isDataValid = ( data == null );
            if( !isDataValid )
            {
                return new Response( new Result( Result.ErrorCode.JsonApplication, "DLP.Erase.OnResponse: data is not null as expected as a successful result" ) );
            }
            else
            {
                return new Response( new Result(), data );
            }
        }
    }
}
