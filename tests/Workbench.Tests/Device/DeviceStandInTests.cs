using System;
using System.Threading;
using Comms.QDR;
using Xunit;

namespace Workbench.Tests.Device
{
    /// <summary>
    /// A packet handler against the device stand-in over a pty. No message loop runs here, so the
    /// handler's 100 ms WinForms timer (timeouts and the USB-disconnect check) does not tick: a reply
    /// moves the queue on, and the handler's events are posted to the thread pool.
    /// </summary>
    public class DeviceStandInTests
    {
        private static QDRPacketHandler OpenQdr(DeviceStandIn device)
        {
            SynchronizationContext.SetSynchronizationContext(null);
            var handler = new QDRPacketHandler();
            Assert.True(handler.OpenSerialPort(device.PortName), device.Log);
            return handler;
        }

        [Fact]
        public void ReadRadioReplyIsParsedFromTheStateFile()
        {
            using (var device = new DeviceStandIn("a5", "product = 0011\nreply 20 = 41 03 05 12 34 07 40\n"))
            {
                var handler = OpenQdr(device);
                var got = new ManualResetEventSlim();
                byte[] values = null;
                handler.PacketReadHopeRFReply += (cust, site, radio, type, hop, power, rssi) =>
                {
                    values = new[] { cust, site, radio, type, hop, power, rssi };
                    got.Set();
                };

                handler.SendReadHopeRFPacket();

                Assert.True(got.Wait(5000), device.Log);
                handler.CloseSerialPort();
                Assert.Equal(new byte[] { 0x12, 0x34, 0x07, 0x41, 0x03, 0x05, 0x40 }, values);
            }
        }

        [Fact]
        public void ReadAfterWriteReturnsWhatWasWritten()
        {
            using (var device = new DeviceStandIn("a5", "product = 0011\nreply 20 = 01 00 00 00 00 00 00\nwrite 21 = 20\n"))
            {
                var handler = OpenQdr(device);
                var written = new ManualResetEventSlim();
                var got = new ManualResetEventSlim();
                byte[] values = null;
                handler.PacketWriteHopeRFReply += () => written.Set();
                handler.PacketReadHopeRFReply += (cust, site, radio, type, hop, power, rssi) =>
                {
                    values = new[] { cust, site, radio, type, hop, power, rssi };
                    got.Set();
                };

                handler.SendWriteHopeRFPacket(99, 200, 3, 65, 2, 7, 64);
                handler.SendReadHopeRFPacket();

                Assert.True(written.Wait(5000) && got.Wait(5000), device.Log);
                handler.CloseSerialPort();
                Assert.Equal(new byte[] { 99, 200, 3, 65, 2, 7, 64 }, values);
            }
        }
    }
}
