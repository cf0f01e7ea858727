using System.Collections.Concurrent;
using Comms.QDR;
using Workbench.Tests.Device;
using Xunit;

namespace Workbench.Tests.DevicesA
{
    public class QDRTests
    {
        [Fact]
        public void RadioSettingsReadWriteAndReadBack()
        {
            // Wire order: radio type, hop sequence, power, customer, site, radio, RSSI threshold.
            string state = "product = 0011\nreply 20 = 03 02 05 07 0C 22 40\nwrite 21 = 20\n";
            using (var device = new DeviceStandIn("a5", state))
            {
                var h = Replies.Open(() => new QDRPacketHandler(), device);
                var read = new BlockingCollection<object[]>();
                var written = new BlockingCollection<object[]>();
                h.PacketReadHopeRFReply += (cust, site, radio, type, hop, power, rssi) => read.Add(new object[] { cust, site, radio, type, hop, power, rssi });
                h.PacketWriteHopeRFReply += () => written.Add(new object[0]);

                h.SendReadHopeRFPacket();
                Assert.Equal(new object[] { (byte)7, (byte)12, (byte)0x22, (byte)3, (byte)2, (byte)5, (byte)0x40 }, Replies.Next(read, device));

                h.SendWriteHopeRFPacket(9, 200, 17, 129, 5, 7, 72);
                Replies.Next(written, device);
                h.SendReadHopeRFPacket();
                Assert.Equal(new object[] { (byte)9, (byte)200, (byte)17, (byte)129, (byte)5, (byte)7, (byte)72 }, Replies.Next(read, device));
                h.CloseSerialPort();
            }
        }
    }
}
