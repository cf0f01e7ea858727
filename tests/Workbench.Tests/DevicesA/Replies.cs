// Test helper for the devices A packet handler tests: opens a handler on the device stand-in
// and collects the replies its events raise.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Comms.Base;
using Workbench.Tests.Device;
using Xunit;

namespace Workbench.Tests.DevicesA
{
    internal static class Replies
    {
        /// <summary>
        /// Runs what is posted to it one at a time, in order, on its own thread, as a UI thread
        /// would (no message loop runs in a test).
        /// </summary>
        public class SerialContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

            public SerialContext()
            {
                new Thread(() => { foreach (Action action in _queue.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _queue.Add(() => d(state));
            }
        }

        /// <summary>
        /// Makes the handler on a SerialContext, which its events are posted to, and opens it on
        /// the stand-in's port.
        /// </summary>
        public static T Open<T>(Func<T> make, DeviceStandIn device) where T : PacketHandlerBase
        {
            SynchronizationContext.SetSynchronizationContext(new SerialContext());
            T handler = make();
            Assert.True(handler.OpenSerialPort(device.PortName), "port did not open: " + device.Log);
            return handler;
        }

        /// <summary>A fixed-width zero-padded text field as state file hex.</summary>
        public static string Text(string text, int width)
        {
            var hex = new System.Text.StringBuilder();
            for (int i = 0; i < width; i++)
                hex.AppendFormat("{0:X2} ", i < text.Length ? (byte)text[i] : 0);
            return hex.ToString();
        }

        /// <summary>The next reply's arguments, or a failure after 5 s.</summary>
        public static object[] Next(BlockingCollection<object[]> replies, DeviceStandIn device)
        {
            object[] args;
            Assert.True(replies.TryTake(out args, 5000), "no reply; device log:\n" + device.Log);
            return args;
        }
    }
}
