/*
 * Opens an SmsLite packet handler on a DeviceStandIn with canned replies, sends one request and
 * waits for the reply event. A blocking collection carries each event's arguments from the handler
 * to the test, and every test closes the port at the end.
 */
using System.Collections.Concurrent;
using Comms.SmsLite;
using Workbench.Tests.Device;
using Xunit;

namespace Workbench.Tests.DevicesA
{
    public class SmsLiteTests
    {
        [Fact]
        public void VersionReadsModelFirmwareCrcAndSerial()
        {
            // Model 002A, firmware 1.05, application CRC 123456, serial number 12345 (0x3039).
            string state = "product = 002A\nreply 13 = 00 2A 01 05 12 34 56 30 39\n";
            using (var device = new DeviceStandIn("a5", state))
            {
                var h = Replies.Open(() => new SmsLitePacketHandler(), device);
                var read = new BlockingCollection<object[]>();
                h.PacketVersionInfoReply += (model, fw, crc, serial) => read.Add(new object[] { model, fw, crc, serial });

                h.SendVersionInfoPacket();
                // The event gives all four values as strings: the model in hex, the firmware with
                // a leading v, and the serial number in decimal.
                Assert.Equal(new object[] { "002A", "v1.05", "123456", "12345" }, Replies.Next(read, device));
                h.CloseSerialPort();
            }
        }

        [Fact]
        public void FactoryDefaultReplyIsReported()
        {
            using (var device = new DeviceStandIn("a5", "product = 002A\nreply 12 =\n"))
            {
                var h = Replies.Open(() => new SmsLitePacketHandler(), device);
                var replies = new BlockingCollection<object[]>();
                h.PacketFactoryDefaultReply += () => replies.Add(new object[0]);

                h.SendFactoryDefaults();
                // The factory default reply has an empty payload, so only the event's arrival is
                // checked.
                Replies.Next(replies, device);
                h.CloseSerialPort();
            }
        }
    }
}
