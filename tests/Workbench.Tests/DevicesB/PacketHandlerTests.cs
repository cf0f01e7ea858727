using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Comms.HopeRFV3Base;
using Comms.SAC;
using Comms.SACQ50;
using Comms.WirelessDataLogger;
using Comms.WirelessP2P;
using Workbench.Tests.Device;
using Xunit;

namespace Workbench.Tests.DevicesB
{
    /// <summary>
    /// The settings each device's sheets read and write, through its packet handler and the device
    /// stand-in: what is read is decoded, and what is written reads back the same.
    /// </summary>
    public class PacketHandlerTests
    {
        /// <summary>Sends one request at a time and hands back what its reply event carried.</summary>
        private sealed class Replies
        {
            /// <summary>
            /// Entries are taken in the order the events added them, so an entry left over from one
            /// request would be taken as the answer to the next.
            /// </summary>
            private readonly BlockingCollection<object[]> _items = new BlockingCollection<object[]>();

            public void Add(params object[] values)
            {
                _items.Add(values);
            }

            /// <summary>
            /// Sends first, then waits up to 3 seconds for one entry; a request whose reply event
            /// never fires fails with "no reply".
            /// </summary>
            public object[] Ask(Action send)
            {
                send();
                object[] values;
                Assert.True(_items.TryTake(out values, 3000), "no reply");
                return values;
            }
        }

        /// <summary>Makes a handler whose events run in order on one thread, as on a UI thread.</summary>
        private static T Make<T>(Func<T> make)
        {
            return DevicesA.Replies.OnSerialContext(make);
        }

        private static void Run(string state, Comms.Base.PacketHandlerBase handler, Action test)
        {
            using (DeviceStandIn device = new DeviceStandIn("a5", state))
            {
                Assert.True(handler.OpenSerialPort(device.PortName));
                try
                {
                    test();
                }
                finally
                {
                    handler.CloseSerialPort();
                }
            }
        }

        [Fact]
        public void SacCommsGateAndAuthSettings()
        {
            SACPacketHandler h = Make(() => new SACPacketHandler());
            Replies r = new Replies();
            h.PacketReadCommsOptionReply += (type, timeout) => r.Add(type, timeout);
            h.PacketReadTCPSettingsReply += (ip, mask, gw, port) => r.Add(ip, mask, gw, port);
            h.PacketReadRS232SettingsReply += (baud, data, stop, parity) => r.Add(baud, data, stop, parity);
            h.PacketReadGateConfigReply += (t, pulse, entry, open, close, opened, closed, letter) => r.Add(t, pulse, entry, open, close, opened, closed, letter);
            h.PacketReadAuthConfigReply += (m1, t1, a1, s1, m2, t2, a2, s2) => r.Add(m1, t1, a1, s1, m2, t2, a2, s2);
            // Write replies add an empty entry, so Ask can wait on writes the same way it waits on
            // reads.
            h.PacketWriteCommsOptionReply += () => r.Add();
            h.PacketWriteTCPSettingsReply += () => r.Add();
            h.PacketWriteRS232SettingsReply += () => r.Add();
            h.PacketWriteGateConfigReply += () => r.Add();
            h.PacketWriteAuthConfigReply += () => r.Add();

            // Each reply line gives a read command's canned payload, and each write line names the
            // read command whose answer that write replaces.
            Run("product = 0016\n" +
                "reply 41 = 01 00 00 00 1E\nwrite 42 = 41\n" +
                "reply 43 = C0 A8 01 0A FF FF FF 00 C0 A8 01 01 9C 41\nwrite 44 = 43\n" +
                "reply 45 = 00 00 25 80 08 01 00\nwrite 46 = 45\n" +
                "reply 49 = 01 00 00 03 E8 00 00 13 88 00 01 02 03 42\nwrite 4A = 49\n" +
                "reply 4B = 03 1E 02 01 05 3C 01 00\nwrite 4C = 4B\n", h, () =>
            {
                // The first reads check how the canned bytes are decoded; each expected array
                // follows the event's argument order.
                Assert.Equal(new object[] { SACPacketHandler.eCommsOption.RS232, 30u }, r.Ask(h.SendReadCommsOption));
                Assert.Equal(new object[] { "192.168.1.10", "255.255.255.0", "192.168.1.1", (ushort)40001 }, r.Ask(h.SendReadTCPSettings));
                Assert.Equal(new object[] { SACPacketHandler.eBaudRates.Baud9600, SACPacketHandler.eDataBits.Data8, SACPacketHandler.eStopBits.Stop1, SACPacketHandler.eParity.ParityNone },
                    r.Ask(h.SendReadRS232Settings));
                Assert.Equal(new object[] { SACPacketHandler.eGateType.PulseConfirm, 1000u, 5000u, (byte)0, (byte)1, (byte)2, (byte)3, (byte)'B' },
                    r.Ask(h.SendReadGateConfiguration));
                // The wire holds device 2 first; the event gives device 1 first.
                Assert.Equal(new object[] { (byte)5, (byte)60, SACPacketHandler.eAuthMode.CardOnly, false, (byte)3, (byte)30, SACPacketHandler.eAuthMode.CardandPin, true },
                    r.Ask(h.SendReadAuthenticationConfiguration));

                // Every value written differs from the one read before, so a read-back that still
                // gave the old value would fail.
                r.Ask(() => h.SendWriteCommsOption(SACPacketHandler.eCommsOption.TCP, 604800));
                r.Ask(() => h.SendWriteTCPSettings("10.0.0.5", "255.0.0.0", "10.0.0.1", 502));
                r.Ask(() => h.SendWriteRS232(SACPacketHandler.eBaudRates.Baud115200, SACPacketHandler.eDataBits.Data7, SACPacketHandler.eStopBits.Stop2, SACPacketHandler.eParity.ParityEven));
                // 70000 is above 65535, so the read-back checks that this field keeps more than 16
                // bits.
                r.Ask(() => h.SendWriteGateConfiguration(SACPacketHandler.eGateType.Lock, 50, 70000, 5, 4, 3, 2, (byte)'C'));
                r.Ask(() => h.SendWriteAuthenticationConfiguration(1, 2, SACPacketHandler.eAuthMode.CardandPin, true, 9, 8, SACPacketHandler.eAuthMode.CardOnly, false));

                Assert.Equal(new object[] { SACPacketHandler.eCommsOption.TCP, 604800u }, r.Ask(h.SendReadCommsOption));
                Assert.Equal(new object[] { "10.0.0.5", "255.0.0.0", "10.0.0.1", (ushort)502 }, r.Ask(h.SendReadTCPSettings));
                Assert.Equal(new object[] { SACPacketHandler.eBaudRates.Baud115200, SACPacketHandler.eDataBits.Data7, SACPacketHandler.eStopBits.Stop2, SACPacketHandler.eParity.ParityEven },
                    r.Ask(h.SendReadRS232Settings));
                Assert.Equal(new object[] { SACPacketHandler.eGateType.Lock, 50u, 70000u, (byte)5, (byte)4, (byte)3, (byte)2, (byte)'C' },
                    r.Ask(h.SendReadGateConfiguration));
                // Device 1 comes first again after the write, so the write puts each device in the
                // slot the read takes it from.
                Assert.Equal(new object[] { (byte)1, (byte)2, SACPacketHandler.eAuthMode.CardandPin, true, (byte)9, (byte)8, SACPacketHandler.eAuthMode.CardOnly, false },
                    r.Ask(h.SendReadAuthenticationConfiguration));
            });
        }

        [Fact]
        public void SacQ50ModeAndCommsSettings()
        {
            SACQ50PacketHandler h = Make(() => new SACQ50PacketHandler());
            Replies r = new Replies();
            h.PacketReadSACQ50ModeReply += (ipb, mode) => r.Add(ipb, mode);
            h.PacketReadCommsOptionReply += (type, timeout) => r.Add(type, timeout);
            h.PacketReadRS485SettingsReply += (baud, data, stop, parity) => r.Add(baud, data, stop, parity);
            h.PacketWriteSACQ50ModeReply += () => r.Add();
            h.PacketWriteCommsOptionReply += () => r.Add();
            h.PacketWriteRS485SettingsReply += () => r.Add();

            // Commands 41 and 42 recur here for the comms option, next to the mode and RS485
            // commands.
            Run("product = 002B\n" +
                "reply 51 = 07 42\nwrite 52 = 51\n" +
                "reply 41 = 00 00 00 00 0A\nwrite 42 = 41\n" +
                "reply 47 = 00 00 4B 00 08 01 00\nwrite 48 = 47\n", h, () =>
            {
                Assert.Equal(new object[] { (byte)7, (byte)'B' }, r.Ask(h.SendReadSacQ50Mode));
                Assert.Equal(new object[] { SACQ50PacketHandler.eCommsOption.RS485, 10u }, r.Ask(h.SendReadCommsOption));
                Assert.Equal(new object[] { SACQ50PacketHandler.eBaudRates.Baud19200, SACQ50PacketHandler.eDataBits.Data8, SACQ50PacketHandler.eStopBits.Stop1, SACQ50PacketHandler.eParity.ParityNone },
                    r.Ask(h.SendReadRS485Settings));

                // The mode goes out as the byte value of modeG and comes back as the letter G.
                r.Ask(() => h.SendWriteSacQ50Mode(200, (byte)SACQ50PacketHandler.eSACQ50Mode.modeG));
                // The comms type stays RS485, so the read-back can only show the timeout changing
                // from 10 to 3600.
                r.Ask(() => h.SendWriteCommsOption(SACQ50PacketHandler.eCommsOption.RS485, 3600));
                r.Ask(() => h.SendWriteRS485(SACQ50PacketHandler.eBaudRates.Baud57600, SACQ50PacketHandler.eDataBits.Data7, SACQ50PacketHandler.eStopBits.Stop2, SACQ50PacketHandler.eParity.ParityOdd));

                Assert.Equal(new object[] { (byte)200, (byte)'G' }, r.Ask(h.SendReadSacQ50Mode));
                Assert.Equal(new object[] { SACQ50PacketHandler.eCommsOption.RS485, 3600u }, r.Ask(h.SendReadCommsOption));
                Assert.Equal(new object[] { SACQ50PacketHandler.eBaudRates.Baud57600, SACQ50PacketHandler.eDataBits.Data7, SACQ50PacketHandler.eStopBits.Stop2, SACQ50PacketHandler.eParity.ParityOdd },
                    r.Ask(h.SendReadRS485Settings));
            });
        }

        [Fact]
        public void DataLoggerRadioAndClockSettings()
        {
            WDLPacketHandler h = Make(() => new WDLPacketHandler());
            Replies r = new Replies();
            // The version event gives the product ID, firmware and MAC address as strings.
            h.PacketVersionInfoReply += (pid, fw, mac) => r.Add(pid, fw, mac);
            h.PacketReadHopeRFReply += (cust, site, mode, chan, power, rate) => r.Add(cust, site, mode, chan, power, rate);
            h.PacketReadRTCFactorsReply += (period, direction) => r.Add(period, direction);
            h.PacketWriteHopeRFReply += () => r.Add();
            h.PacketWriteRTCFactorsReply += () => r.Add();

            // Command 13 has no write line, so the version is only ever read.
            Run("product = 0013\n" +
                "reply 13 = 00 13 01 05 0A 0B 0C\n" +
                "reply 20 = 00 2A 01 F4 04 03 07 01\nwrite 21 = 20\n" +
                "reply 23 = FF FF FF FF 00\nwrite 24 = 23\n", h, () =>
            {
                Assert.Equal(new object[] { "0013", "v1.05", "0A0B0C" }, r.Ask(h.SendVersionInfoPacket));
                Assert.Equal(new object[] { (ushort)42, (ushort)500, (byte)4, (byte)3, (byte)7, (byte)1 }, r.Ask(h.SendReadHopeRFPacket));
                // The expected value is the largest uint, so the period must be decoded as
                // unsigned.
                Assert.Equal(new object[] { 0xFFFFFFFFu, (byte)0 }, r.Ask(h.SendReadRTCFactorsPacket));

                // 0xF0 sets the high bits of the mode byte, and the read-back must return the byte
                // whole.
                r.Ask(() => h.SendWriteHopeRFPacket(7, 999, 0xF0, 11, 0, 3));
                r.Ask(() => h.SendWriteRTCFactorsPacket(1000, 1));

                Assert.Equal(new object[] { (ushort)7, (ushort)999, (byte)0xF0, (byte)11, (byte)0, (byte)3 }, r.Ask(h.SendReadHopeRFPacket));
                Assert.Equal(new object[] { 1000u, (byte)1 }, r.Ask(h.SendReadRTCFactorsPacket));
            });
        }

        [Fact]
        public void PointToPointRadioSettings()
        {
            WP2PPacketHandler h = Make(() => new WP2PPacketHandler());
            Replies r = new Replies();
            h.PacketReadHopeRFReply += (cust, site, mode, chan, power, rate) => r.Add(cust, site, mode, chan, power, rate);
            h.PacketWriteHopeRFReply += () => r.Add();

            Run("product = 0010\nreply 20 = 00 63 3E 77 01 07 05 01\nwrite 21 = 20\n", h, () =>
            {
                // Site 999 and slave 7 share one 16-bit word: 999 * 16 + 7.
                Assert.Equal(new object[] { (ushort)99, (ushort)(999 * 16 + 7), (byte)1, (byte)7, (byte)5, (byte)1 }, r.Ask(h.SendReadHopeRFPacket));

                // 345 * 16 + 2 is 5522, packing site 345 with slave 2; the word only holds both
                // while the slave is below 16 and the site below 4096.
                r.Ask(() => h.SendWriteHopeRFPacket(12, 345 * 16 + 2, 7, 3, 0, 2));

                Assert.Equal(new object[] { (ushort)12, (ushort)(345 * 16 + 2), (byte)7, (byte)3, (byte)0, (byte)2 }, r.Ask(h.SendReadHopeRFPacket));
            });
        }

        [Fact]
        public void HopeRFV3RadioSettingsAndRuntime()
        {
            HopeRF_V3_PacketHandler h = Make(() => new HopeRF_V3_PacketHandler());
            Replies r = new Replies();
            // The hop argument is dropped, so each entry holds seven values.
            h.PacketReadHopeRFReply += (code, mode, flags, test, chan, power, rate, hop) => r.Add(code, mode, flags, test, chan, power, rate);
            h.PacketReadRuntimeReply += runtime => r.Add(runtime);
            h.PacketWriteHopeRFReply += () => r.Add();
            h.PacketWriteRuntimeReply += () => r.Add();

            Run("product = 0020\n" +
                "reply 20 = 0A 01 02 03 41 01 10 05 02 00\nwrite 21 = 20\n" +
                "reply 1E = 00 00 01 09\nwrite 1F = 1E\n", h, () =>
            {
                // Mode 0x01 with test mode 0x40 in the top bits; flags, channel 16, power index 5, rate 2.
                Assert.Equal(new object[] { "10.1.2.3", (byte)1, (byte)1, (byte)0x40, (byte)16, (byte)5, (byte)2 }, r.Ask(h.SendReadHopeRFPacket));
                // 265 tenths of an hour: 1 day, 2 hours, 30 minutes.
                Assert.Equal(new object[] { new TimeSpan(1, 2, 30, 0) }, r.Ask(h.SendReadRuntimePacket));

                // Test mode 0 is written with mode 0x0D, so the read-back must split them back
                // into mode 0x0D and test 0.
                r.Ask(() => h.SendWriteHopeRFPacket("1.2.3.4", 0x0D, 2, 0x00, 25, 7, 3));
                // 10 days 5 hours 42 minutes is 245.7 hours, or 2457 tenths; since a tenth of an
                // hour is 6 minutes, 42 minutes is exactly 7 tenths and reads back unchanged.
                r.Ask(() => h.SendWriteRuntimePacket(new TimeSpan(10, 5, 42, 0)));

                Assert.Equal(new object[] { "1.2.3.4", (byte)0x0D, (byte)2, (byte)0, (byte)25, (byte)7, (byte)3 }, r.Ask(h.SendReadHopeRFPacket));
                Assert.Equal(new object[] { new TimeSpan(10, 5, 42, 0) }, r.Ask(h.SendReadRuntimePacket));
            });
        }

        /// <summary>
        /// One 100 ms tick of the handler's timer, its port counted as present as on Windows (Mono
        /// lists serial ports by /dev path only).
        /// </summary>
        private static void Tick(Comms.Base.PacketHandlerBase handler)
        {
            // The flag is looked up on the base class, so this works for whatever handler type is
            // passed in.
            typeof(Comms.Base.PacketHandlerBase).GetField("_fIssuedDisconnectEvent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handler, true);
            // Calls the timer's tick handler directly, so a timeout can be driven without waiting
            // on the real timer.
            Reflect.Call(handler, "tmrPacketTimeout_Tick", null, EventArgs.Empty);
        }

        [Fact]
        public void APortOpenedAfterAFailedSearchStaysOpenWhenARequestTimesOut()
        {
            WP2PPacketHandler h = Make(() => new WP2PPacketHandler());
            Replies r = new Replies();
            h.PacketReadHopeRFReply += (cust, site, mode, chan, power, rate) => r.Add(cust);
            h.PacketWriteHopeRFReply += () => r.Add();
            // Only timeout failures are queued, so no other failure text can be taken as an
            // answer.
            h.PacketReplyFailure += text => { if (text == "Packet Timeout") r.Add(text); };
            // No device answers on any listed port.
            h.FindDevice(new[] { "COM69" });

            Run("product = 0010\nwrite 21 = 20\n", h, () =>
            {
                // Nothing written yet, so the read gets no answer and times out after its 10 ticks.
                Assert.Equal(new object[] { "Packet Timeout" }, r.Ask(() => { h.SendReadHopeRFPacket(); for (int i = 0; i < 10; i++) Tick(h); }));
                // The timeout after the failed search must not close the port Run opened.
                Assert.True(h.IsSerialPortOpen());

                // A write followed by a read shows the handler still exchanges packets after the
                // timeout.
                r.Ask(() => h.SendWriteHopeRFPacket(12, 345 * 16 + 2, 7, 3, 0, 2));
                // Only the first read value is queued, here the 12 just written.
                Assert.Equal(new object[] { (ushort)12 }, r.Ask(h.SendReadHopeRFPacket));
            });
        }

        [Fact]
        public void HopeRFV3ACorruptFrameDoesNotBlockTheNextReply()
        {
            HopeRF_V3_PacketHandler h = Make(() => new HopeRF_V3_PacketHandler());
            Replies r = new Replies();
            h.PacketReadRuntimeReply += runtime => r.Add(runtime);

            // Only the runtime command has a reply and only its event is subscribed, so every
            // entry comes from a runtime reply.
            Run("product = 0020\nreply 1E = 00 00 01 09\n", h, () =>
            {
                // A runtime reply whose checksum byte was corrupted on the line, received as the port receives it.
                lock (Reflect.Field(h, "_rcvBufferLock"))
                    ((List<byte>)Reflect.Field(h, "_rcvBuffer")).AddRange(new byte[] { 0xA5, 0x1E, 4, 0, 0, 1, 9, 0x00 });
                // Processes the bytes placed in the buffer once, just as incoming data would.
                Reflect.Call(h, "ProcessIncomingData");

                // The real reply must still be decoded; were the bad frame left blocking the
                // buffer, no entry would arrive and Ask would fail after 3 seconds.
                Assert.Equal(new object[] { new TimeSpan(1, 2, 30, 0) }, r.Ask(h.SendReadRuntimePacket));
            });
        }
    }
}
