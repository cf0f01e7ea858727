/*
 * Declares reply callback signatures for XL4 packets, mostly as pairs in which the read delegate
 * passes decoded values and the write delegate is a parameterless acknowledgement. The groups
 * cover identity and status; I/O points under R, N and T prefixes; modem, TCP, GPRS and serial
 * ports; radio and battery settings; clock and runtime; DLP upload and statistics; DNP3 and
 * Modbus; analog calibration and hardware configuration; production tests; PLC; SDI-12; IPB
 * modules; and data-log records. Enumerated values use types nested in XL4PacketHandler, and the
 * SDI-12 and IPB replies use types from Workbench.XL4.
 */
using System;

namespace Comms.XL4
{
	// Worker Classes for Delegates
	public delegate void PacketMonitoringDataDelegate(Byte[] rawData);

	/// <summary>
	/// Unlike the ping replies in the other namespaces, this one carries no product id.
	/// </summary>
	public delegate void PacketPingReplyDelegate();

	/// <summary>
	/// Identity, serial number, MAC and revision fields arrive as strings, with the option flags as
	/// UInt16. The current address is a single byte, 0 to 255, while the base comms address reply
	/// below uses an int.
	/// </summary>
	public delegate void PacketReadFirmwareRevisionReplyDelegate(string modType, string serialNo, string macAddr, UInt16 optFlags, Byte curAddress, string bootRev, string issueRev, string issueNum, string issueDate);

	public delegate void PacketReadBaseCommsAddressReplyDelegate(int address);
	public delegate void PacketWriteBaseCommsAddressReplyDelegate();

	/// <summary>
	/// Analog points come as UInt16 arrays and digital points as byte arrays, with no separate
	/// count, so the array length gives the number of points.
	/// </summary>
	public delegate void PacketReadRAIReplyDelegate( UInt16[] aiPoints);

	/// <summary>
	/// Eleven ints in order: four reset and failure counters, the battery ADC value, two flag
	/// words, the RTU address, then current, minimum and maximum temperature.
	/// </summary>
	public delegate void PacketReadStatusReplyDelegate(int clkResets, int extResets, int pwrResets, int commsFails, int adcBattery, int enableFlags, int healthFlags, int rtuAddress, int temperature, int minTemp, int maxTemp);

	public delegate void PacketReadRDIReplyDelegate(Byte[] diPoints);

	public delegate void PacketReadRAOReplyDelegate(UInt16[] aoPoints);

	public delegate void PacketReadRDOReplyDelegate(Byte[] doPoints);

	public delegate void PacketReadNAIReplyDelegate(UInt16[] aiPoints);

	public delegate void PacketReadNDIReplyDelegate(Byte[] diPoints);

	public delegate void PacketReadNAOReplyDelegate(UInt16[] aoPoints);

	/// <summary>
	/// Only the N and T outputs have write acknowledgements; the R outputs have no write delegate
	/// in this set.
	/// </summary>
	public delegate void PacketWriteNAOReplyDelegate();

	public delegate void PacketReadNDOReplyDelegate(Byte[] doPoints);

	public delegate void PacketWriteNDOReplyDelegate();

	public delegate void PacketReadTAIReplyDelegate(UInt16[] aiPoints);

	public delegate void PacketReadTDIReplyDelegate(Byte[] diPoints);

	public delegate void PacketReadTAOReplyDelegate(UInt16[] aoPoints);

	public delegate void PacketWriteTAOReplyDelegate();

	public delegate void PacketReadTDOReplyDelegate(Byte[] doPoints);

	public delegate void PacketWriteTDOReplyDelegate();

	public delegate void PacketWriteOptionCodeReplyDelegate();


	/// <summary>
	/// The modem type uses XL4PacketHandler.ModemType, and the long retry and long delay are a byte
	/// and a UInt16, so they cap at 255 and 65535.
	/// </summary>
	public delegate void PacketReadModemSettingsReplyDelegate(XL4PacketHandler.ModemType modemType, Byte modemFlags, string modemInit, string basePhoneNo, Byte longRetry, UInt16 longDelay);

	public delegate void PacketWriteModemSettingsReplyDelegate();


	/// <summary>
	/// Reports the port device type, the local network settings, and the remote IP and port in one
	/// reply.
	/// </summary>
	public delegate void PacketReadTCPSettingsReplyDelegate( XL4PacketHandler.PortDeviceType deviceType, string ipAddress, string netMask, string gateway, UInt16 tcpPort, string remoteIP, UInt16 remoteTCPPort );

	public delegate void PacketWriteTCPSettingsReplyDelegate();


	/// <summary>
	/// The GPRS read returns the RSSI and the modem firmware version as strings; verification is a
	/// separate reply that carries only a success flag.
	/// </summary>
	public delegate void PacketReadGPRSSettingsReplyDelegate(string ipAddress, ushort tcpPort , string pdpAddress , string pdpUserId , string pdpPassword, string rssiValue, string modemFirmwareVer);
	public delegate void PacketVerifyGPRSSettingsReplyDelegate(bool success);
	
	public delegate void PacketWriteGPRSSettingsReplyDelegate();


	/// <summary>
	/// The preamble, postamble and inter-character timeout are each one byte, 0 to 255.
	/// </summary>
	public delegate void PacketReadPacketConfigReplyDelegate(byte preambleBytes, byte postambleBytes, byte intercharTimeout);

	public delegate void PacketWritePacketConfigReplyDelegate();


	public delegate void PacketReadRadioConfigReplyDelegate(byte settleTime, byte leadertoneTime);

	public delegate void PacketWriteRadioConfigReplyDelegate();


	/// <summary>
	/// The poll rate uses the same PollingPeriods enum as the Modbus master reply, while the flags
	/// and masks are raw bytes.
	/// </summary>
	public delegate void PacketReadSlaveRadioConfigReplyDelegate(XL4PacketHandler.PollingPeriods pollRate, byte radioFlags, byte pollMask, byte forwardMask, byte radioComms);

	public delegate void PacketWriteSlaveRadioConfigReplyDelegate();


	public delegate void PacketReadBatteryConfigReplyDelegate(int lowVoltage, int lowDelay, int highVoltage, int highDelay);

	public delegate void PacketWriteBatteryConfigReplyDelegate();


	public delegate void PacketReadLEDMaskReplyDelegate(int errLED, int errRDO, int errRAI);

	public delegate void PacketWriteLEDMaskReplyDelegate();


	/// <summary>
	/// Named RuntimeHours here, while the other namespaces use PacketReadRuntimeReplyDelegate with
	/// the same TimeSpan parameter.
	/// </summary>
	public delegate void PacketReadRuntimeHoursReplyDelegate(TimeSpan runtimeHours);
	
	public delegate void PacketWriteRuntimeHoursReplyDelegate();


	public delegate void PacketReadRTCReplyDelegate(DateTime rtuTime);

	public delegate void PacketWriteRTCReplyDelegate();


	public delegate void PacketReadRTCCalibrationReplyDelegate(int timeAdjust, int rtcAdjustValue, int dlpRate);


	/// <summary>
	/// The DLP upload segment and control command replies are acknowledgements only; the statistics
	/// are read and cleared by the later pair.
	/// </summary>
	public delegate void PacketWriteDLPUploadSegmentReplyDelegate();


	public delegate void PacketWriteDLPControlCommandReplyDelegate();


	/// <summary>
	/// The execution count, total time and milli count are UInt32, while the minimum and maximum
	/// times are single bytes.
	/// </summary>
	public delegate void PacketReadDLPStatsReplyDelegate(UInt32 execCount, UInt32 totalTime, UInt32 milliCount, Byte minTime, Byte maxTime);


	public delegate void PacketClearDLPStatsReplyDelegate();


	/// <summary>
	/// Twelve DNP3 settings: two UInt16 addresses, four extended-point bytes, an allow-unsolicited
	/// byte rather than a bool, three C1 to C3 delays, a confirmation timeout and a retry delay.
	/// </summary>
	public delegate void PacketReadDNP3SettingsReplyDelegate(UInt16 masterAddr, UInt16 slaveAddr, Byte extendedDI, Byte extendedDO, Byte extendedAI, Byte extendedAO, Byte allowUnsolicited, Byte maxUnsolC1Delay, Byte maxUnsolC2Delay, Byte maxUnsolC3Delay, Byte unsolConfTimeout, Byte unsolRetryDelay);

	public delegate void PacketWriteDNP3SettingsReplyDelegate();


	/// <summary>
	/// Deadbands arrive as a UInt16 array whose length gives the number of entries.
	/// </summary>
	public delegate void PacketReadDNP3DeadbandReplyDelegate(UInt16[] deadbands);


	public delegate void PacketWriteDNP3DeadbandReplyDelegate();


	public delegate void PacketReadModbusSlaveSettingsReplyDelegate(XL4PacketHandler.ModbusProtocol modbusProtocol);

	public delegate void PacketWriteModbusSlaveSettingsReplyDelegate();


	public delegate void PacketReadModbusMasterSettingsReplyDelegate(XL4PacketHandler.PollingPeriods modbusPollRate, XL4PacketHandler.ModbusProtocol modbusProtocol);

	public delegate void PacketWriteModbusMasterSettingsReplyDelegate();


	/// <summary>
	/// Port A adds retries and an inter-character timeout to the RTS delay, while port B below
	/// passes only the RTS delay alongside the same enum types.
	/// </summary>
	public delegate void PacketReadRS232ASettingsReplyDelegate(XL4PacketHandler.PortDeviceType deviceType, XL4PacketHandler.RS232BaudRates baud, XL4PacketHandler.RS232Parity parity, XL4PacketHandler.RS232StopBits stopBits, XL4PacketHandler.RS232FlowControl flow, int retries, int rtsDelay, int intercharTimeout);

	public delegate void PacketWriteRS232ASettingsReplyDelegate();


	public delegate void PacketReadRS232BSettingsReplyDelegate(XL4PacketHandler.PortDeviceType deviceType, XL4PacketHandler.RS232BaudRates baud, XL4PacketHandler.RS232Parity parity, XL4PacketHandler.RS232StopBits stopBits, XL4PacketHandler.RS232FlowControl flow, int rtsDelay);

	public delegate void PacketWriteRS232BSettingsReplyDelegate();


	/// <summary>
	/// The change-of-state mask is a byte array, followed by its timing bytes and an enabled flag.
	/// </summary>
	public delegate void PacketReadCOSMaskReplyDelegate(byte[] cosMask, byte shortDelay, byte shortRetries, byte longDelay, bool cosEnabled);

	public delegate void PacketWriteCOSMaskReplyDelegate();


	public delegate void PacketFactoryDefaultsReplyDelegate();


	/// <summary>
	/// Each firmware feature arrives as its own bool.
	/// </summary>
	public delegate void PacketReadFirmwareCodeFeaturesReplyDelegate(bool supportsPLC, bool supportsIPB, bool supportsModbus, bool supportsDNP3, bool supportOperatorList, bool supportsSrcDest);


	public delegate void PacketReadRawADCChannelReplyDelegate(ushort rawADC);


	/// <summary>
	/// Calibration tables as rectangular arrays: zero and offset as byte[,] and gain as ushort[,],
	/// the same three again for differential inputs, and analog output offset and gain as
	/// one-dimensional ushort arrays.
	/// </summary>
	public delegate void PacketReadAnalogCalibrationReplyDelegate(byte[,] anlInZero, byte[,] anlInOffset, ushort[,] anlInGain, ushort[] anlOutOffset, ushort[] anlOutGain, byte[,] anlDiffInZero, byte[,] anlDiffInOffset, ushort[,] anlDiffInGain);

	public delegate void PacketWriteAnalogCalibrationReplyDelegate();


	/// <summary>
	/// Ranges for A1 to A6, with differential flags for A1 and A3 and input flags for A5 and A6; A2
	/// and A4 carry a range only.
	/// </summary>
	public delegate void PacketReadHardwareConfigReplyDelegate(XL4PacketHandler.AnalogRange a1Range, bool a1Diff, XL4PacketHandler.AnalogRange a2Range, XL4PacketHandler.AnalogRange a3Range, bool a3Diff, XL4PacketHandler.AnalogRange a4Range, XL4PacketHandler.AnalogRange a5Range, bool a5Input, XL4PacketHandler.AnalogRange a6Range, bool a6Input);

	public delegate void PacketWriteHardwareConfigReplyDelegate();


	public delegate void PacketClearTemperaturesReplyDelegate();


	public delegate void PacketClearResetCountersReplyDelegate();


	public delegate void PacketProductionTestCommandReplyDelegate();

	/// <summary>
	/// The test and the result code use XL4PacketHandler enums, followed by an int of result data
	/// and the MAC address string.
	/// </summary>
	public delegate void PacketProductionTestResultReplyDelegate(XL4PacketHandler.SelfTestIds testNo, XL4PacketHandler.SelfTestResultIds resultCode, int resultData, string macAddress);

	public delegate void PacketReadPLCSettingsReplyDelegate(int PLCAddress, int PLCPollRate, int PLCRetries, int RDIAddress, int RDOAddress, int RAIAddress, int RAOAddress, int AddrMode );
	public delegate void PacketWritePLCSettingsReplyDelegate();

	public delegate void PacketReadSDI12SettingsReplyDelegate( int NumMeasurements );
	public delegate void PacketWriteSDI12SettingsReplyDelegate();

	/// <summary>
	/// Values is passed alongside NumValues, and the signature does not make the array length agree
	/// with it.
	/// </summary>
	public delegate void PacketReadSDI12MeasurementReplyDelegate( int SensorNum, int MeasNum, int SamplingInt, bool UseCRC, bool Mode, int NumValues, Workbench.XL4.SDI12.MeasuredValue[] Values );
	public delegate void PacketWriteSDI12MeasurementReplyDelegate();

	/// <summary>
	/// IPB modules arrive as an array of Workbench.XL4.IPBModule after single-byte baud, timeout
	/// and retries settings.
	/// </summary>
	public delegate void PacketReadIBPModulesReplyDelegate(Byte ipbBaud , Byte ipbTimeout , Byte ipbRetries , Workbench.XL4.IPBModule[] modules);
	public delegate void PacketWriteIBPModulesReplyDelegate();

	/// <summary>
	/// Passes recordCount as a byte, recordsRemaining as a UInt32 and the record bytes as rawData;
	/// the request and acknowledgement replies that follow carry nothing.
	/// </summary>
	public delegate void PacketReadDLRecordReplyDelegate(Byte recordCount, UInt32 recordsRemaining, Byte[] rawData);

	public delegate void PacketReadDLRecordReqReplyDelegate();

	public delegate void PacketReadDLRecordAckReplyDelegate();
}
