/*
 * Declares RA2 reply callback signatures: a uint radio key, radio settings without a data rate,
 * ping, runtime and version, with a parameterless write acknowledgement beside the key, radio and
 * runtime reads.
 */
using System;

namespace Comms.RA2
{
	public delegate void PacketReadRadioKeyDelegate(uint RadioKey);
	public delegate void PacketWriteRadioKeyDelegate();
	
	public delegate void PacketReadHopeRFReplyDelegate(ushort CustId, ushort SiteId, byte OpMode, byte ChanNo, byte PowerLev);
	public delegate void PacketWriteHopeRFReplyDelegate();
	
	public delegate void PacketPingReplyDelegate(string productId);
	
	public delegate void PacketReadRuntimeReplyDelegate(TimeSpan runtimeHours);
	public delegate void PacketWriteRuntimeReplyDelegate();
	
	public delegate void PacketVersionInfoReplyDelegate(string productId, string firmwareVer, string macAddr);
}
