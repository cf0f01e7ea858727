/*
 * Runs a serial-port link to a device: it opens and soft-resets the port, sends queued packets one
 * at a time, and buffers received bytes for a subclass to parse. A 100 ms WinForms timer drives
 * reply timeouts, the pause after packets that expect no reply, and polling for the port
 * vanishing. The timer, the queue methods and the receive handler all share _portState and
 * _timeout. A packet leaves only from IDLE, which moves the state to WAIT_REPLY until the
 * countdown expires or other code resets it. Device search opens each listed port in turn and
 * sends an identity packet, and a timeout or a failed FindDeviceReport moves it on to the next
 * port. Big-endian helpers write fields into _packetBuffer and read them back out of received
 * packets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using Comms.Helper;
using System.Diagnostics;

namespace Comms.Base
{
    public class PacketHandlerBase
    {
        /// <summary>
        /// Size of _packetBuffer. The BuildPacketAdd helpers do not check it, so writing past 1500
        /// bytes throws IndexOutOfRangeException.
        /// </summary>
        protected const int MAX_PACKET_SIZE = 1500;

        /// <summary>
        /// Raised through RaiseEvent with (bool found, string portName). A failed search reports
        /// false and an empty name.
        /// </summary>
        public virtual event DeviceFoundDelegate DeviceFound;

        /// <summary>
        /// Raised with one string naming the timed-out packet id.
        /// </summary>
        public virtual event PacketReplyFailureDelegate PacketReplyFailure;

        public event USBDisconnectedDelegate USBDisconnected;

        /// <summary>
        /// Empty whenever no port is open; disconnect polling and GetPortNumber depend on this.
        /// </summary>
        protected string _portName = string.Empty;
        /// <summary>
        /// Starts as CLOSED, because that is the enum default of _portState. DELAY is a forced gap
        /// after a packet that expects no reply.
        /// </summary>
        protected enum PortState
        {
            CLOSED = 0,
            IDLE,
            WAIT_REPLY,
            DELAY
        }

        protected FixedSerialPort _comPort;

        /// <summary>
        /// Guards _rcvBuffer, which is filled on the serial port's event thread; code that consumes
        /// the buffer should take the same lock.
        /// </summary>
        protected object _rcvBufferLock = new Object();
        protected List<byte> _rcvBuffer = new List<byte>();
        /// <summary>
        /// Ticks on the UI message loop, so every timeout below is counted in 100 ms steps.
        /// </summary>
        protected System.Windows.Forms.Timer tmrPacketTimeout = new System.Windows.Forms.Timer();

        /// <summary>
        /// Makes sure only one USBDisconnected event is raised per open port; OpenSerialPort clears
        /// it.
        /// </summary>
        protected bool _fIssuedDisconnectEvent = false;

        protected PortState _portState;

        protected object _timeoutLock = new Object();
        /// <summary>
        /// Remaining ticks of the current WAIT_REPLY or DELAY period, where 5 means about 500 ms.
        /// </summary>
        protected int _timeout;

        /// <summary>
        /// CreateOperation captures the SynchronizationContext that is current at construction, so
        /// events reach the thread that built this object.
        /// </summary>
        protected AsyncOperation _asyncOperation;

        protected bool m_debugPrintEnabled;

        /// <summary>
        /// Stays true through a search unless at least one port in the list opens.
        /// </summary>
        private bool m_allPortsInUse = true;
        public PacketHandlerBase()
        {
            _asyncOperation = AsyncOperationManager.CreateOperation(null);
            tmrPacketTimeout.Interval = 100;
            tmrPacketTimeout.Tick += new EventHandler(tmrPacketTimeout_Tick);
            tmrPacketTimeout.Enabled = true;
        }

        /// <summary>
        /// Any open port is closed first, which also empties the queue and the receive buffer. Open
        /// exceptions are swallowed, so IsOpen alone decides success. The two sleeps block the
        /// caller for about 350 ms.
        /// </summary>
        public bool OpenSerialPort(string serialPort)
        {
            if (_portState != PortState.CLOSED)
                CloseSerialPort();

            // The port always uses 8 data bits, no parity and one stop bit, at the rate from the
            // overridable BaudRate.
            _comPort = new Comms.Helper.FixedSerialPort(serialPort, BaudRate(), Parity.None, 8, StopBits.One);
            try
            {
                _comPort.Open();
            }
            catch (Exception)
            {
                
            }
            if (_comPort.IsOpen)
            {
                _comPort.DataReceived += new SerialDataReceivedEventHandler(ComPort_DataReceived);
                _comPort.ErrorReceived += new SerialErrorReceivedEventHandler(ComPort_ErrorReceived);

                _portState = PortState.IDLE;
                _portName = serialPort;	
                // Re-arms disconnect reporting for the newly opened port.
                _fIssuedDisconnectEvent = false;

                // Toggle the flow control lines to soft-reset the device
                _comPort.RtsEnable = true;
                _comPort.DtrEnable = true;
                System.Threading.Thread.Sleep(100);
                _comPort.RtsEnable = false;
                _comPort.DtrEnable = false;

                // Wait for the device to wake up, then send requests
                System.Threading.Thread.Sleep(250);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Subclasses override this to change the line speed used by OpenSerialPort.
        /// </summary>
        protected virtual int BaudRate()
        {
            return 57600;
        }

        void ComPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
           
        }

        /// <summary>
        /// Does nothing when already CLOSED. Otherwise pending packets and unparsed received bytes
        /// are discarded, and the cleared name stops disconnect polling.
        /// </summary>
        public void CloseSerialPort()
        {
            if (_portState != PortState.CLOSED)
            {
                try
                {
                    _comPort.Close();
                    _comPort.DataReceived -= new SerialDataReceivedEventHandler(ComPort_DataReceived);

                }
                catch (Exception)
                {
                    
                }
                _portState = PortState.CLOSED;
                _portName = string.Empty;
                _rcvBuffer.Clear();
                _packetQueue.Clear();
            }
        }

        /// <summary>
        /// Checks the port object itself rather than _portState.
        /// </summary>
        public bool IsSerialPortOpen()
        {
            if (_comPort != null)
                return _comPort.IsOpen;
            else
                return false;
        }

        /// <summary>
        /// Turns exceptions thrown outside the guarded Open call, such as from the port
        /// constructor, into a false result.
        /// </summary>
        public bool OpenPort(string port)
        {
            try
            {
                return OpenSerialPort(port);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the text after the first three characters, e.g. "COM12" gives 12. Names of three
        /// characters or fewer, or a non-numeric suffix, give 0.
        /// </summary>
        public int GetPortNumber()
        {
            string portName = _portName;
            int portNum = 0;

            if (portName.Length > 3)
            {
                int.TryParse(portName.Substring(3), out portNum);
            }

            return portNum;
        }
        /// <summary>
        /// Posts the call to the captured context rather than invoking inline. The delegate value
        /// is fixed when posting, a null delegate is skipped, and exceptions from handlers are
        /// swallowed.
        /// </summary>
        protected void RaiseEvent(Delegate eventDelegate, params Object[] args)
        {
            _asyncOperation.Post(delegate(object argobj)
            {
                if (eventDelegate != null)
                {
                    try
                    {
                        eventDelegate.DynamicInvoke(argobj as object[]);
                    }
                    catch
                    { }

                }
            }, args);

        }


        /// <summary>
        /// Disconnect detection runs before the countdown, so a vanished port is closed and no
        /// timeout is processed on that tick. E.g. a packet queued with timeout 5 reaches zero on
        /// the fifth tick and is then handled by state.
        /// </summary>
        private void tmrPacketTimeout_Tick(object sender, EventArgs e)
        {
            // First check to see if we got disconnected.
            if (CheckForUSBDisconnection())
            {
                CloseSerialPort();
                return;
            }

            lock (_timeoutLock)
            {
                if (_timeout > 0 && IsSerialPortOpen())
                {
                    _timeout--;
                    if (_timeout == 0)
                    {
                        switch(_portState)
                        {
                            // The post-send pause is over, so the next queued packet may go.
                            case(PortState.DELAY):
                                _portState = PortState.IDLE;
                                ProcessQueue();
                                break;
                            // PacketTimeout may close this port and open the next search port,
                            // whose identity packet can already be in WAIT_REPLY with a new
                            // timeout. The state is reset to IDLE only if that did not happen.
                            case(PortState.WAIT_REPLY):
                                PacketTimeout();
                                RaiseEvent(PacketReplyFailure, new object[] { string.Format("Network Packet Timeout: 0x{0:X4}", _curPacketId) });
                                if (_portState == PortState.WAIT_REPLY && _timeout == 0)
                                    _portState = PortState.IDLE;
                                ProcessQueue();
                                break;
                            // Reports the failure but leaves the state and the queue as they are.
                            case(PortState.IDLE):
                                PacketTimeout();
                                RaiseEvent(PacketReplyFailure, new object[] { string.Format("Network Packet Timeout: 0x{0:X4}", _curPacketId) });
 
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only on the first tick after the open port's name disappears from
        /// SerialPort.GetPortNames; later ticks return false until a port is reopened.
        /// </summary>
        private bool CheckForUSBDisconnection()
        {

            // First check to see if our port is still there.
            if (_portName == string.Empty)
                return false;
			
            // If we've already signaled a disconnect, just return false.
            if (_fIssuedDisconnectEvent)
                return false;

            // Second, get all of the currently installed ports.
            string[] ports = SerialPort.GetPortNames();

            // Third, check if our installed port is still there.
            foreach(string port in ports)
            {
                if (port != null)
                   if (port.CompareTo(_portName) == 0)
                       return false;
            }
            // Fourth, dispatch USB Disconnection event.
            _fIssuedDisconnectEvent = true;

            // Posted with no arguments, so handlers must take no parameters.
            RaiseEvent(USBDisconnected, null);

            return true;
        }

        /// <summary>
        /// Id of the last packet written, shown in timeout messages as four hex digits, e.g. 26
        /// becomes "0x001A".
        /// </summary>
        protected int _curPacketId;
        /// <summary>
        /// Runs on the serial port's worker thread, not the UI thread. It copies all bytes
        /// available now into _rcvBuffer and then parses on the same thread, swallowing any
        /// exception.
        /// </summary>
        void ComPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Now process the available data.
                byte[] data = new byte[_comPort.BytesToRead];
                _comPort.Read(data, 0, data.Length);

                #region Debug code

                if (m_debugPrintEnabled)
                {
                    DebugPrint(data, 32);
                    DebugPrintChars(data);
                }
                #endregion // Debug code

                lock (_rcvBufferLock)
                {
                    _rcvBuffer.AddRange(data);
                }
                ProcessIncomingData();
            }
            catch (Exception)
            {    
            }
        }

        /// <summary>
        /// Subclasses must override this to parse _rcvBuffer. The base throw is swallowed by
        /// ComPort_DataReceived.
        /// </summary>
        protected virtual void ProcessIncomingData()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Outside a device search a timeout has no effect here. During a search the current port
        /// is abandoned and the next one tried.
        /// </summary>
        protected virtual void PacketTimeout()
        {
            // When searching for a device, we advance to the next port
            if (_deviceSearch)
            {
                CloseSerialPort();
                _deviceSearchIndex++;
                SearchNextDevice();
            }
        }

        #region Device Identity
        /// <summary>
        /// Read after DeviceFound to tell "no device answered" apart from "no listed port could be
        /// opened".
        /// </summary>
        public bool AllPortsInUse
        {
            get
            {
                return m_allPortsInUse;
            }
        }
        protected bool _deviceSearch;
        protected string[] _deviceSearchList;
        protected int _deviceSearchIndex;


        /// <summary>
        /// Starts the search at the first port; the result arrives only through DeviceFound. An
        /// empty list reports false at once.
        /// </summary>
        public virtual void FindDevice(string[] portList)
        {
            _deviceSearch = true;
            _deviceSearchList = portList;
            _deviceSearchIndex = 0;
            m_allPortsInUse = true;
            SearchNextDevice();
        }

        /// <summary>
        /// A failure counts like a timeout and moves to the next port. On success the port is
        /// closed before DeviceFound is raised, so the caller must reopen it by name.
        /// </summary>
        public virtual void FindDeviceReport(bool fSuccess)
        {
            if (!fSuccess)
            {
                PacketTimeout();
                return;
            }
            string portName = _portName;
            CloseSerialPort();

            _deviceSearch = false;
            RaiseEvent(DeviceFound, new object[] { true, portName });

        }


        /// <summary>
        /// Skips ports that fail to open. GetUpperBound(0) is the last index, so with three ports
        /// the search ends when the index reaches 3.
        /// </summary>
        void SearchNextDevice()
        {

            // Find the next serial port that is avaialble
            while (true)
            {
                // Check for end of port list
                if (_deviceSearchIndex > _deviceSearchList.GetUpperBound(0))
                {
                    _deviceSearch = false;
                    RaiseEvent(DeviceFound, new object[] { false, "" });
                    return;
                }

                // Open next port
                if (OpenSerialPort(_deviceSearchList[_deviceSearchIndex]))
                    break;

                _deviceSearchIndex++;
            }

            m_allPortsInUse = false;
            // Wait for the device to boot up
            System.Threading.Thread.Sleep(200);

            SendIdentityPacket();
        }

        /// <summary>
        /// Must be overridden; it is called right after a search port opens. An exception thrown
        /// here reaches the caller of FindDevice or the timer tick.
        /// </summary>
        protected virtual void SendIdentityPacket()
        {
            throw new System.NotImplementedException();
        }


        #endregion // Device Identity
        #region Outbound Message Queue

        /// <summary>
        /// Timeout is in 100 ms ticks; zero means no reply is expected.
        /// </summary>
        protected class CQueueItem
        {
            public int PacketId;
            public int Timeout;
            public byte[] PacketData;
            public CQueueItem(int packetId, byte[] data, int timeout)
            {
                PacketId = packetId;
                Timeout = timeout;
                PacketData = data;
            }
        }
        // Packet Queue
        private Queue _packetQueue = new Queue();
		
		public int PacketQueueLength 
        {
	    	get 
            { 
                return _packetQueue.Count;
            }
		}
        
        /// <summary>
        /// Refuses packets while the port is closed. True means queued, not sent: the packet goes
        /// out only if the link is currently IDLE.
        /// </summary>
        protected bool AddToPacketQueue(int packetId, byte[] packet,int timeout)
        {
            if (_portState == PortState.CLOSED)
                return false;

            lock (_packetQueue.SyncRoot)
            { 
                _packetQueue.Enqueue(new CQueueItem(packetId,packet,timeout));
            }


            ProcessQueue();


            return true;
        }

        /// <summary>
        /// Default reply wait of 5 ticks, about 500 ms.
        /// </summary>
        protected bool AddToPacketQueue(int packetId, byte[] packet)
        {

            return AddToPacketQueue(packetId, packet, 5);

        }


        /// <summary>
        /// Sends at most one packet per call. Switching to WAIT_REPLY inside the lock stops a
        /// concurrent caller from sending a second one.
        /// </summary>
        protected void ProcessQueue()
        {
            CQueueItem queueItem = null;
            lock (_packetQueue.SyncRoot)
            {
                // If we are currently waiting for a reply, we cannot process queue

                if (PacketQueueLength == 0 || _portState != PortState.IDLE)
                    return;
				
                _portState = PortState.WAIT_REPLY;
                queueItem = (CQueueItem)_packetQueue.Dequeue();
            }

            try
            {
                _curPacketId = queueItem.PacketId;
                // The item is passed by ref so the hook can replace it; the id was captured
                // beforehand.
                PacketPreSendProcessing(ref queueItem);
                if (m_debugPrintEnabled)
                    DebugPrintChars(queueItem.PacketData);

                _comPort.Write(queueItem.PacketData, 0, queueItem.PacketData.GetLength(0));

                // NOTE:
                // This value is in 100s of miliseconds
                // 5 = 500 miliseconds
                lock (_timeoutLock)
                {
                    _timeout = queueItem.Timeout;

                    // If timeout value is zero, just send it, then wait a little before sending the next packet
                    if (_timeout == 0)
                    {
                        _portState = PortState.DELAY;
                        // Forces a gap of about 500 ms before the next packet when no reply is
                        // awaited.
                        _timeout = 5;
                    }
                }

            }
            catch (Exception )
            {
                // A failed write shuts the link down and drops every pending packet.
                CloseSerialPort();
                _packetQueue.Clear();
            }
        }

        /// <summary>
        /// No-op hook that runs just before each write.
        /// </summary>
        protected virtual void PacketPreSendProcessing(ref CQueueItem queueItem)
        {

        }

        #endregion // Outbound Message Queue

        #region Inbound Message Processing

        /// <summary>
        /// Shared scratch buffer. The helpers only advance _pktPos, so callers must set it before
        /// building a packet.
        /// </summary>
        protected byte[] _packetBuffer = new byte[PacketHandlerBase.MAX_PACKET_SIZE];
        protected int _pktPos;

        /// <summary>
        /// Writes whole seconds since 1970 as 4 big-endian bytes, e.g. 1970-01-01 00:01:05 gives 00
        /// 00 00 41. Dates before 1970 encode their distance from 1970, and values beyond the uint
        /// range throw OverflowException.
        /// </summary>
        protected void BuildPacketAddDateTime(DateTime dt)
        {
            DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan dts = dt - baseTime;

            uint d = Convert.ToUInt32(Math.Abs(dts.TotalSeconds));

            _packetBuffer[_pktPos++] = (byte)(d >> 24);
            _packetBuffer[_pktPos++] = (byte)(d >> 16);
            _packetBuffer[_pktPos++] = (byte)(d >> 8);
            _packetBuffer[_pktPos++] = (byte)(d);
        }

        /// <summary>
        /// Most significant byte first.
        /// </summary>
        protected void BuildPacketAddUInt64(UInt64 lValue)
        {
            _packetBuffer[_pktPos++] = (byte)(lValue >> 56);
            _packetBuffer[_pktPos++] = (byte)(lValue >> 48);
            _packetBuffer[_pktPos++] = (byte)(lValue >> 40);
            _packetBuffer[_pktPos++] = (byte)(lValue >> 32);
            _packetBuffer[_pktPos++] = (byte)(lValue >> 24);
            _packetBuffer[_pktPos++] = (byte)(lValue >> 16);
            _packetBuffer[_pktPos++] = (byte)(lValue >> 8);
            _packetBuffer[_pktPos++] = (byte)(lValue);
        }

        protected void BuildPacketAddUInt32(UInt32 lValue)
        {
            _packetBuffer[_pktPos++] = (byte)(lValue >> 24);
            _packetBuffer[_pktPos++] = (byte)(lValue >> 16);
            _packetBuffer[_pktPos++] = (byte)(lValue >> 8);
            _packetBuffer[_pktPos++] = (byte)(lValue);
        }

        protected void BuildPacketAddUInt16(ushort sValue)
        {
            _packetBuffer[_pktPos++] = (byte)(sValue >> 8);
            _packetBuffer[_pktPos++] = (byte)(sValue);
        }
        /// <summary>
        /// Least significant byte first, e.g. 0x1234 gives 34 12.
        /// </summary>
        protected void BuildPacketAddUInt16_LE(ushort sValue)
        {
            _packetBuffer[_pktPos++] = (byte)(sValue);
            _packetBuffer[_pktPos++] = (byte)(sValue >> 8);
        }

        /// <summary>
        /// Always writes exactly MaxLen bytes, truncating or zero-padding, e.g. "AB" with 4 gives
        /// 41 42 00 00. Each char keeps only its low 8 bits.
        /// </summary>
        protected void BuildPacketAddString(string str, int MaxLen)
        {
            for (int i = 0; i < MaxLen; i++)
            {
                if (i < str.Length)
                    _packetBuffer[_pktPos++] = (byte)str[i];
                else
                    _packetBuffer[_pktPos++] = (byte)0;
            }
        }

        protected void BuildPacketAddIPAddress(string IPAddr)
        {
            if (IPAddr.Length == 0)
                IPAddr = "0.0.0.0";

            string[] t = IPAddr.Split(new char[] { '.' });
            if (t.GetLength(0) != 4)
                throw new Exception("Invalid IP Address");

            // Add ip bytes
            for (int b = 0; b < 4; b++)
            {
                byte val = 0;
                byte.TryParse(t[b], out val);
                _packetBuffer[_pktPos++] = val;
            }
        }

        /// <summary>
        /// Monday to Saturday map to 1 to 6.
        /// </summary>
        protected int GetDayOfWeek(DateTime dt)
        {

            if (dt.DayOfWeek == DayOfWeek.Sunday)
                return 7;  // US Sunday is 7, World is 0
            else
                return (int)dt.DayOfWeek;
        }

        protected enum WeekNumber
        {
            First = 1,
            Second,
            Third,
            Forth,
            Last
        }
        /// <summary>
        /// Days 1 to 7 are First, 8 to 14 Second, and so on. A day is Last whenever the date 7 days
        /// later falls in another month, e.g. 25 January is Last but 24 January is Forth.
        /// </summary>
        protected WeekNumber GetWeekNumFromDay(DateTime dt)
        {
            WeekNumber num = (WeekNumber)(((dt.Day - 1) / 7) + 1);
            DateTime next = dt.AddDays(7);

            if (dt.Month != next.Month)
                num = WeekNumber.Last;

            return num;
        }
        /// <summary>
        /// Clamps value; if lbound exceeds ubound, the result is ubound.
        /// </summary>
        protected static int InBounds(int value, int lbound, int ubound)
        {
            if (value < lbound)
                value = lbound;
            if (value > ubound)
                value = ubound;

            return value;
        }

        /// <summary>
        /// Stops at a zero byte, at MaxSize or at the end of the array, but always advances pktPos
        /// by the full MaxSize so fixed-width fields stay aligned.
        /// </summary>
        protected string PacketExtractString(ref byte[] packet, ref int pktPos, int MaxSize)
        {
            string name = string.Empty;
            int i = 0;

            for (i = 0; (pktPos + i < packet.GetLength(0)) && (i < MaxSize); i++)
            {
                if (packet[pktPos + i] == 0)
                    break;

                name = name + (char)packet[pktPos + i];
            }

            pktPos += MaxSize;
            return name;
        }

        /// <summary>
        /// Reverses BuildPacketAddDateTime; the result's Kind is Unspecified.
        /// </summary>
        protected DateTime PacketExtractDateTime(ref byte[] packet, ref int pktPos)
        {
            long value = ((long)packet[pktPos++] << 24)
                | ((long)packet[pktPos++] << 16)
                | ((long)packet[pktPos++] << 8)
                | ((long)packet[pktPos++]);

            DateTime baseTime = new DateTime(1970, 1, 1);
            DateTime result = baseTime.AddSeconds(value);

            return result;
        }

        /// <summary>
        /// Big-endian: each byte shifts the earlier ones up by 8 bits.
        /// </summary>
        protected UInt64 PacketExtractUInt64(ref byte[] packet, ref int pktPos)
        {
            UInt64 value = 0;

            for (int i = 0; i < 8; i++)
            {
                value = value << 8;
                value += packet[pktPos++];
            }

            return value;
        }

        protected UInt32 PacketExtractUInt32(ref byte[] packet, ref int pktPos)
        {
            UInt32 value = 0;

            for (int i = 0; i < 4; i++)
            {
                value = value << 8;
                value += packet[pktPos++];
            }

            return value;
        }

        /// <summary>
        /// C# evaluates operands left to right, so the first byte becomes the high byte.
        /// </summary>
        protected UInt16 PacketExtractUInt16(ref byte[] packet, ref int pktPos)
        {
            UInt16 value = (UInt16)((packet[pktPos++] << 8) + packet[pktPos++]);
            return value;
        }
        /// <summary>
        /// First byte is the low byte.
        /// </summary>
        protected UInt16 PacketExtractUInt16_LE(ref byte[] packet, ref int pktPos)
        {
            UInt16 value = (UInt16)((packet[pktPos++]) + (packet[pktPos++] << 8));
            return value;
        }

        /// <summary>
        /// Consumes four bytes and formats them as decimal dotted text.
        /// </summary>
        protected string PacketExtractIPAddressString(ref byte[] packet, ref int pktPos)
        {
            string result = String.Format("{0}.{1}.{2}.{3}", packet[pktPos++], packet[pktPos++],
                packet[pktPos++], packet[pktPos++]);

            return result;
        }

        #endregion // Inbound Message Processing
        #region Debug Code
        /// <summary>
        /// Formats at most maxLength bytes as hex pairs and appends " ..." when the buffer was
        /// longer.
        /// </summary>
        protected void DebugPrint(byte[] buffer, int maxLength)
        {
            int length = Math.Min(maxLength, buffer.Length);
            bool fLimitedData = (length < buffer.Length);

            int tcnt = length * 3;
            if (fLimitedData)
                tcnt = tcnt + 4;

            System.Text.StringBuilder builder = new System.Text.StringBuilder(tcnt * 3);
            for (int j = 0; j < length; j++)
            {
                builder.AppendFormat("{0:X2} ", buffer[j]);
            }
            if (fLimitedData)
                builder.Append(" ...");

        }

        /// <summary>
        /// A 0xA5 byte with two bytes after it prints as one token, the first as hex and the second
        /// as decimal, and both are skipped. Other bytes outside printable ASCII print as hex.
        /// </summary>
        protected void DebugPrintChars(byte[] buffer, int payloadLength)
        {
            int length = payloadLength;
            StringBuilder builder = new StringBuilder(length * 3);

            for (int j = 0; j < payloadLength; j++)
            {
                char c = (char)buffer[j];

                // Sync
                if (c == 0xa5)
                {
                    if (j + 2 < payloadLength)
                    {
                        builder.AppendFormat("[SYNC 0x{0:X2} {1}] ", buffer[j + 1], buffer[j + 2]);
                        j += 2;
                    }
                    else
                        builder.AppendFormat("SYNC ");
                }
                else if (c < 32 || c > 126)
                    builder.AppendFormat(" {0:X2} ", (byte)c);
                else
                    builder.AppendFormat("{0}", c);
            }
        }

        protected void DebugPrintChars(byte[] buffer)
        {
            DebugPrintChars(buffer, buffer.Length);
        }
        #endregion // Debug Code

    }
}
