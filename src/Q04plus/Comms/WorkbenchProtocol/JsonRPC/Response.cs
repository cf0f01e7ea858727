using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC
{
	/// <summary>
	/// JSON-RPC view of a reply: ParseJson fills the version, id, result and error from the string
	/// held in m_data.
	/// </summary>
	public class Response : WorkbenchProtocol.Response
	{
		// Everything to do with the RPC part of the protocol

		private int m_requestId;
		private object m_returnValue;
		private Result m_returnError;

		private string m_jsonRpcVersion = "";

		public Response(Result result, object data)
			: base(result, data)
		{
		}

		public Response(Result result)
			: base(result)
		{
		}

		/// <summary>
		/// Failures come back as a Result and are not thrown; on success the fields are set and a
		/// default Result is returned.
		/// </summary>
		public Result ParseJson()
		{
			// The data here should be the m_data of worbench protocol should be as a string

			if (!(m_data is string))
			{
				return new Result(Result.ErrorCode.JsonWrongDataType, "Data should be a string");
			}

			try
			{
                var o = JsonConvert.DeserializeObject(m_data as string);

				// A JSON array or scalar gives null here, so the indexing below throws and is
				// reported as JsonCannotParse.
				JObject json = o as JObject;

                //Note that these will be the same for any workbench application, as per the requirements.
				if (json[Constants.C_JsonRPC] != null)
				{
					m_jsonRpcVersion = (string)json[Constants.C_JsonRPC];
				}

                if (json[Constants.C_RequestId] != null)
				{
					// The return value from the protocol should be the same as what was sent as request_id
					// This could be used to match it up to a transaction
					m_requestId = (int)json[Constants.C_RequestId];
				}

				if (json[Constants.C_Error] != null)
				{
                    // Missing error fields stay Success with empty strings, so an error object
                    // without a code still creates a ReturnError whose code says success.
                    Result.ErrorCode errorCode = WorkbenchProtocol.Result.ErrorCode.Success;
					string errorMessage = "";
					string errorData = "";

					JToken jsonError = json[Constants.C_Error];

					if (jsonError[Constants.C_ErrorCode] != null)
					{
                        // The numeric code is cast straight to the enum and not checked, so
                        // unknown device codes keep their raw value.
                        errorCode = (Result.ErrorCode)(Int32)jsonError[Constants.C_ErrorCode];
					}

					if (jsonError[Constants.C_ErrorMessage] != null)
					{
						errorMessage = (string)jsonError[Constants.C_ErrorMessage];
					}

					if (jsonError[Constants.C_ErrorData] != null)
					{
						errorData = (string)jsonError[Constants.C_ErrorData];
					}

					m_returnError = new Result(errorCode, errorMessage, errorData);
				}

                if (json[Constants.C_Result] != null)
				{
					// The result is converted to a plain object; a JSON null result is not treated
					// as a missing key.
					m_returnValue = json[Constants.C_Result].ToObject<object>();
				} 
			}
			catch (Exception ex)
			{
				// Bad parse!!!
				return new Result(Result.ErrorCode.JsonCannotParse, ex.Message);
			}

			return new Result();
		}


		// Public Get interfaces for all these things. Read only so there are no Set interfaces
		public string JsonRpcVersion
		{
			get
			{
				return m_jsonRpcVersion;
			}
		}

		public int Id
		{
			get
			{
				return m_requestId;
			}
		}

		public object ReturnValue
		{
			get
			{
				return m_returnValue;
			}
		}

        public Result ReturnError
        {
			get
			{
				return m_returnError;
			}
		}
	}
}
