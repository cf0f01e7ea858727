/*
 * Base for JSON-RPC requests. The constructor stores a method name and optional parameters.
 * PackPayload serializes them, with the request id, into a JSON object inside a frame sent under
 * CMD_JSON_RPC. OnResponse decodes the reply bytes as ASCII, parses them, and checks the version,
 * id and error field, so derived requests only interpret the return value. SetId sets the id that
 * both the outgoing object and the reply check read; if it is never called, the id stays 0.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC
{
    public class Request : WorkbenchProtocol.Request
    {
        protected string m_methodName = "";
        protected object m_parameters;
        private int m_id;

        public Request( HandleResponseDelegate callback, string method, object parameters )
            : base( callback )
        {
            m_methodName = method;
            m_parameters = parameters;
        }

        public override byte GetProtocolCommand()
        {
            return CMD_JSON_RPC;
        }

        public void SetId( int id )
        {
            m_id = id;
        }

        public override bool PackPayload( Frame frame )
        {
            string rpc = ToJson();

            return frame.Payload( rpc );
        }

        private string ToJson()
        {
            var json = new Dictionary<string, object>();
            json[ Constants.C_JsonRPC ] = Constants.C_Version;
            json[ Constants.C_RequestId ] = m_id;
            json[ Constants.C_Method ] = m_methodName;

            // The params member is left out entirely when no parameters were given, as with
            // requests that pass null.
            if( m_parameters != null )
            {
                json[ Constants.C_Params ] = m_parameters;
            }
            return JsonConvert.SerializeObject( json, new JsonSerializerSettings() );
        }

        public override WorkbenchProtocol.Response OnResponse( WorkbenchProtocol.Response wbpResponse, RequestState requestState )
        {
            if( wbpResponse.Result.IsError() )
            {
                return wbpResponse;
            }

            try
            {
                // Data is expected to be a byte array. Any other type makes buffer null, so
                // GetString throws and the catch below reports JsonResponseHandlingError.
                byte[] buffer = ( wbpResponse.Data as byte[] );
                string json = Encoding.ASCII.GetString( buffer );

                var response = new JsonRPC.Response( new Result(), json );
                var result = response.ParseJson();
                if( result.IsError() )
                {
                    return new Response( result );  // return error
                }

                if( response.JsonRpcVersion != Constants.C_Version )
                {
                    return new Response( new Result( Result.ErrorCode.JsonUnsupportedVersion, "JsonRpcVersionNotSupported" ) );
                }

                // The reply id must equal the id that was sent. For example, a request packed with
                // id 7 rejects a reply carrying id 8.
                if( m_id != response.Id )
                {
                    return new Response( new Result( Result.ErrorCode.JsonIdMismatch, "JsonRpcRequestIdMismatch" ) );
                }

                // An error reported by the device becomes the result of the returned response,
                // with null data.
                if( response.ReturnError != null )
                {
                    return new Response( response.ReturnError, null );
                }

                // On success the parsed JsonRPC.Response itself is returned, so derived classes
                // can cast it and read ReturnValue.
                return response;
            }
            catch( Exception ex )
            {
                return new Response( new Result( Result.ErrorCode.JsonResponseHandlingError, "Exception within JsonRPC.Request.OnResponse", ex.Message ) );
            }
        }
    }
}
