/*
 * Frames, sends and decodes command packets for a serial-attached radio device, where every packet
 * is a sync byte, a command byte, a payload length byte, the payload and one trailing checksum
 * byte. A request is built in the shared _packetBuffer: BuildPacketStart writes the header, the
 * Send methods write payload bytes at _pktPos, and BuildPacketSend fills in the length and
 * checksum and queues a trimmed copy with a timeout. Incoming bytes gathered in _rcvBuffer are
 * aligned to the sync byte, cut into whole packets, checked and dispatched by command byte through
 * _htPacketHandlers. Each reply handler decodes the payload and raises the matching event. Once a
 * packet is consumed, the port is set idle and the queue is processed so the next request can go
 * out.
 */
#define __MPEE__
#define __SPG_ENABLE__
#define __SPG_DESCRIPTIONS__
#define __SPGLIB_BRSA_C1KP3__
#define REMOVE_TD1

using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;
using Comms.Helper;
using Comms.Base;

namespace Comms.HopeRFV3Base
{
    #region Packet Handler
    /// <summary>
    /// This class handles all the generic packets that are required to talk to any WP2P based device.
    /// </summary>
    public class HopeRF_V3_PacketHandler : PacketHandlerBase
    {
        #region Locals
        // Packet constants
        protected const int PACKET_SYNC = 0xA5; // specific to WP2P protocol, not JTAG

        // Offsets to various places within a packet (0..x)
        protected const int PACKET_MIN_SIZE = 4;  // SYNC + CMD + LEN + CHK
        /// <summary>
        /// The length byte at POS_LEN counts only the payload, so a whole packet is PACKET_MIN_SIZE
        /// plus that value; a length of 3 means 7 bytes on the wire.
        /// </summary>
        protected const int POS_SYNC = 0;
        protected const int POS_CMD = 1;
        protected const int POS_LEN = 2;
        protected const int POS_PAYLOAD = 3;

        /// <summary>
        /// Replies carry the same command byte as their request, and that byte picks the reply
        /// handler; CMD_REQ_REBOOT has no handler registered, so a reply carrying it is removed
        /// from the buffer without raising an event.
        /// </summary>
        private const int CMD_PING = 0x10;
        private const int CMD_REQ_REBOOT = 0x11;
        private const int CMD_LOAD_FACTORY = 0x12;
        private const int CMD_VERSION_INFO = 0x13;

        #region QDR Commands
        private const int CMD_READ_RUNTIME = 0x1E;
        private const int CMD_WRITE_RUNTIME = 0x1F;
        #endregion

        #region R1KP3 & R150KP2 Commands (Adds send successful/received test, adc/bsm?)
        private const int CMD_READ_HOPERF = 0x20;
        private const int CMD_WRITE_HOPERF = 0x21;
        private const int CMD_READ_STATS = 0x22;
        #endregion

        private const int CMD_READ_WVC_CONFIG = 0x37;
        private const int CMD_WRITE_WVC_CONFIG = 0x38;

        /// <summary>
        /// Maps a command value, boxed as int, to the PktHandler that decodes its reply; lookups
        /// must also use an int key, because a boxed byte never equals a boxed int.
        /// </summary>
        protected Hashtable _htPacketHandlers;

        /// <summary>
        /// All values fit in the low five bits (highest is 0x12), so a mode can share one byte with
        /// the eOperatingTestMode bits; the read handler splits them again with 0x1F and 0xE0.
        /// </summary>
        public enum eOperatingMode
        {
            [Description("Standard WP2P")]
            MODE_WP2P_P2P = 0x01,
            [Description("W2P2 with RA2 as a Gate Controller")]
            MODE_WP2P_Gate = 0x02,
            [Description("WP2P as a Multi Point Slave")]
            MODE_WP2P_MPS = 0x03,
            [Description("WP2P Low Power Repeater")]
            MODE_WP2P_RPTR = 0x04,
            [Description("RA2 as a standard key fob")]
            MODE_RA2_STD = 0x05,
            [Description("Q48 Multi Point Controller")]
            MODE_Q48_MPM = 0x06,
            [Description("Q48 point to point system")]
            MODE_Q48_P2P = 0x07,
            [Description("QDR in standard operating mode")]
            MODE_QDR_STD = 0x08,
            [Description("QDR in repeater mode")]
            MODE_QDR_RPT = 0x09,
            [Description("SAC standard security access controller")]
            MODE_SAC_STD = 0x0A,
            [Description("EP3 as a WDL Data bucket")]
            MODE_EP3_WDL = 0x0B,
            [Description("WDL standard wireless data logger")]
            MODE_WDL_STD = 0x0C,
            [Description("WP2P Point to Point Analog")]
            MODE_WP2P_ANL = 0x0D,
            [Description("WP2P Rifle Range")]
            MODE_WP2P_RFL = 0x0E,
            [Description("RA2 Rifle Range")]
            MODE_RA2_RFL = 0x0F,
            [Description("WP2P Star")]
            MODE_RA2_STAR = 0x10,
            [Description("WP2P as Valve Controller")]
            MODE_WP2P_WVC = 0x11,
            [Description("SAC-Q50 in standard operating mode")]
            MODE_SAC_Q50 = 0x12,
        }

        /// <summary>
        /// These values sit in the top three bits of the mode byte and are ORed onto an
        /// eOperatingMode value when writing settings.
        /// </summary>
        public enum eOperatingTestMode
        {
            [Description("Standard Mode")]
            MODE_STD = 0x00,
            [Description("Test Mode")]
            MODE_TEST = 0x40,
            [Description("Calibration Mode")]
            MODE_CALIBRATION = 0x60
        }

        public enum eDataRate
        {
            [Description("2,400 baud")]
            DR_2400 = 0x00,
            [Description("9,600 baud")]
            DR_9600 = 0x01,
            [Description("50k baud")]
            DR_50000 = 0x02,
            [Description("128k baud")]
            DR_128000 = 0x03,
        }
        #endregion

        #region Packet Handler
        /// <summary>
        /// Registers the built-in reply handlers, then calls the virtual hook so deriving classes
        /// can add more. Hashtable.Add throws on a duplicate key, so a deriving class that needs a
        /// different handler for one of these commands must assign through the indexer instead. The
        /// hook runs before the deriving class's constructor body.
        /// </summary>
        public HopeRF_V3_PacketHandler()
        {
            _htPacketHandlers = new Hashtable();

            _htPacketHandlers.Add(CMD_PING, new PktHandler(Internal_PingReply));
            _htPacketHandlers.Add(CMD_VERSION_INFO, new PktHandler(Internal_VersionInfoReply));
            _htPacketHandlers.Add(CMD_LOAD_FACTORY, new PktHandler(Internal_LoadFactoryReply));

            _htPacketHandlers.Add(CMD_READ_RUNTIME, new PktHandler(Internal_ReadRuntimeReply));
            _htPacketHandlers.Add(CMD_WRITE_RUNTIME, new PktHandler(Internal_WriteRuntimeReply));
            _htPacketHandlers.Add(CMD_READ_HOPERF, new PktHandler(Internal_ReadHopeRFReply));
            _htPacketHandlers.Add(CMD_WRITE_HOPERF, new PktHandler(Internal_WriteHopeRFReply));
            _htPacketHandlers.Add(CMD_READ_STATS, new PktHandler(Internal_ReadStatsReply));

            _htPacketHandlers.Add(CMD_READ_WVC_CONFIG, new PktHandler(Internal_ReadValveSettingsReply));
            _htPacketHandlers.Add(CMD_WRITE_WVC_CONFIG, new PktHandler(Internal_WriteValveSettingsReply));

            DeviceSpecificPacketHandlers();
        }

        /// <summary>
        /// Optional method for adding any device specific packet handlers.
        /// Intended for use by deriving classes.
        /// </summary>
        public virtual void DeviceSpecificPacketHandlers() { ; }
        #endregion

        #region PacketTimeout
        /// <summary>
        /// The delegate fires if packet times out.
        /// </summary>
        public override event PacketReplyFailureDelegate PacketReplyFailure;

        /// <summary>
        /// The base handling runs first, and only then are PacketReplyFailure subscribers told of
        /// the timeout.
        /// </summary>
        protected override void PacketTimeout()
        {
            base.PacketTimeout();

            RaiseEvent(PacketReplyFailure, "Packet Timeout");
        }
        #endregion

        #region ProcessIncomingData
        /// <summary>
        /// Pulls at most one complete packet off the front of _rcvBuffer per call. It returns
        /// early, leaving the bytes in place, when the buffer is empty or a packet is still
        /// incomplete. The packet is copied out under the lock, checked and dispatched outside it,
        /// and removed under a second lock.
        /// </summary>
        protected override void ProcessIncomingData()
        {
            // Returns packet for next service routine to handle
            List<byte> packet = null;

            // locks rcvbuffer as long as we have data in it
            int packet_size = 0;
            lock (_rcvBufferLock)
            {
                if (_rcvBuffer.Count == 0)
                    return; // nothing to process yet

                // Align buffer to the correct sync byte
                bool sync = false;
                // Leading bytes that are not PACKET_SYNC are discarded one at a time, so noise
                // before a frame is dropped and the buffer always starts on a sync candidate.
                while (!sync && _rcvBuffer.Count > 0)
                {
                    if (_rcvBuffer[0] == PACKET_SYNC)
                        sync = true;
                    else
                        _rcvBuffer.RemoveAt(0);
                }

                // Can supports packets that are upto 256 bytes long.
                // First, ensure we have minimum packet size.
                if (_rcvBuffer.Count < (PACKET_MIN_SIZE + 0))
                    return; // do not have enough yet, await another packet.

                // Extract payload length from packet, used a fixed offset to save processing time
                packet_size = PACKET_MIN_SIZE + _rcvBuffer[POS_LEN];

                // Ensure whole packet is in our buffer.
                if (_rcvBuffer.Count < packet_size)
                    return; // do not have enough yet, await another packet.

                // A copy is taken so the handler can run after the lock is released without
                // reading a buffer that another thread may be appending to.
                packet = new List<byte>();
                packet.AddRange(ByteListHelper.SubByteList(_rcvBuffer, 0, packet_size));
            }

            // Check its checksum
            byte[] containsPkt = packet.ToArray();
            // The receiver passes the packet's length less one starting from index 1, which takes
            // in the checksum byte the sender appended. A result of zero is accepted as valid.
            byte chksum = Checksum.CalcChecksum(ref containsPkt, packet_size - 1, 1);
            if (chksum != 0)
            {
                // The message reports _curPacketId, the id of the outstanding request, not the
                // command byte of the packet that failed.
                RaiseEvent(PacketReplyFailure, string.Format("Checksum Failed: 0x{0:X4}", _curPacketId));
            }

            // Kept as int so the Hashtable lookup matches the int keys added in the constructor.
            int cmd = packet[POS_CMD];
            // not valid, not dispatched; still removed below so the next packet can be handled
            PktHandler handler = (chksum == 0) ? (PktHandler)_htPacketHandlers[cmd] : null;
            if (handler != null)
            {
                handler(packet.ToArray());
                // The timeout is only cleared when a packet was actually dispatched, so a bad or
                // unknown packet does not count as a reply.
                _timeout = 0; // Received a valid packet based response, so reset timeout
            }

            // locks rcvbuffer as long as we have data in it
            lock (_rcvBufferLock)
            {
                // packet_size was measured on this buffer and bytes are only removed from its
                // front here, so normally exactly the consumed packet is removed.
                if (packet_size <= _rcvBuffer.Count)
                    _rcvBuffer.RemoveRange(0, packet_size);
                else
                    _rcvBuffer.Clear();  // Safety: Invalid packet_size leads to clearing everything that is in the buffer

                // Dispatch next packet, if necessary.
                if (IsSerialPortOpen())
                {
                    // The port returns to IDLE even after a rejected packet, so a corrupt reply
                    // does not stall the queue.
                    _portState = PortState.IDLE;
                    ProcessQueue();
                }
            }
        }
        #endregion

        #region BuildPacket
        /// <summary>
        /// Resets _pktPos to the payload offset. Because _packetBuffer is shared, one build must be
        /// finished by BuildPacketSend before another starts.
        /// </summary>
        protected void BuildPacketStart(int packetName)
        {
            _packetBuffer[0] = PACKET_SYNC;
            _packetBuffer[1] = (byte)packetName;
            _packetBuffer[2] = 0;  // packet size, will update in BuildPacketSend
            _pktPos = 3;
        }

        /// <summary>
        /// Defaults to timeout of 10
        /// </summary>
        protected void BuildPacketSend() { BuildPacketSend(10); }
        /// <summary>
        /// The payload size is _pktPos minus the three header bytes, stored as a byte, so payloads
        /// over 255 bytes wrap. The checksum call covers packetSize + 2 bytes from index 1, which
        /// is the command, length and payload, and the result is appended. For a ping with no
        /// payload, _pktPos goes from 3 to 4, giving a 4-byte packet, which is PACKET_MIN_SIZE.
        /// </summary>
        protected void BuildPacketSend(int timeout)
        {
            int packetSize = _pktPos - 3;
            _packetBuffer[2] = (byte)packetSize;
            _packetBuffer[_pktPos++] = Checksum.CalcChecksum(ref _packetBuffer, packetSize + 2, 1);

            // Move packet from its proper length array.
            byte[] packet = new byte[_pktPos];
            for (int i = 0; i < _pktPos; i++)
            {
                packet[i] = _packetBuffer[i];
            }

            // Send to serial port.
            AddToPacketQueue(packet[1], packet, timeout);
        }
        #endregion

        #region Send Packets
        /// <summary>
        /// send a peer to peer ping packet
        /// </summary>
        public void SendWP2PPingPacket()
        {
            BuildPacketStart(CMD_PING);
            BuildPacketSend(3); // This needs a faster timeout
        }

        /// <summary>
        ///  Send Load Defaults packet to device.
        /// </summary>
        public void SendFactoryDefaults()
        {
            BuildPacketStart(CMD_LOAD_FACTORY);
            BuildPacketSend();
        }

        /// <summary>
        ///  Send a Device Reboot Packet to the device
        /// </summary>
        public void SendRebootDevice()
        {
            BuildPacketStart(CMD_REQ_REBOOT);
            BuildPacketSend(0);
        }

        /// <summary>
        /// send complete version information packet request
        /// </summary>
        public void SendVersionInfoPacket()
        {
            BuildPacketStart(CMD_VERSION_INFO);
            BuildPacketSend();
        }

        public void SendReadRuntimePacket()
        {
            BuildPacketStart(CMD_READ_RUNTIME);
            BuildPacketSend();
        }

        /// <summary>
        /// Runtime is sent as a count of six-minute units (tenths of an hour). Minutes are cut down
        /// to whole units and seconds are ignored. For example, 1 day 2 h 33 min gives 33/6 = 5,
        /// plus 2*10 = 20, plus 240, for 265 units.
        /// </summary>
        public void SendWriteRuntimePacket(TimeSpan rtHours)
        {
            long rt = rtHours.Minutes / 6;
            rt += rtHours.Hours * 10;
            rt += rtHours.Days * 240;

            BuildPacketStart(CMD_WRITE_RUNTIME);
            BuildPacketAddUInt32((uint)rt);
            BuildPacketSend();
        }

        public void SendReadHopeRFPacket()
        {
            BuildPacketStart(CMD_READ_HOPERF);
            BuildPacketSend();
        }

        /// <summary>
        /// Payload after the radio code: the mode byte (OpMode ORed with OpTestMode), OpFlags,
        /// channel, power level, data rate, and a final zero byte.
        /// </summary>
        public void SendWriteHopeRFPacket(string radioCode, byte OpMode, byte OpFlags, byte OpTestMode, byte ChanNo, byte PowerLev, byte DataRate)
        {
            BuildPacketStart(CMD_WRITE_HOPERF);
            BuildPacketAddIPAddress(radioCode);
            _packetBuffer[_pktPos++] = (byte)((byte)OpMode | (byte)OpTestMode);
            _packetBuffer[_pktPos++] = OpFlags;
            _packetBuffer[_pktPos++] = ChanNo;
            _packetBuffer[_pktPos++] = (byte)PowerLev;
            _packetBuffer[_pktPos++] = DataRate;
            _packetBuffer[_pktPos++] = 0;  // Data Rate (whene EP3 M3 is added)
            BuildPacketSend();
        }

        public void SendReadStatsPacket()
        {
            BuildPacketStart(CMD_READ_STATS);
            BuildPacketSend();
        }

        #endregion

        #region Internal Reply Handlers

        #region Helper Wrappers for Events
        public event PacketPingReplyDelegate PacketPingReply;
        
        public event PacketVersionInfoReplyDelegate PacketVersionInfoReply;
        public event PacketFactoryDefaultReplyDelegate PacketFactoryDefaultReply;

        public event PacketReadHopeRFReplyDelegate PacketReadHopeRFReply;
        public event PacketWriteHopeRFReplyDelegate PacketWriteHopeRFReply;

        public event PacketReadRuntimeReplyDelegate PacketReadRuntimeReply;
        public event PacketWriteRuntimeReplyDelegate PacketWriteRuntimeReply;

        public event PacketReadStatsReplyDelegate PacketReadStatsReply;

        public event PacketReadValveSettingsReplyDelegate PacketReadValveSettingsReply;
        public event PacketWritealveSettingsReplyDelegate PacketWriteValveSettingsReply;
        #endregion

        #region Packet Handler
        /// <summary>
        /// The delegate is given the whole packet, including sync, command, length and checksum, so
        /// every handler starts reading at POS_PAYLOAD.
        /// </summary>
        protected delegate void PktHandler(byte[] pkt);
        #endregion

        #region Force Packet Retry
        /// <summary>
        /// C# evaluates operands left to right, so the two offset++ reads take the payload bytes in
        /// order, high byte first; 0x12, 0x34 gives "0x1234".
        /// </summary>
        private void Internal_PingReply(byte[] packet)
        {
            int offset = POS_PAYLOAD;
            string peerid = string.Format("0x{0:X4}", (packet[offset++] * 0x100) + packet[offset++]);

            RaiseEvent(PacketPingReply, peerid);
        }
        #endregion

        #region Info Reply
        /// <summary>
        /// Payload: a two-byte peer id, major and minor revision bytes, then a three-byte serial
        /// number, all read high byte first. Major 1 and minor 5 give "v1.05" and the number 0x0105
        /// = 261. Unlike the ping reply, this peer id has no "0x" prefix.
        /// </summary>
        private void Internal_VersionInfoReply(byte[] packet)
        {
            int offset = POS_PAYLOAD;
            string versionPeerId = string.Format("{0:X4}", (packet[offset++] * 0x100) + packet[offset++]);
            int majorRev = packet[offset++];
            int minorRev = packet[offset++];
            string versionRevText = string.Format("v{0}.{1:00}", majorRev, minorRev);
            string serialNumber = string.Format("{0:X6}", (packet[offset++] * 0x10000) + (packet[offset++] * 0x100) + (packet[offset++]));

            RaiseEvent(PacketVersionInfoReply, versionPeerId, versionRevText, ((majorRev * 0x100) + minorRev), serialNumber);
        }
        #endregion

        #region Config Reply
        private void Internal_LoadFactoryReply(byte[] packet)
        {
            RaiseEvent(PacketFactoryDefaultReply);
        }
        #endregion

        #region Runtime Reply Handlers
        /// <summary>
        /// Reverses the encoding in SendWriteRuntimePacket: 265 units gives day 265/240 = 1, hour
        /// (265%240)/10 = 2, minute (265%10)*6 = 30. A written 33 minutes therefore reads back as
        /// 30. Any exception during extraction is reported as TimeSpan.Zero rather than thrown.
        /// </summary>
        private void Internal_ReadRuntimeReply(byte[] packet)
        {
            TimeSpan runTime = TimeSpan.Zero;

            try
            {
                int offset = POS_PAYLOAD;
                uint rt = PacketExtractUInt32(ref packet, ref offset);

                int day = (int)(rt / 240);
                int hour = (int)(rt % 240) / 10;
                int minute = (int)(rt % 10) * 6;
                runTime = new TimeSpan(day, hour, minute, 0);
            }
            catch (Exception)
            {
                runTime = TimeSpan.Zero;
            }

            RaiseEvent(PacketReadRuntimeReply, runTime);
        }

        private void Internal_WriteRuntimeReply(byte[] packet)
        {
            RaiseEvent(PacketWriteRuntimeReply);
        }
        #endregion

        #region HopeRF Chip Reply Handlers
        /// <summary>
        /// When the whole packet is five bytes or fewer, the event is still raised, carrying the
        /// default values below.
        /// </summary>
        private void Internal_ReadHopeRFReply(byte[] packet)
        {
            int offset = POS_PAYLOAD;
            string radioCode = "192.168.0.0";
            byte opMode = 0x00;
            byte flags = 0x00;
            byte chanNo = 0x00;
            byte powerLev = 0x00;
            byte dataRate = 0x00;
            byte extDataRate = 0x00;
            byte extFlags = 0x00;

            if (packet.Length > 5)
            {
                radioCode = PacketExtractIPAddressString(ref packet, ref offset);
                opMode = packet[offset++];
           
                // The top three bits hold the test or calibration flags and the low five bits the
                // operating mode. A byte of 0x48 gives flags 0x40 (test) and mode 0x08 (QDR
                // standard).
                flags = (byte)(opMode & 0xE0);
                opMode &= 0x1F;
                chanNo = packet[offset++];
                powerLev = packet[offset++];
                dataRate = packet[offset++];

                // these are not employed yet but will be as EP3
                extDataRate = packet[offset++];
                extFlags = packet[offset++];
            }

            // The event takes the channel before the flags, which is a different order from the
            // fields read above.
            RaiseEvent(PacketReadHopeRFReply, radioCode, opMode, chanNo, flags, powerLev, dataRate, extDataRate, extFlags);
        }

        private void Internal_WriteHopeRFReply(byte[] packet)
        {
            RaiseEvent(PacketWriteHopeRFReply);
        }
        #endregion

        #region Stats Reply Handlers

        /// <summary>
        /// The payload's first byte is reported as the signal strength.
        /// </summary>
        private void Internal_ReadStatsReply(byte[] packet)
        {
            int offset = POS_PAYLOAD;
            byte signalStrength = packet[offset++];

            RaiseEvent(PacketReadStatsReply, signalStrength);
        }

        #endregion

        #region Valve Settings reply handlers
        /// <summary>
        /// Payload: an address byte passed through InBounds with 1 to 255, a close-iteration byte
        /// with 0 to 3, then three six-byte groups. Each group is shown as dash-separated hex
        /// pairs, such as "01-02-0A-FF-00-10", so the payload spans 20 bytes.
        /// </summary>
        private void Internal_ReadValveSettingsReply(byte[] packet)
        {
            int offset = POS_PAYLOAD;
            int address = InBounds(packet[offset++], 1, 255) ;
            int close_iteration = InBounds(packet[offset++], 0, 3);

            string first1 = String.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}",
                packet[offset], packet[offset + 1], packet[offset + 2], packet[offset + 3], packet[offset + 4], packet[offset + 5]);
            offset += 6;

            string second1 = String.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}",
                packet[offset], packet[offset + 1], packet[offset + 2], packet[offset + 3], packet[offset + 4], packet[offset + 5]);
            offset += 6;

            string third1 = String.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}",
                packet[offset], packet[offset + 1], packet[offset + 2], packet[offset + 3], packet[offset + 4], packet[offset + 5]);
            offset += 6;

            RaiseEvent(PacketReadValveSettingsReply, address, close_iteration, first1, second1, third1);

        }

        private void Internal_WriteValveSettingsReply(byte[] packet)
        {
            RaiseEvent(PacketWriteValveSettingsReply);

        }
        #endregion

        #endregion
    }
    #endregion
}
