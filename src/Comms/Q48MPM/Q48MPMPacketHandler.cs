/*
 * Builds request packets for the comms-settings, comms-fail-option and link-table commands, and
 * turns the matching replies into events. Each Send method starts a packet with its command code,
 * appends payload bytes at _pktPos in a fixed order, and sends it. All Send methods share the base
 * class's _packetBuffer and _pktPos, so each one must run start, payload and send with no other
 * build in between. DeviceSpecificPacketHandlers maps each command code to an Internal_ reply
 * handler, so a reply is routed by the same constant its request used. Each handler reads its
 * payload from offset 3 and raises the matching public event with the decoded fields.
 */
using System;
using Comms.HopeRFV3Base;

namespace Comms.Q48MPM
{
	public class Q48MPMPacketHandler : HopeRF_V3_PacketHandler 
	{
		#region Sending Functions

		/// <summary>
		/// Each command code is used twice: as the request code passed to BuildPacketStart, and as
		/// the key of its reply handler in DeviceSpecificPacketHandlers.
		/// </summary>
		private const int CMD_READ_COMMS_SETTINGS = 37;

		public void SendReadCommsSettingsPacket()
		{
			BuildPacketStart(CMD_READ_COMMS_SETTINGS);
			BuildPacketSend();
		}

		private const int CMD_WRITE_COMMS_SETTINGS = 38;

		/// <summary>
		/// The payload order is the module count byte, the poll period and attempt timeout as
		/// UInt16 values, then the retry count byte. Internal_ReadCommsSettingsReply parses a reply
		/// in this same order.
		/// </summary>
		public void SendWriteCommsSettingsPacket(
			byte numModules,
			UInt16 pollPeriodMS,
			UInt16 attemptTimeoutMS,
			byte numRetries)
		{
			BuildPacketStart(CMD_WRITE_COMMS_SETTINGS);

			_packetBuffer[_pktPos++] = numModules;
			BuildPacketAddUInt16(pollPeriodMS);
			BuildPacketAddUInt16(attemptTimeoutMS);
			_packetBuffer[_pktPos++] = numRetries;

			BuildPacketSend();
		}

		private const int CMD_READ_COMMS_FAIL_OPTION = 39;

		public void SendReadCommsFailOption()
		{
			BuildPacketStart(CMD_READ_COMMS_FAIL_OPTION);
			BuildPacketSend();
		}


		private const int CMD_WRITE_COMMS_FAIL_OPTION = 40;

		/// <summary>
		/// A zero output byte stands for disabled. When enabled is false, outputNum is dropped and
		/// 0 is sent instead. Internal_ReadCommsFailOptionReply reads a zero byte back as disabled.
		/// </summary>
		public void SendWriteCommsFailOption(bool enabled, byte outputNum)
		{
			BuildPacketStart(CMD_WRITE_COMMS_FAIL_OPTION);

			if (enabled)
				_packetBuffer[_pktPos++] = outputNum;
			else
				_packetBuffer[_pktPos++] = 0;

			BuildPacketSend();
		}

		private const int CMD_CLEAR_LINKS = 48;

		public void SendClearLinksPacket()
		{
			BuildPacketStart(CMD_CLEAR_LINKS);
			BuildPacketSend();
		}

		private const int CMD_ADD_LINK = 49;

		/// <summary>
		/// The four link bytes go out as source address, input, destination address, output.
		/// Internal_ReadLinkReply reads them back in this order.
		/// </summary>
		public void SendAddLinkPacket(
			byte srcAddr,
			byte inputNum,
			byte destAddr,
			byte outputNum)
		{
			BuildPacketStart(CMD_ADD_LINK);

			_packetBuffer[_pktPos++] = srcAddr;
			_packetBuffer[_pktPos++] = inputNum;
			_packetBuffer[_pktPos++] = destAddr;
			_packetBuffer[_pktPos++] = outputNum;

			BuildPacketSend();
		}

		private const int CMD_SAVE_LINKS = 50;

		public void SendSaveLinksPacket()
		{
			BuildPacketStart(CMD_SAVE_LINKS);
			BuildPacketSend();
		}

		private const int CMD_READ_LINKS_COUNT = 51;

		public void SendReadLinksCountPacket()
		{
			BuildPacketStart(CMD_READ_LINKS_COUNT);
			BuildPacketSend();
		}

		private const int CMD_READ_LINK = 52;

		/// <summary>
		/// Sends a single index byte; the reply comes back through PacketReadLinkReply.
		/// </summary>
		public void SendReadLinksPacket(byte linkIndex)
		{
			BuildPacketStart(CMD_READ_LINK);

			_packetBuffer[_pktPos++] = linkIndex;

			BuildPacketSend();
		}

		#endregion

		#region Defining Events

		/// <summary>
		/// Each event is raised by its Internal_ handler once a reply to the matching command is
		/// decoded. The write, clear, add and save events carry no data.
		/// </summary>
		public event PacketReadCommsSettingsReplyDelegate PacketReadCommsSettingsReply;
		public event PacketWriteCommsSettingsReplyDelegate PacketWriteCommsSettingsReply;
		public event PacketReadCommsFailOptionsReplyDelegate PacketReadCommsFailOptionsReply;
		public event PacketWriteCommsFailOptionsReplyDelegate PacketWriteCommsFailOptionsReply;
		public event PacketClearLinksReplyDelegate PacketClearLinksReply;
		public event PacketAddLinkReplyDelegate PacketAddLinkReply;
		public event PacketSaveLinksReplyDelegate PacketSaveLinksReply;
		public event PacketReadLinkCountReplyDelegate PacketReadLinkCountReply;
		public event PacketReadLinkReplyDelegate PacketReadLinkReply;

		#endregion

		#region Handling of Replies

		/// <summary>
		/// pktPos is passed by ref, so each UInt16 extract continues where the previous read
		/// stopped. Any change to the field order here must also be made in
		/// SendWriteCommsSettingsPacket.
		/// </summary>
		private void Internal_ReadCommsSettingsReply(byte[] packet)
		{
			int pktPos = 3;

			byte numModules = packet[pktPos++];
			UInt16 pollPeriodMS = PacketExtractUInt16(ref packet, ref pktPos);
			UInt16 attemptTimeoutMS = PacketExtractUInt16(ref packet, ref pktPos);
			byte numRetries = packet[pktPos++];

			// The event arguments go in as an object array, in field order.
			RaiseEvent(PacketReadCommsSettingsReply, new object[] { numModules, pollPeriodMS, attemptTimeoutMS, numRetries });
		}

		private void Internal_WriteCommsSettingsReply(byte[] packet)
		{
			RaiseEvent(PacketWriteCommsSettingsReply, null);
		}

		private void Internal_ReadCommsFailOptionReply(byte[] packet)
		{
			int pktPos = 3;

			byte outputNum = packet[pktPos++];
			// Example: a reply byte of 3 raises (true, 3), while a byte of 0 raises (false, 8).
			// Listeners therefore get 8 rather than 0 whenever the option is off.
			bool enabled = (outputNum != 0);

			if (!enabled)
				outputNum = 8;

			RaiseEvent(PacketReadCommsFailOptionsReply, new object[] { enabled, outputNum });
		}

		private void Internal_WriteCommsFailOptionReply(byte[] packet)
		{
			RaiseEvent(PacketWriteCommsFailOptionsReply, null);
		}

		private void Internal_ClearLinksReply(byte[] packet)
		{
			RaiseEvent(PacketClearLinksReply, null);
		}

		private void Internal_AddLinkReply(byte[] packet)
		{
			RaiseEvent(PacketAddLinkReply, null);
		}

		private void Internal_SaveLinksReply(byte[] packet)
		{
			RaiseEvent(PacketSaveLinksReply, null);
		}

		private void Internal_ReadLinksCountReply(byte[] packet)
		{
			int pktPos = 3;

			byte numLinks = packet[pktPos++];

			RaiseEvent(PacketReadLinkCountReply, new object[] { numLinks });
		}

		private void Internal_ReadLinkReply(byte[] packet)
		{
			int pktPos = 3;

			// A first payload byte of 0xFF marks an invalid entry, and no link bytes are read for
			// it. Any other value is skipped, and the four link bytes follow at offsets 4 to 7.
			bool validLink = (packet[pktPos++] != 0xFF);

			byte srcAddr = 0;
			byte inputNum = 0;
			byte destAddr = 0;
			byte outputNum = 0;

			if (validLink)
			{
				srcAddr = packet[pktPos++];
				inputNum = packet[pktPos++];
				destAddr = packet[pktPos++];
				outputNum = packet[pktPos++];
			}

			// For an invalid entry, all four link fields are reported as 0.
			RaiseEvent(PacketReadLinkReply, new object[] { validLink, srcAddr, inputNum, destAddr, outputNum });
		}

		#endregion

		/// <summary>
		/// Runs the base registration first, then adds one reply handler for each command code
		/// defined in this class.
		/// </summary>
		public override void DeviceSpecificPacketHandlers()
		{
			base.DeviceSpecificPacketHandlers();

			_htPacketHandlers.Add(CMD_READ_COMMS_SETTINGS, new PktHandler(Internal_ReadCommsSettingsReply));
			_htPacketHandlers.Add(CMD_WRITE_COMMS_SETTINGS, new PktHandler(Internal_WriteCommsSettingsReply));
			_htPacketHandlers.Add(CMD_READ_COMMS_FAIL_OPTION, new PktHandler(Internal_ReadCommsFailOptionReply));
			_htPacketHandlers.Add(CMD_WRITE_COMMS_FAIL_OPTION, new PktHandler(Internal_WriteCommsFailOptionReply));
			_htPacketHandlers.Add(CMD_CLEAR_LINKS, new PktHandler(Internal_ClearLinksReply));
			_htPacketHandlers.Add(CMD_ADD_LINK, new PktHandler(Internal_AddLinkReply));
			_htPacketHandlers.Add(CMD_SAVE_LINKS, new PktHandler(Internal_SaveLinksReply));
			_htPacketHandlers.Add(CMD_READ_LINKS_COUNT, new PktHandler(Internal_ReadLinksCountReply));
			_htPacketHandlers.Add(CMD_READ_LINK, new PktHandler(Internal_ReadLinkReply));
		}
	}
}
