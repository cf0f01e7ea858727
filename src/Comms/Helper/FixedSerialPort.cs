/*
 * Polls the serial port on a background thread and raises this class's own DataReceived whenever
 * bytes are waiting, about every 5 ms. Open starts the thread only after the base port has opened.
 * Close sets the volatile _stopReader flag and waits briefly for the thread before closing the
 * base port. The flag is the only state the loop shares with Open and Close. Both events are
 * declared with new, so only code that subscribes through a FixedSerialPort reference receives
 * them.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace Comms.Helper
{
    /// <summary>
    /// The serial port the packet handlers open. It raises its own DataReceived from a reader
    /// thread whenever bytes are waiting, since the runtime's own event is not raised on every
    /// platform (Mono never raises it).
    /// </summary>
    public class FixedSerialPort : SerialPort
    {
        /// <summary>
        /// Raised on the reader thread, not the caller's thread. It fires again on every pass while
        /// BytesToRead stays above zero, so a handler that leaves the bytes unread is called again
        /// about 5 ms later.
        /// </summary>
        public new event SerialDataReceivedEventHandler DataReceived;

        public new event SerialErrorReceivedEventHandler ErrorReceived;

        private Thread _readerThread;
        private volatile bool _stopReader;

        public FixedSerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
            : base(portName, baudRate, parity, dataBits, stopBits)
        {
        }

        public new void Open()
        {
            base.Open();
            _stopReader = false;
            _readerThread = new Thread(ReaderLoop);
            _readerThread.IsBackground = true;
            _readerThread.Start();
        }

        public new void Close()
        {
            _stopReader = true;
            // Skipping the join when Close runs on the reader thread stops a handler that closes
            // the port from waiting on itself.
            if (_readerThread != null && _readerThread != Thread.CurrentThread)
                _readerThread.Join(500);
            _readerThread = null;
            base.Close();
        }

        private void ReaderLoop()
        {
            // One args instance, built by binding to the constructor with non-public flags, is
            // reused for every raise.
            SerialDataReceivedEventArgs args = (SerialDataReceivedEventArgs)Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { SerialData.Chars }, null);
            while (!_stopReader)
            {
                try
                {
                    if (IsOpen && BytesToRead > 0)
                    {
                        SerialDataReceivedEventHandler handler = DataReceived;
                        if (handler != null)
                            handler(this, args);
                    }
                }
                catch (Exception)
                {
                    SerialErrorReceivedEventHandler handler = ErrorReceived;
                    if (handler != null)
                        handler(this, null);
                }
                Thread.Sleep(5);
            }
        }
    }
}
