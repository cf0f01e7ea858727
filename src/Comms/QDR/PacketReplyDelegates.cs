/*
 * Declares QDR reply callback signatures: radio settings as seven single bytes, local and remote
 * RSSI, runtime, version and ping, plus two write acknowledgements.
 */
using System;

namespace Comms.QDR
{
	// Worker Classes for Delegates
   public delegate void PacketReadHopeRFReplyDelegate(byte CustNo, byte SiteId, byte RadioId, byte RadioType, byte HopSeq, byte PowerLev, byte RSSIThreshold);
   public delegate void PacketReadRadioRSSIDataDelegate(byte LocalReceivedPacketRSSI, byte RemoteReceivedPacketRSSI);
   /// <summary>
   /// Runtime is passed as a TimeSpan rather than as a raw hour count.
   /// </summary>
   public delegate void PacketReadRuntimeReplyDelegate(TimeSpan runtimeHours);
   public delegate void PacketVersionInfoReplyDelegate(string productId, string firmwareVer, string macAddr);
   public delegate void PacketPingReplyDelegate(string productId);
	public delegate void PacketWriteRuntimeReplyDelegate();
	public delegate void PacketWriteHopeRFReplyDelegate();
}
