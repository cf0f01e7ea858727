/*
 * Declares SACQ50 reply callback signatures that match the SAC set but take their enums from
 * SACQ50PacketHandler. Read delegates pass decoded settings and write delegates are parameterless
 * acknowledgements. This set adds one read/write pair for an IPB address and mode, which SAC does
 * not have.
 */
using System;

namespace Comms.SACQ50
{
	// Worker Classes for Delegates

	public delegate void PacketWriteCommsOptionReplyDelegate();
	public delegate void PacketReadCommsOptionReplyDelegate(SACQ50PacketHandler.eCommsOption commType, UInt32 failTimeout);

	/// <summary>
	/// Each of the two access sets carries its own PIN attempts, PIN timeout, auth mode and
	/// schedule flag.
	/// </summary>
	public delegate void PacketReadAuthConfigReplyDelegate(byte maxPinAttempts1, byte pinTimeout1, SACQ50PacketHandler.eAuthMode authMode1, bool useSchedule1, byte maxPinAttempts2, byte pinTimeout2, SACQ50PacketHandler.eAuthMode authMode2, bool useSchedule2);
	public delegate void PacketWriteAuthConfigReplyDelegate();
	/// <summary>
	/// The device time is a DateTime, but the daylight saving start and end are plain strings.
	/// </summary>
	public delegate void PacketReadDLSConfigReplyDelegate(DateTime rtuTime, bool usingDLS, bool inDLS, string dlsStart, string dlsEnd);
	public delegate void PacketWriteDLSConfigReplyDelegate();

	public delegate void PacketReadGateConfigReplyDelegate(SACQ50PacketHandler.eGateType gateType, uint relayPulseDuration, uint entryExitDuration, byte openRelay, byte closeRelay, byte openedInput, byte closedInput, byte gateLetter);
	public delegate void PacketWriteGateConfigReplyDelegate();
	/// <summary>
	/// The count and the address array arrive separately, and nothing in the signature makes them
	/// agree.
	/// </summary>
	public delegate void PacketReadIPBConfigReplyDelegate(byte count, byte[] addrList);
	public delegate void PacketWriteIPBConfigReplyDelegate();
	/// <summary>
	/// Addresses are strings and the port is a ushort, so the port is at most 65535.
	/// </summary>
	public delegate void PacketReadTCPSettingsReplyDelegate(string ipAddress, string netmask, string gateway, ushort tcpPort);
	public delegate void PacketWriteTCPSettingsReplyDelegate();

	public delegate void PacketReadRS232SettingsReplyDelegate(SACQ50PacketHandler.eBaudRates baudRate, SACQ50PacketHandler.eDataBits dataBits, SACQ50PacketHandler.eStopBits stopBits, SACQ50PacketHandler.eParity parity);
	public delegate void PacketWriteRS232SettingsReplyDelegate();
	public delegate void PacketReadRS485SettingsReplyDelegate(SACQ50PacketHandler.eBaudRates baudRate, SACQ50PacketHandler.eDataBits dataBits, SACQ50PacketHandler.eStopBits stopBits, SACQ50PacketHandler.eParity parity);
	public delegate void PacketWriteRS485SettingsReplyDelegate();

	/// <summary>
	/// The IPB address and the mode are raw bytes, not enums.
	/// </summary>
	public delegate void PacketReadSACQ50ModeReplyDelegate(byte ipbAddress, byte sacq50Mode);
	public delegate void PacketWriteSACQ50ModeReplyDelegate();
}
