/*
 * Builds a request that writes digital outputs and checks the RTU's one-byte reply. The boolean
 * values are packed eight to a byte after the part filled by the base InitPayloadBuffer. The
 * quantity given to the constructor is stored by the base, but the packing uses the length of the
 * values array.
 */
using System;
using ProtocolStack = Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO
{
    public class WriteDigitals : Request
    {
        bool[] m_values;

        public WriteDigitals(HandleResponseDelegate callback, DataType type, UInt16 start,
            UInt16 quantity, bool[] values) : base(callback, type, start, quantity)
        {
            m_values = values;
        }

        public override Byte GetProtocolCommand()
        {
            return (Byte)ProtocolStack.Q04PlusPacketHandler.Command.WriteDigitals;
        }

        protected override int GetPayloadSize()
        {
            // A fixed 5 bytes plus the packed bits; for example, 10 values need 2 bytes, giving 7.
            return 5 + GetRequiredBytes();
        }

        private int GetRequiredBytes()
        {
            // Rounds up: 10 values give 10 / 8 = 1 with remainder 2, so 2 bytes, and an empty
            // array gives 0.
            int requiredBytes = m_values.Length / 8;
            if ((m_values.Length % 8) != 0) requiredBytes++;
            return requiredBytes;
        }

        public override bool PackPayload(Frame frame)
        {
            byte[] payload = new byte[GetPayloadSize()];
            int index = InitPayloadBuffer(payload);

            int requiredBytes = GetRequiredBytes();

            uint valueIndex = 0;
            // Loop through the required bytes to write and pack the digital values.
            for (uint i = 0; i < requiredBytes; ++i)
            {
                byte byteToWrite = 0;
                // Bit 0 holds the earliest value, so true, false, true packs to 0x05; bits past
                // the end of the array stay 0.
                for (int bitIndex = 0; bitIndex < 8; ++bitIndex)
                {
                    bool val = (valueIndex < m_values.Length) ? m_values[valueIndex++] : false;
                    byteToWrite |= (byte)((val ? 1 : 0) << bitIndex);
                }

                payload[index++] = byteToWrite;
            }

            return frame.Payload(payload);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            if ( response.Result.IsError() )
            {
                return response;
            }

            try
            {
                // A null Data makes GetType throw, which the catch also reports as
                // DataTypeMismatch.
                if ( !(response.Data is byte[]) )
                {
                    string errorMessage = String.Format("RtuIO.WriteDigitalsRequest.OnResponse: expected a byte[] (found {0} instead)",
                        response.Data.GetType().ToString());
                    return new Response(new Result(Result.ErrorCode.DataTypeMismatch, errorMessage));
                }
                byte[] data = (byte[])response.Data;
                if (data.Length != 1)
                {
                    string errorMessage = String.Format("RtuIO.WriteDigitalsRequest.OnResponse: expected one byte response (found {0} instead)",
                        data.Length);
                    return new Response(new Result(Result.ErrorCode.DataTypeMismatch, errorMessage));
                }
                byte code = data[0];


                // Reply code 0x15 maps to CommandFailed; any other single byte lets the original
                // response through unchanged.
                if( code == 0x15 )
                {
                    return new Response(new Result(Result.ErrorCode.CommandFailed, "The command has been executed on the RTU but it was not successful"));
                }
            }
            catch (Exception e)
            {
                string errorMessage = String.Format("RtuIO.WriteDigitalsRequest.OnResponse: error while handling the response.\n{0}",
                    e.Message);
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, errorMessage));
            }

            return response;
        }
    }

}
