/*
 * Builds configuration command packets for a device and turns its replies into events. Each Send
 * method calls BuildPacketStart with a command code and writes its payload into the inherited
 * _packetBuffer at _pktPos. It then calls BuildPacketSend, so those three steps must run in that
 * order. DeviceSpecificPacketHandlers maps each command code to a private reply handler, so a
 * reply is dispatched by the same code its request used. Each handler decodes the payload from
 * index 3 in the order its Send method wrote it and raises the matching public event. A timeout
 * raises PacketReplyFailure instead.
 */
#region Using directives
using System;
#endregion


namespace Comms.SAC
{
    /// <summary>
    /// Hope RF V3 packet handler
    /// </summary>
    public class SACPacketHandler : Comms.HopeRFV3Base.HopeRF_V3_PacketHandler
    {
        #region Private local defines
        /// <summary>
        /// Codes come in read/write pairs, with each write code one above its read code (0x41/0x42
        /// up to 0x4F/0x50); the same values key the reply handler table.
        /// </summary>
        private const int CMD_READ_COMMS_OPTION = 0x41;
        private const int CMD_WRITE_COMMS_OPTION = 0x42;
        private const int CMD_READ_TCP_SETTINGS = 0x43;
        private const int CMD_WRITE_TCP_SETTINGS = 0x44;
        private const int CMD_READ_RS232_SETTINGS = 0x45;
        private const int CMD_WRITE_RS232_SETTINGS = 0x46;
        private const int CMD_READ_RS485_SETTINGS = 0x47;
        private const int CMD_WRITE_RS485_SETTINGS = 0x48;
        private const int CMD_READ_GATE_CONFIG = 0x49;
        private const int CMD_WRITE_GATE_CONFIG = 0x4A;
        private const int CMD_READ_AUTH_CONFIG = 0x4B;
        private const int CMD_WRITE_AUTH_CONFIG = 0x4C;
        private const int CMD_READ_DLS_CONFIG = 0x4D;
        private const int CMD_WRITE_DLS_CONFIG = 0x4E;
        private const int CMD_READ_IPB_CONFIG = 0x4F;
        private const int CMD_WRITE_IPB_CONFIG = 0x50;
        #endregion

        #region Specific Packet Handlers
        /// <summary>
        /// Read requests carry no payload, only the command code, and the answer arrives later
        /// through the matching Packet...Reply event.
        /// </summary>
        public void SendReadCommsOption()
        {
            BuildPacketStart(CMD_READ_COMMS_OPTION);
            BuildPacketSend();
        }

        /// <summary>
        /// Payload is one byte for the interface type followed by the timeout as a UInt32;
        /// Internal_ReadCommsOptionReply decodes the same layout.
        /// </summary>
        public void SendWriteCommsOption(eCommsOption ifType, uint failTimeout)
        {
            BuildPacketStart(CMD_WRITE_COMMS_OPTION);
            // Every raw byte write post-increments _pktPos so the next BuildPacketAdd call appends
            // after it.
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
        /// Payload order is IP address, netmask, gateway and then port; the reply handler reads the
        /// same order back.
        /// </summary>
        public void SendWriteTCPSettings(string ipAddress, string netmask, string gateway, ushort tcpPort)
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
        /// Baud rate goes out as its numeric value (for example 115200) in a UInt32, followed by
        /// one byte each for data bits, stop bits and parity.
        /// </summary>
        public void SendWriteRS232(eBaudRates baudRate, eDataBits dataBits, eStopBits stopBits, eParity parity)
        {
            BuildPacketStart(CMD_WRITE_RS232_SETTINGS);
            BuildPacketAddUInt32((uint)baudRate);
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
        /// Same layout as the RS232 write; only the command code differs.
        /// </summary>
        public void SendWriteRS485(eBaudRates baudRate, eDataBits dataBits, eStopBits stopBits, eParity parity)
        {
            BuildPacketStart(CMD_WRITE_RS485_SETTINGS);
            BuildPacketAddUInt32((uint)baudRate);
            _packetBuffer[_pktPos++] = (byte)dataBits;
            _packetBuffer[_pktPos++] = (byte)stopBits;
            _packetBuffer[_pktPos++] = (byte)parity;
            BuildPacketSend();
        }

        public void SendReadGateConfiguration()
        {
            BuildPacketStart(CMD_READ_GATE_CONFIG);
            BuildPacketSend();
        }

        /// <summary>
        /// Payload is the gate type byte, two UInt32 durations, four relay/input bytes and finally
        /// the gate letter byte, which is the value Internal_ReadGateConfigReply treats as
        /// optional.
        /// </summary>
        public void SendWriteGateConfiguration(eGateType gateType,
                                               uint relayPulseDuration,
                                               uint entryExitDuration,
                                               byte openRelay,
                                               byte closeRelay,
                                               byte openedInput,
                                               byte closedInput,
                                               byte gateLetter)
        {
            BuildPacketStart(CMD_WRITE_GATE_CONFIG);
            _packetBuffer[_pktPos++] = (byte)gateType;
            BuildPacketAddUInt32(relayPulseDuration);
            BuildPacketAddUInt32(entryExitDuration);
            _packetBuffer[_pktPos++] = openRelay;
            _packetBuffer[_pktPos++] = closeRelay;
            _packetBuffer[_pktPos++] = openedInput;
            _packetBuffer[_pktPos++] = closedInput;
            _packetBuffer[_pktPos++] = gateLetter;
            BuildPacketSend();
        }

        public void SendReadAuthenticationConfiguration()
        {
            BuildPacketStart(CMD_READ_AUTH_CONFIG);
            BuildPacketSend();
        }

        /// <summary>
        /// The second set is written before the first, and Internal_ReadAuthConfigReply swaps them
        /// back before raising its event.
        /// </summary>
        public void SendWriteAuthenticationConfiguration(byte maxPinAttempts1, byte pinTimeout1, eAuthMode authMode1, bool useSchedule1,
                                                         byte maxPinAttempts2, byte pinTimeout2, eAuthMode authMode2, bool useSchedule2)
        {
            BuildPacketStart(CMD_WRITE_AUTH_CONFIG);
            // Bytes of set 2 fill the first four payload positions, so the device sees set 2 at
            // the front of the payload.
            _packetBuffer[_pktPos++] = maxPinAttempts2;
            _packetBuffer[_pktPos++] = pinTimeout2;
            _packetBuffer[_pktPos++] = (byte)authMode2;
            _packetBuffer[_pktPos++] = (useSchedule2) ? (byte)1 : (byte)0;
            _packetBuffer[_pktPos++] = maxPinAttempts1;
            _packetBuffer[_pktPos++] = pinTimeout1;
            _packetBuffer[_pktPos++] = (byte)authMode1;
            _packetBuffer[_pktPos++] = (useSchedule1) ? (byte)1 : (byte)0;
            BuildPacketSend();
        }

        public void SendReadDLSData()
        {
            BuildPacketStart(CMD_READ_DLS_CONFIG);
            BuildPacketSend();
        }

        /// <summary>
        /// Sends the given time, a DST option byte and the current time zone's DST start and end
        /// rules for now's year.
        /// </summary>
        public void SendWriteDLSData(System.DateTime now, bool useDLS)
        {
            System.TimeZone tz = System.TimeZone.CurrentTimeZone;

            BuildPacketStart(CMD_WRITE_DLS_CONFIG);
            BuildPacketAddDateTime(now);
            // Bit 0 means DST is used; bit 1 is set only when DST is used and now falls inside
            // daylight time, so the byte is 0, 1 or 3 (for example useDLS true in summer gives
            // 0x03).
            byte DLSOption = 0;
            if (useDLS)
            {
                DLSOption = 1;
                if (tz.IsDaylightSavingTime(now))
                {
                    DLSOption |= 0x02;
                }
            }
            _packetBuffer[_pktPos++] = DLSOption;
            // Each rule is three bytes: month, day of week (System.DayOfWeek, Sunday = 0 to
            // Saturday = 6) and the value from GetWeekNumFromDay; start comes before end.
            _packetBuffer[_pktPos++] = (byte)tz.GetDaylightChanges(now.Year).Start.Month;
            _packetBuffer[_pktPos++] = (byte)tz.GetDaylightChanges(now.Year).Start.DayOfWeek;
            _packetBuffer[_pktPos++] = (byte)GetWeekNumFromDay(tz.GetDaylightChanges(now.Year).Start);
            _packetBuffer[_pktPos++] = (byte)tz.GetDaylightChanges(now.Year).End.Month;
            _packetBuffer[_pktPos++] = (byte)tz.GetDaylightChanges(now.Year).End.DayOfWeek;
            _packetBuffer[_pktPos++] = (byte)GetWeekNumFromDay(tz.GetDaylightChanges(now.Year).End);
            BuildPacketSend();
        }

        public void SendReadIPBConfig()
        {
            BuildPacketStart(CMD_READ_IPB_CONFIG);
            BuildPacketSend();
        }

        /// <summary>
        /// Writes count, then every byte of addrList whatever count says. A null addrList throws
        /// before BuildPacketSend runs.
        /// </summary>
        public void SendWriteIPBConfig(byte count, byte[] addrList)
        {
            int i;

            BuildPacketStart(CMD_WRITE_IPB_CONFIG);
            _packetBuffer[_pktPos++] = count;
            for (i=0; i< addrList.GetLength(0); i++)
            {
                _packetBuffer[_pktPos++] = addrList[i];
            }
            BuildPacketSend();
        }
        #endregion

        #region Packet Replies
        /// <summary>
        /// Raised by the reply handlers below with the decoded fields; every Write...Reply event
        /// only acknowledges and is raised with a null argument.
        /// </summary>
        public event PacketReadCommsOptionReplyDelegate PacketReadCommsOptionReply;
        public event PacketWriteCommsOptionReplyDelegate PacketWriteCommsOptionReply;
        public event PacketReadTCPSettingsReplyDelegate PacketReadTCPSettingsReply;
        public event PacketWriteTCPSettingsReplyDelegate PacketWriteTCPSettingsReply;
        public event PacketReadRS232SettingsReplyDelegate PacketReadRS232SettingsReply;
        public event PacketWriteRS232SettingsReplyDelegate PacketWriteRS232SettingsReply;
        public event PacketReadRS485SettingsReplyDelegate PacketReadRS485SettingsReply;
        public event PacketWriteRS485SettingsReplyDelegate PacketWriteRS485SettingsReply;
        public event PacketReadGateConfigReplyDelegate PacketReadGateConfigReply;
        public event PacketWriteGateConfigReplyDelegate PacketWriteGateConfigReply;
        public event PacketReadAuthConfigReplyDelegate PacketReadAuthConfigReply;
        public event PacketWriteAuthConfigReplyDelegate PacketWriteAuthConfigReply;
        public event PacketReadDLSConfigReplyDelegate PacketReadDLSConfigReply;
        public event PacketWriteDLSConfigReplyDelegate PacketWriteDLSConfigReply;
        public event PacketReadIPBConfigReplyDelegate PacketReadIPBConfigReply;
        public event PacketWriteIPBConfigReplyDelegate PacketWriteIPBConfigReply;

        /// <summary>
        /// Payload starts at index 3 in every reply handler, and pktIdx is passed by ref so each
        /// extract call advances it past the bytes it consumed.
        /// </summary>
        private void Internal_ReadCommsOptionReply(byte[] packet)
        {
            int pktIdx = 3;
            eCommsOption ifType = (eCommsOption)packet[pktIdx++];
            uint failTimeout = PacketExtractUInt32(ref packet, ref pktIdx);
            RaiseEvent(this.PacketReadCommsOptionReply, ifType, failTimeout);
        }

        /// <summary>
        /// The write reply carries nothing to decode, so the packet is ignored.
        /// </summary>
        private void Internal_WriteCommsOptionReply(byte[] packet)
        {
            RaiseEvent(this.PacketWriteCommsOptionReply, null);
        }

        /// <summary>
        /// Three address strings and a UInt16 port are read in the same order SendWriteTCPSettings
        /// wrote them.
        /// </summary>
        private void Internal_ReadTCPSettingsReply(byte[] packet)
        {
            int pktIdx = 3;
            string ip, subnet, gateway;
            ushort tcpPort;

            ip = PacketExtractIPAddressString(ref packet, ref pktIdx);
            subnet = PacketExtractIPAddressString(ref packet, ref pktIdx);
            gateway = PacketExtractIPAddressString(ref packet, ref pktIdx);
            tcpPort = PacketExtractUInt16(ref packet, ref pktIdx);
            RaiseEvent(this.PacketReadTCPSettingsReply, ip, subnet, gateway, tcpPort);
        }

        private void Internal_WriteTCPSettingsReply(byte[] packet)
        {
            RaiseEvent(this.PacketWriteTCPSettingsReply, null);
        }

        private void Internal_ReadRS232SettingsReply(byte[] packet)
        {
            int pktIdx = 3;
            eBaudRates baudRate;
            eDataBits dataBits;
            eStopBits stopBits;
            eParity parity;

            // The UInt32 is cast straight to eBaudRates, so a rate with no matching member still
            // comes through as its number.
            baudRate = (eBaudRates)PacketExtractUInt32(ref packet, ref pktIdx);
            dataBits = (eDataBits)packet[pktIdx++];
            stopBits = (eStopBits)packet[pktIdx++];
            parity = (eParity)packet[pktIdx++];
            RaiseEvent(this.PacketReadRS232SettingsReply, baudRate, dataBits, stopBits, parity);
        }

        private void Internal_WriteRS232SettingsReply(byte[] packet)
        {
            RaiseEvent(this.PacketWriteRS232SettingsReply, null);
        }

        private void Internal_ReadRS485SettingsReply(byte[] packet)
        {
            int pktIdx = 3;
            eBaudRates baudRate;
            eDataBits dataBits;
            eStopBits stopBits;
            eParity parity;

            baudRate = (eBaudRates)PacketExtractUInt32(ref packet, ref pktIdx);
            dataBits = (eDataBits)packet[pktIdx++];
            stopBits = (eStopBits)packet[pktIdx++];
            parity = (eParity)packet[pktIdx++];
            RaiseEvent(this.PacketReadRS485SettingsReply, baudRate, dataBits, stopBits, parity);
        }

        private void Internal_WriteRS485SettingsReply(byte[] packet)
        {
            RaiseEvent(this.PacketWriteRS485SettingsReply, null);
        }

        /// <summary>
        /// Decodes the layout of SendWriteGateConfiguration, with the trailing gate letter treated
        /// as optional.
        /// </summary>
        private void Internal_ReadGateConfigReply(byte[] packet)
        {
            int pktIdx = 3;
            eGateType gateType;
            uint relayPulseDuration;
            uint entryExitDuration;
            byte openRelay, closeRelay, openedInput, closedInput;
            byte gateLetter;

            gateType = (eGateType)packet[pktIdx++];
            relayPulseDuration = PacketExtractUInt32(ref packet, ref pktIdx);
            entryExitDuration = PacketExtractUInt32(ref packet, ref pktIdx);
            openRelay = packet[pktIdx++];
            closeRelay = packet[pktIdx++];
            openedInput = packet[pktIdx++];
            closedInput = packet[pktIdx++];
            // A reply of 16 bytes or fewer has no gate-letter byte and gate A is assumed.
            // Otherwise the byte goes through InBounds with gateA (0x41) and gateC (0x43) as its
            // limits.
            if (packet.Length > 16)
            {
                gateLetter = (byte)InBounds(packet[pktIdx++], (int)eGateLetter.gateA, (int)eGateLetter.gateC);
            }
            else
            {
                gateLetter = (byte)eGateLetter.gateA;
            }

            RaiseEvent(this.PacketReadGateConfigReply, gateType, relayPulseDuration, entryExitDuration,
                       openRelay, closeRelay, openedInput, closedInput, gateLetter);
        }

        private void Internal_WriteGateConfigReply(byte[] packet)
        {
            RaiseEvent(this.PacketWriteGateConfigReply, null);
        }

        /// <summary>
        /// Reads the first four payload bytes into the "1" variables and the next four into the "2"
        /// variables.
        /// </summary>
        private void Internal_ReadAuthConfigReply(byte[] packet)
        {
            int pktIdx = 3;
            byte maxPinAttempts1, pinTimeout1;
            byte maxPinAttempts2, pinTimeout2;
            eAuthMode authMode1, authMode2;
            bool useSchedule1, useSchedule2;

            maxPinAttempts1 = packet[pktIdx++];
            pinTimeout1 = packet[pktIdx++];
            authMode1 = (eAuthMode)packet[pktIdx++];
            useSchedule1 = (packet[pktIdx++] != 0);
            maxPinAttempts2 = packet[pktIdx++];
            pinTimeout2 = packet[pktIdx++];
            authMode2 = (eAuthMode)packet[pktIdx++];
            useSchedule2 = (packet[pktIdx++] != 0);

            // Passes the "2" variables first. Because the write sent set 2 first, a device echoing
            // that layout gives the event set 1 then set 2, matching the argument order of
            // SendWriteAuthenticationConfiguration.
            RaiseEvent(this.PacketReadAuthConfigReply,
                        maxPinAttempts2, pinTimeout2, authMode2, useSchedule2,
                        maxPinAttempts1, pinTimeout1, authMode1, useSchedule1);
        }

        private void Internal_WriteAuthConfigReply(byte[] packet)
        {
            RaiseEvent(this.PacketWriteAuthConfigReply, null);
        }

        /// <summary>
        /// Decodes the SendWriteDLSData layout and turns each DST rule into readable text.
        /// </summary>
        private void Internal_ReadDLSConfigReply(byte[] packet)
        {
            int pktIdx = 3;
            bool DLSConfigured, IsDLS;
            int dlsMonthStart, dlsMonthEnd;
            string DLSWeekStart, DLSWeekEnd;
            System.DateTime now;
            byte options;
            System.DayOfWeek dayWeekStart, dayWeekEnd;
            WeekNumber dayWeekNumStart, dayWeekNumEnd;

            now = PacketExtractDateTime(ref packet, ref pktIdx);
            options = packet[pktIdx++];
            // Bit 0 is the configured flag and bit 1 the in-daylight-time flag, as built in
            // SendWriteDLSData.
            DLSConfigured = ((options & 0x01) != 0);
            IsDLS = ((options & 0x02) != 0);
            dlsMonthStart = packet[pktIdx++];
            dayWeekStart = (System.DayOfWeek)packet[pktIdx++];
            dayWeekNumStart = (WeekNumber)packet[pktIdx++];
            // Stays "Unknown" when bit 0 is clear. The rule bytes are still consumed so pktIdx
            // reaches the end rule correctly.
            DLSWeekStart = "Unknown";
            if (DLSConfigured)
            {
                // Produces text such as "<week number> Sunday of March" in the current culture.
                // GetMonthName accepts months 1 to 13 and throws for other values.
                DLSWeekStart = string.Format("{0} {1} of {2}",
                                ((WeekNumber)(dayWeekNumStart)).ToString(),
                                ((System.DayOfWeek)(dayWeekStart)).ToString(),
                                System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(dlsMonthStart));
            }

            // The end rule has the same three-byte layout as the start rule and immediately
            // follows it.
            dlsMonthEnd = packet[pktIdx++];
            dayWeekEnd = (System.DayOfWeek)packet[pktIdx++];
            dayWeekNumEnd = (WeekNumber)packet[pktIdx++];
            DLSWeekEnd = "Unknown";
            if (DLSConfigured)
            {
                DLSWeekEnd = string.Format("{0} {1} of {2}",
                                ((WeekNumber)(dayWeekNumEnd)).ToString(),
                                ((System.DayOfWeek)(dayWeekEnd)).ToString(),
                                System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(dlsMonthEnd));
            }

            RaiseEvent(this.PacketReadDLSConfigReply, now, DLSConfigured, IsDLS, DLSWeekStart, DLSWeekEnd);
        }

        private void Internal_WriteDLSConfigReply(byte[] packet)
        {
            RaiseEvent(this.PacketWriteDLSConfigReply, null);
        }

        /// <summary>
        /// Always reads exactly eight address bytes after the count, independent of count, so the
        /// packet must hold at least 12 bytes.
        /// </summary>
        private void Internal_ReadIPBConfigReply(byte[] packet)
        {
            int pktIdx = 3;
            byte count;
            byte[] addrList = new byte[8];
            int i;

            count = packet[pktIdx++];
            for (i=0; i<addrList.GetLength(0); i++)
            {
                addrList[i] = packet[pktIdx++];
            }
            RaiseEvent(this.PacketReadIPBConfigReply, count, addrList);
        }

        private void Internal_WriteIPBConfigReply(byte[] packet)
        {
            RaiseEvent(this.PacketWriteIPBConfigReply, null);
        }

        /// <summary>
        /// Raised from PacketTimeout with a text reason instead of a decoded reply.
        /// </summary>
        public override event Comms.Base.PacketReplyFailureDelegate PacketReplyFailure;
        #endregion

        #region Overrides for some base events
        /// <summary>
        /// Calls the base first so its handlers are registered too. Each code here must appear
        /// once, since a reply is looked up by its command code.
        /// </summary>
        public override void DeviceSpecificPacketHandlers()
        {
            base.DeviceSpecificPacketHandlers();
            // Specific command packet handlers
            _htPacketHandlers.Add(CMD_READ_COMMS_OPTION, new PktHandler(Internal_ReadCommsOptionReply));
            _htPacketHandlers.Add(CMD_WRITE_COMMS_OPTION, new PktHandler(Internal_WriteCommsOptionReply));
            _htPacketHandlers.Add(CMD_READ_TCP_SETTINGS, new PktHandler(Internal_ReadTCPSettingsReply));
            _htPacketHandlers.Add(CMD_WRITE_TCP_SETTINGS, new PktHandler(Internal_WriteTCPSettingsReply));
            _htPacketHandlers.Add(CMD_READ_RS232_SETTINGS, new PktHandler(Internal_ReadRS232SettingsReply));
            _htPacketHandlers.Add(CMD_WRITE_RS232_SETTINGS, new PktHandler(Internal_WriteRS232SettingsReply));
            _htPacketHandlers.Add(CMD_READ_RS485_SETTINGS, new PktHandler(Internal_ReadRS485SettingsReply));
            _htPacketHandlers.Add(CMD_WRITE_RS485_SETTINGS, new PktHandler(Internal_WriteRS485SettingsReply));
            _htPacketHandlers.Add(CMD_READ_GATE_CONFIG, new PktHandler(Internal_ReadGateConfigReply));
            _htPacketHandlers.Add(CMD_WRITE_GATE_CONFIG, new PktHandler(Internal_WriteGateConfigReply));
            _htPacketHandlers.Add(CMD_READ_AUTH_CONFIG, new PktHandler(Internal_ReadAuthConfigReply));
            _htPacketHandlers.Add(CMD_WRITE_AUTH_CONFIG, new PktHandler(Internal_WriteAuthConfigReply));
            _htPacketHandlers.Add(CMD_READ_DLS_CONFIG, new PktHandler(Internal_ReadDLSConfigReply));
            _htPacketHandlers.Add(CMD_WRITE_DLS_CONFIG, new PktHandler(Internal_WriteDLSConfigReply));
            _htPacketHandlers.Add(CMD_READ_IPB_CONFIG, new PktHandler(Internal_ReadIPBConfigReply));
            _htPacketHandlers.Add(CMD_WRITE_IPB_CONFIG, new PktHandler(Internal_WriteIPBConfigReply));
        }

        /// <summary>
        /// Lets the base do its timeout handling before subscribers hear of the failure.
        /// </summary>
        protected override void PacketTimeout()
        {
            base.PacketTimeout();
            // We are just going to call the delegate to fail for now
            RaiseEvent(this.PacketReplyFailure, "Packet Timeout");
        }
        #endregion

        #region Enums
        /// <summary>
        /// Written to and read from the packet as one byte; the Description attributes give display
        /// text.
        /// </summary>
        public enum eAuthMode
        {
            [System.ComponentModel.Description("Card Only")]
            CardOnly = 0x01,
            [System.ComponentModel.Description("Card and PIN")]
            CardandPin = 0x02,
        }

        /// <summary>
        /// Members equal the actual bit rate, so the cast to uint in the RS232/RS485 writes sends
        /// the rate itself.
        /// </summary>
        public enum eBaudRates
        { 
            [System.ComponentModel.Description("9,600 Baud")]
            Baud9600 = 9600,
            [System.ComponentModel.Description("19,200 Baud")]
            Baud19200 = 19200,
            [System.ComponentModel.Description("38,400 Baud")]
            Baud38400 = 38400,
            [System.ComponentModel.Description("57,600 Baud")]
            Baud57600 = 57600,
            [System.ComponentModel.Description("115,200 Baud")]
            Baud115200 = 115200,
        };

        /// <summary>
        /// Sent as the first payload byte of the comms option write.
        /// </summary>
        public enum eCommsOption
        {
            [System.ComponentModel.Description("TCP/IP")]
            TCP       = 0x00,
            [System.ComponentModel.Description("RS232")]
            RS232     = 0x01,
        }

        /// <summary>
        /// Values equal the bit count and are sent as one byte.
        /// </summary>
        public enum eDataBits
        {
            [System.ComponentModel.Description("5")]
            Data5 = 5,
            [System.ComponentModel.Description("6")]
            Data6 = 6,
            [System.ComponentModel.Description("7")]
            Data7 = 7,
            [System.ComponentModel.Description("8")]
            Data8 = 8,
        }

        /// <summary>
        /// Values are the character codes of 'A' to 'C', and gateA and gateC bound the letter read
        /// in Internal_ReadGateConfigReply.
        /// </summary>
        public enum eGateLetter
        {
            [System.ComponentModel.Description("A")]
            gateA   = 0x41,
            [System.ComponentModel.Description("B")]
            gateB   = 0x42,
            [System.ComponentModel.Description("C")]
            gateC   = 0x43,
        }

        /// <summary>
        /// Sent as the first payload byte of the gate configuration write.
        /// </summary>
        public enum eGateType
        {
            [System.ComponentModel.Description("Pulse Type")]
            Pulse = 0x00,
            [System.ComponentModel.Description("Pulse Confirm Type")]
            PulseConfirm = 0x01,
            [System.ComponentModel.Description("Lock Type")]
            Lock = 0x02,
        }

        /// <summary>
        /// Sent as one byte after data and stop bits.
        /// </summary>
        public enum eParity
        {
            [System.ComponentModel.Description("None")]
            ParityNone = 0,
            [System.ComponentModel.Description("Odd")]
            ParityOdd = 1,
            [System.ComponentModel.Description("Even")]
            ParityEven = 2,
        }

        /// <summary>
        /// Values equal the number of stop bits and are sent as one byte.
        /// </summary>
        public enum eStopBits
        {
            [System.ComponentModel.Description("1")]
            Stop1 = 1,
            [System.ComponentModel.Description("2")]
            Stop2 = 2,
        }
        #endregion
    }
}
