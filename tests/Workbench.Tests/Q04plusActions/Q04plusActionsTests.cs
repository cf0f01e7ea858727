// Q04 Plus actions not covered by the page tests: adding and deleting a module from the tree's
// context menu, and the Overview's Sync Clock button against the device stand-in
// (stubs/device/framing_q04plus.py). frmMain is created under Xvfb and not shown, so no message
// loop runs and the packet handler's 100 ms timer never ticks.
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Workbench.Tests.Device;
using Xunit;
using Model = Workbench.Q04plus.Model;
using static Workbench.Tests.Reflect;

namespace Workbench.Tests.Q04plusActions
{
    public sealed class Q04plusActionsTests : IDisposable
    {
        private readonly bool m_autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
        private readonly SynchronizationContext m_context = SynchronizationContext.Current;
        private readonly frmMain m_form;
        private readonly Workbench.Q04plus.Q04plus m_q04;

        public Q04plusActionsTests()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(null);
            m_form = new frmMain();
            Call(m_form, "SelectDevice", Workbench.Q04plus.Q04plus.StaticDeviceShortName);
            m_q04 = (Workbench.Q04plus.Q04plus)Field(m_form, "_curDevice");
        }

        public void Dispose()
        {
            // A box the connection showed on a thread-pool thread (no message loop runs here) is
            // closed, so that it does not stall a later test's window.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                box.Invoke((MethodInvoker)box.Close);
            m_form.Dispose();
            WindowsFormsSynchronizationContext.AutoInstall = m_autoInstall;
            SynchronizationContext.SetSynchronizationContext(m_context);
        }

        private TreeNode Node(string name)
        {
            return (TreeNode)((Hashtable)Field(m_form, "_htTreeNodes"))[name];
        }

        /// <summary>The context menu item a right-click on the node offers, clicked.</summary>
        private void ClickMenu(string node, params string[] path)
        {
            m_q04.SetupContextMenu(Node(node));
            ToolStripItemCollection items = m_form.GetTreeViewContextMenu().Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
                items = item.DropDownItems;
            }
            item.PerformClick();
        }

        [Fact]
        public void ContextMenu_AddsAndDeletesAModule()
        {
            Model.Q04Plus rtu = (Model.Q04Plus)Field(m_q04, "m_RTUConfiguration");
            Model.Master master = (Model.Master)rtu.GetTask("qcomms master");
            int before = Node("qcomms master").Nodes.Count, modules = master.IOModules.Count;
            Assert.False(m_q04.IsModified());

            ClickMenu("qcomms master", "Add", m_q04.GetIOModuleTypeDisplayName(master.SupportedModules()[0]));
            Assert.Equal(modules + 1, master.IOModules.Count);
            Model.IOModule added = master.IOModules.Last();
            string key = m_q04.GetIOModuleKeyName(added);
            Assert.Equal(before + 1, Node("qcomms master").Nodes.Count);
            Assert.Same(Node(key), ((TreeView)Field(m_form, "tvCategories")).SelectedNode);
            Assert.True(m_q04.IsModified());

            ClickMenu(key, "Delete");
            Assert.DoesNotContain(added, master.IOModules);
            Assert.Null(Node(key));
            Assert.Equal(before, Node("qcomms master").Nodes.Count);
        }

        private const string Format = "dd MMM yyyy HH:mm:ss";

        private static bool WaitFor(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
            return done();
        }

        [Fact]
        public void OverviewSyncClock_SetsTheRtuClockShownAfterThePoll()
        {
            const string state =
                "reply readRTC = {\"day\":14,\"month\":12,\"year\":2026,\"hour\":12,\"minute\":30,\"second\":5}\n" +
                "write writeRTC = readRTC\n" +
                "reply getLicence = {\"licence\":{\"serial\":\"1234\",\"code\":\"\",\"features\":{}}}\n" +
                "reply readSerial = \"1234\"\nreply readResetCounters = {\"resets\":3}\nreply readMAC = \"00:11:22:33:44:55\"\n" +
                "reply readApplicationInfo = {\"name\":\"q04\",\"version\":\"1.2\",\"issue\":4,\"buildDate\":\"2026-01-01\"}\n" +
                "reply readBootloaderInfo = {\"version\":\"0.9\"}\nreply readBoardTemperature = {\"min\":20,\"max\":41,\"current\":30}\n" +
                "reply readSupplyVoltage = 12.5\nreply readCurrentErrors = {\"DLP\":false}\nreply readRunHours = 100.5\n";
            using (DeviceStandIn device = new DeviceStandIn("q04plus", state))
            {
                Assert.True(m_q04.ConnectToDevice(device.PortName));
                ((VellaZa.Controls.LED)Field(m_form, "ledOffline")).SuccessState = true;
                m_q04.OnOnline();
                m_form.tvSelectNode("Overview");
                object overview = m_form.PropertyGrid.SelectedObject;
                Label clock = (Label)Field(overview, "lblRTUClock");
                // The RTU keeps UTC; the page shows local time.
                string before = new DateTime(2026, 12, 14, 12, 30, 5, DateTimeKind.Utc).ToLocalTime().ToString(Format);
                Assert.True(WaitFor(() => clock.Text == before), clock.Text + "\n" + device.Log);

                Call(overview, "btnSyncClock_Click", null, EventArgs.Empty);
                DateTime now = DateTime.Now;
                Assert.True(WaitFor(() => device.Log.Contains("writeRTC")), device.Log);
                // The poll timer's tick, as it comes each second.
                Call(overview, "StatePollerPoll", null, EventArgs.Empty);
                Assert.True(WaitFor(() => clock.Text != before), device.Log);
                DateTime shown = DateTime.ParseExact(clock.Text, Format, CultureInfo.CurrentCulture);
                Assert.True(Math.Abs((shown - now).TotalSeconds) < 5, clock.Text + "\n" + device.Log);
            }
        }
    }
}
