using System.Collections.Concurrent;
using System.Threading;
using Comms.QDR;
using Xunit;

namespace Workbench.Tests.Device
{
    /// <summary>
    /// A packet handler's queue against the device stand-in over a pty. No message loop runs here,
    /// so the handler's 100 ms WinForms timer (timeouts and the USB-disconnect check) does not tick:
    /// only a reply moves the queue on, and the handler's events are posted to the thread pool.
    /// (Reading replies and writing them back are in DevicesA/SheetsTests.)
    /// </summary>
    public class DeviceStandInTests
    {
        [Fact]
        public void AReplyWithNoHandlerStillReleasesTheQueue()
        {
            // QDR registers no handler for the factory-defaults reply (0x12).
            using (var device = new DeviceStandIn("a5", "product = 0011\nreply 12 =\nreply 1E = 00 00 01 09\n"))
            {
                SynchronizationContext saved = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                var handler = new QDRPacketHandler();
                SynchronizationContext.SetSynchronizationContext(saved);
                Assert.True(handler.OpenSerialPort(device.PortName), device.Log);
                var runtimes = new BlockingCollection<System.TimeSpan>();
                handler.PacketReadRuntimeReply += runtime => runtimes.Add(runtime);

                handler.SendFactoryDefaults();
                handler.SendReadRuntimePacket();

                System.TimeSpan got;
                Assert.True(runtimes.TryTake(out got, 5000), device.Log);
                handler.CloseSerialPort();
                Assert.Equal(new System.TimeSpan(1, 2, 30, 0), got);
                Assert.Contains("-> 12 []", device.Log);
            }
        }
    }
}
