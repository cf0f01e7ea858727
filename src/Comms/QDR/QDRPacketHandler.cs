/*
 * Frames, queues and decodes command packets for a QDR radio over the serial link run by
 * PacketHandlerBase. Each public Send method builds a frame in the shared _packetBuffer:
 * BuildPacketStart, then any payload writes, then BuildPacketSend, which copies the frame onto the
 * base-class queue. Because every send shares _packetBuffer and _pktPos, one frame must be fully
 * built before the next starts. ProcessIncomingData takes one reply frame at a time from
 * _rcvBuffer and checks its checksum. It then finds the decoder for the command byte in
 * _htPacketHandlers, and the decoder raises the matching reply event. While the port is open, each
 * consumed frame puts the port back to idle so queued requests can go out.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Comms.Base;
using Comms.Helper;

namespace Comms.QDR
{
    public class QDRPacketHandler : PacketHandlerBase
    {
        #region Constants
        /// <summary>
        /// Every frame is sync byte, command, payload length, payload, then one checksum byte. An
        /// empty-payload frame such as the ping request is exactly PACKET_MIN_SIZE (4) bytes: A5 10
        /// 00 followed by the checksum.
        /// </summary>
        private const int PACKET_SYNC = 0xa5;
        private const int PACKET_MIN_SIZE = 4;
        private const int POS_SYNC = 0;
        private const int POS_CMD = 1;
        private const int POS_LEN = 2;
        private const int POS_PAYLOAD = 3;

        /// <summary>
        /// Replies are recognised by these same codes. Only codes registered in the constructor are
        /// decoded; any other reply code is discarded without an event.
        /// </summary>
        private const int CMD_PING = 0x10;
        private const int CMD_REQ_REBOOT = 0x11;
        private const int CMD_LOAD_FACTORY = 0x12;
        private const int CMD_VERSION_INFO = 0x13;
        private const int CMD_READ_RUNTIME = 0x1e;
        private const int CMD_WRITE_RUNTIME = 0x1f;
        private const int CMD_READ_HOPERF = 0x20;
        private const int CMD_WRITE_HOPERF = 0x21;
        private const int CMD_READ_RSSI = 0x22;
        #endregion Constants

        public string _outstandingPacketId = string.Empty;

        /// <summary>
        /// Backing delegates for the reply events. They change only through the synchronized
        /// add/remove accessors below and are raised by the matching Internal_ decoder.
        /// </summary>
        private PacketPingReplyDelegate _pingReply;

        private PacketVersionInfoReplyDelegate _versionInfoReply;

        private PacketReadHopeRFReplyDelegate _readHopeRFReply;

        private PacketWriteHopeRFReplyDelegate _writeHopeRFReply;

        private PacketReadRuntimeReplyDelegate _readRuntimeReply;

        private PacketWriteRuntimeReplyDelegate _writeRuntimeReply;

        private PacketReadRadioRSSIDataDelegate _readRadioRSSIData;

        /// <summary>
        /// Raised with a single text message, either for a timeout or for a checksum failure.
        /// </summary>
        private PacketReplyFailureDelegate _replyFailure;

        // Dictionary of packet handlers, keyed on the commands #defined above
        private System.Collections.Hashtable _htPacketHandlers = null;

        #region Enums
        /// <summary>
        /// Values run 0 to 7 in declaration order, and each Description is the display text for
        /// that step.
        /// </summary>
        public enum ePowerLevel
        {
            [System.ComponentModel.Description("2mW")]
            Level1,
            [System.ComponentModel.Description("4mW")]
            Level2,
            [System.ComponentModel.Description("7mW")]
            Level3,
            [System.ComponentModel.Description("16mW")]
            Level4,
            [System.ComponentModel.Description("32mW")]
            Level5,
            [System.ComponentModel.Description("63mW")]
            Level6,
            [System.ComponentModel.Description("135mW (Max for Yagi)")]
            Level7,
            [System.ComponentModel.Description("260mW (Max for Colinear)")]
            Level8,
        }
        /** \brief Enumeration of QDR types */
        public enum eRadioType
        {
            /// <summary>
            /// Values add an offset to a base interface code of 1 to 3: 64 for the via-Repeater
            /// variants and 128 for the repeater variants, so Repeater232 is 128 + 3 = 131.
            /// </summary>
            [System.ComponentModel.Description("Unknown (Mode:0)")]
            Unknown = 0,
            [System.ComponentModel.Description("2-wire RS485 (Mode:1)")]
            TwoWire485 = 1,
            [System.ComponentModel.Description("4-wire RS485 (Mode:2)")]
            FourWire485 = 2,
            [System.ComponentModel.Description("RS232 (Mode:3)")]
            RS232 = 3,
            [System.ComponentModel.Description("Tait back-to-back (Mode:4)")]
            TaitB2B = 4,
            [System.ComponentModel.Description("2-wire RS485 via Repeater (Mode:64)")]
            TwoWire485viaRepeater = 64+1,
            [System.ComponentModel.Description("4-wire RS485 via Repeater (Mode:65)")]
            FourWire485viaRepeater = 64+2,
            [System.ComponentModel.Description("RS232 via Repeater (Mode:66)")]
            RS232viaRepeater = 64+3,
            [System.ComponentModel.Description("Standalone Repeater (Mode:128)")]
            StandaloneRepeater = 128,
            [System.ComponentModel.Description("Repeater with 2-wire RS485 (Mode:129)")]
            Repeater2wire485 = 128+1,
            [System.ComponentModel.Description("Repeater with 4-wire RS485 (Mode:130")]
            Repeater4wire485 = 128+2,
            [System.ComponentModel.Description("Repeater with RS232 (Mode:131)")]
            Repeater232 = 128+3,
        }
        #endregion Enums

        #region Packet builders
        /** \brief Build the packet up to and including the packet name and clear other info
         * we don't know what that value may be from last time - this condtions the buffer for what
         * we want. */
        private void BuildPacketStart(int packetName)
        {
            // The length at index 2 is reset to zero here. It gets its real value only in
            // BuildPacketSend, after payload bytes have been written from index 3 via _pktPos.
            _packetBuffer[0] = PACKET_SYNC;
            _packetBuffer[1] = (byte)packetName;
            _packetBuffer[2] = 0; // Size
            _pktPos = 3;
        }

        /** \brief Calculate checksum and send packet to queue */
        private void BuildPacketSend()
        {
            // Every request except ping uses this timeout of 10; ping passes 3. The value is
            // handed unchanged to AddToPacketQueue.
            BuildPacketSend(10);
        }

        /** \brief Calculate checksum and send packet to queue */
        private void BuildPacketSend(int timeout)
        {
            // _pktPos sits one past the last payload byte, so removing the three header bytes
            // gives the payload length. For the seven-byte HopeRF write, _pktPos is 10 and pktLen
            // is 7.
            int pktLen = _pktPos - 3;
            _packetBuffer[2] = (byte)pktLen;
            // The checksum starts at index 1 and spans pktLen + 2 bytes: command, length and
            // payload, without the sync byte. It is appended, leaving _pktPos equal to the full
            // frame length.
            _packetBuffer[_pktPos++] = Checksum.CalcChecksum(ref _packetBuffer, pktLen + 2, 1);  //!< Checksum is calculated over all bytes except checksum

            // Copy the built packet.
            byte[] buffer = new byte[_pktPos];
            // A separate array is queued because the next BuildPacketStart reuses _packetBuffer
            // and would otherwise overwrite this frame.
            for (int i = 0; i < _pktPos; i++)
            {
                buffer[i] = _packetBuffer[i];
            }

            // The command byte queued here is the same code that keys the reply decoder.
            AddToPacketQueue((int)buffer[POS_CMD], buffer, timeout);
        }
        #endregion Packet Builders


        #region Public Interface

        public void SendQDRPingPacket()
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
        /// The duration is encoded in 6-minute units, 10 per hour and 240 per day, and seconds and
        /// leftover minutes are dropped. For 2 days 3 hours 25 minutes: 25/6 = 4, plus 30, plus
        /// 480, so 514 is sent. Internal_ReadRuntimeReply reverses this.
        /// </summary>
        public void SendWriteRuntimePacket(TimeSpan rtHours)
        {
            // Runtime is sent as a time in minutes / 6
            long rtMin = rtHours.Minutes / 6;
            rtMin += rtHours.Hours * 10;
            rtMin += rtHours.Days * 240;

            BuildPacketStart(CMD_WRITE_RUNTIME);
            // The count is sent as one UInt32 payload; the read reply returns it through
            // PacketExtractUInt32.
            BuildPacketAddUInt32((UInt32)rtMin);
            BuildPacketSend();
        }

        public void SendReadHopeRFPacket()
        {
            BuildPacketStart(CMD_READ_HOPERF);
            BuildPacketSend();
        }

        /// <summary>
        /// Bytes go out in wire order: radio type, hop sequence, power level, customer number, site
        /// id, radio id, RSSI threshold. This is not the parameter order. Internal_ReadHopeRFReply
        /// reads the same wire order, so the two must change together.
        /// </summary>
        public void SendWriteHopeRFPacket(byte CustNo, byte SiteId, byte RadioId, byte RadioType, byte HopSeq, byte PowerLev, byte RSSIThreshold)
        {
            BuildPacketStart(CMD_WRITE_HOPERF);
            _packetBuffer[_pktPos++] = RadioType;
            _packetBuffer[_pktPos++] = HopSeq;
            _packetBuffer[_pktPos++] = PowerLev;
            _packetBuffer[_pktPos++] = CustNo;
            _packetBuffer[_pktPos++] = SiteId;
            _packetBuffer[_pktPos++] = RadioId;
            _packetBuffer[_pktPos++] = RSSIThreshold;
            BuildPacketSend();
        }

        public void SendReadRadioRSSIData()
        {
            BuildPacketStart(CMD_READ_RSSI);
            BuildPacketSend();
        }
        #endregion Public Interface


        #region Packet Reply Events

        public event PacketPingReplyDelegate PacketPingReply
        {
            // Synchronized makes each add and remove lock this instance while the delegate is
            // combined or removed. Every reply event below uses the same pattern.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _pingReply += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _pingReply -= value;
            }
        }

        public event PacketVersionInfoReplyDelegate PacketVersionInfoReply
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _versionInfoReply += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _versionInfoReply -= value;
            }
        }

        public event PacketReadHopeRFReplyDelegate PacketReadHopeRFReply
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _readHopeRFReply += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _readHopeRFReply -= value;
            }
        }

        public event PacketWriteHopeRFReplyDelegate PacketWriteHopeRFReply
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _writeHopeRFReply += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _writeHopeRFReply -= value;
            }
        }

        public event PacketReadRuntimeReplyDelegate PacketReadRuntimeReply
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _readRuntimeReply += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _readRuntimeReply -= value;
            }
        }

        public event PacketWriteRuntimeReplyDelegate PacketWriteRuntimeReply
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _writeRuntimeReply += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _writeRuntimeReply -= value;
            }
        }

        public event PacketReadRadioRSSIDataDelegate PacketReadRadioRSSIData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _readRadioRSSIData += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _readRadioRSSIData -= value;
            }
        }

        /// <summary>
        /// Each Internal_ decoder gets the whole frame and begins at index 3, the first payload
        /// byte.
        /// </summary>
        private void Internal_PingReply(byte[] packet)
        {
            int pos = 3;
            // C# evaluates operands left to right, so the first payload byte is the high byte.
            // Bytes 0x12 and 0x34 give 0x12*256 + 0x34, shown as "0x1234".
            string pingReply = string.Format("0x{0:X4}", (packet[pos++] * 256) + packet[pos++]);
            RaiseEvent(_pingReply, new object[] { pingReply });
        }

        private void Internal_VersionInfoReply(byte[] packet)
        {
            int pos = 3;

            // The payload has seven bytes. First is a two-byte big-endian number shown as four hex
            // digits. Next come major and minor, with the minor padded to two digits, so 1 and 5
            // give "v1.05". Last is a three-byte big-endian value shown as six hex digits.
            string buildNo = string.Format("{0:X4}", (packet[pos++] * 256) + packet[pos++]);
            string version = string.Format("v{0}.{1:00}", packet[pos++], packet[pos++]);
            string svnRev = string.Format("{0:X6}", (packet[pos++] * 65536) + (packet[pos++] * 256) + packet[pos++]);

            RaiseEvent(_versionInfoReply, new object[] { buildNo, version, svnRev });
        }

        private void Internal_ReadRuntimeReply(byte[] packet)
        {
            TimeSpan rtHours = TimeSpan.Zero;
            // If PacketExtractUInt32 throws, the event is still raised, carrying TimeSpan.Zero.
            try
            {
                int pos = 3;
                UInt32 val = PacketExtractUInt32(ref packet, ref pos);

                // Convert value to equiv hours
                int days = (int)(val / 240);
                // Decoding 514: 514/240 = 2 days; 514 % 240 = 34 and 34/10 = 3 hours; 514 % 10 = 4
                // and 4*6 = 24 minutes. Hours and minutes come out consistent because 240 is a
                // multiple of 10.
                int hours = (int)((val % 240) / 10);
                int mins = (int)((val % 10) * 6);
                rtHours = new TimeSpan(days, hours, mins, 0, 0);
            }
            catch (Exception)
            {
                rtHours = TimeSpan.Zero;
            }
            RaiseEvent(_readRuntimeReply, new object[] { rtHours });
        }

        private void Internal_WriteRuntimeReply(byte[] packet)
        {
            // Write replies have no payload to decode, so null is passed as the argument array.
            RaiseEvent(_writeRuntimeReply, null);
        }

        private void Internal_ReadHopeRFReply(byte[] packet)
        {
            int pos = 3;
            // Read in the wire order SendWriteHopeRFPacket uses. The values are then reordered so
            // the event starts with customer, site and radio id.
            byte radType = packet[pos++];
            byte hopSeq = packet[pos++];
            byte powerLev = packet[pos++];
            byte customerNo = packet[pos++];
            byte siteId = packet[pos++];
            byte radioId = packet[pos++];
            byte rssiTh = packet[pos++];
            RaiseEvent(_readHopeRFReply, new object[] { customerNo, siteId, radioId, radType, hopSeq, powerLev, rssiTh });
        }

        private void Internal_WriteHopeRFReply(byte[] packet)
        {
            RaiseEvent(_writeHopeRFReply, null);
        }

        private void Internal_ReadRadioRSSIDataReply(byte[] packet)
        {
            int pos = 3;
            // Two payload bytes, passed on unconverted in frame order.
            byte temp = packet[pos++];
            byte RSSI = packet[pos++];
            RaiseEvent(_readRadioRSSIData, new object[] { temp, RSSI });
        }

        public override event PacketReplyFailureDelegate PacketReplyFailure
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _replyFailure += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _replyFailure -= value;
            }
        }

        #endregion Packet Reply Events


        #region ctor

        /** \brief ctor*/
        public QDRPacketHandler()
        {
            // Keys are boxed ints. ProcessIncomingData copies the command byte into an int before
            // the lookup, because a boxed byte would never equal these keys.
            _htPacketHandlers = new System.Collections.Hashtable();
            // Register the command handlers.
            _htPacketHandlers.Add(CMD_PING, new PktHandler(Internal_PingReply));
            _htPacketHandlers.Add(CMD_VERSION_INFO, new PktHandler(Internal_VersionInfoReply));
            _htPacketHandlers.Add(CMD_READ_RUNTIME, new PktHandler(Internal_ReadRuntimeReply));
            _htPacketHandlers.Add(CMD_WRITE_RUNTIME, new PktHandler(Internal_WriteRuntimeReply));
            _htPacketHandlers.Add(CMD_READ_HOPERF, new PktHandler(Internal_ReadHopeRFReply));
            _htPacketHandlers.Add(CMD_WRITE_HOPERF, new PktHandler(Internal_WriteHopeRFReply));
            _htPacketHandlers.Add(CMD_READ_RSSI, new PktHandler(Internal_ReadRadioRSSIDataReply));
        }
        #endregion ctor



        /// <summary>
        /// Base timeout handling runs before subscribers are told "Packet Timeout".
        /// </summary>
        protected override void PacketTimeout()
        {
            base.PacketTimeout();

            RaiseEvent(_replyFailure, new object[] { "Packet Timeout" });
        }

        /// <summary>
        /// Handles at most one frame per call, and later frames stay in _rcvBuffer for the next
        /// call. The lock is held only while the buffer is inspected or trimmed.
        /// </summary>
        protected override void ProcessIncomingData()
        {
            List<byte> thisPacket = null;
            int thisPacketLength = 0;

            lock (_rcvBufferLock)
            {
                // Has any data been received by the port? If not return.
                if (_rcvBuffer.Count == 0)
                {
                    return;
                }

                // Now process the received data
                bool done = false;
                // Bytes before the first PACKET_SYNC are dropped one at a time, skipping noise.
                // Any 0xa5 left at the front is treated as a frame start.
                while (!done && _rcvBuffer.Count > 0)
                {
                    // Packets always start with PACKET_SYNC
                    if (_rcvBuffer[0] != PACKET_SYNC)
                    {
                        // Discard passed data until we get a packet sync
                        _rcvBuffer.RemoveAt(0);
                    }
                    else
                        done = true;
                }

                // Returning here keeps the partial frame so a later call can finish it once more
                // bytes arrive.
                if (_rcvBuffer.Count < PACKET_MIN_SIZE)
                    return;

                // We have at least the minimum packet length - does it have the whole packet?
                // to do this we need the Length field
                thisPacketLength = PACKET_MIN_SIZE + _rcvBuffer[POS_LEN];

                // The length byte counts payload only, so a full frame is four bytes longer: a
                // length of 7 needs 11 buffered bytes.
                if (_rcvBuffer.Count < thisPacketLength)
                    return;

                // Copy the data out
                thisPacket = new List<byte>();
                // The frame is copied out so the checksum and decoder can run after the lock is
                // released.
                thisPacket.AddRange(_rcvBuffer.SubByteList(0, thisPacketLength));
            }

            byte[] packet = thisPacket.ToArray();

            // we have the whole packet - verify checksum
            byte sum = Checksum.CalcChecksum(ref packet, thisPacketLength - 1, 1);
            // The check spans command through checksum byte, one byte more than the span used on
            // sending, and an intact frame sums to zero.
            if (sum != 0x00)
            {
                // Checksum failed - report it.
                lock (_rcvBufferLock)
                {
                    // Rechecked because the lock was released during the checksum. The whole
                    // claimed frame is dropped, and the next scan starts after it.
                    if (thisPacketLength <= _rcvBuffer.Count)
                        _rcvBuffer.RemoveRange(0, thisPacketLength);
                    else
                        _rcvBuffer.Clear();
                }
                // _curPacketId is base-class state; the message does not take it from the rejected
                // frame.
                RaiseEvent(_replyFailure, new object[] { string.Format("Checksum Failed: 0x{0:X4}", _curPacketId) });
                return;
            }

            // Call to call packet type specific handler
            int packetId = thisPacket[1];
            // For an unregistered command the Hashtable returns null, so no decoder runs. The
            // bytes are still discarded and the port still released below.
            PktHandler pktHandle = (PktHandler)_htPacketHandlers[packetId];
            if (pktHandle != null)
            {
                // The decoder and its event run without _rcvBufferLock held, and _timeout is
                // cleared only when a registered reply was decoded.
                pktHandle(thisPacket.ToArray());

                // packet was handled
                _timeout = 0;
            }

            // Discard the buffer data we have processed.
            lock (_rcvBufferLock)
            {
                // Same recheck as on the checksum path, since the decoder ran with the lock
                // released.
                if (thisPacketLength <= _rcvBuffer.Count)
                {
                    _rcvBuffer.RemoveRange(0, thisPacketLength);
                }
                else
                {
                    _rcvBuffer.Clear();
                }

                // Release the port for any queued up packets that will cause
                // other replys
                if (IsSerialPortOpen())
                {
                    // The port returns to IDLE and the queue is processed only after the reply has
                    // been consumed.
                    _portState = PortState.IDLE;
                    ProcessQueue();
                }
            }
        }

        /// <summary>
        /// Signature shared by every Internal_ decoder stored in _htPacketHandlers.
        /// </summary>
        private delegate void PktHandler(byte[] pkt);
    }
}
