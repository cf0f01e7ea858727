/*
 * Declares reply callback signatures for three radio families, in the namespaces HopeRFV3Base,
 * WirelessDataLogger and WirelessP2P. Read replies pass the decoded values as parameters, and most
 * write or acknowledgement replies take none. The same delegate names recur in each namespace with
 * different parameter lists, so a caller must use the namespace that matches the handler it works
 * with.
 */
using System;
using Comms.Base;

namespace Comms.HopeRFV3Base
{
	// Worker Classes for Delegates

	public delegate void PacketReadHopeRFReplyDelegate(string radioCode, byte opMode, byte opFlags, byte opTestMode, byte chanNo, byte powerLev, byte dataRate, byte hoppingMode);
	public delegate void PacketWriteHopeRFReplyDelegate();

	public delegate void PacketPingReplyDelegate(string productId);

	public delegate void PacketReadValveSettingsReplyDelegate();
	public delegate void PacketWritealveSettingsReplyDelegate();

	public delegate void PacketFactoryDefaultReplyDelegate();

	public delegate void PacketReadStatsReplyDelegate(byte RSSI);

	/// <summary>
	/// Runtime arrives as a TimeSpan, so callers read the hours through properties such as
	/// TotalHours.
	/// </summary>
	public delegate void PacketReadRuntimeReplyDelegate(TimeSpan runtimeHours);
	public delegate void PacketWriteRuntimeReplyDelegate();

	/// <summary>
	/// Unlike the WirelessDataLogger version, this one also passes the firmware version as an int
	/// beside the text version.
	/// </summary>
	public delegate void PacketVersionInfoReplyDelegate(string productId, string firmwareVer, int firmwareVerNum, string macAddr);
}
namespace Comms.WirelessDataLogger
{
	public delegate void PacketPingReplyDelegate(string productId);
	public delegate void PacketVersionInfoReplyDelegate(string productId, string firmwareVer, string macAddr);
	public delegate void PacketFactoryDefaultReplyDelegate();

	/// <summary>
	/// Identifies the radio by ushort CustId and SiteId rather than by the single radioCode string
	/// of the HopeRFV3Base version, and passes no flags, test mode or hopping mode.
	/// </summary>
	public delegate void PacketReadHopeRFReplyDelegate(ushort CustId, ushort SiteId, byte OpMode, byte ChanNo, byte PowerLev, byte DataRate);
	public delegate void PacketWriteHopeRFReplyDelegate();
	public delegate void PacketReadRTCFactorsReplyDelegate(uint period, byte direction);
	public delegate void PacketWriteRTCFactorsReplyDelegate();
}

namespace Comms.WirelessP2P
{
    /// <summary>
    /// Reuses the WirelessDataLogger radio signature, and adds runtime, stats and the version reply
    /// that includes a numeric firmware version.
    /// </summary>
    public delegate void PacketPingReplyDelegate(string productId);
    public delegate void PacketReadHopeRFReplyDelegate(ushort CustId, ushort SiteId, byte OpMode, byte ChanNo, byte PowerLev, byte DataRate);
    public delegate void PacketWriteHopeRFReplyDelegate();
    public delegate void PacketReadRuntimeReplyDelegate(TimeSpan runtimeHours);
    public delegate void PacketWriteRuntimeReplyDelegate();
    public delegate void PacketReadStatsReplyDelegate(byte RSSI);
    public delegate void PacketVersionInfoReplyDelegate(string productId, string firmwareVer, int firmwareVerNum, string macAddr);
}
