/*
 * Packs a WriteIo frame that writes a run of 16-bit analogue values and reads the one-byte status
 * the device sends back. The data type, start and quantity go to the base request. PackPayload
 * appends the values after the payload bytes that InitPayloadBuffer fills.
 */
#region Using Directives

using System;

#endregion // Using Directives

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO
{
  public class WriteAnalogues : Request
  {
    #region Members

    private ushort[] m_values;

    #endregion // Members

    #region Constructor

    public WriteAnalogues(HandleResponseDelegate callback, DataType type, ushort start, ushort quantity, UInt16[] values)
      : base(callback, type, start, quantity)
    {
      m_values = values;
    }

    #endregion // Constructor

    #region Methods

    #region public

    public override byte GetProtocolCommand() { return (byte)ProtocolCommand.WriteIo; }
    #endregion // public

    #region protected

    /// <summary>
    /// Each value takes two bytes after a fixed five-byte part; for example, Quantity 3 gives 5 + 3
    /// * 2 = 11 bytes.
    /// </summary>
    protected override int GetPayloadSize() { return 5 + Quantity * 2; }

    public override bool PackPayload(Frame frame)
    {
      byte[] payloadBuffer = new byte[GetPayloadSize()];
      int payloadIndex = InitPayloadBuffer(payloadBuffer);

      // The loop writes every entry of m_values, but the buffer is sized from Quantity, so values
      // must hold exactly Quantity entries.
      for (uint cnt = 0; cnt < m_values.Length; ++cnt) {
        Frame.WriteUInt16(payloadBuffer, ref payloadIndex, m_values[cnt]);
      }

      return frame.Payload(payloadBuffer);
    }

    public override Response OnResponse(Response response, RequestState requestState)
    {
      // Errors already in the response are returned as they are; this override does not call a
      // base handler first.
      if (response.Result.IsError()) { return response; }

      try {
        if (!(response.Data is byte[])) {
          string err = string.Format("RtuIO.WriteAnaloguesRequest.OnResponse: expected a byte[] (found {0} instead)", response.Data.GetType().ToString());
          return new Response(new Result(Result.ErrorCode.DataTypeMismatch, err));
        }
        byte[] data = (byte[])response.Data;
        // The device answers with one status byte. Only CommandFailed turns into an error; any
        // other code returns the original response.
        if (data.Length != 1) {
          string err = string.Format("RtuIO.WriteAnaloguesRequest.OnResponse: expected one byte response (found {0} instead)", data.Length);
          return new Response(new Result(Result.ErrorCode.DataTypeMismatch, err));
        }
        DeviceErrorCode code = (DeviceErrorCode)data[0];
        if (code == DeviceErrorCode.CommandFailed) {
          return new Response(new Result(Result.ErrorCode.CommandFailed, "The command has been executed on the RTU but it was not successful"));
        }
      } catch (Exception ex) {
        string err = string.Format("RtuIO.WriteAnaloguesRequest.OnResponse: error while handling the response.\n{0}", ex.Message);
        return new Response(new Result(Result.ErrorCode.DataTypeMismatch, err));
      }

      return response;
    }

    #endregion // protected
    #endregion // Methods
  }
}
