// Test helper for the device sheet and packet handler tests: opens a handler on the device
// stand-in and collects the replies its events raise; reads a device handler's settings from the
// stand-in and writes them back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Comms.Base;
using Workbench.Base;
using Workbench.Tests.Device;
using Xunit;
using static Workbench.Tests.Reflect;
using static Workbench.Tests.Harness;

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
            T handler = OnSerialContext(make);
            Assert.True(handler.OpenSerialPort(device.PortName), "port did not open: " + device.Log);
            return handler;
        }

        /// <summary>
        /// Makes a handler on a SerialContext, which its packet handler's events are posted to
        /// (no message loop runs in a test); the thread keeps its own context for the next test.
        /// </summary>
        public static T OnSerialContext<T>(Func<T> make)
        {
            SynchronizationContext saved = SynchronizationContext.Current;
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(new SerialContext());
            try
            {
                return make();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(saved);
                WindowsFormsSynchronizationContext.AutoInstall = true;
            }
        }

        private static bool Settled(DeviceHandlerBase gui)
        {
            return (int)Field(gui, "_outstandingPacketReplies") == 0;
        }

        /// <summary>Connects the handler to the stand-in and reads all its settings, as Read from Device does.</summary>
        public static void LoadFromDevice(DeviceHandlerBase gui, DeviceStandIn device)
        {
            Assert.True(gui.ConnectToDevice(device.PortName), device.Log);
            gui.LoadFromDevice();
            Assert.True(WaitFor(() => Settled(gui)), "load incomplete:\n" + device.Log);
        }

        /// <summary>
        /// Writes all settings back and disconnects: each "write=read" pair's write must carry what the
        /// state file's read gave.
        /// </summary>
        public static void SaveToDeviceWritesBack(DeviceHandlerBase gui, DeviceStandIn device, string state, IEnumerable<string> pairs)
        {
            gui.SaveToDevice();
            foreach (string pair in pairs)
            {
                string read = state.Split('\n').First(l => l.StartsWith("reply " + pair.Substring(3) + " "));
                string write = "-> " + pair.Substring(0, 2) + " [" + read.Substring(read.IndexOf('=') + 1).Trim().ToLowerInvariant() + "]";
                Assert.True(WaitFor(() => device.Log.Contains(write)), write + " missing:\n" + device.Log);
            }
            Assert.True(WaitFor(() => Settled(gui)), "save incomplete:\n" + device.Log);
            gui.DisconnectFromDevice();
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
