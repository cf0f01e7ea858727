/*
 * Declares Q48CDL reply callback signatures: ping, version, factory default, and read/write pairs
 * for GPRS, SMS, clock and runtime settings. Read replies pass decoded values and write replies
 * pass nothing.
 */
using System;

namespace Comms.Q48CDL
{
	// Worker Classes for Delegates

	public delegate void PacketPingReplyDelegate(string productId);
	public delegate void PacketVersionInfoReplyDelegate(string productId, string firmwareVer, string macAddr);
	public delegate void PacketFactoryDefaultReplyDelegate();

	/// <summary>
	/// The GPRS connect time is a uint, logon is a bool, and the auth mode stays a raw byte.
	/// </summary>
	public delegate void PacketReadGPRSConfigReplyDelegate(string remoteIP, ushort remotePort, string pdpAddress, string pdpUsername, string pdpPassword, byte pdpAuthMode, uint connectTime, byte deviceNumber, bool logonEnabled);
	public delegate void PacketWriteGPRSConfigReplyDelegate();
	/// <summary>
	/// The network parameter uses Q48CDLPacketHandler.eNetwork, so callers depend on that handler's
	/// enum.
	/// </summary>
	public delegate void PacketReadSMSConfigReplyDelegate(Q48CDLPacketHandler.eNetwork network, string serviceCentre, string smsBalText, string smsBalNum, byte smsCommands, ushort smsPIN);
	public delegate void PacketWriteSMSConfigReplyDelegate();
	public delegate void PacketReadRTCReplyDelegate(DateTime rtuTime);
	public delegate void PacketWriteRTCReplyDelegate();
	public delegate void PacketReadRuntimeReplyDelegate(TimeSpan runtimeHours);
	public delegate void PacketWriteRuntimeReplyDelegate();
}
