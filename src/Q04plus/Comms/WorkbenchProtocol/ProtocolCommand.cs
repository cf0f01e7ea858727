namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    /// <summary>
    /// Command bytes of the frames the RTU sends: each reply carries the command byte of its
    /// request (Request.CMD_*), and Q04_DIAGNOSTICS_STATUS frames come unsolicited.
    /// </summary>
    public enum FrameCommand : byte
    {
        Q04_PACKPROP_REQUSET_PACK_MEMORY_STRUCTURE = Request.CMD_REQ_REBOOT,
        Q04_PACKPROP_SEND_PROPERTY_DATA = Request.CMD_LOAD_DEFAULT,
        Q04_PACKPROP_SEND_PROPERTY_PERMISSIONS_DATA = Request.CMD_BULK_TXFER,
        Q04_RTU_DATA_TRANS_UPDATE_BOOT = Request.CMD_READ_DIG_DATA,
        Q04_RTU_DATA_TRANS_UPDATE_APPLICATION = Request.CMD_WRITE_DIG_DATA,
        Q04_RTU_DATA_TRANS_UPDATE_DONE = Request.CMD_READ_ANL_DATA,
        Q04_RTU_DATA_TRANS_TEST_APPLICATION_COMPATABILITY = Request.CMD_WRITE_ANL_DATA,
        Q04_PACKPROP_OPERATION_REQUEST = Request.CMD_JSON_RPC,
        Q04_DIAGNOSTICS_STATUS = Request.CMD_DIAGS_MSG,
    }

    /// <summary>
    /// Command bytes of the legacy and IO requests, and the NAK byte of their one-byte replies.
    /// </summary>
    public enum ProtocolCommand : byte
    {
        RemoteReboot = Request.CMD_REQ_REBOOT,
        LoadDefaults = Request.CMD_LOAD_DEFAULT,
        WriteIo = Request.CMD_WRITE_ANL_DATA,
        Nak = 0x15,
    }

    /// <summary>
    /// Status bytes of the RTU's one-byte write replies.
    /// </summary>
    public enum DeviceErrorCode : byte
    {
        CommandFailed = 0x15,
    }

    /// <summary>
    /// Command byte of the digital IO read.
    /// </summary>
    public enum WorkbenchProtocolCommand : byte
    {
        RioReadDioRequest = Request.CMD_READ_DIG_DATA,
    }
}
