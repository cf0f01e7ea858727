using System.Collections.Concurrent;
using Comms.Q48MPM;
using Workbench.Tests.Device;
using Xunit;

namespace Workbench.Tests.DevicesA
{
    public class Q48MPMTests
    {
        [Fact]
        public void CommsSettingsReadWriteAndReadBack()
        {
            string state = "product = 0015\nreply 25 = 04 00 64 01 F4 05\nwrite 26 = 25\nreply 27 = 00\nwrite 28 = 27\n";
            using (var device = new DeviceStandIn("a5", state))
            {
                var h = Replies.Open(() => new Q48MPMPacketHandler(), device);
                var read = new BlockingCollection<object[]>();
                var written = new BlockingCollection<object[]>();
                h.PacketReadCommsSettingsReply += (n, poll, timeout, retries) => read.Add(new object[] { n, poll, timeout, retries });
                h.PacketReadCommsFailOptionsReply += (on, output) => read.Add(new object[] { on, output });
                h.PacketWriteCommsSettingsReply += () => written.Add(new object[0]);
                h.PacketWriteCommsFailOptionsReply += () => written.Add(new object[0]);

                h.SendReadCommsSettingsPacket();
                h.SendReadCommsFailOption();
                Assert.Equal(new object[] { (byte)4, (ushort)100, (ushort)500, (byte)5 }, Replies.Next(read, device));
                // 0 on the wire is "disabled", shown as output 8.
                Assert.Equal(new object[] { false, (byte)8 }, Replies.Next(read, device));

                h.SendWriteCommsSettingsPacket(8, 60000, 1500, 50);
                h.SendWriteCommsFailOption(true, 3);
                Replies.Next(written, device);
                Replies.Next(written, device);
                h.SendReadCommsSettingsPacket();
                h.SendReadCommsFailOption();
                Assert.Equal(new object[] { (byte)8, (ushort)60000, (ushort)1500, (byte)50 }, Replies.Next(read, device));
                Assert.Equal(new object[] { true, (byte)3 }, Replies.Next(read, device));
                h.CloseSerialPort();
            }
        }

        [Fact]
        public void IoLinksReadAndWrite()
        {
            // The stand-in keeps no link table: it answers the count, each index, and acknowledges
            // clear, add and save.
            string state = "product = 0015\nreply 33 = 02\nreply 34 00 = 01 00 02 03 01\nreply 34 01 = FF\n"
                + "reply 30 =\nreply 31 =\nreply 32 =\n";
            using (var device = new DeviceStandIn("a5", state))
            {
                var h = Replies.Open(() => new Q48MPMPacketHandler(), device);
                var read = new BlockingCollection<object[]>();
                var written = new BlockingCollection<object[]>();
                h.PacketReadLinkCountReply += count => read.Add(new object[] { count });
                h.PacketReadLinkReply += (valid, src, input, dest, output) => read.Add(new object[] { valid, src, input, dest, output });
                h.PacketClearLinksReply += () => written.Add(new object[] { "clear" });
                h.PacketAddLinkReply += () => written.Add(new object[] { "add" });
                h.PacketSaveLinksReply += () => written.Add(new object[] { "save" });

                h.SendReadLinksCountPacket();
                h.SendReadLinksPacket(0);
                h.SendReadLinksPacket(1);
                Assert.Equal(new object[] { (byte)2 }, Replies.Next(read, device));
                Assert.Equal(new object[] { true, (byte)0, (byte)2, (byte)3, (byte)1 }, Replies.Next(read, device));
                Assert.Equal(new object[] { false, (byte)0, (byte)0, (byte)0, (byte)0 }, Replies.Next(read, device));

                h.SendClearLinksPacket();
                h.SendAddLinkPacket(0, 2, 3, 1);
                h.SendSaveLinksPacket();
                Assert.Equal("clear", Replies.Next(written, device)[0]);
                Assert.Equal("add", Replies.Next(written, device)[0]);
                Assert.Equal("save", Replies.Next(written, device)[0]);
                Assert.Contains("-> 31 [00 02 03 01]", device.Log);
                h.CloseSerialPort();
            }
        }
    }
}
