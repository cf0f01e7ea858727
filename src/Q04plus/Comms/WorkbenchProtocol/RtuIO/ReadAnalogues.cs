/*
 * Builds a read request for a run of analogue points and turns the RTU's reply bytes into AIOPoint
 * values. The payload is a buffer of the base's payload size, filled by InitPayloadBuffer alone.
 * OnResponse decodes two bytes per point into a Data object that echoes the request's Start,
 * Quantity and Type. Any decoding exception becomes a DataTypeMismatch result.
 */
using System;
using System.Diagnostics;
using ProtocolStack = Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO
{
    public class ReadAnalogues : Request
    {
        /// <summary>
        /// Nothing shown here changes it, so each successful reply is also written to the debug
        /// output.
        /// </summary>
        bool m_debugPrint = true;

        public ReadAnalogues(HandleResponseDelegate callback, DataType type, UInt16 start,
            UInt16 quantity) : base(callback, type, start, quantity)
        {
        }

        public override Byte GetProtocolCommand()
        {
            return (Byte)ProtocolStack.Q04PlusPacketHandler.Command.ReadAnalogues;
        }

        public override bool PackPayload(Frame frame)
        {
            byte[] payload = new byte[GetPayloadSize()];
            int index = InitPayloadBuffer(payload);
            return frame.Payload(payload);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            // A transport error is passed back unchanged, without decoding.
            if ( response.Result.IsError() )
            {
                return response;
            }

            try
            {
                // If Data is not a byte array this yields null, and the indexing below then throws
                // into the catch.
                byte[] data = response.Data as byte[];
                if( m_debugPrint == true )
                {
                    Debug.WriteLine(DebugFormatReadData(Start, Quantity, data));
                }

                Data decoded = new Data { Start = Start, Quantity = Quantity, Type = Type, Values = GetIOPoints(Start, Quantity, data) };
                return new Response(new Result(), decoded);
            }
            catch (Exception e)
            {
                string errorMessage = String.Format("RtuIO.ReadAnaloguesRequest.OnResponse: error while handling the response.\n{0}",
                    e.Message);
                return new Response(new Result(Result.ErrorCode.DataTypeMismatch, errorMessage));
            }
        }

        private AIOPoint[] GetIOPoints(UInt16 start, UInt16 quantity, byte[] data)
        {
            AIOPoint[] ioPoints = new AIOPoint[quantity];

            for( int i = 0; i < quantity; ++i)
            {
                // Each value is big-endian: bytes 0x01, 0x2C give 1 * 256 + 44 = 300. Data shorter
                // than 2 * quantity bytes throws IndexOutOfRange, which OnResponse reports as
                // DataTypeMismatch.
                ioPoints[i] = new AIOPoint((UInt16)( (data[i * 2] * 256) + data[i * 2 + 1]));
            }

            return ioPoints;
        }

        private string DebugFormatReadData(UInt16 start, UInt16 quantity, byte[] data)
        {
            string bytes = "";
            for (int i = 0; i < quantity; ++i)
            {
                // Writes the index, then the value in hex, so point 0 holding 300 shows as "0:12c
                // ".
                bytes += String.Format("{1}:{0:x2} ", (UInt16)((data[i * 2] * 256) + data[i * 2 + 1]), i);
            }

            return bytes;
        }

    }
}
