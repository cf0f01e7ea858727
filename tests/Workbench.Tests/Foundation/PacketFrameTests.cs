/*
 * Feeds bytes into a QDRPacketHandler's own receive path and waits on its events. A frame with a
 * correct checksum raises PacketPingReply with the product id, and one with a wrong checksum
 * raises PacketReplyFailure. A corrupt frame is dropped, so a good frame after it is still parsed.
 */
using System.Collections.Generic;
using System.Threading;
using Comms.Helper;
using Comms.QDR;
using Xunit;

namespace Workbench.Tests.Foundation
{
    public class PacketFrameTests
    {
        /// <summary>Feeds received bytes to the handler's own receive path.</summary>
        private class ReceivingQDRHandler : QDRPacketHandler
        {
            public void Receive(params byte[] bytes)
            {
                // Bytes go straight into the handler's receive buffer, so each call adds to
                // whatever an earlier call left unparsed.
                _rcvBuffer.AddRange(bytes);
                ProcessIncomingData();
            }
        }

        /// <summary>
        /// Builds A5, the command, the payload length and the payload, then appends a checksum
        /// computed over the bytes built so far. Frame(0x10, 0x00, 0x11) is A5 10 02 00 11 plus one
        /// checksum byte.
        /// </summary>
        private static byte[] Frame(byte cmd, params byte[] payload)
        {
            List<byte> frame = new List<byte> { 0xA5, cmd, (byte)payload.Length };
            frame.AddRange(payload);
            byte[] bytes = frame.ToArray();
            frame.Add(Checksum.CalcChecksum(ref bytes, bytes.Length - 1, 1));
            return frame.ToArray();
        }

        [Fact]
        public void AFrameWithItsChecksumIsParsed_AndACorruptOneIsRefused()
        {
            // Made outside the test runner's synchronization context, so the handler's events are
            // posted to the thread pool as in a program without a message loop.
            ReceivingQDRHandler handler = System.Threading.Tasks.Task.Run(() => new ReceivingQDRHandler()).Result;
            string productId = null, failure = null;
            ManualResetEventSlim replied = new ManualResetEventSlim();
            handler.PacketPingReply += id => { productId = id; replied.Set(); };
            handler.PacketReplyFailure += text => { failure = text; replied.Set(); };

            byte[] good = Frame(0x10, 0x00, 0x11);
            // Stray bytes ahead of the frame must be skipped before A5 is found.
            handler.Receive(0x00, 0x33);
            handler.Receive(good);
            Assert.True(replied.Wait(2000));
            // The payload 00 11 is reported as the id "0x0011".
            Assert.Equal("0x0011", productId);
            Assert.Null(failure);

            replied.Reset();
            byte[] bad = Frame(0x10, 0x00, 0x11);
            // Flipping the low bit of the checksum byte leaves the rest of the frame intact.
            bad[bad.Length - 1] ^= 0x01;
            handler.Receive(bad);
            Assert.True(replied.Wait(2000));
            Assert.StartsWith("Checksum Failed", failure);
        }

        [Fact]
        public void ACorruptFrameIsDropped_SoTheNextReplyIsParsed()
        {
            ReceivingQDRHandler handler = System.Threading.Tasks.Task.Run(() => new ReceivingQDRHandler()).Result;
            ManualResetEventSlim replied = new ManualResetEventSlim();
            string productId = null;
            handler.PacketPingReply += id => { productId = id; replied.Set(); };

            byte[] bad = Frame(0x10, 0x00, 0x11);
            // Corrupts the first payload byte, so the checksum no longer matches the frame.
            bad[3] ^= 0x01;
            handler.Receive(bad);
            handler.Receive(Frame(0x10, 0x00, 0x11));
            Assert.True(replied.Wait(2000));
            Assert.Equal("0x0011", productId);
        }
    }
}
