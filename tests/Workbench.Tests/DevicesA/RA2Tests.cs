using System.Collections.Concurrent;
using Comms.RA2;
using Workbench.RA2_V3;
using Workbench.Tests.Device;
using Xunit;

namespace Workbench.Tests.DevicesA
{
    public class RA2Tests
    {
        [Fact]
        public void RadioKeyReadWriteAndReadBack()
        {
            string state = "product = 0012\nreply 30 = 0F 42 3F\nwrite 31 = 30\n";
            using (var device = new DeviceStandIn("a5", state))
            {
                var h = Replies.Open(() => new RA2PacketHandler(), device);
                var read = new BlockingCollection<object[]>();
                var written = new BlockingCollection<object[]>();
                h.PacketReadRadioKey += key => read.Add(new object[] { key });
                h.PacketWriteRadioKey += () => written.Add(new object[0]);

                h.SendReadRadioKey();
                Assert.Equal(new object[] { 999999u }, Replies.Next(read, device));

                h.SendWriteRadioKey(123456);
                Replies.Next(written, device);
                h.SendReadRadioKey();
                Assert.Equal(new object[] { 123456u }, Replies.Next(read, device));
                h.CloseSerialPort();
            }
        }

        [Fact]
        public void V3RadioKeyReadWriteAndReadBack()
        {
            // Campus code 1 byte, card code 2 bytes.
            string state = "product = 0021\nreply 30 = 0C 01 59\nwrite 31 = 30\n";
            using (var device = new DeviceStandIn("a5", state))
            {
                var h = Replies.Open(() => new PacketHandler_RA2V3(), device);
                var read = new BlockingCollection<object[]>();
                var written = new BlockingCollection<object[]>();
                h.PacketReadRadioKeyReply += (campus, card) => read.Add(new object[] { campus, card });
                h.PacketWriteRadioKeyReply += () => written.Add(new object[0]);

                h.SendReadRadioKey();
                Assert.Equal(new object[] { 12, 345 }, Replies.Next(read, device));

                h.SendWriteRadioKey(200, 65000);
                Replies.Next(written, device);
                h.SendReadRadioKey();
                Assert.Equal(new object[] { 200, 65000 }, Replies.Next(read, device));
                h.CloseSerialPort();
            }
        }
    }
}
