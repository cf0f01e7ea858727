// XL4PacketHandler against the device stand-in (stubs/device, framing_xl4.py): the GPRS
// reply, the IPB modules and an SDI-12 measurement round trip.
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
    /// <summary>
    /// Tests that drive XL4PacketHandler over a serial port opened on DeviceStandIn and check the
    /// arguments of the reply event. Each test goes through RunOnDevice, which opens the port, runs
    /// the sends, waits for one named event through Await and then closes the port.
    /// </summary>
    public class XL4PacketHandlerTests
    {
        /// <summary>Runs send, then returns the arguments of the first raise of the event.</summary>
        static object[] Await(XL4PacketHandler handler, string eventName, Action send)
        {
            var info = typeof(XL4PacketHandler).GetEvent(eventName);
            var done = new TaskCompletionSource<object[]>();
            // The event types differ per reply, so reflection builds one parameter per argument of
            // the event's own delegate type, and the handler can then be attached to any of them.
            var args = info.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            // The compiled handler boxes every argument into an object array and hands it to
            // TrySetResult, so only the first raise is kept and later raises are ignored.
            var body = Expression.Call(Expression.Constant(done), "TrySetResult", null,
                Expression.NewArrayInit(typeof(object), args.Select(a => Expression.Convert(a, typeof(object)))));
            var capture = Expression.Lambda(info.EventHandlerType, Expression.Block(typeof(void), body), args).Compile();
            info.AddEventHandler(handler, capture);
            try
            {
                send();
                // Waits at most 5000 ms and fails with the event name on a timeout, so Result on
                // the next line returns without blocking.
                Assert.True(done.Task.Wait(5000), eventName + " never raised");
                return done.Task.Result;
            }
            finally
            {
                // Detached in finally, so the capture is removed even when send throws or the wait
                // fails, and it never fires after the call has returned.
                info.RemoveEventHandler(handler, capture);
            }
        }

        /// <summary>
        /// A plain synchronization context, so the handler's events are posted to the thread pool
        /// (no message loop runs in a test).
        /// </summary>
        static XL4PacketHandler NewHandler()
        {
            // Only construction runs under the plain context, and the finally restores the test
            // thread's own context afterwards.
            SynchronizationContext saved = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try
            {
                return new XL4PacketHandler();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(saved);
            }
        }

        /// <summary>
        /// The device state is always prefixed with a product line, and the device log becomes the
        /// failure message when the port won't open.
        /// </summary>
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
                    // Runs inside the using block, so the port is closed before the device is
                    // disposed, whether the test passes or fails.
                    handler.CloseSerialPort();
                }
            }
        }

        const string Gprs = "0A 00 00 01 4E 20 " +
            "38 39 36 34 30 31 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " +
            "55 45 4E 41 42 4C 45 44 00 00 00 " +
            "69 6E 74 65 72 6E 65 74 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " +
            "75 73 65 72 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00";

        /// <summary>
        /// RS232 A's GPRS function: APN and user land in their own fields, the signal in RSSI.
        /// </summary>
        [Fact]
        public void GprsReplyFillsItsOwnFields()
        {
            object[] reply = RunOnDevice("reply A3 = " + Gprs, "PacketReadGPRSSettingsReply", h => h.SendReadGPRS());
            // Compared position by position with the event's arguments, so both the order and the
            // exact types count, such as the ushort port.
            Assert.Equal(new object[] { "10.0.0.1", (ushort)20000, "internet", "user", "", "-85dBm", "ENABLED" }, reply);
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
                // Write and read go in one send, and Await keeps only the first module reply,
                // which is the read that follows the write.
                h.SendWriteIPBModules((byte)XL4PacketHandler.RS485BaudRates.Baud19200, 20, 2, new[] { master, module });
                h.SendReadIPBModules();
            });
            Assert.Equal(new object[] { (byte)0x34, (byte)20, (byte)2 }, reply.Take(3));
            // The fourth argument holds the modules. The master comes first and still carries the
            // counts from its own entry.
            var modules = (IPBModule[])reply[3];
            Assert.Equal(2, modules.Length);
            Assert.Equal(new[] { 8, 8, 6, 2 }, new int[] { modules[0].RDI, modules[0].RDO, modules[0].RAI, modules[0].RAO });
            Assert.Equal(new[] { 5, 16, 8 }, new int[] { modules[1].ModuleAddress, modules[1].RDI, modules[1].RDO });
        }

        [Fact]
        public void SDI12MeasurementRoundTrip()
        {
            // Each field depends on the index. For i = 2 this gives RawMin -3, RawMax 12.25,
            // ScaledMin 2 and ScaledMax 65533, so an entry that was swapped or shifted fails the
            // comparison below.
            var values = Enumerable.Range(0, 8).Select(i => new MeasuredValue { RawMin = -1.5f * i, RawMax = 10.25f + i, ScaledMin = i, ScaledMax = 65535 - i }).ToArray();
            object[] reply = RunOnDevice("write B4 = B5 key 1:2", "PacketReadSDI12MeasurementReply", h =>
            {
                h.SendWriteSDI12Measurement(3, 1, 600, true, false, 2, values);
                h.SendReadSDI12Measurements(1);
            });
            // The first six arguments echo the write's scalar arguments, boxed the same way as
            // they were passed.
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
