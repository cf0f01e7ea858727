// XL4PacketHandler against the device stand-in (stubs/device, framing_xl4.py): ping/identify,
// the settings write and read behind each sheet, and an SDI-12 measurement round trip.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Comms.XL4;
using Workbench.Tests.Device;
using Workbench.XL4;
using Workbench.XL4.SDI12;
using Xunit;

namespace Workbench.Tests.XL4
{
    public class XL4PacketHandlerTests
    {
        /// <summary>Runs send, then returns the arguments of the first raise of the event.</summary>
        static object[] Await(XL4PacketHandler handler, string eventName, Action send)
        {
            var info = typeof(XL4PacketHandler).GetEvent(eventName);
            var done = new TaskCompletionSource<object[]>();
            var args = info.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            var body = Expression.Call(Expression.Constant(done), "TrySetResult", null,
                Expression.NewArrayInit(typeof(object), args.Select(a => Expression.Convert(a, typeof(object)))));
            var capture = Expression.Lambda(info.EventHandlerType, Expression.Block(typeof(void), body), args).Compile();
            info.AddEventHandler(handler, capture);
            try
            {
                send();
                Assert.True(done.Task.Wait(5000), eventName + " never raised");
                return done.Task.Result;
            }
            finally
            {
                info.RemoveEventHandler(handler, capture);
            }
        }

        /// <summary>
        /// A plain synchronization context, so the handler's events are posted to the thread pool
        /// (no message loop runs in a test).
        /// </summary>
        static XL4PacketHandler NewHandler()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            return new XL4PacketHandler();
        }

        static object[] RunOnDevice(string state, string eventName, Action<XL4PacketHandler> send)
        {
            using (var device = new DeviceStandIn("xl4", "product = 0\n" + state))
            {
                var handler = NewHandler();
                Assert.True(handler.OpenSerialPort(device.PortName), device.Log);
                try
                {
                    return Await(handler, eventName, () => send(handler));
                }
                finally
                {
                    handler.CloseSerialPort();
                }
            }
        }

        [Fact]
        public void FindDeviceAnswersTheXL4Ping()
        {
            using (var device = new DeviceStandIn("xl4", "product = 0"))
            {
                var handler = NewHandler();
                var done = new TaskCompletionSource<Tuple<bool, string>>();
                handler.DeviceFound += (found, port) => done.TrySetResult(Tuple.Create(found, port));
                handler.FindDevice(new[] { device.PortName });
                Assert.True(done.Task.Wait(5000), device.Log);
                Assert.Equal(Tuple.Create(true, device.PortName), done.Task.Result);
            }
        }

        static byte[] Mask(byte first)
        {
            var mask = new byte[32];
            mask[0] = first;
            return mask;
        }

        static ushort[] Deadbands()
        {
            var deadbands = new ushort[128];
            deadbands[0] = 100;
            deadbands[5] = 2500;
            return deadbands;
        }

        const string Gprs = "0A 00 00 01 4E 20 " +
            "38 39 36 34 30 31 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " +
            "55 45 4E 41 42 4C 45 44 00 00 00 " +
            "69 6E 74 65 72 6E 65 74 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " +
            "75 73 65 72 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00";

        /// <summary>
        /// One case per sheet: its write stored by the stand-in, then its read; the read reply
        /// must give back what was written, in the order the sheets read it.
        /// </summary>
        public static IEnumerable<object[]> SheetSettings()
        {
            yield return Case("Battery", "write 68 = 69", "PacketReadBatteryConfigReply",
                h => { h.SendWriteBatteryConfig(27186, 29550, 300, 60); h.SendReadBatteryConfig(); },
                27186, 60, 29550, 300);
            yield return Case("LED masks", "write 19 = 18", "PacketReadLEDMaskReply",
                h => { h.SendWriteLEDEnableMask(0x81, 0x0F, 0x3F); h.SendReadLEDEnableMask(); },
                0x81, 0x0F, 0x3F);
            yield return Case("Ethernet", "write 62 = 63", "PacketReadTCPSettingsReply",
                h => { h.SendWriteTCPSettings(XL4PacketHandler.PortDeviceType.DNP3, "192.168.1.10", "255.255.255.0", "192.168.1.1", 20000, "10.0.0.2", 20001); h.SendReadTCPSettings(); },
                XL4PacketHandler.PortDeviceType.DNP3, "192.168.1.10", "255.255.255.0", "192.168.1.1", (ushort)20000, "10.0.0.2", (ushort)20001);
            yield return Case("RS232 A", "write 2F = 2E", "PacketReadRS232ASettingsReply",
                h => { h.SendWriteRS232ASettings(XL4PacketHandler.PortDeviceType.MODBUS, XL4PacketHandler.RS232BaudRates.Baud9600, XL4PacketHandler.RS232Parity.ParityEven, XL4PacketHandler.RS232StopBits.StopBits2, XL4PacketHandler.RS232FlowControl.FlowRTSDelay, 3, 50, 10); h.SendReadRS232ASettings(); },
                XL4PacketHandler.PortDeviceType.MODBUS, XL4PacketHandler.RS232BaudRates.Baud9600, XL4PacketHandler.RS232Parity.ParityEven, XL4PacketHandler.RS232StopBits.StopBits2, XL4PacketHandler.RS232FlowControl.FlowRTSDelay, 3, 50, 10);
            yield return Case("RS232 B", "write 6E = 6F", "PacketReadRS232BSettingsReply",
                h => { h.SendWriteRS232BSettings(XL4PacketHandler.PortDeviceType.SDI12, XL4PacketHandler.RS232BaudRates.Baud19200, XL4PacketHandler.RS232Parity.ParityOdd, XL4PacketHandler.RS232StopBits.StopBits2, XL4PacketHandler.RS232FlowControl.FlowRTSCTS, 0); h.SendReadRS232BSettings(); },
                XL4PacketHandler.PortDeviceType.SDI12, XL4PacketHandler.RS232BaudRates.Baud19200, XL4PacketHandler.RS232Parity.ParityOdd, XL4PacketHandler.RS232StopBits.StopBits2, XL4PacketHandler.RS232FlowControl.FlowRTSCTS, 0);
            yield return Case("COS", "write 29 = 28", "PacketReadCOSMaskReply",
                h => { h.SendWriteCOSMask(Mask(0x05), 5, 3, 60, true); h.SendReadCOSMask(); },
                Mask(0x05), (byte)5, (byte)3, (byte)60, true);
            yield return Case("Analogue hardware configuration", "write 6A = 6B", "PacketReadHardwareConfigReply",
                h => { h.SendWriteAnalogHardwareConfig(XL4PacketHandler.AnalogRange.Range4to20mA, true, XL4PacketHandler.AnalogRange.Range0to10V, XL4PacketHandler.AnalogRange.Range0to5V, false, XL4PacketHandler.AnalogRange.Range0to20mA, XL4PacketHandler.AnalogRange.Range0to10V, false, XL4PacketHandler.AnalogRange.Range4to20mA, true); h.SendReadAnalogHardwareConfig(); },
                XL4PacketHandler.AnalogRange.Range4to20mA, true, XL4PacketHandler.AnalogRange.Range0to10V, XL4PacketHandler.AnalogRange.Range0to5V, false, XL4PacketHandler.AnalogRange.Range0to20mA, XL4PacketHandler.AnalogRange.Range0to10V, false, XL4PacketHandler.AnalogRange.Range4to20mA, true);
            yield return Case("DNP3 deadbands", "write 5D = 5C", "PacketReadDNP3DeadbandReply",
                h => { h.SendWriteDNP3Deadband(Deadbands()); h.SendReadDNP3Deadband(); },
                (object)Deadbands());
            yield return Case("Overview clock", "write 03 = 02", "PacketReadRTCReply",
                h => { h.SendWriteRtuTime(new DateTime(2026, 3, 4, 5, 6, 7)); h.SendReadRtuTime(); },
                new DateTime(2026, 3, 4, 5, 6, 7));
            // The features reply is read in the delegate's order: a Q04 (IPB) bit is not DNP3.
            yield return Case("Features", "reply 06 = 00 00 80 00", "PacketReadFirmwareCodeFeaturesReply",
                h => h.SendReadFirmwareCodeFeatures(), false, true, false, false, false, false);
            // RS232 A's GPRS function: APN and user land in their own fields, the signal in RSSI.
            yield return Case("GPRS", "reply A3 = " + Gprs, "PacketReadGPRSSettingsReply",
                h => h.SendReadGPRS(), "10.0.0.1", (ushort)20000, "internet", "user", "", "-85dBm", "ENABLED");
        }

        static object[] Case(string name, string state, string eventName, Action<XL4PacketHandler> send, params object[] expected)
        {
            return new object[] { name, state, eventName, send, expected };
        }

        [Theory]
        [MemberData(nameof(SheetSettings))]
        public void SheetSettingsRoundTrip(string name, string state, string eventName, Action<XL4PacketHandler> send, object[] expected)
        {
            object[] actual = RunOnDevice(state, eventName, send);
            Assert.True(expected.Length == actual.Length, name);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i]);
        }

        [Fact]
        public void IPBModulesRoundTrip()
        {
            // The master (type 0x22: 8 RDI, 8 RDO, 6 RAI, 2 RAO) keeps its own entry; the write
            // sets its notional counts and adds the modules.
            string state = "reply 22 = 33 0A 03 00 00 22 FF 08 08 00 00 06 02 00 00" + string.Concat(Enumerable.Repeat(" FF", 220));
            var master = new IPBModule(0x22, 0, 8, 8, 6, 2);
            var module = new IPBModule(0x26, 5, 16, 8, 0, 0);
            object[] reply = RunOnDevice(state, "PacketReadIBPModulesReply", h =>
            {
                h.SendWriteIPBModules((byte)XL4PacketHandler.RS485BaudRates.Baud19200, 20, 2, new[] { master, module });
                h.SendReadIPBModules();
            });
            Assert.Equal(new object[] { (byte)0x34, (byte)20, (byte)2 }, reply.Take(3));
            var modules = (IPBModule[])reply[3];
            Assert.Equal(2, modules.Length);
            Assert.Equal(new[] { 8, 8, 6, 2 }, new int[] { modules[0].RDI, modules[0].RDO, modules[0].RAI, modules[0].RAO });
            Assert.Equal(new[] { 5, 16, 8 }, new int[] { modules[1].ModuleAddress, modules[1].RDI, modules[1].RDO });
        }

        [Fact]
        public void SDI12MeasurementRoundTrip()
        {
            var values = Enumerable.Range(0, 8).Select(i => new MeasuredValue { RawMin = -1.5f * i, RawMax = 10.25f + i, ScaledMin = i, ScaledMax = 65535 - i }).ToArray();
            object[] reply = RunOnDevice("write B4 = B5 key 1:2", "PacketReadSDI12MeasurementReply", h =>
            {
                h.SendWriteSDI12Measurement(3, 1, 600, true, false, 2, values);
                h.SendReadSDI12Measurements(1);
            });
            Assert.Equal(new object[] { 3, 1, 600, true, false, 2 }, reply.Take(6));
            var read = (MeasuredValue[])reply[6];
            for (int i = 0; i < 8; i++)
            {
                Assert.Equal(new object[] { values[i].RawMin, values[i].RawMax, values[i].ScaledMin, values[i].ScaledMax },
                    new object[] { read[i].RawMin, read[i].RawMax, read[i].ScaledMin, read[i].ScaledMax });
            }
        }
    }
}
