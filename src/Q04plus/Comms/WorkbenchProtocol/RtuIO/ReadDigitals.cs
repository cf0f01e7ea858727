/*
 * Reads a run of digital I/O points from an RTU. The constructor hands type, start and quantity to
 * the base request, GetProtocolCommand names the digital read command, and PackPayload fills a
 * payload of the size the base defines through InitPayloadBuffer. OnResponse passes errors
 * through. Otherwise it unpacks the reply bytes into one DIOPoint per requested point and returns
 * them with the start, quantity and type. Any exception while unpacking becomes a DataTypeMismatch
 * error.
 */
using System;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO
{
    public class ReadDigitals: Request
    {
        public ReadDigitals(HandleResponseDelegate callback, DataType type, UInt16 start, UInt16 quantity)
            : base(callback, type, start, quantity)
        {}

        public override byte GetProtocolCommand()
        {
            return (byte)WorkbenchProtocolCommand.RioReadDioRequest; 
        }


        public override bool PackPayload(Frame frame)
        {
            byte[] bytes = new byte[GetPayloadSize()];
            InitPayloadBuffer(bytes);

            return frame.Payload(bytes);
        }

        public override Response OnResponse(Response response, RequestState requestState)
        {
            if (response.Result.IsError())
            {
                return response;
            }
            else
            {
                try
                {
                    // If the reply data is not a byte array this is null, data.Length then throws
                    // inside GetIOPoints, and the catch turns that into DataTypeMismatch.
                    var typedValues = response.Data as byte[];
                    var data = new Data { Start = Start, Quantity = Quantity, Type = Type, Values = GetIOPoints(Start, Quantity, typedValues) };
                    return new Response(new Result(), data);
                }
                catch (Exception e)
                {
                    string error = String.Format("RtuIO.ReadDigitalsRequest.OnResponse: error while handling the response.\n{0}", e.Message);
                    return new Response(new Result(Result.ErrorCode.DataTypeMismatch, error));
                }
            }
        }

        /// <summary>
        /// Bits are packed LSB first, and the first byte starts at bit start % NumOfDigitalsPerByte.
        /// For example, start 10 with 8 digitals per byte begins at bit 2 of byte 0. Later bytes
        /// start at bit 0.
        /// </summary>
        private DIOPoint[] GetIOPoints(UInt16 start, UInt16 quantity, byte[] data)
        {
            // With start 3, quantity 4 and 8 digitals per byte, the offset is 3 and bits 3, 4, 5
            // and 6 of byte 0 are read before the early return.
            int offset = start % NumOfDigitalsPerByte;
            int current = 0;
            var points = new DIOPoint[quantity];

            for (int i = 0; i < data.Length; i++)
            {
                byte mask = 0x01;
                mask <<= offset;
                for (int j = offset; j < NumOfDigitalsPerByte; j++)
                {
                    // The value passed is either 0 or the mask bit itself, for example 0x04 for
                    // bit 2, not a normalised 0 or 1.
                    points[current++] = new DIOPoint((byte)(data[i] & mask));
                    if (current == quantity)
                    {
                        return points;
                    }
                    mask <<= 1;
                }
                offset = 0;
            }
            // Reached only when the data runs out before quantity points are filled; the remaining
            // array slots stay null.
            return points;
        }
    }
}
