using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Workbench.Base;
using Workbench.Tests.Device;
using Xunit;
using static Workbench.Tests.Reflect;
using static Workbench.Tests.Harness;

namespace Workbench.Tests.Start
{
    /// <summary>
    /// The jobs of the main window, run through frmMain as the program joins it (created under
    /// Xvfb, not shown).
    /// </summary>
    public class FrmMainTests
    {
        /// <summary>The six handlers frmMain adds only on the company domain, made directly.</summary>
        private static DeviceHandlerBase[] DomainOnlyHandlers(frmMain form)
        {
            return new DeviceHandlerBase[]
            {
                new Workbench.RA2.guiRA2(form), new Workbench.RA2_V3.guiRA2_V3(form),
                new Workbench.WirelessDataLogger.guiWDL(form), new Workbench.WirelessP2P.guiWP2P(form),
                new Workbench.WirelessP2P_V3.guiWP2P_V3(form), new Workbench.WirelessP2P_Analog.guiWP2P_Analog(form)
            };
        }

        [Fact]
        public void TheDeviceMenuSelectsEachDevice_AndEverySheetOfItsTreeOpens()
        {
            using (frmMain form = new frmMain())
            {
                ToolStripMenuItem menu = (ToolStripMenuItem)Field(form, "menuDeviceType");
                TreeView tree = (TreeView)Field(form, "tvCategories");
                List<DeviceHandlerBase> devices = new List<DeviceHandlerBase>();
                // Off the company domain the menu holds the eight devices sold to everyone.
                Assert.Equal(8, menu.DropDownItems.Count);
                foreach (ToolStripMenuItem item in menu.DropDownItems)
                {
                    Call(form, "OnDeviceMenuClick", item, EventArgs.Empty);
                    DeviceHandlerBase device = (DeviceHandlerBase)Field(form, "_curDevice");
                    Assert.Equal(item.Name, device.DeviceShortName);
                    Assert.True(item.Checked);
                    devices.Add(device);
                }
                foreach (DeviceHandlerBase device in devices.Concat(DomainOnlyHandlers(form)))
                {
                    if (devices.Contains(device))
                        Call(form, "SelectDevice", device.DeviceShortName);
                    else
                        device.Initialise();
                    List<TreeNode> nodes = AllNodes(tree.Nodes).ToList();
                    Assert.True(nodes.Count > 2, device.DeviceShortName);
                    foreach (TreeNode node in nodes)
                        form.tvSelectNode(node.Name);
                }
            }
        }

        [Fact]
        public void EachDeviceConfigurationSavedAndReopenedSavesTheSameAgain()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                using (frmMain form = new frmMain())
                {
                    Hashtable handlers = (Hashtable)Field(form, "_deviceHandlers");
                    List<string> silent = new List<string>();
                    foreach (DeviceHandlerBase device in handlers.Values.Cast<DeviceHandlerBase>().Concat(DomainOnlyHandlers(form)))
                    {
                        // Selected as the Device Type menu selects it.
                        typeof(frmMain).GetField("_curDevice", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, device);
                        device.Initialise();
                        string first = Path.Combine(dir, device.DeviceShortName + ".1");
                        string second = Path.Combine(dir, device.DeviceShortName + ".2");
                        Workbench.Q04plus.Q04plus q04plus = device as Workbench.Q04plus.Q04plus;
                        if (q04plus != null)
                        {
                            Assert.True(q04plus.Save(first));
                            Assert.True(q04plus.LoadConfiguration(first));
                            Assert.True(q04plus.Save(second));
                        }
                        else
                        {
                            Call(form, "Save", device, first);
                            device.LoadFromDisk(new VellaZa.Controls.IniFile(first));
                            Call(form, "Save", device, second);
                        }
                        if (File.Exists(first))
                            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
                        else
                            silent.Add(device.DeviceShortName);
                    }
                    // SAC, SAC Q50, SMS Lite and the data logger keep nothing in files, as their handlers are written.
                    Assert.Equal(new[] { "SAC", "SACQ50", "SMSLITE", "WDL" }, silent.OrderBy(n => n));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ClosingAsksToSaveOnlyAModifiedConfiguration()
        {
            using (frmMain form = new frmMain())
            {
                Call(form, "SelectDevice", Workbench.Q04plus.Q04plus.StaticDeviceShortName);
                Workbench.Q04plus.Q04plus q04plus = (Workbench.Q04plus.Q04plus)Field(form, "_curDevice");

                List<string> prompts = new List<string>();
                System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 };
                answer.Tick += delegate
                {
                    // Answers the save prompt with Cancel (boxes left by other windows' timers
                    // are closed too, but not counted).
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                        if (open != form && open.Modal)
                        {
                            if (open.Text == "Question")
                                prompts.Add(open.Text);
                            open.DialogResult = DialogResult.Cancel;
                        }
                };
                answer.Start();

                FormClosingEventArgs unmodified = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Call(form, "frmMain_FormClosing", form, unmodified);
                Assert.False(unmodified.Cancel);
                Assert.Empty(prompts);

                q04plus.OnPropertyChanged();
                FormClosingEventArgs modified = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Call(form, "frmMain_FormClosing", form, modified);
                answer.Stop();
                Assert.True(modified.Cancel);
                Assert.Single(prompts);
            }
        }

        /// <summary>
        /// A new main window whose packet handlers' events come through its messages. Mono lists
        /// serial ports by /dev path only, so the USB-disconnect check of each packet handler's
        /// tick would drop the stand-in's COMn at once: before each tick the check is told the
        /// port is present (by the flag it leaves after a disconnect), as on Windows; the
        /// timeouts and the queue run unchanged.
        /// </summary>
        private static frmMain NewConnectingForm()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            frmMain form = new frmMain();
            const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic;
            MethodInfo tick = typeof(Comms.Base.PacketHandlerBase).GetMethod("tmrPacketTimeout_Tick", Members);
            FieldInfo present = typeof(Comms.Base.PacketHandlerBase).GetField("_fIssuedDisconnectEvent", Members);
            IEnumerable<object> handlers = ((Hashtable)Field(form, "_deviceHandlers")).Values.Cast<object>().Select(d => Field(d, "_packetHandler"));
            foreach (Comms.Base.PacketHandlerBase handler in handlers.Concat(new[] { Field(form, "_gidPacketHandler") }).OfType<Comms.Base.PacketHandlerBase>())
            {
                System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)Field(handler, "tmrPacketTimeout");
                EventHandler original = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), handler, tick);
                timer.Tick -= original;
                timer.Tick += delegate { present.SetValue(handler, true); };
                timer.Tick += original;
            }
            return form;
        }

        /// <summary>A timer that closes the modal forms open besides the main window (a wait form, a message box).</summary>
        private static System.Windows.Forms.Timer ModalCloser(frmMain form, int interval)
        {
            System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = interval };
            close.Tick += delegate
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                    if (open != form && open.Modal)
                        open.Close();
            };
            close.Start();
            return close;
        }

        /// <summary>Presses Connect and handles the window's messages until the search has ended (at most 60 s).</summary>
        private static DeviceHandlerBase Connect(frmMain form)
        {
            Button connect = (Button)Field(form, "btnConnect");
            Call(form, "btnConnect_Click", connect, EventArgs.Empty);
            Pump(() => connect.Text != "Searching", 60000);
            return (DeviceHandlerBase)Field(form, "_curDevice");
        }

        [Fact]
        public void ConnectFindsTheXL4AfterTheIdentityPing_AndChoosesTheXL4Handler()
        {
            // The XL4 does not answer the shared identity ping (another framing): Connect then asks
            // each handler with its own search, and the XL4's ping is answered.
            using (DeviceStandIn device = new DeviceStandIn("xl4", "product = 0\n"))
            using (frmMain form = NewConnectingForm())
            using (ModalCloser(form, 100))
            {
                DeviceHandlerBase chosen = Connect(form);
                Assert.True(form.IsOnline, device.Log);
                Assert.IsType<Workbench.XL4.guiXL4>(chosen);
                Assert.Contains("-> 00 []  <- 00 []", device.Log);
                chosen.DisconnectFromDevice();
            }
        }

        [Fact]
        public void ReadFromDeviceAndWriteToDeviceCanEachBeUsedAgainOnOneConnection()
        {
            // A QDR: the read is its overview and settings, the write its settings, read back after it.
            string state = "product = 0011\nreply 13 = 00 11 02 05 AB CD EF\nreply 1E = 00 00 01 15\nreply 22 = 10 20\n" +
                "reply 20 = 03 02 05 07 0C 22 40\nwrite 21 = 20\n";
            using (DeviceStandIn device = new DeviceStandIn("a5", state))
            using (frmMain form = NewConnectingForm())
            using (ModalCloser(form, 20000))
            using (System.Windows.Forms.Timer watch = new System.Windows.Forms.Timer { Interval = 10 })
            {
                // Connecting reads once; each press waits in the wait form until the job completes.
                DeviceHandlerBase chosen = Connect(form);
                HashSet<Form> waits = new HashSet<Form>();
                watch.Tick += delegate { if (Field(form, "_frmPleaseWait") is Form wait) waits.Add(wait); };
                watch.Start();
                Assert.IsType<Workbench.QDR.guiQDR>(chosen);
                foreach (string button in new[] { "btnLoadRTU", "btnLoadRTU", "btnSaveRTU", "btnSaveRTU" })
                {
                    Assert.True(((Button)Field(form, button)).Enabled, button + " disabled:\n" + device.Log);
                    Call(form, button + "_Click", null, EventArgs.Empty);
                }
                Assert.True(((Button)Field(form, "btnSaveRTU")).Enabled);
                // Each wait form is disposed once closed (Mono's finalizer would otherwise lay it out and end the program).
                Assert.Equal(4, waits.Count(wait => wait.IsDisposed));
                Assert.Equal(5, device.Log.Split('\n').Count(line => line.StartsWith("-> 20 []  <- 20")));
                Assert.Equal(2, device.Log.Split('\n').Count(line => line.StartsWith("-> 21 [03 02 05 07 0c 22 40]  <- 21")));
                chosen.DisconnectFromDevice();
            }
        }
    }
}
