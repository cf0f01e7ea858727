/*
 * Builds, queues and parses framed serial packets for a radio device. Each frame is a 0xA5 sync
 * byte, a command code, a payload length, the payload and a checksum over command, length and
 * payload. A send method starts a frame in the shared _packetBuffer with BuildPacketStart and
 * appends payload bytes. BuildPacketSend then sets the length, appends the checksum and queues a
 * copy keyed by the command code. ProcessIncomingData takes one complete frame at a time from the
 * receive buffer and checks it. It dispatches the frame by command code through _htPacketHandlers
 * to a decoder that raises the matching public event, then lets the base class send the next
 * queued packet.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Comms.Helper;
using Comms.Base;

namespace Comms.RA2
{
	#region Packet Handlers

    public class RA2PacketHandler : PacketHandlerBase
	{
		/// <summary>
		/// Frame offsets. PACKET_MIN_SIZE counts sync, command, length and checksum, so a whole
		/// frame is 4 bytes plus its payload length.
		/// </summary>
		private const int 
            PACKET_SYNC = 0xA5,
            PACKET_MIN_SIZE = 4,

            POS_SYNC = 0,
            POS_CMD = 1,
            POS_LEN = 2,
            POS_PAYLOAD = 3;

		/// <summary>
		/// Command codes carried in byte [1]; an incoming frame is dispatched by the code it
		/// carries.
		/// </summary>
		private const int
            CMD_PING = 0x10,
            CMD_REQ_REBOOT = 0x11,                                    
            CMD_LOAD_FACTORY = 0x12,
            CMD_VERSION_INFO = 0x13,
            CMD_READ_RUNTIME = 0x1E,
            CMD_WRITE_RUNTIME = 0x1F,
            CMD_READ_HOPERF = 0x20,
            CMD_WRITE_HOPERF = 0x21,
            CMD_READ_RADIOKEY = 0x30,
            CMD_WRITE_RADIOKEY = 0x31;

        /// <summary>
        /// Display text for each value is held in its Description attribute.
        /// </summary>
        public enum eOperatingMode { [System.ComponentModel.Description("Point to Point")]P2P = 1, [System.ComponentModel.Description("Gate Control")]P2PGate = 2 };
        public enum ePowerLevel { [System.ComponentModel.Description("1mW")]Level0 = 0, [System.ComponentModel.Description("2mW")]Level1 = 1, [System.ComponentModel.Description("3mW")]Level2 = 2, [System.ComponentModel.Description("7mW")]Level3 = 3, [System.ComponentModel.Description("13mW")]Level4 = 4, [System.ComponentModel.Description("25mW")]Level5 = 5, [System.ComponentModel.Description("50mW")]Level6 = 6, [System.ComponentModel.Description("100mW")]Level7 = 7 };
		#region Tx Packet Building

		/// <summary>
		/// Starts a new frame in the shared _packetBuffer, overwriting any frame in progress, so
		/// frames must be built one at a time. The length byte stays 0 until BuildPacketSend knows
		/// the payload size, and payload bytes go from offset 3 on.
		/// </summary>
		private void BuildPacketStart(int packetName)
		{
			_packetBuffer[0] = PACKET_SYNC;
			_packetBuffer[1] = (byte)packetName;
			_packetBuffer[2] = 0;	//size set in #BuildPacketSend
			_pktPos = 3;
		}

		private void BuildPacketSend()
		{
            // Default timeout for every command except ping, which passes 3.
            BuildPacketSend(10);
		}

        /// <summary>
        /// Finishes the frame begun by BuildPacketStart. With a 2-byte payload _pktPos is 5, so the
        /// length byte is 2, the checksum covers offsets 1 to 4 and lands at offset 5, and the
        /// frame is 6 bytes.
        /// </summary>
        private void BuildPacketSend(int timeout)
		{
			int cmdSize = _pktPos - 3;
			
			_packetBuffer[2] = (byte)cmdSize;			//[2] = payload size
			_packetBuffer[_pktPos++] = Checksum.CalcChecksum(ref _packetBuffer, cmdSize + 2, 1);	//checksum over command + payload

			// The queued frame is a copy, so the next BuildPacketStart can reuse _packetBuffer
			// while this frame waits in the queue.
			byte[] packet = new byte[_pktPos];
			for (int i = 0; i < _pktPos; i++)
			{
				packet[i] = _packetBuffer[i];	//copy the packet buffer to the packet
			}

			AddToPacketQueue(packet[POS_CMD], packet,timeout);
		}
		#endregion

		#region Tx Packets

		/// <summary>
		/// building and sending the ping packet
		/// </summary>
		public void SendRA2PingPacket()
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
        /// Encodes run time as a count of 6-minute periods, 10 per hour and 240 per day. Seconds
        /// are dropped and minutes round down, so 1 day 2 h 35 min gives 5 + 20 + 240 = 265.
        /// </summary>
        public void SendWriteRuntimePacket(TimeSpan rtHours)
        {
            long period;

            period = rtHours.Minutes / 6;
            period += rtHours.Hours * 10;
            period += rtHours.Days * 240;

            BuildPacketStart(CMD_WRITE_RUNTIME);
            BuildPacketAddUInt32((uint)period);
            BuildPacketSend();
        }

        public void SendReadHopeRFPacket()
        {
            BuildPacketStart(CMD_READ_HOPERF);
            BuildPacketSend();
        }

        /// <summary>
        /// Payload is 7 bytes: customer id, site id, then one byte each for mode, channel and
        /// power. Internal_ReadHopeRFReply reads the same layout back.
        /// </summary>
        public void SendWriteHopeRFPacket(ushort CustId, ushort SiteId, byte OpMode, byte ChanNo, byte PowerLev)
        {
            BuildPacketStart(CMD_WRITE_HOPERF);
            BuildPacketAddUInt16((ushort)CustId);
            BuildPacketAddUInt16((ushort)SiteId);
            _packetBuffer[_pktPos++] = OpMode;
            _packetBuffer[_pktPos++] = ChanNo;
            _packetBuffer[_pktPos++] = PowerLev;
            BuildPacketSend();
        }

        public void SendReadRadioKey()
        {
            BuildPacketStart(CMD_READ_RADIOKEY);
            BuildPacketSend();
        }

        /// <summary>
        /// Only the low 24 bits of the key are sent, high byte first: 0x00123456 goes out as 0x12,
        /// 0x34, 0x56, and any top byte is dropped.
        /// </summary>
        public void SendWriteRadioKey(uint RadioKey)
        {
            BuildPacketStart(CMD_WRITE_RADIOKEY);
            _packetBuffer[_pktPos++] = (byte)(RadioKey >> 16);
            _packetBuffer[_pktPos++] = (byte)(RadioKey >> 8);
            _packetBuffer[_pktPos++] = (byte)(RadioKey);
            BuildPacketSend();
        }
        #endregion

		#region Rx Packets

		private delegate void 
            PktHandler(byte[] pkt);

        public override event PacketReplyFailureDelegate PacketReplyFailure;
        public event PacketPingReplyDelegate PacketPingReply;
        public event PacketVersionInfoReplyDelegate PacketVersionInfoReply;
        public event PacketReadHopeRFReplyDelegate PacketReadHopeRFReply;
        public event PacketWriteHopeRFReplyDelegate PacketWriteHopeRFReply;
        public event PacketReadRuntimeReplyDelegate PacketReadRuntimeReply;
        public event PacketWriteRuntimeReplyDelegate PacketWriteRuntimeReply;
        public event PacketReadRadioKeyDelegate PacketReadRadioKey;
        public event PacketWriteRadioKeyDelegate PacketWriteRadioKey;

		/// <summary>
		/// Maps a command code, stored as a boxed int, to the PktHandler that decodes its reply.
		/// Codes not added here, such as CMD_LOAD_FACTORY and CMD_REQ_REBOOT, have no decoder, so
		/// their replies are removed from the buffer without raising an event.
		/// </summary>
		private Hashtable _htPacketHandlers;                  


		public RA2PacketHandler() : base()
		{
			//setup command handling
			_htPacketHandlers = new Hashtable();

            _htPacketHandlers.Add(CMD_PING, new PktHandler(Internal_PingReply));
            _htPacketHandlers.Add(CMD_VERSION_INFO, new PktHandler(Internal_VersionInfoReply));
            _htPacketHandlers.Add(CMD_READ_RUNTIME, new PktHandler(Internal_ReadRuntimeReply));
            _htPacketHandlers.Add(CMD_WRITE_RUNTIME, new PktHandler(Internal_WriteRuntimeReply));
            _htPacketHandlers.Add(CMD_READ_HOPERF, new PktHandler(Internal_ReadHopeRFReply));
            _htPacketHandlers.Add(CMD_WRITE_HOPERF, new PktHandler(Internal_WriteHopeRFReply));
            _htPacketHandlers.Add(CMD_READ_RADIOKEY, new PktHandler(Internal_ReadRadioKey));
            _htPacketHandlers.Add(CMD_WRITE_RADIOKEY, new PktHandler(Internal_WriteRadioKey));
        }

        protected override void PacketTimeout()
        {
            base.PacketTimeout();

            // After the base timeout handling, PacketReplyFailure subscribers get the text "Packet
            // Timeout".
            RaiseEvent(PacketReplyFailure, new object[] { "Packet Timeout" });
        }

		#region Buffer Processing

		protected override void ProcessIncomingData()
		{
			//0.initial checks
			//1.check sync 
			//2.check packet size(enough??)
			//3.extract packet from buffer

			List<byte> packetBufferTemp = null;
			int packetSize = 0;

			lock(_rcvBufferLock)
			{
				if (_rcvBuffer.Count == 0)
					return;

				#region Check Sync Packet
				bool synced = false;
				// Discards every byte before the first sync byte; if none is found the buffer ends
				// empty and the size check below returns.
				while (!synced && _rcvBuffer.Count > 0)
				{
					if (_rcvBuffer[0] != PACKET_SYNC)
					{
						_rcvBuffer.RemoveAt(0);
					}
					else
					{
						synced = true;
					}
				}
				#endregion

				if (_rcvBuffer.Count < PACKET_MIN_SIZE)	//not enough for a packet
					return;
			
				// The length byte is taken as read: a length of 5 means a 9-byte frame, and
				// nothing is taken until 9 bytes are buffered.
				packetSize = PACKET_MIN_SIZE + _rcvBuffer[POS_LEN];

				if (_rcvBuffer.Count < packetSize)		//buffer doesn't contain enough for a packet
				{
					return;
				}

				packetBufferTemp = new List<byte>();
				// The frame is copied under the lock so that the checksum test and the handler run
				// outside it. Later bytes stay buffered for the next call, which again takes one
				// frame.
				packetBufferTemp.AddRange(ByteListHelper.SubByteList(_rcvBuffer, 0, packetSize));
			}

			//do the checksum test

			byte[] packetToProcess = packetBufferTemp.ToArray();
			// Summing from offset 1 through the received checksum byte must give 0 for a valid
			// frame. A failed frame is reported and skips its handler, but is still removed from
			// the buffer below.
			byte checksumTest = Checksum.CalcChecksum(ref packetToProcess, packetSize -1, 1);
			if (checksumTest != 0)
			{
				RaiseEvent(PacketReplyFailure, new object[] { "Checksum Failed: 0x"+_curPacketId.ToString("X4")});
			}

			//packet processing

			int callIndex = packetBufferTemp[POS_CMD];
			// Hashtable gives null for a code with no entry, so such frames are only removed.
			PktHandler handler = (PktHandler)_htPacketHandlers[callIndex];
			if (handler != null && checksumTest == 0)
			{
				handler.Invoke(packetBufferTemp.ToArray());
				// The timeout counter is reset only for a frame that passed the checksum and had a
				// decoder.
				_timeout = 0;
			}

			lock(_rcvBufferLock)
			{
				// Removes the processed frame, or clears the buffer if it now holds fewer bytes
				// than the frame.
				if (packetSize <= _rcvBuffer.Count)		
					_rcvBuffer.RemoveRange(0, packetSize);
				else
					_rcvBuffer.Clear();

				if (IsSerialPortOpen())
				{
					// Reached for every extracted frame, whether or not it passed the checksum, so
					// each reply frees the port for the next queued packet.
					_portState = PortState.IDLE;
					ProcessQueue();
				}
			}
		}
		#endregion

		#region Rx Packet Handlers

		/// <summary>
		/// received a ping reply, ping number in the payload
		/// </summary>
		/// <param name="packet"></param>
		private void Internal_PingReply(byte[] packet)
		{
            int index = POS_PAYLOAD;

            // C# evaluates operands left to right, so the first payload byte is the high byte:
            // 0x01, 0x2C gives "0x012C".
            string PingNo = String.Format("0x{0:X4}", (packet[index++] * 256) + (packet[index++]));
            RaiseEvent(PacketPingReply, new object[] { PingNo });
        }

        private void Internal_VersionInfoReply(byte[] packet)
        {
            int index = POS_PAYLOAD;

            string Product = String.Format("{0:X4}", (packet[index++] * 256) + (packet[index++]));
            // Major then minor, with the minor padded to two digits: bytes 1 and 5 give "v1.05".
            // The next three bytes form a 6-digit hex value.
            string Version = String.Format("v{0}.{1:00}", packet[index++], packet[index++]);
            string MACAddr = String.Format("{0:X6}", (packet[index++] * 65536) + (packet[index++] * 256) + (packet[index++]));

            RaiseEvent(PacketVersionInfoReply, new object[] { Product, Version, MACAddr });
        }

        private void Internal_ReadRuntimeReply(byte[] packet)
        {
            TimeSpan Elapsed = TimeSpan.Zero;

            try
            {
                int index = POS_PAYLOAD;

                // Inverse of SendWriteRuntimePacket: 265 periods give 1 day, 26 % 24 = 2 hours and
                // 5 * 6 = 30 minutes. Any exception while decoding reports TimeSpan.Zero instead.
                uint period = PacketExtractUInt32(ref packet, ref index);
                int iDays = (int)(period / 240);
                int iHours = (int)((period / 10) % 24);
                int iMinutes = (int)(period % 10) * 6;
                Elapsed = new TimeSpan(iDays, iHours, iMinutes, 0);
            }
            catch (Exception)
            {
                Elapsed = TimeSpan.Zero;
            }

            RaiseEvent(PacketReadRuntimeReply, new object[] { Elapsed });
        }

        private void Internal_WriteRuntimeReply(byte[] packet)
        {
            // Write acknowledgements carry no data, so the event is raised without arguments.
            RaiseEvent(PacketWriteRuntimeReply, null);
        }

        private void Internal_ReadHopeRFReply(byte[] packet)
        {
            int index = POS_PAYLOAD;

            ushort CustId = (ushort)((packet[index++] * 256) + (packet[index++]));
            ushort SiteId = (ushort)((packet[index++] * 256) + (packet[index++]));
            byte OpMode = packet[index++];
            byte ChanNo = packet[index++];
            byte PowerLev = packet[index++];
            
            RaiseEvent(PacketReadHopeRFReply, new object[] { CustId, SiteId, OpMode, ChanNo, PowerLev });
        }

        private void Internal_WriteHopeRFReply(byte[] packet)
        {
            RaiseEvent(PacketWriteHopeRFReply, null);
        }

        private void Internal_ReadRadioKey(byte[] packet)
        {
            int index = POS_PAYLOAD;

            uint RadioKey = (uint)((packet[index++] * 65536) + (packet[index++] * 256) + (packet[index++]));

            RaiseEvent(PacketReadRadioKey, new object[] { RadioKey });
        }

        private void Internal_WriteRadioKey(byte[] packet)
        {
            RaiseEvent(PacketWriteRadioKey, null);
        }
		#endregion
		#endregion

		#endregion
	}
}
