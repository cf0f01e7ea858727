/*
 * Frames outgoing commands for a serial device and decodes its replies. Each request is built in
 * the shared _packetBuffer as a sync byte, a command byte, a length byte, the payload and a
 * checksum. The finished frame is copied out and queued with a timeout through the base class.
 * ProcessIncomingData takes one complete frame at a time from the receive buffer under
 * _rcvBufferLock and verifies its checksum. It then dispatches the frame by command byte through
 * _htPacketHandlers to a parser, which raises the matching public event. After a frame is handled,
 * an open port is set back to idle so the next queued request can go out, and timeouts and
 * checksum failures are reported through PacketReplyFailure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using System.ComponentModel;

namespace Comms
{
    namespace SmsLite
    {
        /// <summary>
        /// Replies are dispatched on the same command constants that requests are built with.
        /// </summary>
        public class SmsLitePacketHandler : Comms.Base.PacketHandlerBase
        {
            /// <summary>
            /// Every frame starts with this byte, and receive parsing discards anything in front of
            /// it.
            /// </summary>
            private const int PACKET_SYNC = 0xA5;
            /// <summary>
            /// Sync, command, length and checksum with an empty payload, so a ping request is
            /// exactly these 4 bytes.
            /// </summary>
            private const int PACKET_MIN_SIZE = 4;
            /// <summary>
            /// Fixed byte offsets of the header fields; the payload begins right after the length
            /// byte.
            /// </summary>
            private const int POS_SYNC = 0;
            private const int POS_CMD = 1;
            private const int POS_LEN = 2;
            private const int POS_PAYLOAD = 3;

            /// <summary>
            /// Command ids written at POS_CMD; replies are looked up in _htPacketHandlers by the
            /// same values.
            /// </summary>
            private const int CMD_PING = 0x10;
            private const int CMD_REQ_REBOOT = 0x11;
            private const int CMD_LOAD_FACTORY = 0x12;
            private const int CMD_VERSION_INFO = 0x13;

            /// <summary>
            /// The Description attributes carry display text; the members take the implicit values
            /// 0 to 3 in declared order.
            /// </summary>
            public enum eDataRate
            {
                [Description("2,400 baud")]
                    DR_2400,
                [Description("9,600 baud")]
                    DR_9600,
                [Description("50k baud")]
                    DR_50000,
                [Description("128k baud")]
                    DR_128000
            }

            /// <summary>
            /// Members carry explicit numeric values, so a value converts to these numbers and not
            /// to its position in the declaration.
            /// </summary>
            public enum eOperatingMode
            {
                [Description("Wireless Data Logger")]
                    WDL_LOGGER = 4,
                [Description("Test Mode")]
                    WDL_Test = 240,
                [Description("Calibration Mode")]
                    WDL_CALIB = 241
            }

            /// <summary>
            /// Each level's number runs from 0 to 7, and its Description gives the matching power
            /// as display text.
            /// </summary>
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

            #region BuildPacket functions
            // assemble packet
            private void BuildPacketStart(int packetName)
            {
                // SYC PKT LEN
                _packetBuffer[POS_SYNC] = PACKET_SYNC;
                _packetBuffer[POS_CMD] = (byte)packetName;
                // Placeholder; BuildPacketSend writes the real payload length once all the data
                // has been added.
                _packetBuffer[POS_LEN] = 0x00;
                _pktPos = POS_PAYLOAD;              // set the position to put the data
            }

            /// <summary>
            /// Queues the current packet with a timeout of 10, the value used by requests that
            /// don't choose their own.
            /// </summary>
            private void BuildPacketSend()
            {
              BuildPacketSend(10);
            }

            private void BuildPacketSend(int timeout)
            {
              // The payload length is everything written past the three header bytes; with no
              // payload _pktPos is 3 and this is 0.
              int pktLength = _pktPos - 3;
              _packetBuffer[POS_LEN] = (byte)pktLength;                            // insert packet length
              // CalcChecksum is passed pktLength + 2 and a start of 1, which covers the command,
              // length and payload bytes. The receive side passes one more byte, the checksum
              // itself, and expects a result of 0. The checksum lands after the payload and
              // _pktPos moves past it.
              _packetBuffer[_pktPos++] = Helper.Checksum.CalcChecksum(ref _packetBuffer, pktLength + 2, 1); // add checksum

              // put the array into a new packet
              byte[] newPacket = new byte[_pktPos];
              // Copies exactly _pktPos bytes because the next BuildPacketStart reuses
              // _packetBuffer; for a ping this is 4 bytes.
              for (int n = 0; n < _pktPos; n++)
              {
                newPacket[n] = _packetBuffer[n];
              }
              AddToPacketQueue(newPacket[POS_CMD], newPacket, timeout);
            }
            #endregion

            #region Public Function Calls
            /// <summary>
            /// Sends an empty-payload ping with the shorter timeout of 3; the reply's two payload
            /// bytes arrive through PacketPingReply.
            /// </summary>
            public void SendWP2PPingPacket()
            {
                this.BuildPacketStart(CMD_PING);
                this.BuildPacketSend(3);
            }

    		/// <summary>
    		/// Empty-payload request with the default timeout; its reply raises
    		/// PacketFactoryDefaultReply with no arguments.
    		/// </summary>
    		public void SendFactoryDefaults ()
			{
                this.BuildPacketStart(CMD_LOAD_FACTORY);
                this.BuildPacketSend();
            }

            /// <summary>
            /// The reply is parsed by Internal_VersionInfoReply into model, firmware version, CRC
            /// and serial number strings.
            /// </summary>
            public void SendVersionInfoPacket()
            {
                this.BuildPacketStart(CMD_VERSION_INFO);
                this.BuildPacketSend();
            }
            #endregion


            #region Event Handlers
            /// <summary>
            /// Backing delegate for the event; RaiseEvent invokes it with the argument array that
            /// the parser builds.
            /// </summary>
            private PacketPingReplyDelegate PacketPingReplyEvent;
            public event PacketPingReplyDelegate PacketPingReply
            {
                // Synchronized locks the instance during add and remove, so concurrent
                // subscriptions cannot drop each other's handlers.
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add { this.PacketPingReplyEvent += value; }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove { PacketPingReplyEvent -= value; }
            }

            private PacketVersionInfoReplyDelegate PacketVersionInfoReplyEvent;
            public event PacketVersionInfoReplyDelegate PacketVersionInfoReply
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add { this.PacketVersionInfoReplyEvent += value; }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove { PacketVersionInfoReplyEvent -= value; }
            }

    		private PacketFactoryDefaultReplyDelegate PacketFactoryDefaultReplyEvent;
    		public event PacketFactoryDefaultReplyDelegate PacketFactoryDefaultReply
    		{
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add { this.PacketFactoryDefaultReplyEvent += value; }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove { PacketFactoryDefaultReplyEvent -= value; }
    		}

            /// <summary>
            /// Reads the device type as a big-endian 16-bit number from payload offsets 3 and 4.
            /// </summary>
            private void Internal_PingReply(byte[] packet)
            {
                // 0xA5 CmdID LEN {DevType[2]}
                int i = POS_PAYLOAD;

                // C# evaluates operands left to right, so the first i++ reads the high byte; bytes
                // 0x12 and 0x34 give "0x1234".
                string devType = String.Format("0x{0:X4}", packet[i++] * 256 + packet[i++]);
                RaiseEvent(PacketPingReplyEvent, new object[] { devType });
            }

            private void Internal_VersionInfoReply(byte[] packet)
            {
                // 0xA5 CmdID LEN {Model[2] FwVer[2] AppCRC[3] SerialNumber[2]}
                int i = POS_PAYLOAD;
                
                // The payload is read in order from offsets 3 to 11, so the reply needs nine
                // payload bytes. Model bytes 0x01 and 0x2C format as "012C", with no 0x prefix.
                string model = String.Format("{0:X4}", packet[i++] * 256 + packet[i++]);
                // Major and minor bytes 1 and 5 give "v1.05", with the minor padded to two digits.
                string firmwareVersion = String.Format("v{0}.{1:00}", packet[i++], packet[i++]);
                // Three bytes, big-endian: 0xAB, 0xCD and 0xEF give "ABCDEF".
                string firmwareCRC = String.Format("{0:X6}", packet[i++] * 65536 + packet[i++] * 256 + packet[i++]);
                // Two-byte big-endian serial number, after the CRC.
                string serialNumber = String.Format("{0:D5}", packet[i++] * 256 + packet[i++]);

                // Serial bytes 0x00 and 0x2A give "00042", zero-padded to five decimal digits;
                // subscribers receive the four strings in this order.
                RaiseEvent(PacketVersionInfoReplyEvent, new object[] { model, firmwareVersion, firmwareCRC, serialNumber });
            }

    		/// <summary>
    		/// Any reply with this command id is reported as success; the payload is not read.
    		/// </summary>
    		private void Internal_LoadFactoryReply(byte[] packet)
    		{
                RaiseEvent(PacketFactoryDefaultReplyEvent, null);
            }


            #region Packet DataType Handling
            /// <summary>
            /// Every parser in _htPacketHandlers is stored as this delegate type and cast back to
            /// it when a frame is dispatched.
            /// </summary>
            private delegate void PktHandler(byte[] pkt);
            // end packet data type handling ////////////////////////////////////////////////
            #endregion

            private Comms.Base.PacketReplyFailureDelegate PacketReplyFailureEvent;
            /// <summary>
            /// Raised with a single message string, either from PacketTimeout or when a checksum
            /// fails.
            /// </summary>
            public override event Comms.Base.PacketReplyFailureDelegate PacketReplyFailure
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add { this.PacketReplyFailureEvent += value; }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove { PacketReplyFailureEvent -= value; }
            }

            #endregion

            /// <summary>
            /// Registers the parsers under the int command ids that ProcessIncomingData looks up.
            /// </summary>
            public SmsLitePacketHandler()
            {
                // Other reply types are dropped without stopping the timeout.
                _htPacketHandlers = new Hashtable();

                _htPacketHandlers.Add(CMD_PING, new PktHandler(this.Internal_PingReply));
                _htPacketHandlers.Add(CMD_VERSION_INFO, new PktHandler(this.Internal_VersionInfoReply));
                _htPacketHandlers.Add(CMD_LOAD_FACTORY, new PktHandler(this.Internal_LoadFactoryReply));
            }

            protected override void PacketTimeout()
            {
                // The base timeout handling runs first; only then are subscribers told that the
                // reply did not arrive.
                base.PacketTimeout();
                RaiseEvent(this.PacketReplyFailureEvent, new object[] { "Packet Timeout" });
            }

            // main packet processing function
            private Hashtable _htPacketHandlers;
            /// <summary>
            /// Handles at most one frame per call; partial data stays buffered for a later call.
            /// </summary>
            protected override void ProcessIncomingData()
            {
                List<byte> pkt2Proc = null;
                int pktlength = 0;
                lock (_rcvBufferLock)
                {
                    if (_rcvBuffer.Count == 0)
                        return;
                    // remove any bytes at the start that aren't the start of packet
                    bool foundHeader = false;
                    // Drops leading bytes until a sync byte sits at index 0, so 00 FF A5 10 00 xx
                    // becomes A5 10 00 xx. If no sync byte turns up, the buffer ends empty.
                    while (!foundHeader && _rcvBuffer.Count > 0)
                    {
                        if (_rcvBuffer[0] != PACKET_SYNC)
                            _rcvBuffer.RemoveAt(0);
                        else
                            foundHeader = true;
                    }
                    // Waits until the length byte at index 2 and at least one more byte have
                    // arrived.
                    if (_rcvBuffer.Count < PACKET_MIN_SIZE) // packet less than minimum size
                        return;

                    // Frame size is the header plus the checksum plus the payload, so a length
                    // byte of 9 gives 13 bytes.
                    pktlength = PACKET_MIN_SIZE + _rcvBuffer[POS_LEN];
                    if (_rcvBuffer.Count < pktlength) // no full packet available
                        return;

                    pkt2Proc = new List<byte>();
                    // The frame is copied out so that the checksum check and the handlers run
                    // after the lock is released.
                    pkt2Proc.AddRange(Comms.Helper.ByteListHelper.SubByteList(_rcvBuffer, 0, pktlength));
                }
                byte[] pkt = pkt2Proc.ToArray();

                // Runs over the command, length, payload and checksum bytes; a valid frame yields
                // 0.
                byte chksum = Comms.Helper.Checksum.CalcChecksum(ref pkt, (pktlength - 1), 1);
                // On checksum failure the frame is not handled, but is still removed below and the
                // port returned to idle.
                if (chksum != 0) {//chksum fail
                    // The message reports _curPacketId, not a value taken from the received frame.
                    RaiseEvent(this.PacketReplyFailureEvent, new object[] { string.Format ("Checksum Failed: 0x{0:X4}", _curPacketId)});
                }

                // pktType is an int so that it matches the boxed int keys; a boxed byte would not
                // compare equal to them in the Hashtable.
                int pktType = pkt2Proc[POS_CMD];
                // A failed checksum also leaves pktHandler null, so a corrupt frame never reaches
                // a parser.
                PktHandler pktHandler = (chksum != 0) ? null : (PktHandler)_htPacketHandlers[pktType];
                if (pktHandler != null)
                {
                    pktHandler(pkt2Proc.ToArray());
                    // Set only after the parser returns, so an exception thrown in a parser leaves
                    // the timeout running.
                    _timeout = 0; // terminate timeout
                }

                // Locked again because the buffer may have changed while the frame was handled
                // outside the lock.
                lock (_rcvBufferLock)
                {
                    // If the buffer has shrunk below pktlength since the frame was copied,
                    // whatever remains is cleared instead; RemoveRange would throw on a range past
                    // the end.
                    if (pktlength <= _rcvBuffer.Count)
                        _rcvBuffer.RemoveRange(0, pktlength);
                    else
                        _rcvBuffer.Clear();

                    // Whether or not the frame reached a parser, an open port is set to idle and
                    // the next queued request is sent.
                    if (IsSerialPortOpen()) {
                        _portState = PortState.IDLE;
                        ProcessQueue();
                    }
                }
            }
                    
        }
    }
}
