/*
 * Frames commands for a wireless point-to-point device and decodes its replies. Each outgoing
 * packet is built in the shared _packetBuffer: BuildPacketStart writes the header, payload bytes
 * go in at _pktPos, and BuildPacketSend fills in the length and checksum and hands a copy to the
 * base class queue. Incoming bytes collect in _rcvBuffer under _rcvBufferLock. ProcessIncomingData
 * re-finds the sync byte, checks the length and checksum, and passes one packet at a time to a
 * handler looked up by its command byte. Each handler decodes its payload and raises the matching
 * public event, while timeouts and checksum failures raise PacketReplyFailure.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

using Comms.Base;
using Comms.Helper;
using System.ComponentModel;

namespace Comms.WirelessP2P
{
    public class WP2PPacketHandler : PacketHandlerBase
    {
        /// <summary>
        /// Signature shared by every reply decoder; each receives the whole frame, header and
        /// checksum included, so payload offsets start at POS_PAYLOAD.
        /// </summary>
        private delegate void PktHandler(byte[] pkt);

        #region PACKET DEFINITIONS

        /// <summary>
        /// A frame is sync, command, payload length, payload, checksum, so its size is
        /// PACKET_MIN_SIZE plus the length byte; a frame with no payload is exactly 4 bytes.
        /// </summary>
        private const int PACKET_SYNC = 0xA5;
        private const int PACKET_MIN_SIZE = 4;

        private const int POS_SYNC = 0;
        private const int POS_CMD = 1;
        private const int POS_LEN = 2;
        private const int POS_PAYLOAD = 3;

        /// <summary>
        /// An incoming frame is dispatched by comparing its command byte against these same values.
        /// </summary>
        private const int CMD_PING = 0x10;
        private const int CMD_REQ_REBOOT = 0x11;
        private const int CMD_LOAD_FACTORY = 0x12;
        private const int CMD_VERSION_INFO = 0x13;
        private const int CMD_READ_RUNTIME = 0x1E;
        private const int CMD_WRITE_RUNTIME = 0x1F;
        private const int CMD_READ_HOPERF = 0x20;
        private const int CMD_WRITE_HOPERF = 0x21;
        private const int CMD_READ_STATS = 0x22;

        #endregion

        /// <summary>
        /// Maps a command code, stored as a boxed int, to its PktHandler. Lookups must use an int
        /// key, because a boxed byte with the same value does not match; that is why
        /// ProcessIncomingData widens the command byte to int first.
        /// </summary>
        private Hashtable _htPacketHandlers = null;

        /// <summary>
        /// Registers a decoder only for the listed commands; CMD_REQ_REBOOT and CMD_LOAD_FACTORY
        /// have no entry. Hashtable.Add throws on a duplicate key, so each code can be registered
        /// once.
        /// </summary>
        public WP2PPacketHandler() : base()
        {
            _htPacketHandlers = new Hashtable();
            _htPacketHandlers.Add(CMD_PING, new PktHandler(Internal_PingReply));
            _htPacketHandlers.Add(CMD_VERSION_INFO, new PktHandler(Internal_VersionInfoReply));
            _htPacketHandlers.Add(CMD_READ_RUNTIME, new PktHandler(Internal_ReadRuntimeReply));
            _htPacketHandlers.Add(CMD_WRITE_RUNTIME, new PktHandler(Internal_WriteRuntimeReply));
            _htPacketHandlers.Add(CMD_READ_HOPERF, new PktHandler(Internal_ReadHopeRFReply));
            _htPacketHandlers.Add(CMD_WRITE_HOPERF, new PktHandler(Internal_WriteHopeRFReply));
            _htPacketHandlers.Add(CMD_READ_STATS, new PktHandler(Internal_ReadStatsReply));
        }

        #region INTERNAL PACKET PROCESSING

        /// <summary>
        /// After the base handling, reports the timeout through the same failure event used for
        /// checksum errors.
        /// </summary>
        protected override void PacketTimeout()
        {
            base.PacketTimeout();

            RaiseEvent(PacketReplyFailure, new object[] { "Packet Timeout" });
        }

        /// <summary>
        /// Handles at most one frame per call, and any further complete frames stay in _rcvBuffer
        /// for a later call. The buffer is examined and copied under the lock, but the checksum
        /// test and the handler call run with the lock released.
        /// </summary>
        protected override void ProcessIncomingData()
        {
            List<byte> validPktRcvd = null;
            int pktSize = 0;

            lock (_rcvBufferLock)
            {
                if (_rcvBuffer.Count == 0) return;

                //--- remove bytes at beginning which are not PACKET_SYNC
                bool syncFound = false;
                // Discards leading bytes until a sync byte sits at index 0; if none is found, the
                // buffer ends up empty.
                while ((!syncFound) && (_rcvBuffer.Count > 0))
                {
                    if (_rcvBuffer[0] == PACKET_SYNC)
                    {
                        syncFound = true;
                    }
                    else
                    {
                        _rcvBuffer.RemoveAt(0);
                    }
                }
                // Too short to read the length byte yet, so it waits for more data and keeps the
                // sync byte.
                if (_rcvBuffer.Count < PACKET_MIN_SIZE) return;

                //--- calc packet size
                pktSize = PACKET_MIN_SIZE + _rcvBuffer[POS_LEN];
                // Example: a length byte of 6 gives pktSize 10; with only 8 bytes buffered the
                // frame is incomplete and is left for a later call.
                if (_rcvBuffer.Count < pktSize) return;

                validPktRcvd = new List<byte>();
                validPktRcvd.AddRange(ByteListHelper.SubByteList(_rcvBuffer, 0, pktSize));
            }

            //--- now check checksum
            byte[] validPkt = validPktRcvd.ToArray();
            // A valid frame makes this return zero; BuildPacketSend produces the checksum byte
            // with the same routine over a range one byte shorter.
            byte chksumCalc = Checksum.CalcChecksum(ref validPkt, pktSize - 1, 1);
            if (chksumCalc != 0)
            {
                // The bad frame is still removed below, so the next call does not read it again.
                // The message shows _curPacketId, not a value taken from the frame.
                RaiseEvent(PacketReplyFailure, new object[] { string.Format("Checksum Failed: 0x{0:X4}", _curPacketId) });
                lock (_rcvBufferLock)
                {
                    // The buffer may have changed while the lock was released; if it now holds
                    // fewer bytes than the frame, all of it is dropped.
                    if (pktSize <= _rcvBuffer.Count)
                    {
                        _rcvBuffer.RemoveRange(0, pktSize);
                    }
                    else
                    {
                        _rcvBuffer.Clear();
                    }
                }
                return;
            }

            // An unknown command code gives a null lookup, so the frame is consumed without an
            // event and _timeout is left as it is; only a frame with a registered handler resets
            // it.
            int pktType = validPktRcvd[POS_CMD];
            PktHandler pktHandler = (PktHandler)_htPacketHandlers[pktType];
            if (pktHandler != null)
            {
                pktHandler.Invoke(validPktRcvd.ToArray());
                _timeout = 0;
            }

            lock (_rcvBufferLock)
            {
                if (pktSize <= _rcvBuffer.Count)
                {
                    _rcvBuffer.RemoveRange(0, pktSize);
                }
                else
                {
                    _rcvBuffer.Clear();
                }

                // After a frame is consumed, the port goes back to IDLE and the next queued packet
                // is processed, still under the receive lock. The early return after a checksum
                // failure skips this step.
                if (IsSerialPortOpen())
                {
                    _portState = PortState.IDLE;
                    ProcessQueue();
                }
            }
        }

        #endregion

        #region PACKET BUILDING ROUTINES

        /// <summary>
        /// Must come before any payload writes for a packet. It places _pktPos at the first payload
        /// byte and leaves the length byte as a placeholder until BuildPacketSend.
        /// </summary>
        private void BuildPacketStart(int packetName)
        {
            _packetBuffer[POS_SYNC] = PACKET_SYNC;
            _packetBuffer[POS_CMD] = (byte)packetName;
            _packetBuffer[POS_LEN] = 0x00;             // will insert real size later
            _pktPos = POS_PAYLOAD;
        }

        private void BuildPacketSend()
        {
            // Uses a default timeout of 10 for AddToPacketQueue; the ping uses 3 instead.
            BuildPacketSend(10);
        }

        /// <summary>
        /// Takes the length from how far _pktPos has moved past POS_PAYLOAD, appends the checksum
        /// and copies the first _pktPos bytes, so the queue gets its own array while _packetBuffer
        /// is reused. Example: a ping has no payload, so the length is 0, the checksum lands at
        /// index 3 and a 4-byte frame is queued. A payload over 255 bytes wraps in the byte cast.
        /// </summary>
        private void BuildPacketSend(int timeout)
        {
            //--- round up payload length
            int payloadLength = _pktPos - POS_PAYLOAD;
            _packetBuffer[POS_LEN] = (byte)payloadLength;

            //--- then calculate checksum
            _packetBuffer[_pktPos++] = Checksum.CalcChecksum(ref _packetBuffer, payloadLength + POS_PAYLOAD - 1, 1);

            byte[] pktToSend = new byte[_pktPos];
            for (int i = 0; i < _pktPos; i++)
            {
                pktToSend[i] = _packetBuffer[i];
            }

            AddToPacketQueue(pktToSend[POS_CMD], pktToSend, timeout);
        }

        #endregion

        #region WORKBENCH TO LAYER2 COMMS

        /// <summary>
        /// The values are not contiguous, so casting an arbitrary byte to this enum can give a
        /// value with no named member or Description.
        /// </summary>
        public enum eOperatingMode
        {
            [Description("Point to Point")]
            P2P = 1,
            [Description("Gate Control")]
            P2PGate = 2,
            [Description("Multi Point Slave")]
            P2PMPS = 7,
            [Description("Test Mode")]
            P2PTest = 240,
            [Description("Calibration Mode")]
            P2PCalib = 241,
        }

        public enum eDataRate
        {
            [Description("2,400 baud")]
            DR_2400 = 0,
            [Description("9,600 baud")]
            DR_9600 = 1,
            [Description("50k baud")]
            DR_50000 = 2,
            [Description("128k baud")]
            DR_128000 = 3
        }

        public enum ePowerLevel
        {
            [Description("1mW")]
            Level0 = 0,
            [Description("2mW")]
            Level1 = 1,
            [Description("3mW")]
            Level2 = 2,
            [Description("7mW")]
            Level3 = 3,
            [Description("13mW")]
            Level4 = 4,
            [Description("25mW")]
            Level5 = 5,
            [Description("50mW")]
            Level6 = 6,
            [Description("100mW")]
            Level7 = 7
        }

        public void SendWP2PPingPacket()
        {
            BuildPacketStart(CMD_PING);

            BuildPacketSend(3);
        }

        public void SendFactoryDefaults()
        {
            BuildPacketStart(CMD_LOAD_FACTORY);

            BuildPacketSend();
        }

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
        /// Encodes runtime in steps of 6 minutes, 10 per hour and 240 per day, dropping seconds and
        /// leftover minutes. Example: 1 day 2 h 37 min gives 37/6 = 6, plus 20, plus 240, which is
        /// 266.
        /// </summary>
        public void SendWriteRuntimePacket(TimeSpan rtHours)
        {
            long value = rtHours.Minutes / 6;
            value += rtHours.Hours * 10;
            value += rtHours.Days * 240;

            BuildPacketStart(CMD_WRITE_RUNTIME);
            BuildPacketAddUInt32((uint)value);

            BuildPacketSend();
        }

        public void SendReadHopeRFPacket()
        {
            BuildPacketStart(CMD_READ_HOPERF);

            BuildPacketSend();
        }

        /// <summary>
        /// The payload is the customer and site IDs as 16-bit values followed by four single bytes,
        /// in the order Internal_ReadHopeRFReply decodes them.
        /// </summary>
        public void SendWriteHopeRFPacket(ushort CustId, ushort SiteId,
            byte OpMode, byte ChanNo, byte PowerLev, byte DataRate)
        {
            BuildPacketStart(CMD_WRITE_HOPERF);
            BuildPacketAddUInt16(CustId);
            BuildPacketAddUInt16(SiteId);
            _packetBuffer[_pktPos++] = OpMode;
            _packetBuffer[_pktPos++] = ChanNo;
            _packetBuffer[_pktPos++] = PowerLev;
            _packetBuffer[_pktPos++] = DataRate;

            BuildPacketSend();
        }

        public void SendReadStatsPacket()
        {
            BuildPacketStart(CMD_READ_STATS);
            BuildPacketSend();
        }

        #endregion

        #region WORKBENCH DELEGATES

        public event PacketPingReplyDelegate PacketPingReply;
        public event PacketVersionInfoReplyDelegate PacketVersionInfoReply;
        public event PacketReadHopeRFReplyDelegate PacketReadHopeRFReply;
        public event PacketWriteHopeRFReplyDelegate PacketWriteHopeRFReply;
        public event PacketReadRuntimeReplyDelegate PacketReadRuntimeReply;
        public event PacketWriteRuntimeReplyDelegate PacketWriteRuntimeReply;
        public event PacketReadStatsReplyDelegate PacketReadStatsReply;
        /// <summary>
        /// Overrides the base event so that PacketTimeout and the checksum path in this class raise
        /// it.
        /// </summary>
        public override event PacketReplyFailureDelegate PacketReplyFailure;

        #endregion

        #region WP2P HANDLERS PACKETS

        /// <summary>
        /// C# evaluates operands left to right, so the first payload byte becomes the high byte:
        /// bytes 0x12 and 0x34 give "0x1234".
        /// </summary>
        private void Internal_PingReply(byte[] packet)
        {
            int index = POS_PAYLOAD;

            string device_id = string.Format("0x{0:X4}", 
                packet[index++] * 256 + packet[index++]);

            RaiseEvent(PacketPingReply, new object[] { device_id });
        }

        /// <summary>
        /// The payload is a 2-byte device ID, the firmware major and minor bytes, then a 3-byte
        /// serial, with multi-byte fields high byte first. Example: major 2 and minor 5 give
        /// "v2.05" and the numeric version 517. Unlike the ping reply, the device ID has no 0x
        /// prefix.
        /// </summary>
        private void Internal_VersionInfoReply(byte[] packet)
        {
            int index = POS_PAYLOAD;

            string device_id = string.Format("{0:X4}",
                packet[index++] * 256 + packet[index++]);

            int fw_major = packet[index++];
            int fw_minor = packet[index++];

            string fw_version = string.Format("v{0}.{1:00}", fw_major, fw_minor);

            string serial_number = string.Format("{0:X6}", 
                packet[index++] * 65536 + packet[index++] * 256 + packet[index++]);

            RaiseEvent(PacketVersionInfoReply, new object[] {
                device_id, fw_version, fw_major * 256 + fw_minor, serial_number });
        }

        /// <summary>
        /// Any exception from extraction, or from a count too large for a TimeSpan (past about 10.6
        /// million days), yields TimeSpan.Zero instead of a failure event.
        /// </summary>
        private void Internal_ReadRuntimeReply(byte[] packet)
        {
            TimeSpan rtHours = TimeSpan.Zero;

            //--- there may be issues with decoding the uint32...
            try
            {
                int index = POS_PAYLOAD;
                uint value = PacketExtractUInt32(ref packet, ref index);

                // Reverses SendWriteRuntimePacket. Example: 266 gives 1 day, 26/10 = 2 hours and 6
                // * 6 = 36 minutes, so 37 minutes written reads back as 36.
                int days = (int)(value / 240);
                int hours = (int)((value % 240) / 10);
                int minutes = (int)(value % 10) * 6;
                rtHours = new TimeSpan(days, hours, minutes, 0);
            }
            catch (Exception)
            {
                rtHours = TimeSpan.Zero;
            }

            RaiseEvent(PacketReadRuntimeReply, new object[] { rtHours });
        }

        /// <summary>
        /// Acknowledgement only: the payload is not read and the event gets no arguments.
        /// </summary>
        private void Internal_WriteRuntimeReply(byte[] packet)
        {
            RaiseEvent(PacketWriteRuntimeReply, null);
        }

        /// <summary>
        /// Reads the fields in the order SendWriteHopeRFPacket writes them, with both IDs high byte
        /// first.
        /// </summary>
        private void Internal_ReadHopeRFReply(byte[] packet)
        {
            int index = POS_PAYLOAD;

            ushort custId = (ushort)(packet[index++] * 256 + packet[index++]);
            ushort siteId = (ushort)(packet[index++] * 256 + packet[index++]);
            byte opMode = packet[index++];
            byte chanNo = packet[index++];
            byte powerLev = packet[index++];
            byte dataRate = packet[index++];

            RaiseEvent(PacketReadHopeRFReply, new object[] { custId, siteId,
                opMode, chanNo, powerLev, dataRate });
        }

        private void Internal_WriteHopeRFReply(byte[] packet)
        {
            RaiseEvent(PacketWriteHopeRFReply, null);
        }

        /// <summary>
        /// Only the first payload byte is read.
        /// </summary>
        private void Internal_ReadStatsReply(byte[] packet)
        {
            int index = POS_PAYLOAD;

            byte gproofLev = packet[index++];

            RaiseEvent(PacketReadStatsReply, new object[] { gproofLev });
        }
        #endregion
    }
}
