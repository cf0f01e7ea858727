using System;
using Comms.HopeRFV3Base;

namespace Workbench.RA2_V3
{
    /// <summary>
    /// Packet handler for the Radio Access Controller V3: the HopeRF V3 commands plus the radio
    /// key read and write.
    /// </summary>
    public class PacketHandler_RA2V3 : HopeRF_V3_PacketHandler
    {
        // The radio key command numbers are not written anywhere for the V3; they are taken from
        // the RA2 handler (Comms.RA2.RA2PacketHandler: read 0x30, write 0x31, 3-byte key), with
        // the key as campus code (1 byte) then card code (2 bytes, high byte first).
        private const int CMD_READ_RADIOKEY = 0x30;
        private const int CMD_WRITE_RADIOKEY = 0x31;

        public event PacketReadRadioKeyReplyDelegate PacketReadRadioKeyReply;
        public event PacketWriteRadioKeyReplyDelegate PacketWriteRadioKeyReply;

        public void SendReadRadioKey()
        {
            BuildPacketStart(CMD_READ_RADIOKEY);
            BuildPacketSend();
        }

        public void SendWriteRadioKey(int campusCode, int cardCode)
        {
            BuildPacketStart(CMD_WRITE_RADIOKEY);
            _packetBuffer[_pktPos++] = (byte)campusCode;
            BuildPacketAddUInt16((ushort)cardCode);
            BuildPacketSend();
        }

        private void Internal_ReadRadioKeyReply(byte[] packet)
        {
            int offset = POS_PAYLOAD;
            int campusCode = packet[offset++];
            int cardCode = PacketExtractUInt16(ref packet, ref offset);

            RaiseEvent(PacketReadRadioKeyReply, new object[] { campusCode, cardCode });
        }

        private void Internal_WriteRadioKeyReply(byte[] packet)
        {
            RaiseEvent(PacketWriteRadioKeyReply, null);
        }

        public override void DeviceSpecificPacketHandlers()
        {
            base.DeviceSpecificPacketHandlers();

            _htPacketHandlers.Add(CMD_READ_RADIOKEY, new PktHandler(Internal_ReadRadioKeyReply));
            _htPacketHandlers.Add(CMD_WRITE_RADIOKEY, new PktHandler(Internal_WriteRadioKeyReply));
        }
    }
}
