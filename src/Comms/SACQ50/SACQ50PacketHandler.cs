/*
 * Encodes outgoing configuration commands for the SACQ50 device and decodes their replies, on top
 * of the HopeRF V3 packet handler. Each Send method opens a packet with a command code, appends
 * its fields into the shared _packetBuffer at _pktPos, and hands the packet to BuildPacketSend.
 * DeviceSpecificPacketHandlers maps each reply's command code to an Internal_ handler. That
 * handler reads the payload from offset 3, in the same field order the matching write used, and
 * raises a public event with the decoded values. Write replies decode nothing and raise their
 * event with null, and a timeout raises PacketReplyFailure.
 */
using System;
using Comms.Base;
using Comms.HopeRFV3Base;
using System.ComponentModel;


namespace Comms.SACQ50
{
    public class SACQ50PacketHandler : HopeRF_V3_PacketHandler
    {
        /// <summary>
        /// Values are the character codes of the letters, so casting a mode to byte gives 66 for
        /// 'B' or 71 for 'G' rather than 0 or 1.
        /// </summary>
        public enum eSACQ50Mode : int
        {
            [Description("Building")]
            modeB = 'B',
            [Description("Gate")]
            modeG = 'G',
        }

        /// <summary>
        /// Like the mode enum, each value is the letter's character code, 65 to 67.
        /// </summary>
        public enum eGateLetter : int
        {
            [Description("A")]
            gateA = 'A',
            [Description("B")]
            gateB = 'B',
            [Description("C")]
            gateC = 'C',
        }
        
        /// <summary>
        /// The only value is 0, which SendWriteCommsOption sends as its single interface byte and
        /// the comms-option reply casts back.
        /// </summary>
        public enum eCommsOption : int
        {
            [Description("RS485")]
            RS485 = 0,
        }
        
        /// <summary>
        /// Internal_ReadGateConfigReply casts the first payload byte straight to this type, so any
        /// byte other than 0 to 2 becomes an unnamed value.
        /// </summary>
        public enum eGateType : int
        {
            [Description("Pulse Type")]
            Pulse = 0,
            [Description("Pulse Confirm Type")]
            PulseConfirm = 1,
            [Description("Lock Type")]
            Lock = 2,
        }
        
        /// <summary>
        /// Numbering starts at 1, so a 0 byte in the auth reply casts to an unnamed value.
        /// </summary>
        public enum eAuthMode : int
        {
            [Description("Card Only")]
            CardOnly = 1,
            [Description("Card and PIN")]
            CardandPin = 2,
        }
        
        /// <summary>
        /// Each value equals the rate itself, so the UInt32 cast in the RS232 and RS485 writers
        /// sends the real rate, for example 19200.
        /// </summary>
        public enum eBaudRates : int
        {
            [Description("9,600 Baud")]
            Baud9600 = 9600,
            [Description("19,200 Baud")]
            Baud19200 = 19200,
            [Description("38,400 Baud")]
            Baud38400 = 38400,
            [Description("57,600 Baud")]
            Baud57600 = 57600,
            [Description("115,200 Baud")]
            Baud115200 = 115200,
        }
        
        /// <summary>
        /// Values equal the bit count, so the byte cast sends 5 to 8 directly.
        /// </summary>
        public enum eDataBits : int
        {
            [Description("5")]
            Data5 = 5,
            [Description("6")]
            Data6 = 6,
            [Description("7")]
            Data7 = 7,
            [Description("8")]
            Data8 = 8,
        }

        /// <summary>
        /// Values equal the stop-bit count, so the byte cast sends 1 or 2.
        /// </summary>
        public enum eStopBits : int
        {
            [Description("1")]
            Stop1 = 1,
            [Description("2")]
            Stop2 = 2,
        }

        /// <summary>
        /// The parity code goes out as a single byte, 0 to 2.
        /// </summary>
        public enum eParity : int
        {
            [Description("None")]
            ParityNone = 0,
            [Description("Odd")]
            ParityOdd = 1,
            [Description("Even")]
            ParityEven = 2,
        }


        #region PACKETS

        /// <summary>
        /// Each code identifies both a request and its reply, and keys a reply handler in
        /// DeviceSpecificPacketHandlers. Reads and writes pair as consecutive numbers, with odd
        /// codes for reads and even codes for writes.
        /// </summary>
        private const int CMD_READ_DLS_CONFIG = 77;
        private const int CMD_WRITE_DLS_CONFIG = 78;
        private const int CMD_READ_RS485_SETTINGS = 71;
        private const int CMD_WRITE_RS485_SETTINGS = 72;
        private const int CMD_READ_Q50_SETTINGS = 81;
        private const int CMD_WRITE_Q50_SETTINGS = 82;
         
        private const int CMD_READ_COMMS_OPTION = 65;
        private const int CMD_WRITE_COMMS_OPTION = 66;
        private const int CMD_READ_TCP_SETTINGS = 67;
        private const int CMD_WRITE_TCP_SETTINGS = 68;
        private const int CMD_READ_RS232_SETTINGS = 69;
        private const int CMD_WRITE_RS232_SETTINGS = 70;
        private const int CMD_READ_IPB_CONFIG = 79;
        private const int CMD_WRITE_IPB_CONFIG = 80;
        #endregion


        /// <summary>
        /// Raised with the text "Packet Timeout" from PacketTimeout; the override lets subscribers
        /// to this class receive it.
        /// </summary>
        public override event PacketReplyFailureDelegate PacketReplyFailure;


        #region OVERIDABLE METHODS

        /// <summary>
        /// Base handlers are registered first; after that, a reply carrying any code listed above
        /// is dispatched to its Internal_ method.
        /// </summary>
        public override void DeviceSpecificPacketHandlers()
        {
            base.DeviceSpecificPacketHandlers();

            // Gate and auth reply handlers exist below but have no command of their own here.
            _htPacketHandlers.Add( CMD_READ_COMMS_OPTION, new PktHandler(Internal_ReadCommsOptionReply) );
            _htPacketHandlers.Add( CMD_WRITE_COMMS_OPTION, new PktHandler(Internal_WriteCommsOptionReply) );
            _htPacketHandlers.Add( CMD_READ_TCP_SETTINGS, new PktHandler(Internal_ReadTCPSettingsReply) );
            _htPacketHandlers.Add( CMD_WRITE_TCP_SETTINGS, new PktHandler(Internal_WriteTCPSettingsReply) );
            _htPacketHandlers.Add( CMD_READ_RS232_SETTINGS, new PktHandler(Internal_ReadRS232SettingsReply) );
            _htPacketHandlers.Add( CMD_WRITE_RS232_SETTINGS, new PktHandler(Internal_WriteRS232SettingsReply) );
            _htPacketHandlers.Add( CMD_READ_IPB_CONFIG, new PktHandler(Internal_ReadIPBConfigReply) );
            _htPacketHandlers.Add( CMD_WRITE_IPB_CONFIG, new PktHandler(Internal_WriteIPBConfigReply) );
            _htPacketHandlers.Add( CMD_READ_DLS_CONFIG, new PktHandler(Internal_ReadDLSConfigReply) );
            _htPacketHandlers.Add( CMD_WRITE_DLS_CONFIG, new PktHandler(Internal_WriteDLSConfigReply) );
            _htPacketHandlers.Add( CMD_READ_RS485_SETTINGS, new PktHandler(Internal_ReadRS485SettingsReply) );
            _htPacketHandlers.Add( CMD_WRITE_RS485_SETTINGS, new PktHandler(Internal_WriteRS485SettingsReply) );
            _htPacketHandlers.Add( CMD_READ_Q50_SETTINGS, new PktHandler(Internal_ReadSACQ50ModeReply) );
            _htPacketHandlers.Add( CMD_WRITE_Q50_SETTINGS, new PktHandler(Internal_WriteSACQ50ModeReply) );

        }

        /// <summary>
        /// The base class handles the timeout first, and only then are PacketReplyFailure
        /// subscribers told.
        /// </summary>
        protected override void PacketTimeout()
        {
            base.PacketTimeout();

            // Post give up event
            RaiseEvent(PacketReplyFailure, "Packet Timeout");
        }

        #endregion


        #region PACKETS OUTGOING

        public void SendReadCommsOption()
        {
            BuildPacketStart(CMD_READ_COMMS_OPTION);
            BuildPacketSend();
        }

        /// <summary>
        /// The payload is one interface byte followed by the 4-byte timeout, five bytes in all,
        /// which is the layout Internal_ReadCommsOptionReply reads back.
        /// </summary>
        public void SendWriteCommsOption(eCommsOption ifType, UInt32 failTimeout)
        {
            BuildPacketStart(CMD_WRITE_COMMS_OPTION);
            _packetBuffer[_pktPos++] = (byte)ifType;
            BuildPacketAddUInt32(failTimeout);
            BuildPacketSend();
        }

        public void SendReadTCPSettings()
        {
            BuildPacketStart(CMD_READ_TCP_SETTINGS);
            BuildPacketSend();
        }

        /// <summary>
        /// The payload order is address, netmask, gateway, then a 2-byte port, and
        /// Internal_ReadTCPSettingsReply parses the same order.
        /// </summary>
        public void SendWriteTCPSettings(String ipAddress, String netmask, String gateway, UInt16 tcpPort)
        {
            BuildPacketStart(CMD_WRITE_TCP_SETTINGS);
            BuildPacketAddIPAddress(ipAddress);
            BuildPacketAddIPAddress(netmask);
            BuildPacketAddIPAddress(gateway);
            BuildPacketAddUInt16(tcpPort);
            BuildPacketSend();
        }

        public void SendReadRS232Settings()
        {
            BuildPacketStart(CMD_READ_RS232_SETTINGS);
            BuildPacketSend();
        }

        /// <summary>
        /// The payload is a 4-byte baud rate, then one byte each for data bits, stop bits and
        /// parity, seven bytes in all. For example, Baud9600, Data8, Stop1 and ParityNone add 9600,
        /// 8, 1 and 0.
        /// </summary>
        public void SendWriteRS232(eBaudRates baudRate, eDataBits dataBits, eStopBits stopBits, eParity parity)
        {
            BuildPacketStart(CMD_WRITE_RS232_SETTINGS);
            BuildPacketAddUInt32((UInt32)baudRate);
            _packetBuffer[_pktPos++] = (byte)dataBits;
            _packetBuffer[_pktPos++] = (byte)stopBits;
            _packetBuffer[_pktPos++] = (byte)parity;
            BuildPacketSend();
        }

        public void SendReadRS485Settings()
        {
            BuildPacketStart(CMD_READ_RS485_SETTINGS);
            BuildPacketSend();
        }
        
        /// <summary>
        /// Uses the same seven-byte layout as SendWriteRS232, under the RS485 command code.
        /// </summary>
        public void SendWriteRS485(eBaudRates baudRate, eDataBits dataBits, eStopBits stopBits, eParity parity)
        {
            BuildPacketStart(CMD_WRITE_RS485_SETTINGS);
            BuildPacketAddUInt32((UInt32)baudRate);
            _packetBuffer[_pktPos++] = (byte)dataBits;
            _packetBuffer[_pktPos++] = (byte)stopBits;
            _packetBuffer[_pktPos++] = (byte)parity;
            BuildPacketSend();
        }

        public void SendReadDLSData()
        {
            BuildPacketStart(CMD_READ_DLS_CONFIG);
            BuildPacketSend();
        }
        
        /// <summary>
        /// Sends the given time, a flags byte, and the daylight saving start and end rules of the
        /// local time zone for now.Year, each rule as a month, a day of week and a week number.
        /// </summary>
        public void SendWriteDLSData(DateTime now, bool useDLS)
        {
            TimeZone localZone = TimeZone.CurrentTimeZone;

            BuildPacketStart(CMD_WRITE_DLS_CONFIG);
            BuildPacketAddDateTime(now);
            // Bit 0 means daylight saving is in use. Bit 1 is added only when it is in use and the
            // local zone places now inside daylight time. So the byte is 0x03 when in use during
            // summer, 0x01 when in use in winter, and 0x00 when not in use.
            byte val = 0x00;
            if (useDLS)
            {
                val = 0x01;
                if ( localZone.IsDaylightSavingTime(now) )
                {
                    val |= 0x02;
                }
            }
            _packetBuffer[_pktPos++] = val;
            // All six rule bytes are sent whatever the flags are, taken from the zone of the
            // machine running this code. DayOfWeek casts to 0 for Sunday through 6 for Saturday.
            _packetBuffer[_pktPos++] = (byte)localZone.GetDaylightChanges(now.Year).Start.Month;
            _packetBuffer[_pktPos++] = (byte)localZone.GetDaylightChanges(now.Year).Start.DayOfWeek;
            _packetBuffer[_pktPos++] = (byte)GetWeekNumFromDay(localZone.GetDaylightChanges(now.Year).Start);
            _packetBuffer[_pktPos++] = (byte)localZone.GetDaylightChanges(now.Year).End.Month;
            _packetBuffer[_pktPos++] = (byte)localZone.GetDaylightChanges(now.Year).End.DayOfWeek;
            _packetBuffer[_pktPos++] = (byte)GetWeekNumFromDay(localZone.GetDaylightChanges(now.Year).End);
            BuildPacketSend();
        }

        public void SendReadIPBConfig()
        {
            BuildPacketStart(CMD_READ_IPB_CONFIG);
            BuildPacketSend();
        }

        /// <summary>
        /// The count byte is sent as given and does not limit the copy; every byte of addrList
        /// follows it, so addrList must not be null.
        /// </summary>
        public void SendWriteIPBConfig( byte count, byte[] addrList)
        {
            BuildPacketStart(CMD_WRITE_IPB_CONFIG);
            _packetBuffer[_pktPos++] = count;
            for ( int i = 0; i < addrList.GetLength(0); i++ )
            {
                _packetBuffer[_pktPos++] = addrList[i];
            }
            BuildPacketSend();
        }

        public void SendReadSacQ50Mode()
        {
            BuildPacketStart(CMD_READ_Q50_SETTINGS);
            BuildPacketSend();
        }

        /// <summary>
        /// The payload is the address byte followed by the mode byte, the order
        /// Internal_ReadSACQ50ModeReply reads back.
        /// </summary>
        public void SendWriteSacQ50Mode(byte ipbAddress, byte sacq50Mode)
        {
            BuildPacketStart(CMD_WRITE_Q50_SETTINGS);
            _packetBuffer[_pktPos++] = ipbAddress;
            _packetBuffer[_pktPos++] = sacq50Mode;
            BuildPacketSend();
        }

        #endregion


        #region PACKET EVENTS

        /// <summary>
        /// Each event is raised by exactly one Internal_ handler below, and the write-reply events
        /// carry null as their only argument.
        /// </summary>
        public event PacketReadCommsOptionReplyDelegate PacketReadCommsOptionReply;
        public event PacketWriteCommsOptionReplyDelegate PacketWriteCommsOptionReply;
        public event PacketReadTCPSettingsReplyDelegate PacketReadTCPSettingsReply;
        public event PacketWriteTCPSettingsReplyDelegate PacketWriteTCPSettingsReply;
        public event PacketReadRS232SettingsReplyDelegate PacketReadRS232SettingsReply;
        public event PacketWriteRS232SettingsReplyDelegate PacketWriteRS232SettingsReply;
        public event PacketReadRS485SettingsReplyDelegate PacketReadRS485SettingsReply;
        public event PacketWriteRS485SettingsReplyDelegate PacketWriteRS485SettingsReply;
        public event PacketReadDLSConfigReplyDelegate PacketReadDLSConfigReply;
        public event PacketWriteDLSConfigReplyDelegate PacketWriteDLSConfigReply;
        public event PacketReadSACQ50ModeReplyDelegate PacketReadSACQ50ModeReply;
        public event PacketWriteSACQ50ModeReplyDelegate PacketWriteSACQ50ModeReply;
        public event PacketReadGateConfigReplyDelegate PacketReadGateConfigReply;
        public event PacketWriteGateConfigReplyDelegate PacketWriteGateConfigReply;
        public event PacketReadAuthConfigReplyDelegate PacketReadAuthConfigReply;
        public event PacketWriteAuthConfigReplyDelegate PacketWriteAuthConfigReply;
        public event PacketReadIPBConfigReplyDelegate PacketReadIPBConfigReply;
        public event PacketWriteIPBConfigReplyDelegate PacketWriteIPBConfigReply;

        private void Internal_ReadCommsOptionReply(byte[] packet)
        {
            // Every reply parsed here starts its payload at offset 3. The extraction helpers
            // advance pos by reference, so fields must be read in wire order.
            int pos = 3;
            eCommsOption ifType = (eCommsOption)packet[pos++];
            UInt32 failTimeout = PacketExtractUInt32(ref packet, ref pos);

            RaiseEvent(PacketReadCommsOptionReply, ifType, failTimeout);
        }
        
        private void Internal_WriteCommsOptionReply(byte[] packet)
        {
            RaiseEvent(PacketWriteCommsOptionReply, null);
        }
        
        private void Internal_ReadSACQ50ModeReply(byte[] packet)
        {
            int pos = 3;
            byte ipbAddress = packet[pos++];
            byte sac50Mode = packet[pos++];

            RaiseEvent(PacketReadSACQ50ModeReply, ipbAddress, sac50Mode);
        }
        
        private void Internal_WriteSACQ50ModeReply(byte[] packet)
        {
            RaiseEvent(PacketWriteSACQ50ModeReply, null);
        }
        
        private void Internal_ReadTCPSettingsReply(byte[] packet)
        {
            int pos = 3;
            String ipAddrStr = PacketExtractIPAddressString(ref packet, ref pos);
            String netmaskStr = PacketExtractIPAddressString(ref packet, ref pos);
            String gatewayStr = PacketExtractIPAddressString(ref packet, ref pos);
            // The port follows the three addresses, matching the order SendWriteTCPSettings
            // writes.
            UInt16 tcpPort = PacketExtractUInt16(ref packet, ref pos);

            RaiseEvent(PacketReadTCPSettingsReply, ipAddrStr, netmaskStr, gatewayStr, tcpPort);        
        }

        private void Internal_WriteTCPSettingsReply(byte[] packet)
        {
            RaiseEvent(PacketWriteTCPSettingsReply, null);
        }
        
        private void Internal_ReadRS232SettingsReply(byte[] packet)
        {
            int pos = 3;
            // A baud value outside the enum casts to an unnamed numeric value rather than failing.
            eBaudRates baudRate= (eBaudRates)PacketExtractUInt32(ref packet, ref pos);
            eDataBits dataBits = (eDataBits)packet[pos++];
            eStopBits stopBits = (eStopBits)packet[pos++];
            eParity parity = (eParity)packet[pos++];

            RaiseEvent(PacketReadRS232SettingsReply, baudRate, dataBits, stopBits, parity);              
        }
        
        private void Internal_WriteRS232SettingsReply(byte[] packet)
        {
            RaiseEvent(PacketWriteRS232SettingsReply, null);
        }
        
        private void Internal_ReadRS485SettingsReply(byte[] packet)
        {
            // Uses the same seven-byte layout as the RS232 reply, read from the same offset.
            int pos = 3;
            eBaudRates baudRate= (eBaudRates)PacketExtractUInt32(ref packet, ref pos);
            eDataBits dataBits = (eDataBits)packet[pos++];
            eStopBits stopBits = (eStopBits)packet[pos++];
            eParity parity = (eParity)packet[pos++];

            RaiseEvent(PacketReadRS485SettingsReply, baudRate, dataBits, stopBits, parity);              
        }
        
        private void Internal_WriteRS485SettingsReply(byte[] packet)
        {
            RaiseEvent(PacketWriteRS485SettingsReply, null);
        }
        
        /// <summary>
        /// The fixed part is a type byte, two 4-byte durations and four single bytes, 13 bytes in
        /// all from offset 3, leaving pos at 16.
        /// </summary>
        private void Internal_ReadGateConfigReply(byte[] packet)
        {
            int pos = 3;

            eGateType gateType = (eGateType)packet[pos++];
            UInt32 outputDuration = PacketExtractUInt32(ref packet, ref pos);
            UInt32 triggerTimeout = PacketExtractUInt32(ref packet, ref pos);
            byte gateXLOhms = packet[pos++];
            byte gateXLODAC = packet[pos++];
            byte gateXHIOhms = packet[pos++];
            byte gateXHIODAC = packet[pos++];
            // A packet of 16 bytes or fewer keeps the default, the value of CMD_READ_COMMS_OPTION
            // (65). A 17th byte, at index 16, is instead read and passed through InBounds with the
            // read comms-option and read TCP-settings codes as its two bounds.
            byte ifMode = CMD_READ_COMMS_OPTION;
            if(packet.Length > 16)
            {
                ifMode = (byte)InBounds(packet[pos++], CMD_READ_COMMS_OPTION, CMD_READ_TCP_SETTINGS);
            }

            RaiseEvent(PacketReadGateConfigReply, gateType, outputDuration, triggerTimeout, gateXLOhms, gateXLODAC, gateXHIOhms, gateXHIODAC, ifMode);
        }
        
        private void Internal_WriteGateConfigReply(byte[] packet)
        {
            RaiseEvent(PacketWriteGateConfigReply, null);
        }
        
        /// <summary>
        /// Gate A occupies offsets 3 to 6 and gate B offsets 7 to 10. Each gate has two PIN bytes,
        /// an auth mode, and a time zone flag where any nonzero byte means true.
        /// </summary>
        private void Internal_ReadAuthConfigReply(byte[] packet)
        {
            int pos = 3;

            byte gateAPin0 = packet[pos++];
            byte gateAPin1 = packet[pos++];
            eAuthMode gateAAuthMode = (eAuthMode)packet[pos++];
            bool gateATimeZone = ( packet[pos++] != 0 );

            byte gateBPin0 = packet[pos++];
            byte gateBPin1 = packet[pos++];
            eAuthMode gateBAuthMode = (eAuthMode)packet[pos++];
            bool gateBTimeZone = ( packet[pos++] != 0 );

            // Subscribers receive gate B's four values first, then gate A's.
            RaiseEvent(PacketReadAuthConfigReply, gateBPin0, gateBPin1, gateBAuthMode, gateBTimeZone, gateAPin0, gateAPin1, gateAAuthMode, gateATimeZone);
        }
        
        private void Internal_WriteAuthConfigReply(byte[] packet)
        {
            RaiseEvent(PacketWriteAuthConfigReply, null);
        }
        
        private void Internal_ReadDLSConfigReply(byte[] packet)
        {
            int pos = 3;
            DateTime now = PacketExtractDateTime(ref packet, ref pos);
            byte val = packet[pos++];
            // Bit 0 is the in-use flag, and bit 1 is the one SendWriteDLSData sets when the time
            // falls inside daylight time; for example, 0x03 makes both true.
            bool useDLS = ( (val & 0x01 ) == 0x00 ) ? false : true;
            bool autoDLS = ( (val & 0x02 ) == 0x00 ) ? false : true;

            int month = packet[pos++];
            DayOfWeek dayOfWeek = (DayOfWeek)packet[pos++];
            WeekNumber weekNumber = (WeekNumber)packet[pos++];
            // The start and end texts stay "Unknown" when bit 0 is clear, yet the three rule bytes
            // are still consumed so pos stays aligned for the end rule. Otherwise each text reads
            // "<week> <day> of <month name>", using the current culture's month names, which
            // GetMonthName accepts only for month 1 to 13.
            String dlsStart = "Unknown";
            if(useDLS)
            {
                dlsStart = String.Format("{0} {1} of {2}",weekNumber.ToString(), dayOfWeek.ToString(), System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month));
            }

            month = packet[pos++];
            dayOfWeek = (DayOfWeek)packet[pos++];
            weekNumber = (WeekNumber)packet[pos++];
            String dlsEnd = "Unknown";
            if (useDLS)
            {
                dlsEnd = String.Format("{0} {1} of {2}",weekNumber.ToString(), dayOfWeek.ToString(), System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month));
            }

            RaiseEvent(PacketReadDLSConfigReply, now, useDLS, autoDLS, dlsStart, dlsEnd);
        }
        
        private void Internal_WriteDLSConfigReply(byte[] packet)
        {
            RaiseEvent(PacketWriteDLSConfigReply, null);
        }

        /// <summary>
        /// Reads the count at offset 3, then always eight address bytes at offsets 4 to 11 whatever
        /// the count says, so the reply must be at least 12 bytes.
        /// </summary>
        private void Internal_ReadIPBConfigReply(byte[] packet)
        {
            int pos = 3;
            byte count = packet[pos++];
            byte[] addrList = new byte[8];
            for ( int i = 0; i < addrList.GetLength(0); i++ )
            {
                addrList[i] = packet[pos++];
            }

            RaiseEvent(PacketReadIPBConfigReply, count, addrList );
        }

        private void Internal_WriteIPBConfigReply(byte[] packet)
        {
            RaiseEvent(PacketWriteIPBConfigReply, null);
        }

        #endregion

    }
}
