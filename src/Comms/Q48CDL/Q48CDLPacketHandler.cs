/*
 * Builds and parses framed serial packets where each frame is a 0xA5 sync byte, a command byte, a
 * one-byte payload length, the payload and a trailing checksum. Outgoing requests are built in the
 * base class's shared _packetBuffer in a fixed order: BuildPacketStart first, then the
 * BuildPacketAdd helpers or direct writes at _pktPos, then BuildPacketSend, which fills in the
 * length and checksum and queues a copy keyed by the command byte. Incoming bytes gathered in
 * _rcvBuffer are framed and checked in ProcessIncomingData. Each accepted frame is then dispatched
 * through a command-to-handler table to an Internal_ method, which decodes the payload and raises
 * the matching public event. Replies are looked up by the same command constants used to send
 * requests.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using Comms.Helper;
using Comms.Base;

namespace Comms.Q48CDL
{
    /// <summary>
    /// Specialises PacketHandlerBase for this protocol: receive buffering, the send queue, port
    /// state and timeouts come from the base class, while this class supplies the frame layout, the
    /// command set and reply decoding.
    /// </summary>
    public class Q48CDLPacketHandler : PacketHandlerBase
    {
        /// <summary>
        /// Network selector sent as the first byte of the SMS configuration payload; the numeric
        /// values go on the wire and the Description attributes hold display names.
        /// </summary>
        public enum eNetwork
        {
            [Description("Vodafone")]
            Vodafone =0,
            [Description("2 Degrees")]
            TwoDegrees =1,
            [Description("Telecom")]
            Telecom =2
        };

        #region Packet Handling Code

        /// <summary>
        /// Signature of every reply decoder: it receives the complete frame, sync byte included, so
        /// payload reads start at POS_PAYLOAD.
        /// </summary>
        private delegate void PktHandler(byte[] pkt);

        #region PROTOCOL
        // Packet Header = 0xA5, CMD, LEN, Payload, CRC

        private const int PACKET_SYNC = 0xA5;
        /// <summary>
        /// Smallest possible frame: sync, command, length and checksum with an empty payload; a
        /// frame's total size is this plus its length byte.
        /// </summary>
        private const int PACKET_MIN_SIZE = 4;

        // Packet positions
        private const int POS_SYNC = 0;
        private const int POS_CMD = 1;
        private const int POS_LEN = 2;
        private const int POS_PAYLOAD = 3;

        // Commands
        private const int CMD_PING = 16;
        private const int CMD_REQ_REBOOT = 17;
        private const int CMD_LOAD_FACTORY = 18;
        private const int CMD_VERSION_INFO = 19;
        private const int CMD_READ_RTC = 28;
        private const int CMD_WRITE_RTC = 29;
        private const int CMD_READ_RUNTIME = 30;
        private const int CMD_WRITE_RUNTIME = 31;
        private const int CMD_READ_SMS_CFG = 64;
        private const int CMD_WRITE_SMS_CFG = 65;
        private const int CMD_READ_GPRS_CFG = 66;
        private const int CMD_WRITE_GPRS_CFG = 67;
        
        #endregion

        #region Build Packet

        /// <summary>
        /// Starts a new frame in the shared _packetBuffer and points _pktPos at the first payload
        /// byte; any earlier build that was not sent is overwritten.
        /// </summary>
        private void BuildPacketStart(int packetName)
        {
            _packetBuffer[0] = PACKET_SYNC;
            _packetBuffer[1] = (byte)packetName;
            _packetBuffer[2] = 0x00;    // dummy value. Length.
            _pktPos = 3 + 0;    // payload position
        }

        private void BuildPacketSend()
        {
            // Send Default timeout
            BuildPacketSend(10);
        }

        /// <summary>
        /// Finishes the frame under construction and queues it. The length byte holds the payload
        /// size only, and as a single byte it is correct only for payloads under 256 bytes. The
        /// checksum covers dataLength + 2 bytes from index 1, so command, length and payload but
        /// not the sync byte. For a 5-byte payload, _pktPos is 8 and dataLength is 5; the checksum
        /// spans indices 1 to 7 and is written at index 8.
        /// </summary>
        private void BuildPacketSend(int timeout)
        {
            byte[] tmp;
            int i;
            
            // Packet length is Total - sync - packetname - length
            int dataLength = _pktPos - 3;
            
            _packetBuffer[2] = (byte)(dataLength);
            
            // Append the checksum and queue a copy of the packet
            _packetBuffer[_pktPos++] = Helper.Checksum.CalcChecksum(ref _packetBuffer, dataLength + 2, 1);
            // Copying exactly _pktPos bytes lets the next packet reuse _packetBuffer while this
            // one waits in the queue.
            tmp = new byte[_pktPos];
            for (i = 0; i < _pktPos; ++i)
            {
                tmp[i] = _packetBuffer[i];
            }

            // The queue entry is keyed by the command byte at tmp[1] and carries the per-request
            // timeout.
            AddToPacketQueue(tmp[1], tmp, timeout);
        }
        #endregion

        #region Outgoing Packet Definitions

        /// <summary>
        /// Ping passes a timeout of 3 instead of the default 10 used by the other requests.
        /// </summary>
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

        public void SendReadRTC()
        {
            BuildPacketStart(CMD_READ_RTC);

            BuildPacketSend();
        }

        public void SendWriteRTC(DateTime rtuTime)
        {
            BuildPacketStart(CMD_WRITE_RTC);
            BuildPacketAddDateTime(rtuTime);

            BuildPacketSend();
        }

        public void SendReadRuntimePacket()
        {
            BuildPacketStart(CMD_READ_RUNTIME);

            BuildPacketSend();
            return;
        }

        public void SendWriteRuntimePacket(TimeSpan rtHours)
        {
            // N.B. packet value is in tenths of an hour:
            // Days * 240 + Hours * 10 + Minutes / 6
            UInt32 totalVal;
            int D;
            int DH;
            int DMH;
            // Encodes as tenths of an hour, dropping seconds and any minutes left over after
            // dividing by 6. Example: 2 days 3 h 45 min gives DMH = 7, DH = 3 and totalVal = 480 +
            // 30 + 7 = 517, which reads back as 2 days 3 h 42 min. Because Minutes is at most 59,
            // DMH is at most 9, so DMH / 10 adds nothing to DH and DMH % 10 equals DMH.
            D = rtHours.Days;
            DMH = (rtHours.Minutes / 6);
            DH = rtHours.Hours + DMH / 10;
            totalVal = (UInt32)(D * 24 * 10 + DH * 10 + DMH % 10);

            BuildPacketStart(CMD_WRITE_RUNTIME);
            BuildPacketAddUInt32(totalVal);

            BuildPacketSend();
        }

        public void SendReadSMSConfig()
        {
            BuildPacketStart(CMD_READ_SMS_CFG);

            BuildPacketSend();
        }

        /// <summary>
        /// Payload order is the network byte, service centre (16), balance number (16), balance
        /// text (10), command byte, then PIN. The balance number goes on the wire before the
        /// balance text even though the parameters list text first; Internal_ReadSMSConfigReply
        /// reads the same wire order back.
        /// </summary>
        public void SendWriteSMSConfig(eNetwork network, 
            string serviceCentre,
            string smsBalText, string smsBalNum,
            byte smsCommands, UInt16 smsPIN
        )
        {
            BuildPacketStart(CMD_WRITE_SMS_CFG);
            _packetBuffer[_pktPos++] = (byte)network;
            BuildPacketAddString(serviceCentre, 16);
            BuildPacketAddString(smsBalNum, 16);
            BuildPacketAddString(smsBalText, 10);
            _packetBuffer[_pktPos++] = smsCommands;
            BuildPacketAddUInt16(smsPIN);

            BuildPacketSend();
        }


        public void SendReadGPRSConfig()
        {
            BuildPacketStart(CMD_READ_GPRS_CFG);

            BuildPacketSend();
        }

        /// <summary>
        /// Field order and string widths here must match Internal_ReadGPRSConfigReply: IP address,
        /// port, PDP address (32), username (20), password (20), auth mode, connect time, device
        /// number and a 0/1 logon flag.
        /// </summary>
        public void SendWriteGPRSConfig(
            string remoteIP, UInt16 remotePort,
            string pdpAddress, string pdpUsername, string pdpPassword, byte pdpAuthMode,
            UInt32 connectTime,
            byte deviceNumber, bool logonEnabled
        )
        {
            BuildPacketStart(CMD_WRITE_GPRS_CFG);
            BuildPacketAddIPAddress(remoteIP);
            BuildPacketAddUInt16(remotePort);
            BuildPacketAddString(pdpAddress, 32);
            BuildPacketAddString(pdpUsername, 20);
            BuildPacketAddString(pdpPassword, 20);
            _packetBuffer[_pktPos++] = pdpAuthMode;
            BuildPacketAddUInt32(connectTime);
            _packetBuffer[_pktPos++] = deviceNumber;
            _packetBuffer[_pktPos++] = (byte)(logonEnabled ? 0x01 : 0x00);

            BuildPacketSend();
        }


        #endregion

        #region Events


        /// <summary>
        /// Each event is raised from its matching Internal_ reply decoder. The write and
        /// factory-default acknowledgements pass null because those replies carry no decoded data.
        /// </summary>
        public event PacketPingReplyDelegate PacketPingReply;
        public event PacketVersionInfoReplyDelegate PacketVersionInfoReply;
        public event PacketReadRTCReplyDelegate PacketReadRTCReply;
        public event PacketWriteRTCReplyDelegate PacketWriteRTCReply;
        public event PacketReadRuntimeReplyDelegate PacketReadRuntimeReply;
        public event PacketWriteRuntimeReplyDelegate PacketWriteRuntimeReply;
        public event PacketFactoryDefaultReplyDelegate PacketFactoryDefaultReply;
        public event PacketReadSMSConfigReplyDelegate PacketReadSMSConfigReply;
        public event PacketWriteSMSConfigReplyDelegate PacketWriteSMSConfigReply;
        public event PacketReadGPRSConfigReplyDelegate PacketReadGPRSConfigReply;
        public event PacketWriteGPRSConfigReplyDelegate PacketWriteGPRSConfigReply;
        /// <summary>
        /// Send back to the front end a failure for event which it then tries handling from
        /// there.
        /// Use fail as a means of starting that process running
        /// </summary>
        public override event PacketReplyFailureDelegate PacketReplyFailure;

        #endregion

        #region Incoming Packet Definitions

        private void Internal_PingReply(byte[] packet)
        {
            int pktPos = POS_PAYLOAD;
            // The two payload bytes form a big-endian 16-bit value; C# evaluates operands left to
            // right, so the first pktPos++ reads the high byte. Bytes 0x12, 0x34 give "0x1234".
            string id = String.Format("0x{0:X4}", packet[pktPos++] * 256 + packet[pktPos++]);
            RaiseEvent(PacketPingReply, id);
        }


        private void Internal_VersionInfoReply(byte[] packet)
        {
            int pktPos = POS_PAYLOAD;
            string uiVersion = string.Format("{0:X4}", packet[pktPos++] * 256 + packet[pktPos++]);
            // Firmware version is major then minor, with minor padded to two digits: bytes 3 and 7
            // give "v3.07".
            string fwVersion = string.Format("v{0}.{1:00}", packet[pktPos++], packet[pktPos++]);
            // Radio ID is three big-endian bytes shown as six hex digits.
            string radioID = string.Format("{0:X6}", packet[pktPos++] * 256 * 256 + packet[pktPos++] * 256 + packet[pktPos++]);
            RaiseEvent(PacketVersionInfoReply, uiVersion, fwVersion, radioID);
        }

        private void Internal_LoadFactoryReply(byte[] packet)
        {
            RaiseEvent(PacketFactoryDefaultReply, null);
        }

        private void Internal_ReadRTCReply(byte[] packet)
        {
            int pktPos = POS_PAYLOAD;
            DateTime val;
            val = PacketExtractDateTime(ref packet, ref pktPos);
            RaiseEvent(PacketReadRTCReply, val);
        }

        private void Internal_WriteRTCReply(byte[] packet)
        {
            RaiseEvent(PacketWriteRTCReply, null);
        }

        private void Internal_ReadRuntimeReply(byte[] packet)
        {
            TimeSpan rtDateTime=TimeSpan.Zero;
            try
            {
                int pktPos = POS_PAYLOAD;
                UInt32 tmp;
                int DH;
                int DMH;
                int M;
                int D;
                int H;


                // Reverses SendWriteRuntimePacket's tenths-of-an-hour encoding: 517 gives D = 2,
                // DH = 37, H = 3, DMH = 7 and M = 42, so 2 days 3 h 42 min.
                tmp = PacketExtractUInt32(ref packet, ref pktPos);
                D = (int)(tmp / 240);
                DH = (int)(tmp % 240);
                H = (int)(DH / 10);
                DMH = (int)(DH % 10);
                M = DMH * 6;
                rtDateTime = new TimeSpan(D, H, M, 0);     // TimeSpan (Days,Hours,Minutes,Seconds)
            }
            catch (Exception)
            {
                // Any exception while extracting the value or building the TimeSpan, including a
                // day count too large for TimeSpan, makes the event report TimeSpan.Zero.
                rtDateTime = TimeSpan.Zero;
            }

            RaiseEvent(PacketReadRuntimeReply, rtDateTime);
        }

        private void Internal_WriteRuntimeReply(byte[] packet)
        {
            RaiseEvent(PacketWriteRuntimeReply, null);
        }

        private void Internal_ReadSMSConfigReply(byte[] packet)
        {
            int pktPos = POS_PAYLOAD;
            // The byte is cast without a range check, so a value other than 0 to 2 yields an
            // unnamed eNetwork value.
            eNetwork network = (eNetwork)packet[pktPos++];
            string serviceCentre = PacketExtractString(ref packet, ref pktPos, 16);
            string smsBalNum = PacketExtractString(ref packet, ref pktPos, 16);
            string smsBalText = PacketExtractString(ref packet, ref pktPos, 10);
            byte smsCommands = packet[pktPos++];
            UInt16 smsPIN = PacketExtractUInt16(ref packet, ref pktPos);

            // Event arguments put balance text before balance number, following the send method's
            // parameter order rather than the wire order.
            RaiseEvent(PacketReadSMSConfigReply, network, serviceCentre, smsBalText, smsBalNum, smsCommands, smsPIN);
        }

        private void Internal_WriteSMSConfigReply(byte[] packet)
        {
            RaiseEvent(PacketWriteSMSConfigReply, null);
        }

        private void Internal_ReadGPRSConfigReply(byte[] packet)
        {
            int pktPos = POS_PAYLOAD;
            string remoteIP = PacketExtractIPAddressString(ref packet, ref pktPos);
            UInt16 remotePort = PacketExtractUInt16(ref packet, ref pktPos);
            string pdpAddress = PacketExtractString(ref packet, ref pktPos, 32);
            string pdpUsername = PacketExtractString(ref packet, ref pktPos, 20);
            string pdpPassword = PacketExtractString(ref packet, ref pktPos, 20);
            byte pdpAuthMode = packet[pktPos++];
            UInt32 connectTime = PacketExtractUInt32(ref packet, ref pktPos);
            byte deviceNumber = packet[pktPos++];
            // Any nonzero byte reads as logon enabled.
            bool logonEnabled = !(packet[pktPos++] == 0);

            RaiseEvent(PacketReadGPRSConfigReply, remoteIP, remotePort, pdpAddress, pdpUsername, pdpPassword,
                pdpAuthMode, connectTime, deviceNumber, logonEnabled
            );
        }

        private void Internal_WriteGPRSConfigReply(byte[] packet)
        {
            RaiseEvent(PacketWriteGPRSConfigReply, null);
        }

        #endregion


        #region Handler tables

        // Command byte vs handler...(assume complete packet - ie. not on payload)
        private Hashtable _htPacketHandlers;
        
        /// <summary>
        /// Maps each command code to its reply decoder, and ProcessIncomingData looks up the
        /// received command byte here. Frames whose command has no entry are still consumed, but no
        /// event is raised for them.
        /// </summary>
        public Q48CDLPacketHandler()
        {
            _htPacketHandlers = new Hashtable();
            _htPacketHandlers.Add(CMD_PING,  new PktHandler(Internal_PingReply));
            _htPacketHandlers.Add(CMD_VERSION_INFO, new PktHandler(Internal_VersionInfoReply));
            _htPacketHandlers.Add(CMD_LOAD_FACTORY, new PktHandler(Internal_LoadFactoryReply));
            _htPacketHandlers.Add(CMD_READ_RTC, new PktHandler(Internal_ReadRTCReply));
            _htPacketHandlers.Add(CMD_WRITE_RTC, new PktHandler(Internal_WriteRTCReply));
            _htPacketHandlers.Add(CMD_READ_RUNTIME, new PktHandler(Internal_ReadRuntimeReply));
            _htPacketHandlers.Add(CMD_WRITE_RUNTIME, new PktHandler(Internal_WriteRuntimeReply));
            _htPacketHandlers.Add(CMD_READ_SMS_CFG, new PktHandler(Internal_ReadSMSConfigReply));
            _htPacketHandlers.Add(CMD_WRITE_SMS_CFG, new PktHandler(Internal_WriteSMSConfigReply));
            _htPacketHandlers.Add(CMD_READ_GPRS_CFG, new PktHandler(Internal_ReadGPRSConfigReply));
            _htPacketHandlers.Add(CMD_WRITE_GPRS_CFG, new PktHandler(Internal_WriteGPRSConfigReply));
        }
        #endregion

        #region Baseclass over ride handling
        
        /// <summary>
        /// Runs the base class timeout handling first, then reports the timeout through
        /// PacketReplyFailure.
        /// </summary>
        protected override void PacketTimeout()
        {
            // Call the base class to allow default behaviour
            base.PacketTimeout();

            RaiseEvent(PacketReplyFailure, "Packet Timeout");
            return;
        }

        /// <summary>
        /// Extracts at most one frame per call. Under _rcvBufferLock it drops bytes until a sync
        /// byte leads the buffer. It then returns early, keeping the bytes, until the length byte
        /// and the whole frame have arrived. The frame is copied out so the checksum and dispatch
        /// can run outside the lock.
        /// </summary>
        protected override void ProcessIncomingData()
        {
            List<byte> finalPacket = null;
            Int32 pktCount = 0;

            // Check the completeness of the incoming packets
            lock (_rcvBufferLock)
            {
                if (_rcvBuffer.Count == 0) return;

                bool foundSync = false;
                // Scan to sync byte
                while (!foundSync && _rcvBuffer.Count > 0)
                {
                    if (_rcvBuffer[0] != PACKET_SYNC)
                    {
                        _rcvBuffer.RemoveAt(0);
                    }
                    else
                    {
                        foundSync = true;
                    }
                }

                if (_rcvBuffer.Count < PACKET_MIN_SIZE) return;

                // Rebuild the whole thing
                pktCount = PACKET_MIN_SIZE + _rcvBuffer[POS_LEN];

                if (_rcvBuffer.Count < pktCount) return;

                finalPacket = new List<byte>();
                finalPacket.AddRange(ByteListHelper.SubByteList(_rcvBuffer, 0, pktCount));
            }

            byte[] pkt = finalPacket.ToArray();

            // Calculate the checksum and report on fail
            byte localCRC = Checksum.CalcChecksum(ref pkt, pktCount-1, 1);
            // A failed frame loses its sync byte so the next call scans on to the following sync.
            if (localCRC != 0x00)
            {
                // The message reports _curPacketId rather than anything from the rejected frame.
                // On this path _timeout is left as it is and the queue is not processed.
                RaiseEvent(PacketReplyFailure,
                    string.Format("Checksum Failed: 0x{0:X4}",_curPacketId)
                );
                lock (_rcvBufferLock)
                {
                    if (_rcvBuffer.Count > 0) _rcvBuffer.RemoveAt(0);
                }
                return;
            }

            int cmd = finalPacket[POS_CMD];


            // We have a packet
            PktHandler handler = (PktHandler)_htPacketHandlers[cmd];
            if (handler != null)
            {
                // Each decoder gets its own array copy and runs before the frame is removed from
                // _rcvBuffer.
                handler(finalPacket.ToArray());

                // We've received the packet, so don't increment timeout...
                _timeout = 0;

            }

            lock (_rcvBufferLock)
            {
                // Discard packet
                if (pktCount <= _rcvBuffer.Count)
                {
                    // Removes only the handled frame, so the bytes of any following frame stay for
                    // the next call. The else branch covers a buffer that shrank while the lock
                    // was released.
                    _rcvBuffer.RemoveRange(0, pktCount);
                }
                else
                {
                    _rcvBuffer.Clear();
                }

                // Only process the queue if the port's open
                if (IsSerialPortOpen())
                {
                    // The state returns to IDLE and the queue is processed only while the serial
                    // port is open, whether or not the command had a decoder.
                    _portState = PortState.IDLE;
                    ProcessQueue();
                }
            }
        }

        #endregion


        #endregion Packet Handling Code
    }
}
