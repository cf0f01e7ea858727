using System.Collections.Concurrent;
using Comms.Q48CDL;
using Workbench.Tests.Device;
using Xunit;

namespace Workbench.Tests.DevicesA
{
    public class Q48CDLTests
    {
        [Fact]
        public void SmsSettingsReadWriteAndReadBack()
        {
            string state = "product = 0029\nwrite 41 = 40\nreply 40 = 01 " + Replies.Text("64220227672", 16)
                + Replies.Text("", 16) + Replies.Text("", 10) + "0F 04 D2\n";
            using (var device = new DeviceStandIn("a5", state))
            {
                var h = Replies.Open(() => new Q48CDLPacketHandler(), device);
                var read = new BlockingCollection<object[]>();
                var written = new BlockingCollection<object[]>();
                h.PacketReadSMSConfigReply += (n, sc, bt, bn, c, pin) => read.Add(new object[] { n, sc, bt, bn, c, pin });
                h.PacketWriteSMSConfigReply += () => written.Add(new object[0]);

                h.SendReadSMSConfig();
                Assert.Equal(new object[] { Q48CDLPacketHandler.eNetwork.TwoDegrees, "64220227672", "", "", (byte)0x0F, (ushort)1234 },
                    Replies.Next(read, device));

                h.SendWriteSMSConfig(Q48CDLPacketHandler.eNetwork.Telecom, "64277439010", "Bal", "333", 0x0A, 4321);
                Replies.Next(written, device);
                h.SendReadSMSConfig();
                Assert.Equal(new object[] { Q48CDLPacketHandler.eNetwork.Telecom, "64277439010", "Bal", "333", (byte)0x0A, (ushort)4321 },
                    Replies.Next(read, device));
                h.CloseSerialPort();
            }
        }

        [Fact]
        public void GprsSettingsReadWriteAndReadBack()
        {
            string state = "product = 0029\nwrite 43 = 42\nreply 42 = 0A 00 00 01 1F 90 " + Replies.Text("internet", 32)
                + Replies.Text("user", 20) + Replies.Text("pass", 20) + "01 00 00 0E 10 07 01\n";
            using (var device = new DeviceStandIn("a5", state))
            {
                var h = Replies.Open(() => new Q48CDLPacketHandler(), device);
                var read = new BlockingCollection<object[]>();
                var written = new BlockingCollection<object[]>();
                h.PacketReadGPRSConfigReply += (ip, port, apn, user, pass, auth, time, id, on) => read.Add(new object[] { ip, port, apn, user, pass, auth, time, id, on });
                h.PacketWriteGPRSConfigReply += () => written.Add(new object[0]);

                h.SendReadGPRSConfig();
                Assert.Equal(new object[] { "10.0.0.1", (ushort)8080, "internet", "user", "pass", (byte)1, 3600u, (byte)7, true },
                    Replies.Next(read, device));

                h.SendWriteGPRSConfig("192.168.1.20", 502, "direct", "", "", 0, 43200, 250, false);
                Replies.Next(written, device);
                h.SendReadGPRSConfig();
                Assert.Equal(new object[] { "192.168.1.20", (ushort)502, "direct", "", "", (byte)0, 43200u, (byte)250, false },
                    Replies.Next(read, device));
                h.CloseSerialPort();
            }
        }
    }
}
