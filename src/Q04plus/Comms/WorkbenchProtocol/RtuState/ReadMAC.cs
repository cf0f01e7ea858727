/*
 * Two parameterless JSON-RPC reads that follow one pattern: the base request parses the reply,
 * then each checks the type of ReturnValue and wraps it in a success response. ReadMAC wants a
 * string. ReadSupplyVoltage accepts a double or a long and always returns a double.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState
{
    /// <summary>
    /// Reads the MAC address of the RTU's Ethernet port, as a string.
    /// </summary>
    public class ReadMAC : JsonRPC.Request
    {
        private const string C_MethodName = "readMAC";

        public ReadMAC(HandleResponseDelegate callback) : base(callback, C_MethodName, null)
        {
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError())
                return response;

            object returnValue = (response as JsonRPC.Response).ReturnValue;
            // A null return value also fails this type test, so it is reported as the same error.
            if (!(returnValue is string))
                return new Response(new Result(Result.ErrorCode.JsonApplication, "ReadMAC.OnResponse: data is null or not a string"));

            return new Response(new Result(), returnValue);
        }
    }

    /// <summary>
    /// Reads the supply voltage of the RTU, in volts, as a double.
    /// </summary>
    public class ReadSupplyVoltage : JsonRPC.Request
    {
        private const string C_MethodName = "readSupplyVoltage";

        public ReadSupplyVoltage(HandleResponseDelegate callback) : base(callback, C_MethodName, null)
        {
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            response = base.OnResponse(response, requestState);
            if (response.Result.IsError())
                return response;

            object returnValue = (response as JsonRPC.Response).ReturnValue;
            // Both whole and fractional numbers are accepted; for example, a long 12 is returned
            // below as the double 12.0.
            if (!(returnValue is double) && !(returnValue is long))
                return new Response(new Result(Result.ErrorCode.JsonApplication, "ReadSupplyVoltage.OnResponse: data is null or not a number"));

            return new Response(new Result(), System.Convert.ToDouble(returnValue));
        }
    }
}
