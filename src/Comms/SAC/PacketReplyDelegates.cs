/*
 * Declares SAC reply callback signatures. Each read delegate passes decoded settings and each
 * write delegate is a parameterless acknowledgement. Several parameters use enums nested in
 * SACPacketHandler, so these delegates depend on that class. The same set appears in SACQ50 using
 * SACQ50PacketHandler enums.
 */
using System;

namespace Comms.SAC
{
	// Worker Classes for Delegates

	public delegate void PacketWriteCommsOptionReplyDelegate();
	public delegate void PacketReadCommsOptionReplyDelegate(SACPacketHandler.eCommsOption commType, UInt32 failTimeout);

	/// <summary>
	/// Two access sets: PIN attempts, PIN timeout, auth mode and schedule use each appear once with
	/// suffix 1 and once with suffix 2.
	/// </summary>
	public delegate void PacketReadAuthConfigReplyDelegate( byte maxPinAttempts1, byte pinTimeout1, SACPacketHandler.eAuthMode authMode1, bool useSchedule1, byte maxPinAttempts2, byte pinTimeout2, SACPacketHandler.eAuthMode authMode2, bool useSchedule2);
	public delegate void PacketWriteAuthConfigReplyDelegate();
	/// <summary>
	/// Daylight saving start and end come as strings, not as DateTime values, alongside the device
	/// time.
	/// </summary>
	public delegate void PacketReadDLSConfigReplyDelegate(DateTime rtuTime, bool usingDLS, bool inDLS, string dlsStart, string dlsEnd);
	public delegate void PacketWriteDLSConfigReplyDelegate();

	public delegate void PacketReadGateConfigReplyDelegate(SACPacketHandler.eGateType gateType, uint relayPulseDuration, uint entryExitDuration, byte openRelay, byte closeRelay, byte openedInput, byte closedInput, byte gateLetter);
	public delegate void PacketWriteGateConfigReplyDelegate();
	/// <summary>
	/// The count is passed alongside addrList, but the signature does not require the array length
	/// to match it.
	/// </summary>
	public delegate void PacketReadIPBConfigReplyDelegate(byte count, byte[] addrList);
	public delegate void PacketWriteIPBConfigReplyDelegate();
	public delegate void PacketReadTCPSettingsReplyDelegate( string ipAddress, string netmask, string gateway, ushort tcpPort);
	public delegate void PacketWriteTCPSettingsReplyDelegate();

	public delegate void PacketReadRS232SettingsReplyDelegate(SACPacketHandler.eBaudRates baudRate, SACPacketHandler.eDataBits dataBits, SACPacketHandler.eStopBits stopBits, SACPacketHandler.eParity parity);
	public delegate void PacketWriteRS232SettingsReplyDelegate();
	/// <summary>
	/// RS485 uses the same four enum parameter types as RS232.
	/// </summary>
	public delegate void PacketReadRS485SettingsReplyDelegate(SACPacketHandler.eBaudRates baudRate, SACPacketHandler.eDataBits dataBits, SACPacketHandler.eStopBits stopBits, SACPacketHandler.eParity parity);
	public delegate void PacketWriteRS485SettingsReplyDelegate();
}
