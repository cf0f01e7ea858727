using System;
using System.Collections.Generic;
using Comms.Base;
using Comms.Helper;

namespace Comms.GenericIdentity
{
    /// <summary>
    /// Identifies whichever device answers on a port, through the ping that the device families
    /// share: the frame A5 | CMD | LEN | payload | CHK at 57600 baud, with the checksum over CMD to
    /// the end of the payload, and the ping reply's payload starting with the 2-byte product id.
    /// </summary>
    public class GIDPacketHandler : PacketHandlerBase
    {
        private const byte PACKET_SYNC = 0xA5;
        private const int CMD_PING = 0x10;
        private const int POS_CMD = 1;
        private const int POS_LEN = 2;
        private const int POS_PAYLOAD = 3;
        /// <summary>
        /// Sync, command, length and checksum.
        /// </summary>
        private const int PACKET_MIN_SIZE = 4;

        private string _productId = string.Empty;

        /// <summary>
        /// The product id of the last device found, written as every device handler writes its
        /// own, for example "0x002C".
        /// </summary>
        public string ProductId
        {
            get { return _productId; }
        }

        protected override void SendIdentityPacket()
        {
            _productId = string.Empty;
            byte[] packet = new byte[] { PACKET_SYNC, CMD_PING, 0, 0 };
            packet[3] = Checksum.CalcChecksum(ref packet, 2, 1);
            AddToPacketQueue(CMD_PING, packet, 3);
        }

        protected override void ProcessIncomingData()
        {
            byte[] packet;
            lock (_rcvBufferLock)
            {
                // Discard bytes until a packet sync
                while (_rcvBuffer.Count > 0 && _rcvBuffer[0] != PACKET_SYNC)
                    _rcvBuffer.RemoveAt(0);

                if (_rcvBuffer.Count < PACKET_MIN_SIZE)
                    return;
                int packetLength = PACKET_MIN_SIZE + _rcvBuffer[POS_LEN];
                if (_rcvBuffer.Count < packetLength)
                    return;

                packet = _rcvBuffer.SubByteList(0, packetLength).ToArray();
                _rcvBuffer.RemoveRange(0, packetLength);
            }

            // The bytes after the sync, checksum included, sum to zero in an intact packet.
            if (Checksum.CalcChecksum(ref packet, packet.Length - 1, 1) != 0)
                return;

            if (packet[POS_CMD] == CMD_PING && packet[POS_LEN] >= 2)
            {
                lock (_timeoutLock)
                {
                    _timeout = 0;
                }
                _portState = PortState.IDLE;
                _productId = string.Format("0x{0:X4}", (packet[POS_PAYLOAD] << 8) + packet[POS_PAYLOAD + 1]);
                if (_deviceSearch)
                    FindDeviceReport(true);
            }
        }
    }
}
