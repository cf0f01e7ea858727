/*
 * Frames configuration and monitoring commands for a field device into packets and turns the
 * replies back into typed events. A packet is the sync byte 0xA5, a two-byte length, a command
 * code, the payload and a checksum. Each Send method fills the shared _packetBuffer in order:
 * BuildPacketStart first, then field writers, then BuildPacketSend, which sets the length, appends
 * the checksum and queues a copy with a reply timeout. ProcessIncomingData cuts incoming bytes in
 * _rcvBuffer into packets, checks them, and dispatches each by command code through the
 * _htPacketHandlers table built in the constructor to an Internal_ method. Most of those methods
 * decode the payload at fixed offsets from POS_PAYLOAD and raise the matching public event, and
 * any handled reply clears _timeout so the next queued packet can go out. Mapping helpers at the
 * end translate the port device type enumeration to the separate codes used by the Ethernet and
 * second serial port settings.
 */
using Comms.Base;

namespace Comms.XL4
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Collections;
    using Comms.Helper;
    using Workbench.XL4;
    using Workbench.XL4.SDI12;

    /// <summary>
    /// Queueing, port state, the receive buffer and the BuildPacketAdd… and PacketExtract… field
    /// helpers are inherited from PacketHandlerBase. That includes the _packetBuffer, _pktPos,
    /// _rcvBuffer and _timeout fields used throughout and not declared here.
    /// </summary>
    public class XL4PacketHandler : PacketHandlerBase
    {
        /// <summary>
        /// ProcessIncomingData drops leading bytes until the first one equals this value, so it is
        /// the point at which the reader regains framing after stray bytes.
        /// </summary>
        private const int PACKET_SYNC = 0xA5;       //Normal packets transmitted asynchronously
        /// <summary>
        /// It is also used as PACKET_MIN_SIZE - 2, which is offset 2 (the low length byte), in the
        /// port B settings reply.
        /// </summary>
        private const int PACKET_MIN_SIZE = 4;          //4 bytes - 2 length, 1 cmd, 1 checksum
        private const int POS_SYNC = 0;             
        private const int POS_LEN_HI = 1;
        private const int POS_LEN_LO = 2;
        private const int POS_CMD = 3;
        /// <summary>
        /// The length field counts payload bytes plus the trailing checksum, so a packet's total
        /// size is POS_PAYLOAD plus the length value. Example: a ping has no payload, so its length
        /// is 1 and the packet is five bytes in all.
        /// </summary>
        private const int POS_PAYLOAD = 4;

        #region Protocol Constants
        /// <summary>
        /// Replies are dispatched by the same codes as the requests they answer: the constructor
        /// keys its handler table by these values. In most pairs, the TX name is used by a
        /// Send…Read method and the RX name by a Send…Write method.
        /// </summary>
        private const int CFG_RX_PRTST = 0x60;     //TX/RX - Hardware Production Test command
        private const int CFG_TX_PRTST = 0x61;     //TX/RX - Hardware Production Test result
        private const int CFG_OK_CHK = 0x00;        //TX - Ping
        private const int CFG_TX_REV = 0x01;        //TX - Firmware revision request
        private const int CFG_TX_RTC = 0x02;        //TX - RTC Time request
        private const int CFG_RX_RTC = 0x03;        //RX - write RTC
        private const int CFG_TX_STAT = 0x04;       //TX - Status request
        private const int CFG_RX_SERNO = 0x05;      //RX - Write option code
        private const int CFG_TX_CODE = 0x06;       //TX - Firmware code request
        private const int CFG_TX_RCAL = 0x08; 	    //TX - RTC Calibration request
        private const int CFG_CLR_RST = 0x10;		//TX - Clears Reset Counters
        private const int CFG_ERASE = 0x12;         //TX - Set defaults
        private const int CFG_SET_DLP = 0x13;
        private const int CFG_RX_DLP = 0x15;
        private const int CFG_TX_DLPSTATS = 0x17;
        private const int CFG_TX_EMASK = 0x18;      //TX - LED Enable mask request
        private const int CFG_RX_EMASK = 0x19;      //RX - LED Enable mask set
        private const int CFG_232MON_OFF = 0x1A;    //TX - Disable monitoring (varyer)
        private const int CFG_IPBMON_OFF = 0x1B;    //TX - Disable monitoring (varyer)
        private const int CFG_RS232_MON = 0x1C;     //TX - Enable monitoring (varyer)
        private const int CFG_TX_IDTA = 0x22;	//TX - IPB modules request
        private const int CFG_RX_IDTA = 0x23;	//RX - IPB modules set
        private const int CFG_COM_MON = 0x24;   //TX - Enable port B monitoring (varyer)
        private const int CFG_IPB_MON = 0x25;	//TX - Enable RS485 monitoring (varyer)
        private const int CFG_COMMON_OFF = 0x26;//TX - Disable monitoring (varyer)
        private const int CFG_TX_CAL = 0x27;	//TX - Set transmitter level
        private const int CFG_TX_COSMSK = 0x28;	//TX - COS Mask request
        private const int CFG_RX_COSMSK = 0x29;	//RX - COS Mask Set
        private const int CFG_TX_MODINIT = 0x2A;
        private const int CFG_RX_MODINIT = 0x2B;
        private const int CFG_TX_RS232DATA = 0x2E;
        private const int CFG_RX_RS232DATA = 0x2F;
        private const int CFG_RD_ADC = 0x32;
        private const int CFG_TX_RDI = 0x40;	//TX - Local DI points request
        private const int CFG_TX_TDI = 0x41;	//TX - Telemetered DI points request
        private const int CFG_TX_NDI = 0x42;	//TX - IPB DI points request
        private const int CFG_TX_RDO = 0x44;	//TX - Local DO points request
        private const int CFG_TX_TDO = 0x45;	//TX - Telemetered DO points request
        private const int CFG_TX_NDO = 0x46;	//TX - IPB DO points request
        private const int CFG_RX_TDO = 0x48;	//TX - Telemetered DO points write
        private const int CFG_RX_NDO = 0x49;	//TX - IPB DO points write
        private const int CFG_TX_RAI = 0x50;	//TX - Local AI points request
        private const int CFG_TX_TAI = 0x51;	//TX - Telemetered AI points request
        private const int CFG_TX_NAI = 0x52;	//TX - IPB AI points request
        private const int CFG_TX_RAO = 0x54;	//TX - Local AO points request
        private const int CFG_TX_TAO = 0x55;	//TX - Telemetered AO points request
        private const int CFG_TX_NAO = 0x56;	//TX - IPB AO points request
        private const int CFG_RX_TAO = 0x58;	//TX - Telemetered AO points write
        private const int CFG_RX_NAO = 0x59;	//TX - IPB AO points write
        private const int CFG_TX_DNPDB = 0x5C;	//TX - DNP3 deadbands request
        private const int CFG_RX_DNPDB = 0x5D;	//RX - DNP3 deadbands set
        private const int CFG_RX_TCP_SETTINGS = 0x62;   //RX - write TCP
        private const int CFG_TX_TCP_SETTINGS = 0x63;   //TX - read TCP
        private const int CFG_RX_RUNTIME = 0x64;    //RX - write runtime
        private const int CFG_TX_RUNTIME = 0x65;    //TX - read runtime
        private const int CFG_RST_TEMPS = 0x66;
        private const int CFG_RX_BATTALMS = 0x68;   //RX - battery config
        private const int CFG_TX_BATTALMS = 0x69;   //TX - battery config
        private const int CFG_RX_ANLCONFIG = 0x6A;   //RX - write analog hardware config
        private const int CFG_TX_ANLCONFIG = 0x6B;   //TX - read analog hardware config
        private const int CFG_RX_ANLCAL = 0x6C; //RX - Analog calibration
        private const int CFG_TX_ANLCAL = 0x6D; //TX - Analog calibration
        private const int CFG_RX_RS232BDATA = 0x6E;   //RX - Write Serial B Settings
        private const int CFG_TX_RS232BDATA = 0x6F;   //TX - Read Serial B Settings
        private const int CFG_RX_PKTCFG = 0x70;  //RX - Write ATMC Packet side
        private const int CFG_TX_PKTCFG = 0x71;  //TX - Read ATMC Packet side
        private const int CFG_RX_RADIOCFG = 0x72;   //RX - Write ATMC Radio side
        private const int CFG_TX_RADIOCFG = 0x73;   //TX - Read ATMC Radio side
        private const int CFG_TX_PLCDATA = 0x90;
        private const int CFG_RX_PLCDATA = 0x91;
        private const int CFG_RX_DNP3 = 0x9E;
        private const int CFG_TX_DNP3 = 0x9F;
        private const int CFG_RX_GPRS = 0xA2;       //RX - write GPRS data
        private const int CFG_TX_GPRS = 0xA3;       //TX - read GPRS data
        private const int CFG_VF_GPRS = 0xA4;       //TX - verify GPRS communications
        private const int CFG_RX_SLAVE = 0xA7; //RX - write radio config
        private const int CFG_TX_SLAVE = 0xA8; //TX - read radio config
        private const int CFG_CLR_DLPSTATS = 0xAB;
        private const int CFG_RX_MODBUSSLAVELOOP = 0xAE;
        private const int CFG_TX_MODBUSSLAVELOOP = 0xAF;
        private const int CFG_RX_MODBUSPROTOCOL = 0xB0;
        private const int CFG_TX_MODBUSPROTOCOL = 0xB1;
        private const int CFG_RX_SDI12CONFIG = 0xB2;
        private const int CFG_TX_SDI12CONFIG = 0xB3;
        private const int CFG_RX_SDI12MEASUREMENT = 0xB4;
        private const int CFG_TX_SDI12MEASUREMENT = 0xB5;
        private const int CFG_RX_Q04_ADDR = 0xC4;   //RX - write Q04 address
        private const int CFG_TX_Q04_ADDR = 0xC5;   //TX - read Q04 address
        private const int CFG_RX_DL_RECORD_REQ = 0xE5;
        private const int CFG_TX_DL_RECORD_LIST = 0xE6;
        private const int CFG_RX_DL_RECORD_ACK = 0xE7;
        /// <summary>
        /// Besides tagging unsolicited monitoring packets, its value 0xFF is written as filler for
        /// empty IPB module slots. It is also the marker at which the IPB module reader stops
        /// counting.
        /// </summary>
        private const int CFG_TX_PKT_DATA = 0xFF;   //TX - Monitoring packets
        #endregion

        #region Facts
        /// <summary>
        /// Sizes of the point tables in the digital and analog read replies: 32 one-byte digital
        /// entries and 128 two-byte analog entries per reply.
        /// </summary>
        public const int MAX_DIG_IN = 32;
        public const int MAX_DIG_OUT = 32;
        public const int MAX_ANL_IN = 128;
        public const int MAX_ANL_OUT = 128;
        #endregion

        #region Enumerations
        /// <summary>
        /// Values are the codes sent in the baud byte of both serial port write packets, and the
        /// read replies cast them back unchanged. The numbers must therefore match the device, not
        /// the declaration order. A code read back that is not listed becomes an unnamed enum value
        /// rather than an error.
        /// </summary>
        public enum RS232BaudRates
        {
            [Description("115,200 Baud")]
            Baud115200 = 0x00,

            [Description("57,600 Baud")]
            Baud57600 = 0x01,

            [Description("14,400 Baud")]
            Baud14400 = 0x03,

            [Description("300 Baud")]
            Baud300 = 0x0F,

            [Description("600 Baud")]
            Baud600 = 0x0E,

            [Description("1,200 Baud")]
            Baud1200 = 0x0D,

            [Description("2,400 Baud")]
            Baud2400 = 0x0C,

            [Description("4,800 Baud")]
            Baud4800 = 0x0B,

            [Description("9,600 Baud")]
            Baud9600 = 0x0A,

            [Description("19,200 Baud")]
            Baud19200 = 0x09,

            [Description("38,400 Baud")]
            Baud38400 = 0x08
        }

        /// <summary>
        /// Codes from 0x30 upward. Within this set a larger code means a faster rate, e.g. 0x33 is
        /// 9,600 and 0x34 is 19,200.
        /// </summary>
        public enum RS485BaudRates
        {
            [Description("1,200 Baud")]
            Baud1200 = 0x30,

            [Description("2,400 Baud")]
            Baud2400 = 0x31,

            [Description("4,800 Baud")]
            Baud4800 = 0x32,

            [Description("9,600 Baud")]
            Baud9600 = 0x33,

            [Description("19,200 Baud")]
            Baud19200 = 0x34,

            [Description("38,400 Baud")]
            Baud38400 = 0x35,

            [Description("57,600 Baud")]
            Baud57600 = 0x36,

            [Description("115,200 Baud")]
            Baud115200 = 0x37,

            [Description("230,400 Baud")]
            Baud230400 = 0x38,
        }

        /// <summary>
        /// Values equal the number of stop bits and are written as that byte. The readers treat a
        /// byte of 2 as two stop bits and any other byte as one.
        /// </summary>
        public enum RS232StopBits
        {
            [Description("1 stop bit")]
            StopBits1 = 1,

            [Description("2 stop bits")]
            StopBits2 = 2,
        }

        /// <summary>
        /// Written as a plain byte cast and cast straight back from the read replies.
        /// </summary>
        public enum RS232Parity
        {
            [Description("None")]
            ParityNone = 0,

            [Description("Odd")]
            ParityOdd = 1,

            [Description("Even")]
            ParityEven = 2,
        }

        /// <summary>
        /// Never sent as such: the write methods fold it into the RTS delay byte (0xFF for none,
        /// 0xFE for RTS/CTS, 0 to 250 for a fixed delay). The readers turn that byte back into this
        /// value.
        /// </summary>
        public enum RS232FlowControl
        {
            [Description("Not Used")]
            FlowNone = 0,

            [Description("RTS/CTS")]
            FlowRTSCTS = 1,

            [Description("Fixed RTS Delay")]
            FlowRTSDelay = 2
        }

        /// <summary>
        /// Ranges 0 to 3 fit the two low bits of each analog configuration byte. The reader keeps
        /// only those bits (mask 0x03), so RangeOffline can never come back from a read.
        /// </summary>
        public enum AnalogRange
        {
            [Description("0-5V")]
            Range0to5V = 0,

            [Description("0-10V")]
            Range0to10V = 1,

            [Description("0-20mA")]
            Range0to20mA = 2,

            [Description("4-20mA")]
            Range4to20mA = 3,

            /// <summary>
            /// No range read from the unit yet; never sent.
            /// </summary>
            [Description("Offline")]
            RangeOffline = 0xFF
        }

        /// <summary>
        /// Values are the device codes for serial port A and are written there as a byte. Ethernet
        /// and port B use their own codes, produced by the mapping helpers at the end of the class.
        /// RADIO_CONFIG and PACKET_CONFIG, at 500 and 501, do not fit in a byte and appear in
        /// neither mapping table, so those helpers return their default codes for them.
        /// </summary>
        public enum PortDeviceType
        {
            NOTCNFG = 0,
            PLCMOD = 1,
            MODEM = 2,
            RADIO_RS232A = 3,   //deprecated
            LCD = 4,            //deprecated
            BASECOMS = 5,
            MTPC = 6,
            MOXA = 7,
            MODBUS = 8,
            DNP3 = 9,
            EMII_800 = 10,      //deprecated
            EM770W = 11,        //deprecated (old value)
            SLAVERADIO = 12,
            DNP3_MOXA = 13,
            MODBUS_SLAVELOOP = 14,
            Q71_RADIO = 15,
            TAIT_FFSK_DATA = 16,
            FLEETLINK = 17,
            LINE = 18,
            RADIO_FSK = 19,
            VELLAZA_TELIT = 20,   //deprecated (old value)
            SDI12 = 21,

            RADIO_CONFIG = 500,
            PACKET_CONFIG = 501
        }

        /// <summary>
        /// Sent as the first byte of the modem write packet and cast back from the first byte of
        /// the modem read reply.
        /// </summary>
        public enum ModemType
        {

            [Description("Generic Hayes with Caller ID")]
            GenericCID = 0,

            [Description("Wavecom GSM Modem")]
            Wavecom = 1,

            [Description("Generic Hayes")]
            GenericNoCID = 2,

            [Description("iport CDMA Modem")]
            iPort = 3,

            [Description("Maxon EM770W Modem")]
            Maxon = 4,

            [Description("Communicate GSM Modem")]
            CommunicateGSM = 5,

            [Description("NXT CDMA Modem")]
            NXTModemCDMA = 6,

            [Description("Active 5350 Modem")]
            Active5350 = 7
        }

        /// <summary>
        /// IPB module addresses that a data device takes in the module table.
        /// </summary>
        public static class XL4JalvevikDataDeviceType
        {
            public const byte MODBUS_SLAVE_SETUP = 242;
        }

        /// <summary>
        /// The implicit values (RTU 0, TCP 1, ASCII 2) are the bytes written to and read from the
        /// device, so reordering the members changes the protocol the unit is set to.
        /// </summary>
        public enum ModbusProtocol
        {
            RTU,
            TCP,
            ASCII
        }

        /// <summary>
        /// Values are seconds and go out as a two-byte field in the Modbus master and slave radio
        /// packets. The largest, 43200 (12 hours), still fits in 16 bits. A value read back that is
        /// not listed becomes an unnamed enum value.
        /// </summary>
        public enum PollingPeriods
        {
            [Description("5 Seconds")]
            sec5 = 5,

            [Description("10 Seconds")]
            sec10 = 10,

            [Description("15 Seconds")]
            sec15 = 15,

            [Description("20 Seconds")]
            sec20 = 20,

            [Description("30 Seconds")]
            sec30 = 30,

            [Description("1 Minute")]
            sec60 = 60,

            [Description("2 Minutes")]
            sec120 = 120,

            [Description("5 Minutes")]
            sec300 = 300,

            [Description("10 Minutes")]
            sec600 = 600,

            [Description("15 Minutes")]
            sec900 = 900,

            [Description("30 Minutes")]
            sec1800 = 1800,

            [Description("1 Hour")]
            sec3600 = 3600,

            [Description("2 Hours")]
            sec7200 = 7200,

            [Description("3 Hours")]
            sec10800 = 10800,

            [Description("6 Hours")]
            sec21600 = 21600,

            [Description("12 Hours")]
            sec43200 = 43200
        }

        /// <summary>
        /// Test numbers carried in the first payload byte of a production test result. The result
        /// parser uses this value to decide how many bytes follow.
        /// </summary>
        public enum SelfTestIds
        {
            SDRAM_TEST = 0x01,
            NORFLASH_TEST = 0x02,
            NVRAM_TEST = 0x03,
            DIGITAL_IO_TEST = 0x04,
            ANALOGUE_TEST = 0x05,
            ETHERNET_SU_TEST = 0x06,
            ETHERNET_OP_TEST = 0x07,
            ETHERNET_OP_TEST_STOP = 0x08,
            RS485_OC_TEST = 0x09,
            UPPER_RS232_OC_TEST = 0x0A,
            LOWER_RS232_OC_TEST = 0x0B,
            UPPER_RS232_SC_TEST = 0x0C,
            LOWER_RS232_SC_TEST = 0x0D,
            MAC_ADDR_TEST = 0x0E,
            RTC_TEST = 0x0F,
            TEMP_SENSOR_TEST = 0x10
        }

        /// <summary>
        /// Outcome codes in the second payload byte of a production test result, cast without any
        /// range check.
        /// </summary>
        public enum SelfTestResultIds
        {
            TEST_OK = 0x01,
            INVALID_TEST_CMD = 0x02,
            NOR_FLASH_ID = 0x03,
            NOR_FLASH_ERASE = 0x04,
            NOR_FLASH_DATA_BUS = 0x05,
            NOR_FLASH_ADDRESS_BUS = 0x06,
            NOR_FLASH_VERIFY = 0x07,
            SDRAM_DATA_BUS = 0x08,
            SDRAM_ADDRESS_BUS = 0x09,
            SDRAM_VERIFY = 0x0A,
            NVRAM_I2C = 0x0B,
            NVRAM_VERIFY = 0x0C,
            MAC_ADDRESS = 0x0D,
            ETHERNET_SETUP = 0x0E,
            DIGITAL_IO = 0x0F,
            ANALOGUE_INPUTS = 0x10,
            SUPPLY_VOLTS_TO_RAI_SHORT = 0x11,
            TEMP_SENSOR_TO_RAI_SHORT = 0x12,
            RTC_RD_WR = 0x13,
            LOWER_RS232_TX_OR_RX_OC = 0x14,
            LOWER_RS232_RTS_OR_CTS_OC = 0x15,
            LOWER_RS232_DTR_OR_DCD_OC = 0x16,
            LOWER_RS232_TX_SHORT = 0x17,
            LOWER_RS232_RTS_SHORT = 0x18,
            LOWER_RS232_DTR_SHORT = 0x19,
            UPPER_RS232_TX_OR_RX_OC = 0x1A,
            UPPER_RS232_RTS_OR_CTS_OC = 0x1B,
            UPPER_RS232_DTR_OR_DCD_OC = 0x1C,
            UPPER_RS232_TX_SHORT = 0x1D,
            UPPER_RS232_RTS_SHORT = 0x1E,
            UPPER_RS232_DTR_SHORT = 0x1F,
            RS485_FAULT = 0x20,
            ETHERNET_OPERATION_FAULT = 0x21,
            RTC_TIME_FAULT = 0x22,
            SDRAM_TEST_TIMED_OUT = 0x23
        }

        /// <summary>
        /// First payload byte of a data logging request: 1 asks by record index, 2 by start and
        /// stop time.
        /// </summary>
        public enum DATALOGGING_REQUESTTYPE
        {
            INDEX = 1,
            TIMESTAMP = 2
        }

        /// <summary>
        /// Second payload byte of a data logging request. RAW switches the request to index mode;
        /// the other formats use time bounds.
        /// </summary>
        public enum DATALOGGNIG_RECORDFORMAT
        {
            HDI = 0,
            RAW = 1,
            STRING = 2
        }


        #endregion

        #region BuildPacket Method Calls
        /// <summary>
        /// Resets the shared buffer for a new packet. It writes the sync byte, zeroes the length
        /// until BuildPacketSend knows it, stores the command code (truncated to a byte) and points
        /// _pktPos at the first payload byte. Every Send method calls it before writing any field,
        /// because it is what rewinds _pktPos; a packet must be finished before the next one is
        /// started.
        /// </summary>
        private void BuildPacketStart(int packetName)
        {
            _packetBuffer[POS_SYNC] = PACKET_SYNC;
            _packetBuffer[POS_LEN_HI] = 0x00;
            _packetBuffer[POS_LEN_LO] = 0x00;
            _packetBuffer[POS_CMD] = (byte)packetName;
            _pktPos = POS_PAYLOAD;
        }

        /// <summary>
        /// Default reply timeout of 10. The trailing comment and SendVerifyGPRS's 600 = 60 seconds
        /// both read this as units of 100 ms.
        /// </summary>
        private void BuildPacketSend()
        {
            BuildPacketSend(10);
        }	// 1 second

        /// <summary>
        /// The length is the payload byte count plus one for the checksum. With two payload bytes
        /// _pktPos is 6, so the length is 3, written high byte then low byte.
        /// </summary>
        private void BuildPacketSend(int timeout)
        {
            int length = (_pktPos - 4) + 1;
            _packetBuffer[POS_LEN_HI] = (byte)(length >> 8);
            _packetBuffer[POS_LEN_LO] = (byte)length;
            // The checksum covers length+2 bytes starting at offset 1: both length bytes, the
            // command and the payload, but not the sync byte. With length 3 that is bytes 1 to 5,
            // and the checksum lands at offset 6. The receiver runs the same routine over those
            // bytes plus the checksum and requires a result of zero.
            _packetBuffer[_pktPos++] = Comms.Helper.Checksum.CalcChecksum(ref _packetBuffer, length + 2, 1);

            // A copy of exactly the packet's size is queued because _packetBuffer is reused and
            // overwritten by the next Send call.
            byte[] _pktBuff = new byte[_pktPos];
            for (int i = 0; i < _pktPos; i++)
            {
                _pktBuff[i] = _packetBuffer[i];
            }

            // The queue receives the command byte along with the packet and its timeout.
            AddToPacketQueue(_pktBuff[POS_CMD], _pktBuff, timeout);
        }
        #endregion

        #region TX packets...

        /// <summary>
        /// Sends an empty packet with the short timeout of 3 (300 ms at the 100 ms unit). The same
        /// packet serves as the identity probe in SendIdentityPacket. Its reply raises
        /// PacketPingReply, or reports a found device during a device search.
        /// </summary>
        public void SendXL4PingPacket()
        {
            BuildPacketStart(CFG_OK_CHK);
            BuildPacketSend(3);
        }

        /// <summary>
        /// Only the low byte of addr is sent, so 300 would go out as 44.
        /// </summary>
        public void SendWriteBaseCommsAddress(int addr)
        {
            BuildPacketStart(CFG_RX_Q04_ADDR);
            _packetBuffer[_pktPos++] = (byte)addr;
            BuildPacketSend();
        }

        public void SendReadBaseCommsAddress()
        {
            BuildPacketStart(CFG_TX_Q04_ADDR);
            BuildPacketSend();
        }

        public void SendReadFirmwareRevision()
        {
            BuildPacketStart(CFG_TX_REV);
            BuildPacketSend();
        }

        /// <summary>
        /// The payload is the option code, handed to BuildPacketAddString with a field width of 8.
        /// </summary>
        public void SendWriteOptionCode(string optionCode)
        {
            BuildPacketStart(CFG_RX_SERNO);

            BuildPacketAddString(optionCode, 8);
            BuildPacketSend();
        }

        public void SendReadRtuTime()
        {
            BuildPacketStart(CFG_TX_RTC);
            BuildPacketSend();
        }

        /// <summary>
        /// Packs the given time using the host's current time zone, in this order: hour, minute,
        /// second, day of week, day, month, a two-byte year, the UTC offset as minutes then hours
        /// plus a sign flag, a short zone name of width 4, and a trailing zero byte. Day of week is
        /// DateTime.DayOfWeek, Sunday 0 to Saturday 6; the read reply skips that byte.
        /// </summary>
        public void SendWriteRtuTime(DateTime rtuTime)
        {
            BuildPacketStart(CFG_RX_RTC);

            _packetBuffer[_pktPos++] = (byte)rtuTime.Hour;
            _packetBuffer[_pktPos++] = (byte)rtuTime.Minute;
            _packetBuffer[_pktPos++] = (byte)rtuTime.Second;
            _packetBuffer[_pktPos++] = (byte)rtuTime.DayOfWeek;
            _packetBuffer[_pktPos++] = (byte)rtuTime.Day;
            _packetBuffer[_pktPos++] = (byte)rtuTime.Month;

            // The year needs two bytes. The RTC reader rebuilds it as first byte × 256 + second
            // byte, so this helper and that formula must agree.
            BuildPacketAddUInt16((ushort)rtuTime.Year);

            // The offset and daylight saving state are taken for rtuTime itself, not for the
            // current moment. A time written in another season therefore carries that season's
            // offset and zone name.
            System.TimeZone tz = System.TimeZone.CurrentTimeZone;
            System.TimeSpan ts = tz.GetUtcOffset(rtuTime);

            _packetBuffer[_pktPos++] = (byte)ts.Minutes;
            _packetBuffer[_pktPos++] = (byte)ts.Hours;
            // The flag is 0 when the hour part of the offset is above zero and 1 otherwise. For an
            // offset of +10:00 the three bytes are 0, 10, 0.
            _packetBuffer[_pktPos++] = (ts.Hours > 0) ? (byte)0x00 : (byte)0x01;		// Time +ve or -ve difference

            // The daylight or standard zone name is cut down to its capital letters by
            // TZNameToShortName, so "Eastern Standard Time" becomes "EST".
            if (tz.IsDaylightSavingTime(rtuTime))
            {
                BuildPacketAddString(TZNameToShortName(tz.DaylightName), 4);
            }
            else
            {
                BuildPacketAddString(TZNameToShortName(tz.StandardName), 4);
            }
            _packetBuffer[_pktPos++] = 0; //empty save local

            BuildPacketSend();
        }

        public void SendReadRtuStatus()
        {
            BuildPacketStart(CFG_TX_STAT);
            BuildPacketSend();
        }

        public void SendReadFirmwareCodeFeatures()
        {
            BuildPacketStart(CFG_TX_CODE);
            BuildPacketSend();
        }

        public void SendReadBatteryConfig()
        {
            BuildPacketStart(CFG_TX_BATTALMS);
            BuildPacketSend();
        }

        public void SendFactoryDefaults()
        {
            BuildPacketStart(CFG_ERASE);
            BuildPacketSend();
        }

        /// <summary>
        /// Four 16-bit values in the _LE form, in the order low level, high level, on delay, off
        /// delay. Internal_CFG_TX_BATTALMS reads them back with the same form.
        /// </summary>
        public void SendWriteBatteryConfig(
                ushort lowLevel,
                ushort highLevel,
                ushort delayOn,
                ushort delayOff)
        {
            BuildPacketStart(CFG_RX_BATTALMS);
            BuildPacketAddUInt16_LE(lowLevel);
            BuildPacketAddUInt16_LE(highLevel);
            BuildPacketAddUInt16_LE(delayOn);
            BuildPacketAddUInt16_LE(delayOff);

            BuildPacketSend();
        }

        public void SendReadRTCCalibration()
        {
            BuildPacketStart(CFG_TX_RCAL);
            BuildPacketSend();
        }

        public void SendClearResetCounters()
        {
            BuildPacketStart(CFG_CLR_RST);
            BuildPacketSend();
        }

        public void SendClearTemperatureStats()
        {
            BuildPacketStart(CFG_RST_TEMPS);
            BuildPacketSend();
        }

        public void SendReadRuntimeHours()
        {
            BuildPacketStart(CFG_TX_RUNTIME);
            BuildPacketSend();
        }

        /// <summary>
        /// Converts the span into tenths of an hour: 6 minutes is one tenth, an hour is ten and a
        /// day is 240. For 1 day, 2 hours and 30 minutes this gives 5 + 20 + 240 = 265. Seconds,
        /// and minutes short of a full 6, are dropped; the total goes out as a 32-bit field.
        /// </summary>
        public void SendWriteRuntimeHours(TimeSpan rtHours)
        {
            long rtMinutes = (long)((rtHours.Minutes / 6));		//6 mins per 0.1 hr
            rtMinutes += (rtHours.Hours * 10);			//10 0.1hr per hour
            rtMinutes += (rtHours.Days * 240);			//24 hrs per day. 10 0.1hr per hour => 240 0.1hr per day

            BuildPacketStart(CFG_RX_RUNTIME);
            BuildPacketAddUInt32((uint)rtMinutes);
            BuildPacketSend();
        }

        /// <summary>
        /// The payload byte is 1 to key on and 2 to key off. The reply's handler does nothing, so
        /// the reply only completes the request.
        /// </summary>
        public void SendSetTxLevel(bool keyOn)
        {
            BuildPacketStart(CFG_TX_CAL);
            _packetBuffer[_pktPos++] = keyOn ? (byte)1 : (byte)2;
            BuildPacketSend();
        }

        public void SendReadLEDEnableMask()
        {
            BuildPacketStart(CFG_TX_EMASK);
            BuildPacketSend();
        }

        /// <summary>
        /// The payload is the segment number followed by every byte of segData, so segData's size
        /// sets the packet's length field. A null segData throws before anything is queued.
        /// </summary>
        public void SendUploadDLPSegment(byte segNo, byte[] segData)
        {
            BuildPacketStart(CFG_RX_DLP);
            _packetBuffer[_pktPos++] = segNo;

            for (int i = 0; i < segData.GetLength(0); i++)
            {
                _packetBuffer[_pktPos++] = segData[i];
            }

            BuildPacketSend();
        }

        /// <summary>
        /// Two-byte payload: the control command, then the rate, both passed straight through.
        /// </summary>
        public void SendControlDLP(byte controlCmd, byte dlpRate)
        {
            BuildPacketStart(CFG_SET_DLP);
            _packetBuffer[_pktPos++] = controlCmd;
            _packetBuffer[_pktPos++] = dlpRate;
            BuildPacketSend();
        }

        public void SendReadDLPStatistics()
        {
            BuildPacketStart(CFG_TX_DLPSTATS);
            BuildPacketSend();
        }

        public void SendClearDLPStats()
        {
            BuildPacketStart(CFG_CLR_DLPSTATS);
            BuildPacketSend();
        }

        /// <summary>
        /// Each mask is cut to its low byte. The reader returns the same three bytes in the same
        /// order.
        /// </summary>
        public void SendWriteLEDEnableMask(int errLED, int errRDO, int errRAI)
        {
            BuildPacketStart(CFG_RX_EMASK);
            _packetBuffer[_pktPos++] = (byte)(errLED);
            _packetBuffer[_pktPos++] = (byte)(errRDO);
            _packetBuffer[_pktPos++] = (byte)(errRAI);
            BuildPacketSend();
        }

        public void SendReadTCPSettings()
        {
            BuildPacketStart(CFG_TX_TCP_SETTINGS);
            BuildPacketSend();
        }

        /// <summary>
        /// The device type is translated to the Ethernet device code before sending (e.g. DNP3
        /// becomes 0x03). Then come the local IP, netmask, gateway, local port, remote IP and
        /// remote port, the same order Internal_CFG_TX_TCP_SETTINGS reads.
        /// </summary>
        public void SendWriteTCPSettings(PortDeviceType deviceType, string ipAddr, string netMask, string gateway, ushort tcpPort, string remoteIP, ushort remoteTcpPort)
        {
            BuildPacketStart(CFG_RX_TCP_SETTINGS);
            _packetBuffer[_pktPos++] = RS232ATypeToEthernetType(deviceType);

            BuildPacketAddIPAddress(ipAddr);
            BuildPacketAddIPAddress(netMask);
            BuildPacketAddIPAddress(gateway);
            BuildPacketAddUInt16(tcpPort);

            BuildPacketAddIPAddress(remoteIP);
            BuildPacketAddUInt16(remoteTcpPort);

            BuildPacketSend();
        }

        public void SendReadPLCSettings()
        {
            BuildPacketStart(CFG_TX_PLCDATA);
            BuildPacketSend();
        }

        /// <summary>
        /// Eight single-byte fields, each int truncated to its low byte, in the order
        /// Internal_CFG_TX_PLCDATA reads them back.
        /// </summary>
        public void SendWritePLCSettings(int PLCAddress, int PLCPollRate, int PLCRetries, int RDIAddress, int RDOAddress, int RAIAddress, int RAOAddress, int AddrMode)
        {
            BuildPacketStart(CFG_RX_PLCDATA);
            _packetBuffer[_pktPos++] = (byte)PLCAddress;
            _packetBuffer[_pktPos++] = (byte)PLCPollRate;
            _packetBuffer[_pktPos++] = (byte)PLCRetries;

            _packetBuffer[_pktPos++] = (byte)RDIAddress;
            _packetBuffer[_pktPos++] = (byte)RDOAddress;

            _packetBuffer[_pktPos++] = (byte)RAIAddress;
            _packetBuffer[_pktPos++] = (byte)RAOAddress;
            _packetBuffer[_pktPos++] = (byte)AddrMode;

            BuildPacketSend();
        }

        public void SendReadSDI12Settings()
        {
            BuildPacketStart(CFG_TX_SDI12CONFIG);
            BuildPacketSend();
        }

        public void SendWriteSDI12Settings(int NumMeasurements)
        {
            BuildPacketStart(CFG_RX_SDI12CONFIG);
            _packetBuffer[_pktPos++] = (byte)NumMeasurements;
            BuildPacketSend();
        }

        /// <summary>
        /// The payload selects which measurement slot to read; the reply echoes the sensor and
        /// measurement numbers.
        /// </summary>
        public void SendReadSDI12Measurements(int MeasNum)
        {
            BuildPacketStart(CFG_TX_SDI12MEASUREMENT);
            _packetBuffer[_pktPos++] = (byte)MeasNum;
            BuildPacketSend();
        }

        /// <summary>
        /// The header is the sensor, the measurement, the sample interval in the _LE form, the CRC
        /// and mode flags as 1 or 0, and the value count. Exactly eight MeasuredValue entries
        /// follow, whatever NumValues says, matching the eight the reader deserialises. Values must
        /// therefore hold at least eight non-null elements, or the loop throws.
        /// </summary>
        public void SendWriteSDI12Measurement(int SensorNum, int MeasNum, int SampleInt, Boolean UseCRC, Boolean Mode, int NumValues, Workbench.XL4.SDI12.MeasuredValue[] Values)
        {
            BuildPacketStart(CFG_RX_SDI12MEASUREMENT);
            _packetBuffer[_pktPos++] = (byte)SensorNum;
            _packetBuffer[_pktPos++] = (byte)MeasNum;
            BuildPacketAddUInt16_LE((ushort)SampleInt);
            _packetBuffer[_pktPos++] = (UseCRC) ? (byte)0x01 : (byte)0x00;
            _packetBuffer[_pktPos++] = (Mode) ? (byte)0x01 : (byte)0x00;
            _packetBuffer[_pktPos++] = (byte)NumValues;
            for (int i = 0; i < 8; i++)
            {
                Values[i].Serialise(ref _packetBuffer, ref _pktPos);
            }
            BuildPacketSend();
        }

        public void SendReadModbusMasterSettings()
        {
            BuildPacketStart(CFG_TX_MODBUSSLAVELOOP);
            BuildPacketSend();
        }

        /// <summary>
        /// The poll rate goes out as its number of seconds in a two-byte field, followed by the
        /// protocol byte; sec300 sends 300.
        /// </summary>
        public void SendWriteModbusMasterSettings(PollingPeriods pollRate, ModbusProtocol protocol)
        {
            BuildPacketStart(CFG_RX_MODBUSSLAVELOOP);
            BuildPacketAddUInt16((ushort)pollRate);
            _packetBuffer[_pktPos++] = (byte)protocol;
            BuildPacketSend();
        }

        public void SendReadModbusSlaveSetting()
        {
            BuildPacketStart(CFG_TX_MODBUSPROTOCOL);
            BuildPacketSend();
        }

        /// <summary>
        /// One protocol byte; Internal_CFG_TX_MODBUSPROTOCOL reads the same byte back.
        /// </summary>
        public void SendWriteModbusSlaveSetting(ModbusProtocol protocol)
        {
            BuildPacketStart(CFG_RX_MODBUSPROTOCOL);
            _packetBuffer[_pktPos++] = (byte)protocol;
            BuildPacketSend();
        }

        public void SendReadSlaveRadioConfig()
        {
            BuildPacketStart(CFG_TX_SLAVE);
            BuildPacketSend();
        }

        /// <summary>
        /// Uses the same two-byte poll rate as the Modbus master packet, then four flag and mask
        /// bytes in the order the reader returns them.
        /// </summary>
        public void SendWriteSlaveRadioConfig(PollingPeriods pollRate, byte radioFlags, byte pollMask, byte forwardMask, byte radioComms)
        {
            BuildPacketStart(CFG_RX_SLAVE);
            BuildPacketAddUInt16((ushort)pollRate);
            _packetBuffer[_pktPos++] = radioFlags;
            _packetBuffer[_pktPos++] = pollMask;
            _packetBuffer[_pktPos++] = forwardMask;
            _packetBuffer[_pktPos++] = radioComms;
            BuildPacketSend();
        }

        public void SendReadModemSettings()
        {
            BuildPacketStart(CFG_TX_MODINIT);
            BuildPacketSend();
        }

        /// <summary>
        /// All fields are fixed width: type, flags, a 32-wide init string, a 16-wide phone number,
        /// and a 20-wide backup number that is always sent empty. Then come the retry count and a
        /// two-byte delay. The reader skips those 20 bytes by count, so the widths on both sides
        /// must stay in step.
        /// </summary>
        public void SendWriteModemSettings(
            ModemType modemType,
            byte modemFlags,
            string modemInit,
            string basePhoneNo,
            byte longRetry,
            ushort longDelay)
        {
            BuildPacketStart(CFG_RX_MODINIT);

            _packetBuffer[_pktPos++] = (byte)modemType;
            _packetBuffer[_pktPos++] = modemFlags;
            BuildPacketAddString(modemInit, 32);
            BuildPacketAddString(basePhoneNo, 16);
            BuildPacketAddString(String.Empty, 20);	// Backup phone number
            _packetBuffer[_pktPos++] = longRetry;
            BuildPacketAddUInt16(longDelay);

            BuildPacketSend();
        }

        /// <summary>
        /// After baud, timeout and retries, modules[0] supplies only its four point counts. Entries
        /// from index 1 on are serialised by ToBuffer. modules must hold at least one entry, or
        /// indexing modules[0] throws.
        /// </summary>
        public void SendWriteIPBModules(byte ipbBaud, byte ipbTimeout, byte ipbRetries, IPBModule[] modules)
        {
            BuildPacketStart(CFG_RX_IDTA);

            _packetBuffer[_pktPos++] = ipbBaud;
            _packetBuffer[_pktPos++] = ipbTimeout;
            _packetBuffer[_pktPos++] = ipbRetries;
            _packetBuffer[_pktPos++] = modules[0].NDI;
            _packetBuffer[_pktPos++] = modules[0].NDO;
            _packetBuffer[_pktPos++] = modules[0].NAI;
            _packetBuffer[_pktPos++] = modules[0].NAO;

            for (int m = 1; m < modules.GetLength(0); m++)
            {
                modules[m].ToBuffer(ref _packetBuffer, ref _pktPos);
            }

            // Every slot from modules.Length up to 20 is filled with eleven 0xFF bytes. With three
            // modules, slots 3 to 20 are padded: 18 × 11 = 198 bytes. An array longer than 20 adds
            // no padding. The reply reader counts modules until it meets a slot starting with
            // 0xFF.
            for (int i = modules.GetLength(0); i <= 20; i++)
            {
                for (int j = 0; j < 11; j++)
                {
                    _packetBuffer[_pktPos++] = CFG_TX_PKT_DATA;
                }
            }

            BuildPacketSend();
        }

        public void SendReadIPBModules()
        {
            BuildPacketStart(CFG_TX_IDTA);
            BuildPacketSend();
        }

        public void SendReadCOSMask()
        {
            BuildPacketStart(CFG_TX_COSMSK);
            BuildPacketSend();
        }

        /// <summary>
        /// Exactly 32 mask bytes are sent, so cosMask needs at least 32 entries. The enabled flag
        /// goes out as 1 or 0 and is read back as true for any non-zero byte.
        /// </summary>
        public void SendWriteCOSMask(byte[] cosMask, byte shortDelay, byte shortRetries, byte longDelay, bool cosEnabled)
        {
            BuildPacketStart(CFG_RX_COSMSK);

            for (int i = 0; i < 32; i++)
            {
                _packetBuffer[_pktPos++] = cosMask[i];
            }

            _packetBuffer[_pktPos++] = shortDelay;
            _packetBuffer[_pktPos++] = shortRetries;
            _packetBuffer[_pktPos++] = longDelay;
            _packetBuffer[_pktPos++] = cosEnabled ? (byte)1 : (byte)0;
            BuildPacketSend();
        }

        /// <summary>
        /// Server address and port, then the APN, user id and password, each in a 32-wide string
        /// field.
        /// </summary>
        public void SendWriteGPRS(
            string ipAddress,
            ushort tcpPort,
            string PDPAddress,
            string PDPUserId,
            string PDPPassword)
        {
            BuildPacketStart(CFG_RX_GPRS);
            BuildPacketAddIPAddress(ipAddress);
            BuildPacketAddUInt16(tcpPort);
            BuildPacketAddString(PDPAddress, 32);
            BuildPacketAddString(PDPUserId, 32);
            BuildPacketAddString(PDPPassword, 32);
            BuildPacketSend();
        }

        public void SendReadGPRS()
        {
            BuildPacketStart(CFG_TX_GPRS);
            BuildPacketSend();
        }

        /// <summary>
        /// The reply is one byte, which Internal_CFG_VF_GPRS turns into a bool: any non-zero value
        /// counts as connected.
        /// </summary>
        public void SendVerifyGPRS(string ipAddress, ushort tcpPort)
        {
            BuildPacketStart(CFG_VF_GPRS);
            BuildPacketAddIPAddress(ipAddress);
            BuildPacketAddUInt16(tcpPort);
            BuildPacketSend(600);	// 60 second timeout  (600 * 100ms)
        }

        public void SendReadRDIs()
        {
            BuildPacketStart(CFG_TX_RDI);
            BuildPacketSend();
        }

        public void SendReadTDIs()
        {
            BuildPacketStart(CFG_TX_TDI);
            BuildPacketSend();
        }

        public void SendReadNDIs()
        {
            BuildPacketStart(CFG_TX_NDI);
            BuildPacketSend();
        }

        public void SendReadRDOs()
        {
            BuildPacketStart(CFG_TX_RDO);
            BuildPacketSend();
        }

        public void SendReadTDOs()
        {
            BuildPacketStart(CFG_TX_TDO);
            BuildPacketSend();
        }

        public void SendReadNDOs()
        {
            BuildPacketStart(CFG_TX_NDO);
            BuildPacketSend();
        }

        /// <summary>
        /// Always sends 32 bytes. Shorter arrays are padded with zeros and entries past 32 are
        /// ignored, so a 20-byte array gives its 20 values and 12 zeros.
        /// </summary>
        public void SendWriteTDOs(byte[] doPoints)
        {
            BuildPacketStart(CFG_RX_TDO);

            for (int i = 0; i < 32; i++)
            {
                if (i < doPoints.GetLength(0))
                {
                    _packetBuffer[_pktPos++] = doPoints[i];
                }
                else
                { //pad out to 32 bytes
                    _packetBuffer[_pktPos++] = 0;
                }
            }

            BuildPacketSend();
        }

        /// <summary>
        /// Same 32-byte layout as SendWriteTDOs, under the IPB output command.
        /// </summary>
        public void SendWriteNDOs(byte[] doPoints)
        {
            BuildPacketStart(CFG_RX_NDO);

            for (int i = 0; i < 32; i++)
            {
                if (i < doPoints.GetLength(0))
                {
                    _packetBuffer[_pktPos++] = doPoints[i];
                }
                else
                { //pad out to 32 bytes
                    _packetBuffer[_pktPos++] = 0;
                }
            }

            BuildPacketSend();
        }

        public void SendReadAnalogCalibration()
        {
            BuildPacketStart(CFG_TX_ANLCAL);
            BuildPacketSend();
        }

        /// <summary>
        /// Writes the calibration block in a fixed order that the reader mirrors. For each of 7
        /// single-ended channels: 3 zero bytes, 3 offset bytes and 3 gains. Then offset and gain
        /// for 2 outputs, then the same three groups for 2 differential channels. The first array
        /// index is the channel and the second the range, so the arrays must be at least [7,3], [2]
        /// and [2,3]. The block totals 7 × 12 + 2 × 4 + 2 × 12 = 116 bytes.
        /// </summary>
        public void SendWriteAnalogCalibration(
            byte[,] anlInZero,			// Range 3, Channel 7
            byte[,] anlInOffset,			// Range 3, Channel 7
            ushort[,] anlInGain,			// Range 3, Channel 7
            ushort[] anlOutOffset,			// Range 2
            ushort[] anlOutGain,			// Range 2
            byte[,] anlDiffInZero,		// Range 3, Channel 2
            byte[,] anlDiffInOffset,		// Range 3, Channel 2
            ushort[,] anlDiffInGain)		// Range 3, Channel 2
        {

            BuildPacketStart(CFG_RX_ANLCAL);

            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    _packetBuffer[_pktPos++] = anlInZero[i, j];
                }

                for (int j = 0; j < 3; j++)
                {
                    _packetBuffer[_pktPos++] = anlInOffset[i, j];
                }

                for (int j = 0; j < 3; j++)
                {
                    BuildPacketAddUInt16_LE(anlInGain[i, j]);
                }
            }

            for (int i = 0; i < 2; i++)
            {
                BuildPacketAddUInt16_LE(anlOutOffset[i]);
                BuildPacketAddUInt16_LE(anlOutGain[i]);
            }

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    _packetBuffer[_pktPos++] = anlDiffInZero[i, j];
                }

                for (int j = 0; j < 3; j++)
                {
                    _packetBuffer[_pktPos++] = anlDiffInOffset[i, j];
                }

                for (int j = 0; j < 3; j++)
                {
                    BuildPacketAddUInt16_LE(anlDiffInGain[i, j]);
                }
            }

            BuildPacketSend();
        }

        /// <summary>
        /// The reply is one two-byte raw reading for the requested channel.
        /// </summary>
        public void SendReadRawADCChannel(byte channel)
        {
            BuildPacketStart(CFG_RD_ADC);
            _packetBuffer[_pktPos++] = channel;
            BuildPacketSend();
        }

        public void SendReadRAIs()
        {
            BuildPacketStart(CFG_TX_RAI);
            BuildPacketSend();
        }

        public void SendReadTAIs()
        {
            BuildPacketStart(CFG_TX_TAI);
            BuildPacketSend();
        }

        public void SendReadNAIs()
        {
            BuildPacketStart(CFG_TX_NAI);
            BuildPacketSend();
        }

        public void SendReadRAOs()
        {
            BuildPacketStart(CFG_TX_RAO);
            BuildPacketSend();
        }

        public void SendReadTAOs()
        {
            BuildPacketStart(CFG_TX_TAO);
            BuildPacketSend();
        }

        public void SendReadNAOs()
        {
            BuildPacketStart(CFG_TX_NAO);
            BuildPacketSend();
        }

        /// <summary>
        /// Always sends 128 two-byte values, 256 payload bytes. Missing entries are sent as 0 and
        /// entries past 128 are ignored.
        /// </summary>
        public void SendWriteTAOs(ushort[] aoPoints)
        {
            BuildPacketStart(CFG_RX_TAO);

            for (int i = 0; i < 128; i++)
            {
                if (i < aoPoints.GetLength(0))
                {
                    BuildPacketAddUInt16(aoPoints[i]);
                }
                else
                { //pad out to 128 bytes
                    BuildPacketAddUInt16(0);
                }
            }
            BuildPacketSend();
        }

        /// <summary>
        /// Same 128-value layout as SendWriteTAOs, under the IPB analog output command.
        /// </summary>
        public void SendWriteNAOs(ushort[] aoPoints)
        {
            BuildPacketStart(CFG_RX_NAO);

            for (int i = 0; i < 128; i++)
            {
                if (i < aoPoints.GetLength(0))
                {
                    BuildPacketAddUInt16(aoPoints[i]);
                }
                else
                { //pad out to 128 bytes
                    BuildPacketAddUInt16(0);
                }
            }

            BuildPacketSend();
        }

        /// <summary>
        /// Packs each channel into one byte: the range in bits 0–1, plus flag bits 0x04 and 0x08.
        /// For channels 1 and 3, differential mode clears 0x08. Channels 2 and 4 always send both
        /// flags set. Channels 5 and 6 set 0x04 when their flag is true and always set 0x08.
        /// Example: a1Range Range4to20mA (3) with a1Diff true gives 3 | 0x04 = 0x07, which the
        /// reader decodes back to range 3, differential.
        /// </summary>
        public void SendWriteAnalogHardwareConfig(
            AnalogRange a1Range,
            Boolean a1Diff,
            AnalogRange a2Range,

            AnalogRange a3Range,
            Boolean a3Diff,
            AnalogRange a4Range,

            AnalogRange a5Range,
            Boolean a5Input,
            AnalogRange a6Range,
            Boolean a6Input)
        {
            BuildPacketStart(CFG_RX_ANLCONFIG);

            _packetBuffer[_pktPos++] = (byte)(((int)a1Range) | (a1Diff ? 0x00 : 0x08) | 0x04);
            _packetBuffer[_pktPos++] = (byte)(((int)a2Range) | (0x04) | (0x08));

            _packetBuffer[_pktPos++] = (byte)(((int)a3Range) | (a3Diff ? 0x00 : 0x08) | 0x04);
            _packetBuffer[_pktPos++] = (byte)(((int)a4Range) | (0x04) | (0x08));

            _packetBuffer[_pktPos++] = (byte)(((int)a5Range) | (a5Input ? 0x04 : 0x00) | (0x08));
            _packetBuffer[_pktPos++] = (byte)(((int)a6Range) | (a6Input ? 0x04 : 0x00) | (0x08));

            BuildPacketSend();
        }

        public void SendReadAnalogHardwareConfig()
        {
            BuildPacketStart(CFG_TX_ANLCONFIG);
            BuildPacketSend();
        }

        /// <summary>
        /// The payload order is device type, baud code, parity, stop bits, a constant 1, retries,
        /// inter-character timeout and the RTS byte; the reader skips the constant byte. The device
        /// type is cast straight to a byte here, whereas port B and Ethernet map it first.
        /// </summary>
        public void SendWriteRS232ASettings(
            PortDeviceType deviceType,
            RS232BaudRates baud,
            RS232Parity parity,
            RS232StopBits stopBits,
            RS232FlowControl flow,
            int Retries,
            int RTSDelay,
            int intercharTimeout)
        {
            byte rtsDelay;

            BuildPacketStart(CFG_RX_RS232DATA);

            _packetBuffer[_pktPos++] = (byte)deviceType;
            _packetBuffer[_pktPos++] = (byte)baud;
            _packetBuffer[_pktPos++] = (byte)parity;
            _packetBuffer[_pktPos++] = (byte)stopBits;
            _packetBuffer[_pktPos++] = (byte)1;
            _packetBuffer[_pktPos++] = (byte)Retries;
            _packetBuffer[_pktPos++] = (byte)intercharTimeout;

            // The RTS byte carries the flow mode: 0xFF for none, 0xFE for RTS/CTS, anything else a
            // fixed delay. Clamping the delay at 250 keeps it below those two marker values; 300
            // is sent as 250 (0xFA) and read back as a delay of 250.
            rtsDelay = 0xFF;
            switch (flow)
            {
                case RS232FlowControl.FlowRTSCTS:
                    rtsDelay = 0xFE;
                    break;

                case RS232FlowControl.FlowRTSDelay:
                    if (RTSDelay > 250)
                        RTSDelay = 250;

                    rtsDelay = (byte)RTSDelay;
                    break;

                default:
                    rtsDelay = 0xFF;
                    break;
            }

            _packetBuffer[_pktPos++] = rtsDelay;

            BuildPacketSend();
        }

        public void SendReadRS232ASettings()
        {
            BuildPacketStart(CFG_TX_RS232DATA);
            BuildPacketSend();
        }

        /// <summary>
        /// Port B has its own device codes, so the type goes through RS232ATypeToRS232BType. The
        /// order is type, baud, parity, RTS byte, and stop bits last; the reader treats that last
        /// byte as optional.
        /// </summary>
        public void SendWriteRS232BSettings(
            PortDeviceType deviceType,
            RS232BaudRates baud,
            RS232Parity parity,
            RS232StopBits stopBits,
            RS232FlowControl flow,
            int RTSDelay)
        {

            byte rtsDelay;

            BuildPacketStart(CFG_RX_RS232BDATA);

            _packetBuffer[_pktPos++] = RS232ATypeToRS232BType(deviceType);
            _packetBuffer[_pktPos++] = (byte)baud;
            _packetBuffer[_pktPos++] = (byte)parity;

            rtsDelay = 0xFF;
            switch (flow)
            {
                case RS232FlowControl.FlowRTSCTS:
                    rtsDelay = 0xFE;
                    break;
                case RS232FlowControl.FlowRTSDelay:
                    if (RTSDelay > 250)
                        RTSDelay = 250;

                    rtsDelay = (byte)RTSDelay;
                    break;
                default:
                    rtsDelay = 0xFF;
                    break;
            }

            _packetBuffer[_pktPos++] = rtsDelay;
            _packetBuffer[_pktPos++] = (byte)stopBits;

            BuildPacketSend();
        }

        public void SendReadRS232BSettings()
        {
            BuildPacketStart(CFG_TX_RS232BDATA);
            BuildPacketSend();
        }

        /// <summary>
        /// Three single bytes, read back in the same order by Internal_CFG_TX_PKTCFG.
        /// </summary>
        public void SendWritePacketConfig(byte preambleBytes, byte postambleBytes, byte intercharTimeout)
        {
            BuildPacketStart(CFG_RX_PKTCFG);

            _packetBuffer[_pktPos++] = (byte)(preambleBytes);
            _packetBuffer[_pktPos++] = (byte)(postambleBytes);
            _packetBuffer[_pktPos++] = (byte)(intercharTimeout);

            BuildPacketSend();
        }
        public void SendReadPacketConfig()
        {
            BuildPacketStart(CFG_TX_PKTCFG);
            BuildPacketSend();
        }

        /// <summary>
        /// Two single bytes, read back in the same order by Internal_CFG_TX_RADIOCFG.
        /// </summary>
        public void SendWriteRadioConfig(byte settleTime, byte leadertoneTime)
        {
            BuildPacketStart(CFG_RX_RADIOCFG);

            _packetBuffer[_pktPos++] = (byte)(settleTime);
            _packetBuffer[_pktPos++] = (byte)(leadertoneTime);

            BuildPacketSend();
        }

        public void SendReadRadioConfig()
        {
            BuildPacketStart(CFG_TX_RADIOCFG);
            BuildPacketSend();
        }

        /// <summary>
        /// Picks between the enable and disable codes; the payload is empty. The reply is absorbed
        /// by the empty handler registered for all six monitor codes, which still ends the wait for
        /// a reply.
        /// </summary>
        public void SendMonitorRS232A(bool enable)
        {
            BuildPacketStart(enable ? CFG_RS232_MON : CFG_232MON_OFF);
            BuildPacketSend();
        }

        public void SendMonitorRS232B(bool enable)
        {
            BuildPacketStart(enable ? CFG_COM_MON : CFG_COMMON_OFF);
            BuildPacketSend();
        }

        public void SendMonitorRS485(bool enable)
        {
            BuildPacketStart(enable ? CFG_IPB_MON : CFG_IPBMON_OFF);
            BuildPacketSend();
        }

        /// <summary>
        /// Sends exactly 128 two-byte deadbands, so the array needs at least 128 entries. The
        /// reader returns 128 in the same form.
        /// </summary>
        public void SendWriteDNP3Deadband(ushort[] deadbands)
        {
            BuildPacketStart(CFG_RX_DNPDB);

            for (int i = 0; i < 128; i++)
            {
                BuildPacketAddUInt16(deadbands[i]);
            }

            BuildPacketSend();
        }

        public void SendReadDNP3Deadband()
        {
            BuildPacketStart(CFG_TX_DNPDB);
            BuildPacketSend();
        }

        /// <summary>
        /// Two two-byte addresses followed by ten single bytes, in the order Internal_CFG_TX_DNP3
        /// reads them.
        /// </summary>
        public void SendWriteDNP3Settings(
            ushort masterAddr,
            ushort slaveAddr,
            byte extendedDI,
            byte extendedDO,
            byte extendedAI,
            byte extendedAO,
            byte allowUnsolicited,
            byte maxUnsolC1Delay,
            byte maxUnsolC2Delay,
            byte maxUnsolC3Delay,
            byte unsolConfTimeout,
            byte unsolRetryDelay)
        {

            BuildPacketStart(CFG_RX_DNP3);
            BuildPacketAddUInt16(masterAddr);
            BuildPacketAddUInt16(slaveAddr);
            _packetBuffer[_pktPos++] = extendedDI;
            _packetBuffer[_pktPos++] = extendedDO;
            _packetBuffer[_pktPos++] = extendedAI;
            _packetBuffer[_pktPos++] = extendedAO;
            _packetBuffer[_pktPos++] = allowUnsolicited;
            _packetBuffer[_pktPos++] = maxUnsolC1Delay;
            _packetBuffer[_pktPos++] = maxUnsolC2Delay;
            _packetBuffer[_pktPos++] = maxUnsolC3Delay;
            _packetBuffer[_pktPos++] = unsolConfTimeout;
            _packetBuffer[_pktPos++] = unsolRetryDelay;

            BuildPacketSend();
        }

        public void SendReadDNP3Settings()
        {
            BuildPacketStart(CFG_TX_DNP3);
            BuildPacketSend();
        }

        /// <summary>
        /// Requests data logging records, by index for RAW and by time range otherwise.
        /// </summary>
        /// <param name="recordFormat">0 = HDI - use dates; 1 = RAW, between record indexes; 2 = STRING - use dates</param>
        public void SendReadDataLoggingReq(DATALOGGNIG_RECORDFORMAT recordFormat, DateTime dtStartTime, DateTime dtStopTime)
        {
            BuildPacketStart(CFG_RX_DL_RECORD_REQ);
            // In RAW mode the dates are ignored, and the request asks by index from 0 to
            // 0xFFFFFFFF, covering every record. The other formats send the two DateTimes as
            // bounds through BuildPacketAddDateTime.
            if (recordFormat == DATALOGGNIG_RECORDFORMAT.RAW)
            {
                _packetBuffer[_pktPos++] = (byte)DATALOGGING_REQUESTTYPE.INDEX;		// Request By INDEX
                _packetBuffer[_pktPos++] = (byte)DATALOGGNIG_RECORDFORMAT.RAW;
                BuildPacketAddUInt32(0);  //start at index 0
                BuildPacketAddUInt32(0xffffffff);  //request all
            }
            else
            {
                _packetBuffer[_pktPos++] = (byte)DATALOGGING_REQUESTTYPE.TIMESTAMP;		// Request by TIMESTAMP
                _packetBuffer[_pktPos++] = (byte)recordFormat;
                BuildPacketAddDateTime(dtStartTime);
                BuildPacketAddDateTime(dtStopTime);
            }
            BuildPacketSend();
        }

        /// <summary>
        /// Empty request. Its reply carries a record number, index and text, decoded by
        /// Internal_CFG_TX_DL_RECORD_LIST.
        /// </summary>
        public void SendReadDataLoggingRecord()
        {
            BuildPacketStart(CFG_TX_DL_RECORD_LIST);
            BuildPacketSend();
        }

        public void SendReadDataLoggingRecordAck()
        {
            BuildPacketStart(CFG_RX_DL_RECORD_ACK);

            BuildPacketSend();
        }

        /// <summary>
        /// The caller supplies the timeout, in the same 100 ms units as BuildPacketSend, so a test
        /// can wait longer than the default of 10.
        /// </summary>
        public void SendProductionTestCommand(byte cmdNo, int timeout)
        {
            BuildPacketStart(CFG_RX_PRTST);
            _packetBuffer[_pktPos++] = cmdNo;
            BuildPacketSend(timeout);
        }

        public void SendReadProductionTestResult()
        {
            BuildPacketStart(CFG_TX_PRTST);
            BuildPacketSend();
        }

        #endregion

        #region RX events...

        public event PacketPingReplyDelegate PacketPingReply;

        /// <summary>
        /// While a device search is running (_deviceSearch), a ping reply is reported through
        /// FindDeviceReport instead of raising PacketPingReply.
        /// </summary>
        void Internal_CFG_OK_CHK(byte[] packet)
        {
            if (_deviceSearch)
            {
                FindDeviceReport(true);
            }
            else
            {
                RaiseEvent(PacketPingReply);
            }
        }

        public event PacketReadBaseCommsAddressReplyDelegate PacketReadBaseCommsAddressReply;

        /// <summary>
        /// The payload is a single address byte.
        /// </summary>
        void Internal_CFG_TX_Q04_ADDR(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            byte addr = packet[pos++];

            RaiseEvent(PacketReadBaseCommsAddressReply, addr);
        }

        public event PacketWriteBaseCommsAddressReplyDelegate PacketWriteBaseCommsAddressReply;

        void Internal_CFG_RX_Q04_ADDR(byte[] packet)
        {
            RaiseEvent(PacketWriteBaseCommsAddressReply);
        }

        public event PacketFactoryDefaultsReplyDelegate PacketFactoryDefaultsReply;

        void Internal_CFG_ERASE(byte[] packet)
        {
            RaiseEvent(PacketFactoryDefaultsReply);
        }

        public event PacketWriteOptionCodeReplyDelegate PacketWriteOptionCodeReply;

        void Internal_CFG_RX_SERNO(byte[] packet)
        {
            RaiseEvent(PacketWriteOptionCodeReply);
        }

        public event PacketReadFirmwareRevisionReplyDelegate PacketReadFirmwareRevisionReply;

        /// <summary>
        /// Reads a fixed layout: a 3-wide type, a 4-wide version, 6 MAC bytes, one more skipped
        /// byte, a two-byte error code, a skipped byte, a feature flag byte, then strings of widths
        /// 4, 5, 4 and 11. The offsets are fixed, so a reply too short to hold the MAC bytes throws
        /// IndexOutOfRangeException and no event is raised.
        /// </summary>
        void Internal_CFG_TX_REV(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            String firmwareType = PacketExtractString(ref packet, ref pos, 3);
            String firmwareVersion = PacketExtractString(ref packet, ref pos, 4);

            // A version that is empty, or does not start with a digit, is replaced by "****", so
            // listeners see a fixed placeholder in that case.
            if ((firmwareVersion.Length == 0) || (!(Char.IsDigit(firmwareVersion[0]))))
            {
                firmwareVersion = "****";
            }

            // The MAC is formatted as six two-digit upper-case hex pairs joined by dashes.
            string mac = String.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}", packet[pos], packet[pos + 1], packet[pos + 2], packet[pos + 3], packet[pos + 4], packet[pos + 5]);
            // Seven bytes are skipped: the six MAC bytes just formatted and one more.
            pos += 7; // Skip over unecessary bits also..

            ushort errorCode = PacketExtractUInt16(ref packet, ref pos);
            pos++;	// Skip PLL error code for now

            byte featureFlags = packet[pos++];

            String refVoltage = PacketExtractString(ref packet, ref pos, 4);
            String caseColour = PacketExtractString(ref packet, ref pos, 5);
            String hardwareRating = PacketExtractString(ref packet, ref pos, 4);

            String deviceTag = PacketExtractString(ref packet, ref pos, 11);
            RaiseEvent(PacketReadFirmwareRevisionReply,
                firmwareType,
                firmwareVersion,
                mac,
                errorCode,
                featureFlags,
                refVoltage,
                caseColour,
                hardwareRating,
                deviceTag);
        }

        public event PacketReadRTCReplyDelegate PacketReadRTCReply;

        /// <summary>
        /// Each field passes through InBounds with its calendar range (hour 0–23, minute and second
        /// 0–59, day 1–31, month 1–12, year 1900–2199) before the DateTime is built. The
        /// day-of-week byte written by SendWriteRtuTime is skipped. The year is high byte first, so
        /// 0x08, 0x00 gives 2048.
        /// </summary>
        void Internal_CFG_TX_RTC(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            int hr = InBounds(packet[pos++], 0, 23);
            int min = InBounds(packet[pos++], 0, 59);
            int sec = InBounds(packet[pos++], 0, 59);
            pos++;	// Skip day of week
            int day = InBounds(packet[pos++], 1, 31);
            int month = InBounds(packet[pos++], 1, 12);
            int year = InBounds(((packet[pos]) * 256) + (packet[pos + 1]), 1900, 2199);

            DateTime rtcTime = new DateTime(year, month, day, hr, min, sec);

            RaiseEvent(PacketReadRTCReply, rtcTime);
        }

        public event PacketWriteRTCReplyDelegate PacketWriteRTCReply;

        void Internal_CFG_RX_RTC(byte[] packet)
        {
            RaiseEvent(PacketWriteRTCReply);
        }

        public event PacketReadFirmwareCodeFeaturesReplyDelegate PacketReadFirmwareCodeFeaturesReply;

        /// <summary>
        /// Each feature is one bit of a 32-bit flag word: 0x0004 DNP3, 0x0800 Modbus, 0x4000 PLC,
        /// 0x8000 Q04, 0x10000 analog and 0x20000 GPRS. Example: 0x00018804 sets DNP3, Modbus, Q04
        /// and analog, leaving PLC and GPRS false.
        /// </summary>
        void Internal_CFG_TX_CODE(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            uint codeFlags = PacketExtractUInt32(ref packet, ref pos);

            bool dnpFeature = ((codeFlags & 0x0004) != 0);
            bool modbusFeature = ((codeFlags & 0x0800) != 0);
            bool analogFeature = ((codeFlags & 0x00010000) != 0);
            bool plcFeature = ((codeFlags & 0x4000) != 0);
            bool Q04EnabledFeature = ((codeFlags & 0x00008000) != 0);
            bool GPRSFeature = ((codeFlags & 0x00020000) != 0);

            // Raised in the delegate's order: PLC, IPB (Q04), Modbus, DNP3, then analog and GPRS.
            RaiseEvent(PacketReadFirmwareCodeFeaturesReply,
                plcFeature,
                Q04EnabledFeature,
                modbusFeature,
                dnpFeature,
                analogFeature,
                GPRSFeature);
        }

        public event PacketReadStatusReplyDelegate PacketReadStatusReply;

        /// <summary>
        /// Reads one byte each for cblRX, the reset count and two sets of reset flags, a two-byte
        /// third set of flags, then six temperature bytes. Temperatures come out as 0 to 255, with
        /// no sign handling.
        /// </summary>
        void Internal_CFG_TX_STAT(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            int cblRX = packet[pos++];
            int resetCount = packet[pos++];
            int resetFlagsSys0 = packet[pos++];
            int resetFlagsSys1 = (int)packet[pos++];

            int resetFlagsSys2 = PacketExtractUInt16(ref packet, ref pos);

            int currTemp = (int)packet[pos++];
            int maxTemp = (int)packet[pos++];
            int minTemp = (int)packet[pos++];
            int maxTempRun = (int)packet[pos++];
            int maxTempRunMins = (int)packet[pos++];
            int minTempRunMins = (int)packet[pos++];
            if (maxTempRunMins == 0x00 || minTempRunMins == 0xFF)
            {
                maxTempRunMins = maxTempRun;
                minTempRunMins = maxTempRun;
            }

            RaiseEvent(PacketReadStatusReply,
                cblRX,
                resetCount,
                resetFlagsSys0,
                resetFlagsSys1,
                resetFlagsSys2,
                currTemp,
                maxTemp,
                minTemp,
                maxTempRun,
                minTempRunMins,
                maxTempRunMins);
        }

        public event PacketClearResetCountersReplyDelegate PacketClearResetCountersReply;

        void Internal_CFG_CLR_RST(byte[] packet)
        {
            RaiseEvent(PacketClearResetCountersReply);
        }

        public event PacketClearTemperaturesReplyDelegate PacketClearTemperaturesReply;

        void Internal_CFG_RST_TEMPS(byte[] packet)
        {
            RaiseEvent(PacketClearTemperaturesReply);
        }

        /// <summary>
        /// Ignores the payload. Being registered still lets ProcessIncomingData find a handler,
        /// clear _timeout and move on to the next queued packet. Besides the transmitter level
        /// reply, it is registered for the six monitor on/off codes.
        /// </summary>
        void Internal_CFG_TX_CAL(byte[] packet)
        {
        }

        public event PacketReadRuntimeHoursReplyDelegate PacketReadRuntimeHoursReply;

        /// <summary>
        /// Inverts SendWriteRuntimeHours: the value is in tenths of an hour, with 240 per day, 10
        /// per hour and 6 minutes per tenth. 265 gives 1 day, (265 % 240) / 10 = 2 hours and (265 %
        /// 10) × 6 = 30 minutes.
        /// </summary>
        void Internal_CFG_TX_RUNTIME(byte[] packet)
        {
            TimeSpan tsRuntimeHours = TimeSpan.Zero;
            // Any exception from the extraction or the TimeSpan constructor yields TimeSpan.Zero,
            // so the event is raised even for a malformed reply.
            try
            {
                int pos = POS_PAYLOAD;
                uint rtMinutes = PacketExtractUInt32(ref packet, ref pos);

                int hrsInDays = (int)(rtMinutes / 240);
                int hrsInHours = (int)((rtMinutes % 240) / 10);
                int hrsInMins = (int)(rtMinutes % 10) * 6;

                tsRuntimeHours = new TimeSpan(hrsInDays, hrsInHours, hrsInMins, 0);
            }
            catch (Exception)
            {
                tsRuntimeHours = TimeSpan.Zero;
            }

            RaiseEvent(PacketReadRuntimeHoursReply, tsRuntimeHours);
        }

        public event PacketWriteRuntimeHoursReplyDelegate PacketWriteRuntimeHoursReply;

        void Internal_CFG_RX_RUNTIME(byte[] packet)
        {
            RaiseEvent(PacketWriteRuntimeHoursReply);
        }

        public event PacketWriteBatteryConfigReplyDelegate PacketWriteBatteryConfigReply;

        void Internal_CFG_RX_BATTALMS(byte[] packet)
        {
            RaiseEvent(PacketWriteBatteryConfigReply);
        }

        public event PacketReadBatteryConfigReplyDelegate PacketReadBatteryConfigReply;

        /// <summary>
        /// Reads the four _LE values in the order SendWriteBatteryConfig writes them.
        /// </summary>
        void Internal_CFG_TX_BATTALMS(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            int levelLow = PacketExtractUInt16_LE(ref packet, ref pos);
            int levelHigh = PacketExtractUInt16_LE(ref packet, ref pos);
            int delayOn = PacketExtractUInt16_LE(ref packet, ref pos);
            int delayOff = PacketExtractUInt16_LE(ref packet, ref pos);

            RaiseEvent(PacketReadBatteryConfigReply, levelLow, delayOff, levelHigh, delayOn);
        }

        public event PacketReadLEDMaskReplyDelegate PacketReadLEDMaskReply;

        void Internal_CFG_TX_EMASK(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            int errLED = packet[pos++];
            int errRDO = packet[pos++];
            int errRAI = packet[pos++];
            RaiseEvent(PacketReadLEDMaskReply, errLED, errRDO, errRAI);
        }

        public event PacketWriteLEDMaskReplyDelegate PacketWriteLEDMaskReply;

        void Internal_CFG_RX_EMASK(byte[] packet)
        {
            RaiseEvent(PacketWriteLEDMaskReply);
        }

        public event PacketReadRTCCalibrationReplyDelegate PacketReadRTCCalibrationReply;

        /// <summary>
        /// Only the first payload byte and the fifth are used. Bytes 2 to 4 are skipped and Half is
        /// always reported as 0.
        /// </summary>
        void Internal_CFG_TX_RCAL(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            int Online = packet[pos++];
            int Half = 0;
            pos += 3;		//Skip some unused bytes
            int Full = packet[pos++];

            RaiseEvent(PacketReadRTCCalibrationReply, Online, Half, Full);
        }

        public event PacketReadDLPStatsReplyDelegate PacketReadDLPStatsReply;

        /// <summary>
        /// Three 32-bit counters, followed by a per-second rate byte and a flags byte.
        /// </summary>
        void Internal_CFG_TX_DLPSTATS(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            uint segmentErases = PacketExtractUInt32(ref packet, ref pos);
            uint uploadsTotal = PacketExtractUInt32(ref packet, ref pos);
            uint downloadsTotal = PacketExtractUInt32(ref packet, ref pos);
            byte downloadsPerSec = packet[pos++];
            byte dlpFlags = packet[pos++];

            RaiseEvent(PacketReadDLPStatsReply, segmentErases, uploadsTotal, downloadsTotal, downloadsPerSec, dlpFlags);
        }

        public event PacketWriteDLPUploadSegmentReplyDelegate PacketWriteDLPUploadSegmentReply;

        void Internal_CFG_RX_DLP(byte[] packet)
        {
            RaiseEvent(PacketWriteDLPUploadSegmentReply);
        }

        public event PacketWriteDLPControlCommandReplyDelegate PacketWriteDLPControlCommandReply;

        void Internal_CFG_SET_DLP(byte[] packet)
        {
            RaiseEvent(PacketWriteDLPControlCommandReply);
        }

        public event PacketClearDLPStatsReplyDelegate PacketClearDLPStatsReply;

        void Internal_CFG_CLR_DLPSTATS(byte[] packet)
        {
            RaiseEvent(PacketClearDLPStatsReply);
        }

        public event PacketReadTCPSettingsReplyDelegate PacketReadTCPSettingsReply;

        /// <summary>
        /// The device code goes through EthernetTypeToRS232AType, so a code it does not know comes
        /// back as NOTCNFG.
        /// </summary>
        void Internal_CFG_TX_TCP_SETTINGS(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            PortDeviceType etherDevice = EthernetTypeToRS232AType(packet[pos++]);
            string ipAddr = PacketExtractIPAddressString(ref packet, ref pos);
            string netMask = PacketExtractIPAddressString(ref packet, ref pos);
            string gateway = PacketExtractIPAddressString(ref packet, ref pos);
            ushort tcpPort = PacketExtractUInt16(ref packet, ref pos);

            string remoteIP = PacketExtractIPAddressString(ref packet, ref pos);
            ushort remoteTCPPort = PacketExtractUInt16(ref packet, ref pos);

            RaiseEvent(PacketReadTCPSettingsReply, etherDevice, ipAddr, netMask, gateway, tcpPort, remoteIP, remoteTCPPort);
        }

        public event PacketWriteTCPSettingsReplyDelegate PacketWriteTCPSettingsReply;

        void Internal_CFG_RX_TCP_SETTINGS(byte[] packet)
        {
            RaiseEvent(PacketWriteTCPSettingsReply);
        }

        public event PacketReadIBPModulesReplyDelegate PacketReadIBPModulesReply;

        /// <summary>
        /// After baud, timeout and retries, one byte is skipped; then up to 21 slots of 11 bytes
        /// follow. Counting stops at the first slot whose first byte is 0xFF (the CFG_TX_PKT_DATA
        /// value): slots A, B, then 0xFF gives two modules.
        /// </summary>
        void Internal_CFG_TX_IDTA(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            byte ipbBaud = packet[pos++];
            byte ipbTimeout = packet[pos++];
            byte ipbRetries = packet[pos++];
            pos++; // skip xl3 version
            int count = 0;
            for (int i = 0; i < 21; i++)
            { //count the number of modules
                // Each check reads packet[pos + i × 11] with no length test, so the reply must
                // reach at least the first byte of every slot up to the first empty one.
                if (packet[pos + (i * 11)] == CFG_TX_PKT_DATA)
                {
                    break;
                }
                else
                {
                    count++;
                }
            }
            IPBModule[] modules = new IPBModule[count];
            for (int i = 0; i < count; i++)
            {
                // IPBModule reads its own fields from packet at pos; the loop then steps 11 bytes
                // to the next slot.
                modules[i] = new IPBModule(packet, pos);
                pos += 11;
            }

            RaiseEvent(PacketReadIBPModulesReply, ipbBaud, ipbTimeout, ipbRetries, modules);
        }

        public event PacketWriteIBPModulesReplyDelegate PacketWriteIBPModulesReply;

        void Internal_CFG_RX_IDTA(byte[] packet)
        {
            RaiseEvent(PacketWriteIBPModulesReply);
        }

        public event PacketReadCOSMaskReplyDelegate PacketReadCOSMaskReply;

        /// <summary>
        /// 32 mask bytes, then the short delay, short retries, long delay and an enabled byte that
        /// counts as true when non-zero.
        /// </summary>
        void Internal_CFG_TX_COSMSK(byte[] packet)
        {
            byte[] cosMask = new byte[32];

            int pos = POS_PAYLOAD;
            for (int i = 0; i < 32; i++)
            {
                cosMask[i] = packet[pos++];
            }

            byte shortDelay = packet[pos++];
            byte shortRetries = packet[pos++];
            byte longDelay = packet[pos++];
            bool cosEnabled = (packet[pos++] != 0) ? true : false;

            RaiseEvent(PacketReadCOSMaskReply, cosMask, shortDelay, shortRetries, longDelay, cosEnabled);
        }

        public event PacketWriteCOSMaskReplyDelegate PacketWriteCOSMaskReply;

        void Internal_CFG_RX_COSMSK(byte[] packet)
        {
            RaiseEvent(PacketWriteCOSMaskReply);
        }

        public event PacketReadRS232ASettingsReplyDelegate PacketReadRS232ASettingsReply;

        /// <summary>
        /// Mirrors SendWriteRS232ASettings. Device type, baud and parity are cast straight from
        /// their bytes; stop bits are 2 only for a byte of 2; the next byte is skipped; then come
        /// retries, timeout and the RTS byte. An RTS byte of 0xFF means no flow control and 0xFE
        /// means RTS/CTS. Any other value is a fixed delay equal to the byte, so 0x32 gives 50.
        /// </summary>
        void Internal_CFG_TX_RS232DATA(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            PortDeviceType deviceType = (PortDeviceType)packet[pos++];
            RS232BaudRates baud = (RS232BaudRates)packet[pos++];
            RS232Parity parity = (RS232Parity)packet[pos++];
            RS232StopBits stopBits = 0;
            int noOfStopBits = packet[pos++];
            if (noOfStopBits == 2)
            {
                stopBits = RS232StopBits.StopBits2;
            }
            else
            {
                stopBits = RS232StopBits.StopBits1;
            }
            pos++;
            int retries = packet[pos++];
            int intercharTimeout = packet[pos++];
            int rtsDelay = packet[pos++];

            RS232FlowControl flowControl = RS232FlowControl.FlowNone;
            int rtsDelayMs = 0;

            switch (rtsDelay)
            {
                case 0xFF:
                    flowControl = RS232FlowControl.FlowNone;
                    break;

                case 0xFE:
                    flowControl = RS232FlowControl.FlowRTSCTS;
                    break;

                default:
                    flowControl = RS232FlowControl.FlowRTSDelay;
                    rtsDelayMs = rtsDelay;
                    break;
            }

            RaiseEvent(PacketReadRS232ASettingsReply, deviceType, baud, parity, stopBits, flowControl, retries, rtsDelayMs, intercharTimeout);
        }

        public event PacketWriteRS232ASettingsReplyDelegate PacketWriteRS232ASettingsReply;

        void Internal_CFG_RX_RS232DATA(byte[] packet)
        {
            RaiseEvent(PacketWriteRS232ASettingsReply);
        }

        public event PacketReadRS232BSettingsReplyDelegate PacketReadRS232BSettingsReply;

        void Internal_CFG_TX_RS232BDATA(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            // Port B device codes are mapped back, so codes it does not know (0x03 among them)
            // arrive as NOTCNFG.
            PortDeviceType deviceType = RS232BTypeToRS232AType(packet[pos++]);
            RS232BaudRates baud = (RS232BaudRates)packet[pos++];
            RS232Parity parity = (RS232Parity)packet[pos++];

            int rtsDelay = packet[pos++];
            RS232FlowControl flowControl = RS232FlowControl.FlowNone;
            int rtsDelayMs = 0;
            switch (rtsDelay)
            {
                case 0xFF:
                    flowControl = RS232FlowControl.FlowNone;
                    break;

                case 0xFE:
                    flowControl = RS232FlowControl.FlowRTSCTS;
                    break;

                default:
                    flowControl = RS232FlowControl.FlowRTSDelay;
                    rtsDelayMs = rtsDelay;
                    break;
            }

            RS232StopBits stopBits = RS232StopBits.StopBits1;
            // packet[PACKET_MIN_SIZE - 2] is the low length byte. The four payload bytes read so
            // far plus the checksum make a length of 5, so a value above 5 means a stop bits byte
            // follows. Otherwise one stop bit is reported.
            if (packet[PACKET_MIN_SIZE - 2] > 5)
            {
                int noOfStopBits = packet[pos++];
                if (noOfStopBits == 2)
                {
                    stopBits = RS232StopBits.StopBits2;
                }
            }

            RaiseEvent(PacketReadRS232BSettingsReply, deviceType, baud, parity, stopBits, flowControl, rtsDelayMs);
        }

        public event PacketWriteRS232BSettingsReplyDelegate PacketWriteRS232BSettingsReply;

        void Internal_CFG_RX_RS232BDATA(byte[] packet)
        {
            RaiseEvent(PacketWriteRS232BSettingsReply);
        }

        public event PacketReadPacketConfigReplyDelegate PacketReadPacketConfigReply;

        void Internal_CFG_TX_PKTCFG(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            byte preambleBytes = packet[pos++];
            byte postambleBytes = packet[pos++];
            byte intercharTimeout = packet[pos++];

            RaiseEvent(PacketReadPacketConfigReply, preambleBytes, postambleBytes, intercharTimeout);
        }

        public event PacketWritePacketConfigReplyDelegate PacketWritePacketConfigReply;

        void Internal_CFG_RX_PKTCFG(byte[] packet)
        {
            RaiseEvent(PacketWritePacketConfigReply);
        }

        public event PacketReadRadioConfigReplyDelegate PacketReadRadioConfigReply;

        void Internal_CFG_TX_RADIOCFG(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            byte settleTime = packet[pos++];
            byte leadertoneTime = packet[pos++];

            RaiseEvent(PacketReadRadioConfigReply, settleTime, leadertoneTime);
        }
        public event PacketWriteRadioConfigReplyDelegate PacketWriteRadioConfigReply;

        void Internal_CFG_RX_RADIOCFG(byte[] packet)
        {
            RaiseEvent(PacketWriteRadioConfigReply);
        }

        public event PacketReadPLCSettingsReplyDelegate PacketReadPLCSettingsReply;

        /// <summary>
        /// Eight single bytes, in the order SendWritePLCSettings writes them.
        /// </summary>
        void Internal_CFG_TX_PLCDATA(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            int PLCAddress = packet[pos++];
            int PLCPollRate = packet[pos++];
            int PLCRetries = packet[pos++];
            int RDIAddress = packet[pos++];
            int RDOAddress = packet[pos++];
            int RAIAddress = packet[pos++];
            int RAOAddress = packet[pos++];
            int AddrMode = packet[pos++];

            RaiseEvent(PacketReadPLCSettingsReply, PLCAddress, PLCPollRate, PLCRetries, RDIAddress, RDOAddress, RAIAddress, RAOAddress, AddrMode);
        }

        public event PacketWritePLCSettingsReplyDelegate PacketWritePLCSettingsReply;

        void Internal_CFG_RX_PLCDATA(byte[] packet)
        {
            RaiseEvent(PacketWritePLCSettingsReply);
        }

        public event PacketReadSDI12SettingsReplyDelegate PacketReadSDI12SettingsReply;

        void Internal_CFG_TX_SDI12CONFIG(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            int noOfMeas = packet[pos++];

            RaiseEvent(PacketReadSDI12SettingsReply, noOfMeas);
        }

        public event PacketWriteSDI12SettingsReplyDelegate PacketWriteSDI12SettingsReply;

        void Internal_CFG_RX_SDI12CONFIG(byte[] packet)
        {
            RaiseEvent(PacketWriteSDI12SettingsReply);
        }

        public event PacketReadSDI12MeasurementReplyDelegate PacketReadSDI12MeasurementReply;

        /// <summary>
        /// The header layout matches SendWriteSDI12Measurement, with each flag true for any
        /// non-zero byte. Eight new MeasuredValue objects are then filled by Deserialise, whatever
        /// noOfValues says.
        /// </summary>
        void Internal_CFG_TX_SDI12MEASUREMENT(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            int sensNo = packet[pos++];
            int measNo = packet[pos++];
            int sampleInt = PacketExtractUInt16_LE(ref packet, ref pos);
            Boolean crc = (packet[pos++] != 0x00);
            Boolean mode = (packet[pos++] != 0x00);
            int noOfValues = packet[pos++];

            Workbench.XL4.SDI12.MeasuredValue[] values = new Workbench.XL4.SDI12.MeasuredValue[8];

            for (int i = 0; i < 8; i++)
            {
                values[i] = new Workbench.XL4.SDI12.MeasuredValue();
                values[i].Deserialise(ref packet, ref pos);
            }

            RaiseEvent(PacketReadSDI12MeasurementReply, sensNo, measNo, sampleInt, crc, mode, noOfValues, values);
        }

        public event PacketWriteSDI12MeasurementReplyDelegate PacketWriteSDI12MeasurementReply;

        void Internal_CFG_RX_SDI12MEASUREMENT(byte[] packet)
        {
            RaiseEvent(PacketWriteSDI12MeasurementReply);
        }

        public event PacketWriteModbusMasterSettingsReplyDelegate PacketWriteModbusMasterSettingsReply;

        void Internal_CFG_RX_MODBUSSLAVELOOP(byte[] packet)
        {
            RaiseEvent(PacketWriteModbusMasterSettingsReply);
        }

        public event PacketReadModbusMasterSettingsReplyDelegate PacketReadModbusMasterSettingsReply;

        /// <summary>
        /// The poll rate is cast from its two-byte seconds value, so 60 becomes sec60. An unlisted
        /// number yields an unnamed enum value.
        /// </summary>
        void Internal_CFG_TX_MODBUSSLAVELOOP(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            PollingPeriods pollRate = (PollingPeriods)PacketExtractUInt16(ref packet, ref pos);

            ModbusProtocol protocol = (ModbusProtocol)packet[pos++];

            RaiseEvent(PacketReadModbusMasterSettingsReply, pollRate, protocol);
        }

        public event PacketWriteModbusSlaveSettingsReplyDelegate PacketWriteModbusSlaveSettingsReply;

        void Internal_CFG_RX_MODBUSPROTOCOL(byte[] packet)
        {
            RaiseEvent(PacketWriteModbusSlaveSettingsReply);
        }

        public event PacketReadModbusSlaveSettingsReplyDelegate PacketReadModbusSlaveSettingsReply;

        void Internal_CFG_TX_MODBUSPROTOCOL(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            ModbusProtocol protocol = (ModbusProtocol)packet[pos++];
            RaiseEvent(PacketReadModbusSlaveSettingsReply, protocol);
        }


        public event PacketWriteGPRSSettingsReplyDelegate PacketWriteGPRSSettingsReply;

        void Internal_CFG_RX_GPRS(byte[] packet)
        {
            RaiseEvent(PacketWriteGPRSSettingsReply);
        }


        public event PacketReadGPRSSettingsReplyDelegate PacketReadGPRSSettingsReply;

        void Internal_CFG_TX_GPRS(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            string ipAddr = PacketExtractIPAddressString(ref packet, ref pos);
            ushort tcpPort = PacketExtractUInt16(ref packet, ref pos);

            string simSerialNo = string.Empty;
            string rsrp = string.Empty;
            string gprsEnabled = string.Empty;
            string PDPAddress = string.Empty;
            string PDPUserId = string.Empty;

            // The payload size is the total length minus the 4 header bytes and the checksum.
            int remainingLength = packet.Length - 5;
            // With at least 38 payload bytes, a 32-wide SIM serial, a signal byte and a 10-wide
            // status string are read. A signal byte of 0 gives "Unknown"; any other n gives
            // "-ndBm", so 85 gives "-85dBm".
            if (remainingLength >= 38)
            {
                simSerialNo = PacketExtractString(ref packet, ref pos, 32);
                int signal = (int)packet[pos++];
                if (signal == 0)
                {
                    rsrp = "Unknown";
                }
                else
                {
                    rsrp = String.Format("-{0}dBm", signal);
                }
                gprsEnabled = PacketExtractString(ref packet, ref pos, 10);
            }

            // Only payloads longer than 0x31 (49) bytes carry the 32-wide APN and user id fields.
            // Shorter ones leave both empty.
            if (remainingLength > 0x31)
            {
                PDPAddress = PacketExtractString(ref packet, ref pos, 32);
                PDPUserId = PacketExtractString(ref packet, ref pos, 32);
            }
            // Raised in the delegate's order: APN, user id, password (never sent back by the unit),
            // signal, then the status text in the modem firmware field.
            RaiseEvent(PacketReadGPRSSettingsReply, ipAddr, tcpPort, PDPAddress, PDPUserId, string.Empty, rsrp, gprsEnabled);
        }

        public event PacketVerifyGPRSSettingsReplyDelegate PacketVerifyGPRSSettingsReply;

        void Internal_CFG_VF_GPRS(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            bool connReply = (packet[pos++] != 0);
            RaiseEvent(PacketVerifyGPRSSettingsReply, connReply);
        }

        public event PacketMonitoringDataDelegate PacketMonitoringData;

        /// <summary>
        /// Unsolicited monitoring data. Everything between the command byte and the checksum
        /// (packet.Length − 5 bytes) is copied out and raised as raw bytes, so a 12-byte packet
        /// yields 7.
        /// </summary>
        void Internal_CFG_TX_PKT_DATA(byte[] packet)
        {
            System.Console.WriteLine("CFG_TX_PKT_DATA");
            int len = packet.Length - 5;
            byte[] text = new byte[len];

            Array.Copy(packet, POS_PAYLOAD, text, 0, len);

            RaiseEvent(PacketMonitoringData, text);
        }

        public event PacketReadRDIReplyDelegate PacketReadRDIReply;

        /// <summary>
        /// Copies 32 one-byte entries from the payload; the reply must hold at least that many
        /// bytes or indexing throws. The other digital readers below follow the same pattern.
        /// </summary>
        void Internal_CFG_TX_RDI(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            byte[] arr = new byte[MAX_DIG_IN];

            for (int i = 0; i < MAX_DIG_IN; i++)
            {
                arr[i] = packet[pos++];
            }

            RaiseEvent(PacketReadRDIReply, arr);
        }

        public event PacketReadTDIReplyDelegate PacketReadTDIReply;

        void Internal_CFG_TX_TDI(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            byte[] arr = new byte[MAX_DIG_IN];

            for (int i = 0; i < MAX_DIG_IN; i++)
            {
                arr[i] = packet[pos++];
            }

            RaiseEvent(PacketReadTDIReply, arr);
        }

        public event PacketReadNDIReplyDelegate PacketReadNDIReply;

        void Internal_CFG_TX_NDI(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            byte[] arr = new byte[32];

            for (int i = 0; i < 32; i++)
            {
                arr[i] = packet[pos++];
            }

            RaiseEvent(PacketReadNDIReply, arr);
        }

        public event PacketReadRDOReplyDelegate PacketReadRDOReply;

        void Internal_CFG_TX_RDO(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            byte[] arr = new byte[MAX_DIG_OUT];
            for (int i = 0; i < MAX_DIG_OUT; i++)
            {
                arr[i] = packet[pos++];
            }
            RaiseEvent(PacketReadRDOReply, arr);
        }

        public event PacketReadTDOReplyDelegate PacketReadTDOReply;

        void Internal_CFG_TX_TDO(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            byte[] arr = new byte[MAX_DIG_OUT];

            for (int i = 0; i < MAX_DIG_OUT; i++)
            {
                arr[i] = packet[pos++];
            }

            RaiseEvent(PacketReadTDOReply, arr);
        }

        public event PacketReadNDOReplyDelegate PacketReadNDOReply;

        void Internal_CFG_TX_NDO(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            byte[] arr = new byte[MAX_DIG_OUT];

            for (int i = 0; i < MAX_DIG_OUT; i++)
            {
                arr[i] = packet[pos++];
            }

            RaiseEvent(PacketReadNDOReply, arr);
        }

        public event PacketWriteTDOReplyDelegate PacketWriteTDOReply;

        void Internal_CFG_RX_TDO(byte[] packet)
        {
            RaiseEvent(PacketWriteTDOReply);
        }

        public event PacketWriteNDOReplyDelegate PacketWriteNDOReply;

        void Internal_CFG_RX_NDO(byte[] packet)
        {
            RaiseEvent(PacketWriteNDOReply);
        }

        public event PacketReadAnalogCalibrationReplyDelegate PacketReadAnalogCalibrationReply;

        /// <summary>
        /// Fills arrays shaped [channel, range] in the same order SendWriteAnalogCalibration writes
        /// them.
        /// </summary>
        void Internal_CFG_TX_ANLCAL(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            byte[,] anlInZero = new byte[7, 3];
            byte[,] anlInOffset = new byte[7, 3];
            ushort[,] anlInGain = new ushort[7, 3];

            ushort[] anlOutOffset = new ushort[2];
            ushort[] anlOutGain = new ushort[2];

            byte[,] anlDiffInZero = new byte[2, 3];
            byte[,] anlDiffInOffset = new byte[2, 3];
            ushort[,] anlDiffInGain = new ushort[2, 3];

            for (int i = 0; i < 7; i++)
            {

                for (int j = 0; j < 3; j++)
                {
                    anlInZero[i, j] = packet[pos++];
                }

                for (int j = 0; j < 3; j++)
                {
                    anlInOffset[i, j] = packet[pos++];
                }

                for (int j = 0; j < 3; j++)
                {
                    anlInGain[i, j] = PacketExtractUInt16_LE(ref packet, ref pos);
                }
            }

            for (int i = 0; i < 2; i++)
            {
                anlOutOffset[i] = PacketExtractUInt16_LE(ref packet, ref pos);
                anlOutGain[i] = PacketExtractUInt16_LE(ref packet, ref pos);
            }

            // The differential block is 2 × (3 + 3 + 3 × 2) = 24 bytes, the same number as
            // CFG_TX_EMASK's value 0x18. It is read only if it ends before the checksum byte;
            // otherwise the differential arrays stay all zero. With the full 116-byte block the
            // packet is 121 bytes, and 96 + 24 = 120 passes the test.
            if (pos + CFG_TX_EMASK < packet.GetLength(0))
            {
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        anlDiffInZero[i, j] = packet[pos++];
                    }

                    for (int j = 0; j < 3; j++)
                    {
                        anlDiffInOffset[i, j] = packet[pos++];
                    }

                    for (int j = 0; j < 3; j++)
                    {
                        anlDiffInGain[i, j] = PacketExtractUInt16_LE(ref packet, ref pos);
                    }
                }
            }

            RaiseEvent(
                PacketReadAnalogCalibrationReply,
                anlInZero,
                anlInOffset,
                anlInGain,
                anlOutOffset,
                anlOutGain,
                anlDiffInZero,
                anlDiffInOffset,
                anlDiffInGain);
        }

        public event PacketWriteAnalogCalibrationReplyDelegate PacketWriteAnalogCalibrationReply;

        void Internal_CFG_RX_ANLCAL(byte[] packet)
        {
            RaiseEvent(PacketWriteAnalogCalibrationReply);
        }

        public event PacketReadRawADCChannelReplyDelegate PacketReadRawADCChannelReply;

        /// <summary>
        /// One two-byte value, read with the plain (not _LE) helper.
        /// </summary>
        void Internal_CFG_RD_ADC(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            ushort value = PacketExtractUInt16(ref packet, ref pos);

            RaiseEvent(PacketReadRawADCChannelReply, value);
        }

        public event PacketReadRAIReplyDelegate PacketReadRAIReply;

        /// <summary>
        /// Reads 128 two-byte values, 256 payload bytes, into a new array. The other analog readers
        /// below use the same layout.
        /// </summary>
        void Internal_CFG_TX_RAI(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            ushort[] arr = new ushort[MAX_ANL_IN];

            for (int i = 0; i < MAX_ANL_IN; i++)
            {
                arr[i] = PacketExtractUInt16(ref packet, ref pos);
            }

            RaiseEvent(PacketReadRAIReply, arr);
        }

        public event PacketReadTAIReplyDelegate PacketReadTAIReply;

        void Internal_CFG_TX_TAI(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            ushort[] arr = new ushort[MAX_ANL_IN];

            for (int i = 0; i < MAX_ANL_IN; i++)
            {
                arr[i] = PacketExtractUInt16(ref packet, ref pos);
            }

            RaiseEvent(PacketReadTAIReply, arr);
        }

        public event PacketReadNAIReplyDelegate PacketReadNAIReply;

        void Internal_CFG_TX_NAI(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            ushort[] arr = new ushort[MAX_ANL_IN];

            for (int i = 0; i < MAX_ANL_IN; i++)
            {
                arr[i] = PacketExtractUInt16(ref packet, ref pos);
            }

            RaiseEvent(PacketReadNAIReply, arr);
        }

        public event PacketReadRAOReplyDelegate PacketReadRAOReply;

        void Internal_CFG_TX_RAO(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            ushort[] arr = new ushort[MAX_ANL_OUT];

            for (int i = 0; i < MAX_ANL_OUT; i++)
            {
                arr[i] = PacketExtractUInt16(ref packet, ref pos);
            }

            RaiseEvent(PacketReadRAOReply, arr);
        }

        public event PacketReadTAOReplyDelegate PacketReadTAOReply;

        void Internal_CFG_TX_TAO(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            ushort[] arr = new ushort[MAX_ANL_OUT];

            for (int i = 0; i < MAX_ANL_OUT; i++)
            {
                arr[i] = PacketExtractUInt16(ref packet, ref pos);
            }

            RaiseEvent(PacketReadTAOReply, arr);
        }

        public event PacketReadNAOReplyDelegate PacketReadNAOReply;

        void Internal_CFG_TX_NAO(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            ushort[] arr = new ushort[MAX_ANL_OUT];

            for (int i = 0; i < MAX_ANL_OUT; i++)
            {
                arr[i] = PacketExtractUInt16(ref packet, ref pos);
            }

            RaiseEvent(PacketReadNAOReply, arr);
        }

        public event PacketWriteTAOReplyDelegate PacketWriteTAOReply;

        void Internal_CFG_RX_TAO(byte[] packet)
        {
            RaiseEvent(PacketWriteTAOReply);
        }

        public event PacketWriteNAOReplyDelegate PacketWriteNAOReply;

        void Internal_CFG_RX_NAO(byte[] packet)
        {
            RaiseEvent(PacketWriteNAOReply);
        }

        public event PacketWriteHardwareConfigReplyDelegate PacketWriteHardwareConfigReply;

        void Internal_CFG_RX_ANLCONFIG(byte[] packet)
        {
            RaiseEvent(PacketWriteHardwareConfigReply);
        }

        public event PacketReadHardwareConfigReplyDelegate PacketReadHardwareConfigReply;

        /// <summary>
        /// Decodes the bytes written by SendWriteAnalogHardwareConfig. The range comes from bits
        /// 0–1. Channels 1 and 3 are differential when bit 0x08 is clear. Channels 5 and 6 have
        /// their input flag set when bit 0x04 is set. The flag bits of channels 2 and 4 are not
        /// reported.
        /// </summary>
        void Internal_CFG_TX_ANLCONFIG(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            AnalogRange a1Range = (AnalogRange)(packet[pos] & 0x03);
            bool a1Diff = ((packet[pos] & 0x08) == 0);
            AnalogRange a2Range = (AnalogRange)(packet[pos + 1] & 0x03);
            AnalogRange a3Range = (AnalogRange)(packet[pos + 2] & 0x03);
            bool a3Diff = ((packet[pos + 2] & 0x08) == 0);
            AnalogRange a4Range = (AnalogRange)(packet[pos + 3] & 0x03);
            AnalogRange a5Range = (AnalogRange)(packet[pos + 4] & 0x03);
            bool a5Input = ((packet[pos + 4] & 0x04) != 0);
            AnalogRange a6Range = (AnalogRange)(packet[pos + 5] & 0x03);
            bool a6Input = ((packet[pos + 5] & 0x04) != 0);

            RaiseEvent(PacketReadHardwareConfigReply,
                a1Range,
                a1Diff,
                a2Range,
                a3Range,
                a3Diff,
                a4Range,
                a5Range,
                a5Input,
                a6Range,
                a6Input);
        }

        public event PacketReadSlaveRadioConfigReplyDelegate PacketReadSlaveRadioConfigReply;

        void Internal_CFG_TX_SLAVE(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            PollingPeriods pollRate = (PollingPeriods)PacketExtractUInt16(ref packet, ref pos);
            byte radioFlags = packet[pos++];
            byte pollMask = packet[pos++];
            byte forwardMask = packet[pos++];
            byte radioComms = packet[pos++];

            RaiseEvent(PacketReadSlaveRadioConfigReply, pollRate, radioFlags, pollMask, forwardMask, radioComms);
        }

        public event PacketWriteSlaveRadioConfigReplyDelegate PacketWriteSlaveRadioConfigReply;

        void Internal_CFG_RX_SLAVE(byte[] packet)
        {
            RaiseEvent(PacketWriteSlaveRadioConfigReply);
        }

        public event PacketReadModemSettingsReplyDelegate PacketReadModemSettingsReply;

        void Internal_CFG_TX_MODINIT(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            ModemType modemType = (ModemType)packet[pos++];
            byte modemFlags = packet[pos++];
            string modemInit = PacketExtractString(ref packet, ref pos, 32);
            string phoneNo = PacketExtractString(ref packet, ref pos, 16);
            // Skips the 20-byte backup number field that SendWriteModemSettings always writes
            // empty.
            pos += 20;
            byte longRetry = packet[pos++];
            ushort longDelay = PacketExtractUInt16(ref packet, ref pos);

            RaiseEvent(PacketReadModemSettingsReply, modemType, modemFlags, modemInit, phoneNo, longRetry, longDelay);
        }

        public event PacketWriteModemSettingsReplyDelegate PacketWriteModemSettingsReply;

        void Internal_CFG_RX_MODINIT(byte[] packet)
        {
            RaiseEvent(PacketWriteModemSettingsReply);
        }

        public event PacketWriteDNP3DeadbandReplyDelegate PacketWriteDNP3DeadbandReply;

        void Internal_CFG_RX_DNPDB(byte[] packet)
        {
            RaiseEvent(PacketWriteDNP3DeadbandReply);
        }

        public event PacketReadDNP3DeadbandReplyDelegate PacketReadDNP3DeadbandReply;

        /// <summary>
        /// Reads 128 two-byte deadbands with the same helper SendWriteDNP3Deadband writes them
        /// with.
        /// </summary>
        void Internal_CFG_TX_DNPDB(byte[] packet)
        {
            int pos = POS_PAYLOAD;

            ushort[] deadbands = new ushort[128];

            for (int i = 0; i < 128; i++)
            {
                deadbands[i] = PacketExtractUInt16(ref packet, ref pos);
            }

            RaiseEvent(PacketReadDNP3DeadbandReply, deadbands);
        }

        public event PacketWriteDNP3SettingsReplyDelegate PacketWriteDNP3SettingsReply;

        void Internal_CFG_RX_DNP3(byte[] packet)
        {
            RaiseEvent(PacketWriteDNP3SettingsReply);
        }

        public event PacketReadDNP3SettingsReplyDelegate PacketReadDNP3SettingsReply;

        /// <summary>
        /// Starts from fixed defaults (master 1, slave 2, class delays 5, 10 and 10, timeout and
        /// retry 10, others 0). They are overwritten only when the packet is longer than 10 bytes,
        /// i.e. has more than 5 payload bytes. A short reply therefore raises the event with the
        /// defaults; a longer one must hold all 14 payload bytes.
        /// </summary>
        void Internal_CFG_TX_DNP3(byte[] packet)
        {
            ushort masterAddr = 1;
            ushort slaveAddr = 2;
            byte extendedDI = 0;
            byte extendedDO = 0;
            byte extendedAI = 0;
            byte extendedAO = 0;
            byte allowUnsolicited = 0;
            byte maxUnsolC1Delay = 5;
            byte maxUnsolC2Delay = 10;
            byte maxUnsolC3Delay = 10;
            byte unsolConfTimeout = 10;
            byte unsolRetryDelay = 10;

            if (packet.GetLength(0) > 10)
            {
                //old firmware does not support these parameters.
                int pos = POS_PAYLOAD;
                masterAddr = PacketExtractUInt16(ref packet, ref pos);
                slaveAddr = PacketExtractUInt16(ref packet, ref pos);
                extendedDI = packet[pos++];
                extendedDO = packet[pos++];
                extendedAI = packet[pos++];
                extendedAO = packet[pos++];
                allowUnsolicited = packet[pos++];
                maxUnsolC1Delay = packet[pos++];
                maxUnsolC2Delay = packet[pos++];
                maxUnsolC3Delay = packet[pos++];
                unsolConfTimeout = packet[pos++];
                unsolRetryDelay = packet[pos++];
            }

            RaiseEvent(PacketReadDNP3SettingsReply,
                masterAddr,
                slaveAddr,
                extendedDI,
                extendedDO,
                extendedAI,
                extendedAO,
                allowUnsolicited,
                maxUnsolC1Delay,
                maxUnsolC2Delay,
                maxUnsolC3Delay,
                unsolConfTimeout,
                unsolRetryDelay);
        }

        public event PacketReadDLRecordReqReplyDelegate PacketReadDLRecordReqReply;

        void Internal_CFG_RX_DL_RECORD_REQ(byte[] packet)
        {
            RaiseEvent(PacketReadDLRecordReqReply);
        }

        public event PacketReadDLRecordReplyDelegate PacketReadDLRecordReply;

        /// <summary>
        /// The length field counts payload plus checksum. Subtracting 7 removes the record number,
        /// the four-byte index, the padding byte and the checksum, leaving the text length. A
        /// length field of 32 gives 25 text bytes, copied from just after the padding. With no
        /// text, the event receives null rather than an empty array.
        /// </summary>
        void Internal_CFG_TX_DL_RECORD_LIST(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            byte recNo = packet[pos++];
            uint recIndex = PacketExtractUInt32(ref packet, ref pos);
            pos++;	// Skip padding
            int len = ((packet[POS_LEN_HI]) * 256 + (packet[POS_LEN_LO])) - 7;

            byte[] txtData = null;

            if (len > 0)
            {
                txtData = new byte[len];
                Array.Copy(packet, pos, txtData, 0, len);
            }

            RaiseEvent(PacketReadDLRecordReply, recNo, recIndex, txtData);
        }

        public event PacketReadDLRecordAckReplyDelegate PacketReadDLRecordAckReply;

        void Internal_CFG_RX_DL_RECORD_ACK(byte[] packet)
        {
            RaiseEvent(PacketReadDLRecordAckReply);
        }

        public event PacketProductionTestCommandReplyDelegate PacketProductionTestCommandReply;

        void Internal_CFG_RX_PRTST(byte[] packet)
        {
            RaiseEvent(PacketProductionTestCommandReply);
        }

        public event PacketProductionTestResultReplyDelegate PacketProductionTestResultReply;

        /// <summary>
        /// The size of the result depends on the test. A MAC test carries six bytes, formatted like
        /// the firmware reply's MAC; the temperature test carries one byte; every other test
        /// carries a 32-bit value. That value is cast to int, so values from 0x80000000 upward
        /// arrive negative.
        /// </summary>
        void Internal_CFG_TX_PRTST(byte[] packet)
        {
            int pos = POS_PAYLOAD;
            SelfTestIds resultType = (SelfTestIds)packet[pos++];
            SelfTestResultIds resultValue = (SelfTestResultIds)packet[pos++];

            int result = 0;
            string MACAddr = string.Empty;

            switch (resultType)
            {
                case SelfTestIds.MAC_ADDR_TEST:
                    MACAddr = String.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}", packet[pos], packet[pos + 1], packet[pos + 2], packet[pos + 3], packet[pos + 4], packet[pos + 5]);
                    pos += 6;
                    break;

                case SelfTestIds.TEMP_SENSOR_TEST:
                    result = packet[pos++];
                    break;

                case SelfTestIds.RTC_TEST:
                    result = (int)PacketExtractUInt32(ref packet, ref pos);
                    break;

                default:
                    result = (int)PacketExtractUInt32(ref packet, ref pos);
                    break;
            }

            RaiseEvent(PacketProductionTestResultReply, resultType, resultValue, result, MACAddr);
        }

        /// <summary>
        /// Raised from this class for timeouts, checksum failures and unsupported-function replies,
        /// each with a short text.
        /// </summary>
        public override event PacketReplyFailureDelegate PacketReplyFailure;

        #endregion

        #region Datatypes
        /// <summary>
        /// Signature shared by every handler in the table. It receives the whole packet, header and
        /// checksum included, which is why each handler starts reading at POS_PAYLOAD.
        /// </summary>
        private delegate void PktHandler(byte[] pkt);
        #endregion

        #region Initialisation
        /// <summary>
        /// Maps command codes, boxed as int, to their handlers. ProcessIncomingData looks them up
        /// with an int as well; a key boxed as byte never equals an int key, so both sides must
        /// stay int.
        /// </summary>
        private Hashtable _htPacketHandlers;

        /// <summary>
        /// Registers one handler per reply code. Hashtable.Add throws ArgumentException on a
        /// duplicate key, so adding a code twice fails at construction. A code with no entry is
        /// silently ignored by ProcessIncomingData.
        /// </summary>
        public XL4PacketHandler()
        {
            _htPacketHandlers = new Hashtable();
            _htPacketHandlers.Add(CFG_OK_CHK, new PktHandler(Internal_CFG_OK_CHK));
            _htPacketHandlers.Add(CFG_TX_REV, new PktHandler(Internal_CFG_TX_REV));
            _htPacketHandlers.Add(CFG_TX_RTC, new PktHandler(Internal_CFG_TX_RTC));
            _htPacketHandlers.Add(CFG_RX_RTC, new PktHandler(Internal_CFG_RX_RTC));
            _htPacketHandlers.Add(CFG_RX_SERNO, new PktHandler(Internal_CFG_RX_SERNO));
            _htPacketHandlers.Add(CFG_TX_STAT, new PktHandler(Internal_CFG_TX_STAT));
            _htPacketHandlers.Add(CFG_TX_RCAL, new PktHandler(Internal_CFG_TX_RCAL));
            _htPacketHandlers.Add(CFG_CLR_RST, new PktHandler(Internal_CFG_CLR_RST));
            _htPacketHandlers.Add(CFG_ERASE, new PktHandler(Internal_CFG_ERASE));
            _htPacketHandlers.Add(CFG_SET_DLP, new PktHandler(Internal_CFG_SET_DLP));
            _htPacketHandlers.Add(CFG_RX_DLP, new PktHandler(Internal_CFG_RX_DLP));
            _htPacketHandlers.Add(CFG_TX_DLPSTATS, new PktHandler(Internal_CFG_TX_DLPSTATS));
            _htPacketHandlers.Add(CFG_TX_EMASK, new PktHandler(Internal_CFG_TX_EMASK));
            _htPacketHandlers.Add(CFG_RX_EMASK, new PktHandler(Internal_CFG_RX_EMASK));
            _htPacketHandlers.Add(CFG_CLR_DLPSTATS, new PktHandler(Internal_CFG_CLR_DLPSTATS));
            _htPacketHandlers.Add(CFG_RX_TCP_SETTINGS, new PktHandler(Internal_CFG_RX_TCP_SETTINGS));
            _htPacketHandlers.Add(CFG_TX_TCP_SETTINGS, new PktHandler(Internal_CFG_TX_TCP_SETTINGS));
            _htPacketHandlers.Add(CFG_TX_PRTST, new PktHandler(Internal_CFG_TX_PRTST));
            _htPacketHandlers.Add(CFG_RX_PRTST, new PktHandler(Internal_CFG_RX_PRTST));
            _htPacketHandlers.Add(CFG_RX_DL_RECORD_REQ, new PktHandler(Internal_CFG_RX_DL_RECORD_REQ));
            _htPacketHandlers.Add(CFG_TX_DL_RECORD_LIST, new PktHandler(Internal_CFG_TX_DL_RECORD_LIST));
            _htPacketHandlers.Add(CFG_RX_DL_RECORD_ACK, new PktHandler(Internal_CFG_RX_DL_RECORD_ACK));
            _htPacketHandlers.Add(CFG_TX_IDTA, new PktHandler(Internal_CFG_TX_IDTA));
            _htPacketHandlers.Add(CFG_RX_IDTA, new PktHandler(Internal_CFG_RX_IDTA));
            _htPacketHandlers.Add(CFG_TX_COSMSK, new PktHandler(Internal_CFG_TX_COSMSK));
            _htPacketHandlers.Add(CFG_RX_COSMSK, new PktHandler(Internal_CFG_RX_COSMSK));
            _htPacketHandlers.Add(CFG_TX_DNPDB, new PktHandler(Internal_CFG_TX_DNPDB));
            _htPacketHandlers.Add(CFG_RX_DNPDB, new PktHandler(Internal_CFG_RX_DNPDB));
            _htPacketHandlers.Add(CFG_RX_DNP3, new PktHandler(Internal_CFG_RX_DNP3));
            _htPacketHandlers.Add(CFG_TX_DNP3, new PktHandler(Internal_CFG_TX_DNP3));
            _htPacketHandlers.Add(CFG_TX_RS232DATA, new PktHandler(Internal_CFG_TX_RS232DATA));
            _htPacketHandlers.Add(CFG_RX_RS232DATA, new PktHandler(Internal_CFG_RX_RS232DATA));
            _htPacketHandlers.Add(CFG_TX_RDI, new PktHandler(Internal_CFG_TX_RDI));
            _htPacketHandlers.Add(CFG_TX_TDI, new PktHandler(Internal_CFG_TX_TDI));
            _htPacketHandlers.Add(CFG_TX_NDI, new PktHandler(Internal_CFG_TX_NDI));
            _htPacketHandlers.Add(CFG_TX_RDO, new PktHandler(Internal_CFG_TX_RDO));
            _htPacketHandlers.Add(CFG_TX_TDO, new PktHandler(Internal_CFG_TX_TDO));
            _htPacketHandlers.Add(CFG_TX_NDO, new PktHandler(Internal_CFG_TX_NDO));
            _htPacketHandlers.Add(CFG_RX_TDO, new PktHandler(Internal_CFG_RX_TDO));
            _htPacketHandlers.Add(CFG_RX_NDO, new PktHandler(Internal_CFG_RX_NDO));
            _htPacketHandlers.Add(CFG_TX_RAI, new PktHandler(Internal_CFG_TX_RAI));
            _htPacketHandlers.Add(CFG_TX_TAI, new PktHandler(Internal_CFG_TX_TAI));
            _htPacketHandlers.Add(CFG_TX_NAI, new PktHandler(Internal_CFG_TX_NAI));
            _htPacketHandlers.Add(CFG_TX_RAO, new PktHandler(Internal_CFG_TX_RAO));
            _htPacketHandlers.Add(CFG_TX_TAO, new PktHandler(Internal_CFG_TX_TAO));
            _htPacketHandlers.Add(CFG_TX_NAO, new PktHandler(Internal_CFG_TX_NAO));
            _htPacketHandlers.Add(CFG_RX_TAO, new PktHandler(Internal_CFG_RX_TAO));
            _htPacketHandlers.Add(CFG_RX_NAO, new PktHandler(Internal_CFG_RX_NAO));
            _htPacketHandlers.Add(CFG_RST_TEMPS, new PktHandler(Internal_CFG_RST_TEMPS));
            _htPacketHandlers.Add(CFG_RX_BATTALMS, new PktHandler(Internal_CFG_RX_BATTALMS));
            _htPacketHandlers.Add(CFG_TX_BATTALMS, new PktHandler(Internal_CFG_TX_BATTALMS));
            _htPacketHandlers.Add(CFG_TX_CODE, new PktHandler(Internal_CFG_TX_CODE));
            _htPacketHandlers.Add(CFG_RX_ANLCONFIG, new PktHandler(Internal_CFG_RX_ANLCONFIG));
            _htPacketHandlers.Add(CFG_TX_ANLCONFIG, new PktHandler(Internal_CFG_TX_ANLCONFIG));
            _htPacketHandlers.Add(CFG_RX_ANLCAL, new PktHandler(Internal_CFG_RX_ANLCAL));
            _htPacketHandlers.Add(CFG_TX_ANLCAL, new PktHandler(Internal_CFG_TX_ANLCAL));
            _htPacketHandlers.Add(CFG_RD_ADC, new PktHandler(Internal_CFG_RD_ADC));
            _htPacketHandlers.Add(CFG_RX_Q04_ADDR, new PktHandler(Internal_CFG_RX_Q04_ADDR));
            _htPacketHandlers.Add(CFG_TX_Q04_ADDR, new PktHandler(Internal_CFG_TX_Q04_ADDR));
            _htPacketHandlers.Add(CFG_TX_CAL, new PktHandler(Internal_CFG_TX_CAL));
            // The monitor on/off commands are answered with an empty reply, handled the same way.
            _htPacketHandlers.Add(CFG_RS232_MON, new PktHandler(Internal_CFG_TX_CAL));
            _htPacketHandlers.Add(CFG_232MON_OFF, new PktHandler(Internal_CFG_TX_CAL));
            _htPacketHandlers.Add(CFG_COM_MON, new PktHandler(Internal_CFG_TX_CAL));
            _htPacketHandlers.Add(CFG_COMMON_OFF, new PktHandler(Internal_CFG_TX_CAL));
            _htPacketHandlers.Add(CFG_IPB_MON, new PktHandler(Internal_CFG_TX_CAL));
            _htPacketHandlers.Add(CFG_IPBMON_OFF, new PktHandler(Internal_CFG_TX_CAL));
            _htPacketHandlers.Add(CFG_RX_PKTCFG, new PktHandler(Internal_CFG_RX_PKTCFG));
            _htPacketHandlers.Add(CFG_TX_PKTCFG, new PktHandler(Internal_CFG_TX_PKTCFG));
            _htPacketHandlers.Add(CFG_RX_RADIOCFG, new PktHandler(Internal_CFG_RX_RADIOCFG));
            _htPacketHandlers.Add(CFG_TX_RADIOCFG, new PktHandler(Internal_CFG_TX_RADIOCFG));
            _htPacketHandlers.Add(CFG_RX_RS232BDATA, new PktHandler(Internal_CFG_RX_RS232BDATA));
            _htPacketHandlers.Add(CFG_TX_RS232BDATA, new PktHandler(Internal_CFG_TX_RS232BDATA));
            _htPacketHandlers.Add(CFG_TX_PLCDATA, new PktHandler(Internal_CFG_TX_PLCDATA));
            _htPacketHandlers.Add(CFG_RX_PLCDATA, new PktHandler(Internal_CFG_RX_PLCDATA));
            _htPacketHandlers.Add(CFG_RX_MODBUSSLAVELOOP, new PktHandler(Internal_CFG_RX_MODBUSSLAVELOOP));
            _htPacketHandlers.Add(CFG_TX_MODBUSSLAVELOOP, new PktHandler(Internal_CFG_TX_MODBUSSLAVELOOP));
            _htPacketHandlers.Add(CFG_RX_MODBUSPROTOCOL, new PktHandler(Internal_CFG_RX_MODBUSPROTOCOL));
            _htPacketHandlers.Add(CFG_TX_MODBUSPROTOCOL, new PktHandler(Internal_CFG_TX_MODBUSPROTOCOL));
            _htPacketHandlers.Add(CFG_RX_SDI12CONFIG, new PktHandler(Internal_CFG_RX_SDI12CONFIG));
            _htPacketHandlers.Add(CFG_TX_SDI12CONFIG, new PktHandler(Internal_CFG_TX_SDI12CONFIG));
            _htPacketHandlers.Add(CFG_RX_SDI12MEASUREMENT, new PktHandler(Internal_CFG_RX_SDI12MEASUREMENT));
            _htPacketHandlers.Add(CFG_TX_SDI12MEASUREMENT, new PktHandler(Internal_CFG_TX_SDI12MEASUREMENT));
            _htPacketHandlers.Add(CFG_RX_SLAVE, new PktHandler(Internal_CFG_RX_SLAVE));
            _htPacketHandlers.Add(CFG_TX_SLAVE, new PktHandler(Internal_CFG_TX_SLAVE));
            _htPacketHandlers.Add(CFG_TX_MODINIT, new PktHandler(Internal_CFG_TX_MODINIT));
            _htPacketHandlers.Add(CFG_RX_MODINIT, new PktHandler(Internal_CFG_RX_MODINIT));
            _htPacketHandlers.Add(CFG_TX_RUNTIME, new PktHandler(Internal_CFG_TX_RUNTIME));
            _htPacketHandlers.Add(CFG_RX_RUNTIME, new PktHandler(Internal_CFG_RX_RUNTIME));
            _htPacketHandlers.Add(CFG_RX_GPRS, new PktHandler(Internal_CFG_RX_GPRS));
            _htPacketHandlers.Add(CFG_TX_GPRS, new PktHandler(Internal_CFG_TX_GPRS));
            _htPacketHandlers.Add(CFG_VF_GPRS, new PktHandler(Internal_CFG_VF_GPRS));
            _htPacketHandlers.Add(CFG_TX_PKT_DATA, new PktHandler(Internal_CFG_TX_PKT_DATA));
        }
        #endregion

        #region Abstract Methods implementation
        /// <summary>
        /// Fixed line speed reported to the base class.
        /// </summary>
        protected override int BaudRate()
        {
            return 115200;
        }

        /// <summary>
        /// The ping doubles as the identity probe. Its reply reaches Internal_CFG_OK_CHK, which
        /// reports a found device while _deviceSearch is set.
        /// </summary>
        protected override void SendIdentityPacket()
        {
            SendXL4PingPacket();
        }

        /// <summary>
        /// Lets the base class handle the timeout first, then tells subscribers through
        /// PacketReplyFailure with the text "Packet Timeout".
        /// </summary>
        protected override void PacketTimeout()
        {
            base.PacketTimeout();
            RaiseEvent(PacketReplyFailure, "Packet Timeout");
        }

        #endregion

        #region Packet Processing
        /// <summary>
        /// Takes at most one complete packet from _rcvBuffer while holding _rcvBufferLock. The
        /// checksum test, dispatch and events then run outside the lock, and the lock is taken
        /// again to trim the buffer afterwards.
        /// </summary>
        protected override void ProcessIncomingData()
        {
            List<byte> buffer = null;
            int packetLength = 0;
            lock (_rcvBufferLock)
            {
                if (_rcvBuffer.Count > 0)
                {
                    bool foundSync = false;
                    // Drops bytes until the first one is the sync byte. If none is found, the
                    // buffer ends up empty and nothing more happens until new data arrives.
                    while (!foundSync && (_rcvBuffer.Count > 0))
                    {
                        if (_rcvBuffer[0] == PACKET_SYNC)
                        {
                            foundSync = true;
                        }
                        else
                        { //skip
                            _rcvBuffer.RemoveAt(0);
                        }
                    }
                    if (_rcvBuffer.Count >= PACKET_MIN_SIZE)
                    { //need at least 4 bytes to get the length
                        // The total size is the payload offset plus the length field, so length
                        // 0x0005 gives 9 bytes. Until that many bytes are buffered, buffer stays
                        // null.
                        packetLength = POS_PAYLOAD + ((_rcvBuffer[POS_LEN_HI] * 256) + _rcvBuffer[POS_LEN_LO]);
                        if (_rcvBuffer.Count >= packetLength)
                        {
                            buffer = new List<byte>();
                            buffer.AddRange(Comms.Helper.ByteListHelper.SubByteList(_rcvBuffer, POS_SYNC, packetLength));
                        }
                    }
                }
            }

            if (buffer == null)
            { //wait for a complete packet
                return;
            }

            byte[] packet = buffer.ToArray();

            // Runs the checksum over every byte after the sync, the checksum included; a valid
            // packet gives zero. On failure, PacketReplyFailure reports the current packet id and
            // the whole receive buffer is discarded, including any later packets in it.
            byte checksumResult = Checksum.CalcChecksum(ref packet, (packetLength - 1), 1);

            if (checksumResult != 0)
            {
                RaiseEvent(PacketReplyFailure, String.Format("Checksum Failed: 0x{0:X4}", _curPacketId));
                _rcvBuffer.Clear();
                return;
            }

            // A reply of length 4 whose three payload bytes all equal 0x15 (the CFG_RX_DLP value)
            // is reported as an unsupported function code. No handler runs in that case, so
            // _timeout is left as it was.
            if (buffer[POS_LEN_LO] == 4 && buffer[4] == CFG_RX_DLP && buffer[5] == CFG_RX_DLP && buffer[6] == CFG_RX_DLP)
            {
                RaiseEvent(PacketReplyFailure, String.Format("Function code not supported: 0x{0:X4}", _curPacketId));
            }
            else
            {
                int cmd = buffer[POS_CMD];
                // cmd is an int, matching the int keys added in the constructor. An unknown code
                // finds no handler and also leaves _timeout unchanged.
                PktHandler oPacketHandler = (PktHandler)this._htPacketHandlers[cmd];
                if (oPacketHandler != null)
                {
                    // The handler receives a fresh array copy; exceptions it throws are not caught
                    // here.
                    oPacketHandler(buffer.ToArray());
                    _timeout = 0; // Let the comms thread know we've got a reply, so it can issue the next packet
                }
            }

            lock (_rcvBufferLock)
            {
                // If bytes beyond this packet are buffered, only this packet's bytes are removed
                // and the method calls itself for the next packet, once per extra packet.
                // Otherwise the buffer is emptied. If the port is still open, the state returns to
                // IDLE and ProcessQueue is called to send whatever is waiting.
                if (packetLength < _rcvBuffer.Count)
                { //looks like we got more bytes in than we wanted
                    _rcvBuffer.RemoveRange(POS_SYNC, packetLength);
                    ProcessIncomingData();
                }
                else
                {
                    _rcvBuffer.Clear();
                    if (IsSerialPortOpen())
                    {
                        _portState = PortState.IDLE;
                        ProcessQueue();
                    }
                }
            }
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Keeps only the upper-case letters, in order. A name with none gives an empty string.
        /// </summary>
        private string TZNameToShortName(string TZName)
        {
            string shortName = string.Empty;
            for (int i = 0; i < TZName.Length; i++)
            {
                if (Char.IsUpper(TZName[i]))
                {
                    shortName += TZName[i];
                }
            }
            return shortName;
        }

        /// <summary>
        /// Maps a port A device type to the Ethernet settings' device code. Six types get 0x01 to
        /// 0x06; every other type, NOTCNFG included, gets 0x00.
        /// </summary>
        public byte RS232ATypeToEthernetType(PortDeviceType rs232AType)
        {
            switch (rs232AType)
            {
                case PortDeviceType.BASECOMS:
                    return 0x01;

                case PortDeviceType.SLAVERADIO:
                    return 0x02;

                case PortDeviceType.DNP3:
                    return 0x03;

                case PortDeviceType.MODBUS_SLAVELOOP:
                    return 0x04;

                case PortDeviceType.MODBUS:
                    return 0x05;

                case PortDeviceType.PLCMOD:
                    return 0x06;

                default:
                    return 0x00;
            }
        }

        /// <summary>
        /// Inverse of RS232ATypeToEthernetType for codes 0x01 to 0x06. Any other code reads back as
        /// NOTCNFG, so a type that was sent as 0x00 comes back as NOTCNFG.
        /// </summary>
        public PortDeviceType EthernetTypeToRS232AType(byte ethernetType)
        {
            switch (ethernetType)
            {
                case 0x01:
                    return PortDeviceType.BASECOMS;

                case 0x02:
                    return PortDeviceType.SLAVERADIO;

                case 0x03:
                    return PortDeviceType.DNP3;

                case 0x04:
                    return PortDeviceType.MODBUS_SLAVELOOP;

                case 0x05:
                    return PortDeviceType.MODBUS;

                case 0x06:
                    return PortDeviceType.PLCMOD;

                default:
                    return PortDeviceType.NOTCNFG;
            }
        }

        /// <summary>
        /// Some port B codes equal the enum value (BASECOMS 5, MTPC 6, MOXA 7, MODBUS 8, DNP3 9,
        /// SDI12 21 as 0x15), but others do not (PLCMOD 1 becomes 0x04, SLAVERADIO 12 becomes 0x0F,
        /// DNP3_MOXA 13 becomes 0x0A). The enum value therefore cannot be sent to port B directly.
        /// Unlisted types, NOTCNFG included, give 0x03.
        /// </summary>
        public byte RS232ATypeToRS232BType(PortDeviceType rs232AType)
        {
            switch (rs232AType)
            {
                case PortDeviceType.FLEETLINK:
                    return 0x00;

                case PortDeviceType.LINE:
                    return 0x01;

                case PortDeviceType.RADIO_FSK:
                    return 0x02;

                case PortDeviceType.PLCMOD:
                    return 0x04;

                case PortDeviceType.BASECOMS:
                    return 0x05;

                case PortDeviceType.MTPC:
                    return 0x06;

                case PortDeviceType.MOXA:
                    return 0x07;

                case PortDeviceType.MODBUS:
                    return 0x08;

                case PortDeviceType.DNP3:
                    return 0x09;

                case PortDeviceType.DNP3_MOXA:
                    return 0x0A;

                case PortDeviceType.MODBUS_SLAVELOOP:
                    return 0x0C;

                case PortDeviceType.Q71_RADIO:
                    return 0x0D;

                case PortDeviceType.TAIT_FFSK_DATA:
                    return 0x0E;

                case PortDeviceType.SLAVERADIO:
                    return 0x0F;

                case PortDeviceType.SDI12:
                    return 0x15;

                default:
                    return 0x03;
            }
        }

        /// <summary>
        /// Inverse of RS232ATypeToRS232BType. The codes 0x03, 0x0B, 0x10 to 0x14 and anything above
        /// 0x15 read back as NOTCNFG, so the 0x03 default used for unlisted types round-trips to
        /// NOTCNFG.
        /// </summary>
        public PortDeviceType RS232BTypeToRS232AType(byte rs232BType)
        {
            switch (rs232BType)
            {
                case 0x00:
                    return PortDeviceType.FLEETLINK;

                case 0x01:
                    return PortDeviceType.LINE;

                case 0x02:
                    return PortDeviceType.RADIO_FSK;

                case 0x04:
                    return PortDeviceType.PLCMOD;

                case 0x05:
                    return PortDeviceType.BASECOMS;

                case 0x06:
                    return PortDeviceType.MTPC;

                case 0x07:
                    return PortDeviceType.MOXA;

                case 0x08:
                    return PortDeviceType.MODBUS;

                case 0x09:
                    return PortDeviceType.DNP3;

                case 0x0A:
                    return PortDeviceType.DNP3_MOXA;

                case 0x0C:
                    return PortDeviceType.MODBUS_SLAVELOOP;

                case 0x0D:
                    return PortDeviceType.Q71_RADIO;

                case 0x0E:
                    return PortDeviceType.TAIT_FFSK_DATA;

                case 0x0F:
                    return PortDeviceType.SLAVERADIO;

                case 0x15:
                    return PortDeviceType.SDI12;

                default:
                    return PortDeviceType.NOTCNFG;
            }
        }

        #endregion
    }
}
