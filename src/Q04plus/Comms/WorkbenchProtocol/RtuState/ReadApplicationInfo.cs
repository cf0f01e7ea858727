/*
 * Reads name, version, issue and build date from either the application or the bootloader over
 * JSON-RPC and returns them as a CApplicationInfo. The constructor picks readBootloaderInfo for
 * AppType.Bootloader and readApplicationInfo for None or Application, and sends no parameters.
 * OnResponse passes base errors through and checks the four fields. When version is present but
 * another field is missing, it fills in placeholders so that bootloader replies also succeed.
 */
using System;
using Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC;

using System.Timers;
using static Workbench.Q04plus.RtuState.SystemData;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
    public class ReadApplicationInfo : JsonRPC.Request
    {
        public enum AppType
        {
            None,
            Bootloader,
            Application
        }

        // Method Name
        private const string C_ApplicationMethodName = "readApplicationInfo";
        private const string C_BootloaderMethodName = "readBootloaderInfo";

        public static string C_ReadApplicationInfo_Name = "name";
        public static string C_ReadApplicationInfo_Version = "version";
        public static string C_ReadApplicationInfo_Issue = "issue";
        public static string C_ReadApplicationInfo_BuildDate = "buildDate";

        public static string C_ReadBootLoaderInfo_Version = "version";

        private AppType m_appType;

        public ReadApplicationInfo(AppType type, HandleResponseDelegate callback)
            : base(callback, type == AppType.Bootloader ? C_BootloaderMethodName : C_ApplicationMethodName, null)
        {
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError())
            {
                return response;
            }

            JsonRPC.Response rpcResponse = response  as JsonRPC.Response;
            Newtonsoft.Json.Linq.JToken returnValue = rpcResponse.ReturnValue as Newtonsoft.Json.Linq.JToken;

            bool validData = true;

                // check the data has all the fields

            if (returnValue == null
                || returnValue[C_ReadApplicationInfo_Name] == null
                || returnValue[C_ReadApplicationInfo_Version] == null
                || returnValue[C_ReadApplicationInfo_Issue] == null
                || returnValue[C_ReadApplicationInfo_BuildDate] == null
                )
            {
                validData = false;
            }

            // check if the version field is here, which means it is a Bootloader
            if (returnValue != null && returnValue[C_ReadBootLoaderInfo_Version] != null)
            {
                // check if the application is valid
                if (validData == false)
                {
                    // Data for bootloaders for name and build date is null, and issue to 0
                    returnValue[C_ReadApplicationInfo_Name] = "n/a";
                    // C_ReadBootLoaderInfo_Version is the same key as the application version, so
                    // this branch applies to any reply that has a version but lacks another field.
                    // All three placeholders are written onto the returned JToken itself,
                    // overwriting name, issue or build date even if the reply contained them.
                    returnValue[C_ReadApplicationInfo_Issue] = 0;
                    returnValue[C_ReadApplicationInfo_BuildDate] = "n/a";

                    validData = true;
                }
            }

            // This is still false only when the return value is null or version is missing.
            if (validData == false)
            {
                return new Response(new Result(Result.ErrorCode.JsonApplication, "ReadApplicationInfo.OnResponse: data is null or does not contain all the required fields (name, version, issue, build date)"));
            }
            
            // build the result
            CApplicationInfo appInfo = new CApplicationInfo
            {
                Name = (string)returnValue[C_ReadApplicationInfo_Name],
                Version = (string)returnValue[C_ReadApplicationInfo_Version],
                Issue = (int)returnValue[C_ReadApplicationInfo_Issue],
                BuildDate = (string)returnValue[C_ReadApplicationInfo_BuildDate]
            };

            // The CApplicationInfo goes back as the response data with a success Result. For a
            // reply that has a version but lacks another field, it holds "n/a", 0 and "n/a".
            return new Response(new Result(), appInfo);
        }
    }
}
