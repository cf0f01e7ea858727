/*
 * Builds command frames for a wireless data logger, queues them for sending through the base
 * class, and decodes the replies that come back. Each public Send method fills the shared
 * _packetBuffer: BuildPacketStart writes the header, the payload goes in at _pktPos, and
 * BuildPacketSend adds the length and checksum and queues a copy. ProcessIncomingData finds a
 * complete frame in _rcvBuffer and checks its checksum. It then uses the command byte to look up
 * an Internal_ reply method in _htPacketHandlers, which unpacks the payload and raises the
 * matching event. Because every builder writes into the one buffer, each start must be followed by
 * its send before another frame is begun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;

using VellaZa.Controls;
using Comms.Base;
using Comms.Helper;

namespace Comms.WirelessDataLogger
{
	public class WDLPacketHandler : PacketHandlerBase
	{
		#region Definitions

		const int PACKET_SYNC = 0xA5;
		/// <summary>
		/// Frame layout is sync, command, payload length, payload, then one checksum byte, so a
		/// frame with no payload is exactly these 4 bytes.
		/// </summary>
		const int PACKET_MIN_SIZE = 4;   // SYNC + CMD + LEN + CRC

		const int POS_SYNC = 0;
		const int POS_CMD = 1;
		const int POS_LEN = 2;
		const int POS_PAYLOAD = 3;

		// Commands
		const int CMD_PING = 0x10;
		const int CMD_REQ_REBOOT = 0x11;
		const int CMD_LOAD_FACTORY = 0x12;
		const int CMD_VERSION_INFO = 0x13;
		const int CMD_READ_HOPERF = 0x20;
		const int CMD_WRITE_HOPERF = 0x21;
		const int CMD_READ_RTC_FACTORS = 0x23;
		const int CMD_WRITE_RTC_FACTORS = 0x24;

		#endregion

		#region Events

		public event PacketPingReplyDelegate PacketPingReply;
		public event PacketVersionInfoReplyDelegate PacketVersionInfoReply;
		public event PacketReadHopeRFReplyDelegate PacketReadHopeRFReply;
		public event PacketWriteHopeRFReplyDelegate PacketWriteHopeRFReply;
		public event PacketFactoryDefaultReplyDelegate PacketFactoryDefaultReply;
		public event PacketReadRTCFactorsReplyDelegate PacketReadRTCFactorsReply;
		public event PacketWriteRTCFactorsReplyDelegate PacketWriteRTCFactorsReply;

		#endregion

		#region Packet Handlers

		#region Packet Extractions
		private void Internal_PingReply(byte[] packet)
		{
			int i = POS_PAYLOAD;
			// C# evaluates operands left to right, so the first byte is the high byte; payload
			// bytes 0x01, 0x2C give 300, formatted as "0x012C".
			string modelNo = string.Format("0x{0:X4}", (packet[i++] * 256) + packet[i++]);
			RaiseEvent(PacketPingReply, new object[] { modelNo });
		}

		private void Internal_VersionInfoReply(byte[] packet)
		{
			int i = POS_PAYLOAD;
			string modelCode = string.Format("{0:X4}", (packet[i++] * 256) + packet[i++]);
			// Firmware bytes 2 and 5 give "v2.05"; the minor number is always padded to two
			// digits.
			string fwVersion = string.Format("v{0}.{1:00}", packet[i++], packet[i++]);
			// The three serial bytes are big-endian; 0x12, 0x34, 0x56 format as "123456".
			string serialNumber = string.Format("{0:X6}", (packet[i++] * 65536) + (packet[i++] * 256) + packet[i++]);
			RaiseEvent(PacketVersionInfoReply, new object[] { modelCode, fwVersion, serialNumber });
		}

		private void Internal_LoadFactoryReply(byte[] packet)
		{
			RaiseEvent(PacketFactoryDefaultReply, null);
		}

		private void Internal_ReadHopeRFReply(byte[] packet)
		{
			int i = POS_PAYLOAD;
			// The reply payload is two big-endian 16-bit IDs followed by four single bytes, in the
			// same order that SendWriteHopeRFPacket writes them.
			ushort custId = (ushort)((packet[i++] * 256) + packet[i++]);
			ushort siteId = (ushort)((packet[i++] * 256) + packet[i++]);
			byte opmode = (byte)packet[i++];
			byte channelNo = (byte)packet[i++];
			byte powerLev = (byte)packet[i++];
			byte dataRate = (byte)packet[i++];
			RaiseEvent(PacketReadHopeRFReply, new object[] { custId, siteId, opmode, channelNo, powerLev, dataRate });
		}

		private void Internal_WriteHopeRFReply(byte[] packet)
		{
			RaiseEvent(PacketWriteHopeRFReply, null);
		}

		private void Internal_ReadRTCFactorsReply(byte[] packet)
		{
			int i = POS_PAYLOAD;
			// i is passed by reference, so the direction byte is read from wherever
			// PacketExtractUInt32 leaves the index.
			uint period = PacketExtractUInt32(ref packet, ref i);
			byte direction = (byte)packet[i++];
			RaiseEvent(PacketReadRTCFactorsReply, new object[] { period, direction });
		}

		private void Internal_WriteRTCFactorsReply(byte[] packet)
		{
			RaiseEvent(PacketWriteRTCFactorsReply, null);
		}
		#endregion

		#endregion

		#region Start, Build, Send

		private void BuildPacketStart(int packetName)
		{
			_packetBuffer[0] = PACKET_SYNC;
			_packetBuffer[1] = (byte)packetName;
			// This placeholder is overwritten by BuildPacketSend once the payload size is known.
			_packetBuffer[2] = 0; //packet length - will be updated in send.
			_pktPos = 3; //updated by all the BuildPacketyyy functions
		}

		private void BuildPacketSend() { BuildPacketSend(10); }

		private void BuildPacketSend(int timeout)
		{
			//update packet data length & checksum
			int dataLen = _pktPos - 3;
			// dataLen counts only the payload bytes. For example, SendWriteHopeRFPacket adds 2+2+4
			// bytes, so _pktPos reaches 11 and dataLen is 8.
			_packetBuffer[2] = (byte)dataLen;
			// The checksum call starts at index 1 and covers command, length and payload, leaving
			// out the sync byte. The byte is appended at _pktPos, so afterwards _pktPos equals the
			// full frame size. On receive, the same call also takes in the checksum byte and
			// expects a result of zero.
			_packetBuffer[_pktPos++] = Checksum.CalcChecksum(ref _packetBuffer, dataLen + 2, 1);

			//copy and send packet
			byte[] _packetCopy = new byte[_pktPos];
			// The copy gives the queue its own array, because the next BuildPacketStart overwrites
			// _packetBuffer.
			for (int i = 0; i < _pktPos; i++)
			{
				_packetCopy[i] = _packetBuffer[i];
			}

			// The command byte is passed as the packet id, and the reply is dispatched by that
			// same code.
			AddToPacketQueue((int)_packetCopy[1], _packetCopy, timeout);

		}
		#endregion

		#region Packet Senders

		public void SendWP2PPingPacket()
		{
			BuildPacketStart(CMD_PING);
			// Ping waits with a timeout of 3 instead of the default 10 used by the other senders.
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

		public void SendReadHopeRFPacket()
		{
			BuildPacketStart(CMD_READ_HOPERF);
			BuildPacketSend();
		}

		public void SendWriteHopeRFPacket(ushort CustId, ushort SiteId, byte OpMode, byte ChanNo, byte PowerLev, byte DataRate)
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

		public void SendReadRTCFactorsPacket()
		{
			BuildPacketStart(CMD_READ_RTC_FACTORS);
			BuildPacketSend();
		}

		public void SendWriteRTCFactorsPacket(uint period, byte direction)
		{
			BuildPacketStart(CMD_WRITE_RTC_FACTORS);
			BuildPacketAddUInt32(period);
			_packetBuffer[_pktPos++] = direction;
			BuildPacketSend();
		}

		#endregion

		private delegate void PktHandler(byte[] pkt);
		/// <summary>
		/// Maps a command code (boxed int key) to its reply decoder; a reply carries the same
		/// command code as the request it answers.
		/// </summary>
		private Hashtable _htPacketHandlers;
		private PacketReplyFailureDelegate _packetReplyFailure;
		/// <summary>
		/// Subscribers are stored in a private delegate so that this class can pass it to
		/// RaiseEvent itself.
		/// </summary>
		public override event PacketReplyFailureDelegate PacketReplyFailure {add { _packetReplyFailure+=value; } remove { _packetReplyFailure-=value;} } 

		#region Enum Types
		public enum eDataRate
		{
			[System.ComponentModel.Description("2,400 baud")]
			DR_2400 = 0,
			[System.ComponentModel.Description("9,600 baud")]
			DR_9600,
			[System.ComponentModel.Description("50k baud")]
			DR_50000,
			[System.ComponentModel.Description("128k baud")]
			DR_128000
		}

		public enum ePowerLevel
		{
			[System.ComponentModel.Description("1mW")]
			Level0 = 0,
			[System.ComponentModel.Description("2mW")]
			Level1,
			[System.ComponentModel.Description("3mW")]
			Level2,
			[System.ComponentModel.Description("7mW")]
			Level3,
			[System.ComponentModel.Description("13mW")]
			Level4,
			[System.ComponentModel.Description("25mW")]
			Level5,
			[System.ComponentModel.Description("50mW")]
			Level6,
			[System.ComponentModel.Description("100mW")]
			Level7
		}

		/// <summary>
		/// Unlike the other enums these values are not contiguous, so a received mode byte may
		/// match no member.
		/// </summary>
		public enum eOperatingMode
		{
			[System.ComponentModel.Description("Wireless Data Logger")]
			WDL_LOGGER = 0x04,
			[System.ComponentModel.Description("Test Mode")]
			WDL_Test = 0xF0,
			[System.ComponentModel.Description("Calibration Mode")]
			WDL_CALIB = 0xF1,
		}
		#endregion

		public WDLPacketHandler()
		{
			_htPacketHandlers = new Hashtable();
			// Hashtable.Add throws on a duplicate key, so each command code can be registered only
			// once.
			_htPacketHandlers.Add(CMD_PING, new PktHandler(Internal_PingReply));
			_htPacketHandlers.Add(CMD_VERSION_INFO, new PktHandler(Internal_VersionInfoReply));
			_htPacketHandlers.Add(CMD_LOAD_FACTORY, new PktHandler(Internal_LoadFactoryReply));
			_htPacketHandlers.Add(CMD_READ_HOPERF, new PktHandler(Internal_ReadHopeRFReply));
			_htPacketHandlers.Add(CMD_WRITE_HOPERF, new PktHandler(Internal_WriteHopeRFReply));
			_htPacketHandlers.Add(CMD_READ_RTC_FACTORS, new PktHandler(Internal_ReadRTCFactorsReply));
			_htPacketHandlers.Add(CMD_WRITE_RTC_FACTORS, new PktHandler(Internal_WriteRTCFactorsReply));
		}

		protected override void PacketTimeout()
		{
			base.PacketTimeout();
			// Subscribers hear about the timeout only after the base class has handled it.
			this.RaiseEvent(_packetReplyFailure, new object[] { "Packet Timeout" });
		}

		protected override void ProcessIncomingData()
		{

			byte[] pkt = null;
			int pktSize = 0;

			lock (_rcvBufferLock)
			{
				//nothing received
				if (_rcvBuffer.Count == 0)
					return;

				bool bStop = false;
				while (!bStop && _rcvBuffer.Count > 0)
				{
					// Leading bytes are discarded until a sync byte sits at index 0, so the header
					// offsets below line up.
					if (_rcvBuffer[0] == PACKET_SYNC)
						bStop = true;
					else
						_rcvBuffer.RemoveAt(0);
				}

				//return or not enough bytes
				if (PACKET_MIN_SIZE > _rcvBuffer.Count)
					return;

				//The packet size is the data length (_rcvBuffer[2]) + 4 as follows
				//   si cmd len bb pp cc
				// [0][1][2][3][4][5]
				pktSize = PACKET_MIN_SIZE + _rcvBuffer[2];

				//return or not enough bytes
				if (pktSize > _rcvBuffer.Count)
					return;

				//OK - we got our whole packet of data
				List<byte> pktList = new List<byte>();
				// A length byte of 2 gives pktSize 6, and exactly those bytes are copied out while
				// the lock is held.
				pktList.AddRange(ByteListHelper.SubByteList(_rcvBuffer, 0, pktSize));

				//populate our packet - 
				pkt = pktList.ToArray();
			}//lock


			byte chk;
			//check the checksum
			chk = Checksum.CalcChecksum(ref pkt, pktSize - 1, 1);
			if (chk != 0)
			{
				RaiseEvent(_packetReplyFailure, new object[] { String.Format("Checksum Failed: 0x{0:X4}", _curPacketId) });
				// On a checksum failure the packet is not dispatched, but it is still removed from
				// the buffer and the port is set back to IDLE.
			}

			int pktName = (int)pkt[POS_CMD];
			// The Hashtable indexer returns null for an unknown command, so unregistered codes,
			// like bad checksums, are dropped without dispatch.
			PktHandler p = (chk != 0) ? null : (PktHandler)_htPacketHandlers[pktName];

			if (p != null)
			{
				p(pkt);
				// _timeout is reset only when a reply is actually decoded.
				_timeout = 0;
			}

			lock (_rcvBufferLock)
			{
				//clear this packet from our array for processing
				if (pktSize <= _rcvBuffer.Count)
				{
					// Only this frame is removed; any bytes after it stay for the next call.
					_rcvBuffer.RemoveRange(0, pktSize);
				}
				else
				{
					// If the buffer no longer holds pktSize bytes, it is emptied completely.
					_rcvBuffer.Clear();
				}

				// The next queued packet is sent only while the port is open; otherwise the state
				// stays as it is.
				if (IsSerialPortOpen())
				{
					_portState = PortState.IDLE;
					ProcessQueue();
				}

			} //lock (_rcvBufferLock)
		}


	}
}
