// Helpers the test classes share: a main window online on the device stand-in, waiting for what the
// stand-in or a poller brings (with or without handling the window's messages), whether a property
// grid row is shown, and the nodes of frmMain's tree.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Workbench.Base;
using Workbench.Tests.Device;
using Xunit;
using static Workbench.Tests.Reflect;

namespace Workbench.Tests
{
    internal static class Harness
    {
        /// <summary>
        /// A new main window, online on the stand-in with the device of that short name (or the
        /// handler <paramref name="make"/> gives). The handler's replies reach the sheets through the
        /// window's messages, handled by Pump; its timeout timer is stopped, since under Mono its
        /// port check would drop the stand-in's pty.
        /// </summary>
        public static frmMain Online(DeviceStandIn device, string shortName, Func<frmMain, DeviceHandlerBase> make, out DeviceHandlerBase gui)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            frmMain form = new frmMain();
            if (make == null)
            {
                Call(form, "SelectDevice", shortName);
                gui = (DeviceHandlerBase)Field(form, "_curDevice");
            }
            else
                gui = make(form);
            ((System.Windows.Forms.Timer)Field(Field(gui, "_packetHandler"), "tmrPacketTimeout")).Stop();
            Assert.True(gui.ConnectToDevice(device.PortName), device.Log);
            ((VellaZa.Controls.LED)Field(form, "ledOffline")).SuccessState = true;
            return form;
        }

        /// <summary>True once <paramref name="done"/> is, checked every 20 ms; false after the time given.</summary>
        public static bool WaitFor(Func<bool> done, int milliseconds = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(20);
            return done();
        }

        /// <summary>Handles the window's messages until <paramref name="done"/> holds, for at most the time given.</summary>
        public static bool Pump(Func<bool> done, int milliseconds)
        {
            for (int i = 0; i < milliseconds / 10 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>True when the grid row and each row above it are shown (not hidden by the sheet).</summary>
        public static bool Shown(VisualHint.SmartPropertyGrid.Property row)
        {
            const BindingFlags inner = BindingFlags.Instance | BindingFlags.NonPublic;
            Type type = typeof(VisualHint.SmartPropertyGrid.Property);
            for (var p = row; p != null; p = (VisualHint.SmartPropertyGrid.Property)type.GetField("ParentProperty", inner).GetValue(p))
                if (!(bool)type.GetField("Visible", inner).GetValue(p))
                    return false;
            return true;
        }

        /// <summary>Every node of a tree, each before its children.</summary>
        public static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in AllNodes(node.Nodes))
                    yield return child;
            }
        }
    }
}
