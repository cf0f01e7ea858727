// Q04 Plus pages (src/Q04plus/GUI): each page family opened from its tree node with a loaded
// configuration, edits reaching the configuration, adding and deleting a module from the tree's
// context menu, and the page actions against the device stand-in (stubs/device/framing_q04plus.py). frmMain is created under Xvfb and not shown, so no
// message loop runs: the replies come back on the packet handler's side and reach the pages there
// (a page passes them to the UI thread only once it has a window).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Workbench.Q04plus.GUI.Sheets;
using Workbench.Tests.Device;
using Xunit;
using Model = Workbench.Q04plus.Model;
using Spg = VisualHint.SmartPropertyGrid;
using static Workbench.Tests.Reflect;
using static Workbench.Tests.Harness;

namespace Workbench.Tests.Q04plusGui
{
    public sealed class Q04plusPagesTests : IDisposable
    {
        private const string State =
            "reply readSerial = \"1234\"\n" +
            "reply getLicence = {\"licence\":{\"serial\":\"1234\",\"code\":\"0123456789ABCDEF0123\",\"features\":{\"qcomms slave\":true,\"modbus master\":true,\"ipb master\":false}}}\n" +
            "write setLicence = getLicence\n" + // the stand-in refuses setLicence all the same
            "reply readRTC = {\"day\":14,\"month\":12,\"year\":2026,\"hour\":12,\"minute\":30,\"second\":5}\n" +
            "reply readResetCounters = {\"resets\":3}\n" +
            "reply readApplicationInfo = {\"name\":\"q04\",\"version\":\"1.2\",\"issue\":4,\"buildDate\":\"2026-01-01\"}\n" +
            "reply readBootloaderInfo = {\"version\":\"0.9\"}\n" +
            "reply readMAC = \"00:11:22:33:44:55\"\n" +
            "reply readBoardTemperature = {\"min\":20,\"max\":41,\"current\":30}\n" +
            "reply readSupplyVoltage = 12.5\n" +
            "reply readCurrentErrors = {\"supplyVoltage\":false,\"QCOMMSSlave\":true,\"IPBMaster\":false,\"DLP\":false,\"MODBUSMaster\":false}\n" +
            "reply readRunHours = 100.5\n" +
            "reply readNetwork = {\"address\":\"10.1.2.3\",\"netmask\":\"255.255.0.0\",\"gateway\":\"10.1.0.1\",\"name\":\"q04-1234\"}\n" +
            "reply readDiagnostics = {\"enabled\":[\"io\"],\"saved\":[\"system\"]}\n" +
            "reply testHardware = {\"passed\":true,\"message\":\"all good\",\"value\":\"1\"}\n" +
            "reply enableDLP = null\nreply disableDLP = null\nreply eraseDLP = null\n" +
            "reply 63 0B = 00 64 00 C8\n" +
            "reply 63 0F = 03 E8\n";

        /// <summary>
        /// Field initialisers run before the constructor body, so these two hold the values from
        /// before the constructor changes them, and Dispose puts them back.
        /// </summary>
        private readonly bool m_autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
        private readonly SynchronizationContext m_context = SynchronizationContext.Current;
        private readonly frmMain m_form;
        private readonly Workbench.Q04plus.Q04plus m_q04;

        public Q04plusPagesTests()
        {
            // Without a message loop the handlers' callbacks go to the thread pool.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // AutoInstall must be false before frmMain is created; otherwise creating the form's
            // first control would install a WindowsFormsSynchronizationContext, and its controls
            // would capture that context instead of this null one.
            SynchronizationContext.SetSynchronizationContext(null);
            m_form = new frmMain();
            // SelectDevice is private and is reached by reflection. Afterwards _curDevice holds
            // the handler whose tree nodes, pages and configuration the tests use.
            Call(m_form, "SelectDevice", Workbench.Q04plus.Q04plus.StaticDeviceShortName);
            m_q04 = (Workbench.Q04plus.Q04plus)Field(m_form, "_curDevice");
        }

        /// <summary>
        /// The order matters. Boxes are closed first, each through Invoke on its own thread because
        /// it was created on a thread-pool thread. Then the form is disposed, and only then are the
        /// context settings restored for the next test.
        /// </summary>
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

        /// <summary>The page shown for a tree node, as frmMain shows it.</summary>
        private object Open(string node)
        {
            // Selecting a tree node makes frmMain put that node's page into its PropertyGrid. The
            // selected object is the page itself, not its settings.
            m_form.tvSelectNode(node);
            return m_form.PropertyGrid.SelectedObject;
        }

        private static Spg.PropertyGrid Grid(object page)
        {
            // Each page keeps its SmartPropertyGrid in a private field of this name. Rows, Edit
            // and the calibration tests all read it.
            return (Spg.PropertyGrid)Field(page, "pgSettings");
        }

        /// <summary>The shown rows of a page's grid as "label=value".</summary>
        private static List<string> Rows(object page)
        {
            return Grid(page).Cast<Spg.Property>().Where(p => p.Value != null && Shown(p))
                .Select(p => p.DisplayName + "=" + p.Value.DisplayString).ToList();
        }

        /// <summary>A value entered in a row, as the grid's editor commits it.</summary>
        private static void Edit(object page, string label, object value)
        {
            Spg.PropertyGrid grid = Grid(page);
            // The Value check skips a category header that carries the same label. If no row
            // matches, First throws, so the test fails here.
            Spg.Property row = grid.Cast<Spg.Property>().First(p => p.DisplayName == label && p.Value != null);
            // CommitValue is private and is called by reflection. The value therefore reaches the
            // page as an edit, which the tests then see in the model and in IsModified.
            Call(grid, "CommitValue", row, value);
        }

        private TreeNode Node(string name)
        {
            // The Hashtable indexer gives null for a missing key. The context-menu test relies on
            // this to check that a deleted module's node is gone.
            return (TreeNode)((Hashtable)Field(m_form, "_htTreeNodes"))[name];
        }

        /// <summary>The context menu item a right-click on the node offers, clicked.</summary>
        private void ClickMenu(string node, params string[] path)
        {
            // The menu is built for this node before its items are read, as a right-click on the
            // node would build it.
            m_q04.SetupContextMenu(Node(node));
            ToolStripItemCollection items = m_form.GetTreeViewContextMenu().Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                // Each text picks an item at the current level, then descends into that item's
                // drop-down. For example, "Add" followed by a module's display name reaches that
                // module's entry. A missing text throws.
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
                items = item.DropDownItems;
            }
            // Only the last item of the path is clicked. The path must hold at least one text, or
            // item stays null.
            item.PerformClick();
        }

        /// <summary>Connected to the stand-in and told it is online, as frmMain does once a device is found.</summary>
        private DeviceStandIn Online(string moreState = "")
        {
            // moreState comes after State. This is how a test adds its own replies, such as the 61
            // reads or the writeRTC rule.
            DeviceStandIn device = new DeviceStandIn("q04plus", State + moreState);
            Assert.True(m_q04.ConnectToDevice(device.PortName));
            ((VellaZa.Controls.LED)Field(m_form, "ledOffline")).SuccessState = true;
            // OnOnline runs only after the connection has succeeded and the LED shows success.
            m_q04.OnOnline();
            return device;
        }

        [Fact]
        public void OverviewPages_ShowTheLoadedConfiguration()
        {
            // The loaded configuration model is a private field, read by reflection.
            Model.Q04Plus rtu = (Model.Q04Plus)Field(m_q04, "m_RTUConfiguration");
            rtu.AVoltageAlarm.AlmVoltage = 11.0f;
            rtu.NetworkSettings.Address = "10.0.0.9";
            string path = Path.GetTempFileName();
            Assert.True(m_q04.Save(path));
            rtu.NetworkSettings.Address = "0.0.0.0";
            Assert.True(m_q04.LoadConfiguration(path));
            File.Delete(path);

            Assert.Contains("Low Voltage Trip=11.0", Rows(Open("Voltage Alarm")));
            Assert.Contains("IP Address=10.0.0.9", Rows(Open("Ethernet")));
            // One tick per licensable feature of the licence schema.
            List<string> licence = Rows(Open("Licensing"));
            Assert.Contains("QComms Slave=False", licence);
            // The licence has not been read from any device here, so every tick is off, QComms
            // Slave included.
            Assert.Equal(9, licence.Count(r => r.EndsWith("=False")));
        }

        [Fact]
        public void CommsPages_ShowTasksModulesAndPortConflicts()
        {
            Model.Q04Plus rtu = (Model.Q04Plus)Field(m_q04, "m_RTUConfiguration");
            object slave = Open("qcomms slave");
            // PDP Address is hidden until Equipment is cm910. Rows leaves hidden rows out, so the
            // row shows up only after the edit.
            Assert.DoesNotContain(Rows(slave), r => r.StartsWith("PDP Address"));
            Edit(slave, "Equipment", "cm910");
            Assert.Contains("PDP Address=", Rows(slave));
            Assert.True(m_q04.IsModified());

            // A server listens on Ethernet: no serial settings.
            Assert.DoesNotContain(Rows(Open("qcomms server")), r => r.StartsWith("Baud Rate"));

            Model.IPBMaster ipb = (Model.IPBMaster)rtu.GetTask("ipb master");
            // The module page is taken from the handler and given the new Q23 module directly,
            // rather than through a tree node. Changing its type to Q26 then sets the input
            // counts.
            object ipbPage = Field(m_q04, "m_sheetIPBModule");
            ((Workbench.HandlerBase.CustomSheetBase)ipbPage).SheetSelected(rtu.AddIOModule(ipb, "Q23"));
            Edit(ipbPage, "Expansion Module Type", "Q26");
            Assert.Contains("Analogue Inputs=8", Rows(ipbPage));

            Model.ModbusClient client = (Model.ModbusClient)rtu.GetTask("modbus client");
            object tcpPage = Field(m_q04, "m_sheetModbusTcpModule");
            ((Workbench.HandlerBase.CustomSheetBase)tcpPage).SheetSelected(rtu.AddIOModule(client, client.SupportedModules()[0]));
            // A new module of the client's first supported type shows these defaults.
            Assert.Contains("Uid=1", Rows(tcpPage));
            Assert.Contains("TCP Port=502", Rows(tcpPage));

            Model.Master modbus = (Model.Master)rtu.GetTask("modbus master");
            Model.Master qcomms = (Model.Master)rtu.GetTask("qcomms master");
            // Both masters are enabled on one port, so the Comms Options page flags the later one.
            modbus.Enabled = qcomms.Enabled = true;
            modbus.CommPort = qcomms.CommPort = "RS232B";
            ListView masters = (ListView)Field(Open("Comms Options"), "MastersListView");
            ListViewItem conflict = masters.Items.Cast<ListViewItem>().First(i => i.Text == "Modbus Master");
            Assert.Equal("Port RS232B is already in use", conflict.ToolTipText);
        }

        /// <summary>
        /// The text of the message box with that caption once one is open; it is then answered
        /// OK. Replies reach the program on the thread pool here, so the box runs its own loop
        /// there and is closed through that loop.
        /// </summary>
        private static string AnswerBox(string caption)
        {
            Form box = null;
            // The predicate stores the box it finds in the captured variable. IsHandleCreated is
            // checked because BeginInvoke needs the box's window handle.
            Assert.True(WaitFor(() => (box = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.Text == caption && f.IsHandleCreated)) != null), caption);
            string text = (string)Field(box, "msgbox_text"); // Mono's message box form
            // Setting DialogResult on a modal form closes it. This has to run on the box's own
            // loop, which is why BeginInvoke is used. The text was already read above.
            box.BeginInvoke((MethodInvoker)(() => box.DialogResult = DialogResult.OK));
            return text;
        }

        [Fact]
        public void LicensingPage_ReadsTicksAndWritesTheLicence_WhichTheRtuRefuses()
        {
            using (DeviceStandIn device = Online())
            {
                object page = Open("Licensing");
                Call(page, "LicenceReadButton_Click", null, EventArgs.Empty);
                // This waits until the read's reply has reached the grid; Modbus Master is ticked
                // in State.
                Assert.True(WaitFor(() => Rows(page).Contains("Modbus Master=True")), device.Log);

                Edit(page, "IPB Master", true);
                Call(page, "LicenceWriteButton_Click", null, EventArgs.Empty);
                Assert.StartsWith("Error while applying the licence:\n", AnswerBox("Error"));
                // The log shows that the write carried the edited tick, even though the RTU
                // refused it.
                Assert.Contains("\"ipb master\":true", device.Log);

                // Nothing was applied: the RTU's licence, read again, still has IPB Master off.
                Call(page, "LicenceReadButton_Click", null, EventArgs.Empty);
                Assert.True(WaitFor(() => Rows(page).Contains("IPB Master=False")), device.Log);
            }
        }

        [Fact]
        public void OverviewAndEthernetPages_ShowWhatTheRtuReports()
        {
            using (DeviceStandIn device = Online())
            {
                object overview = Open("Overview");
                // Both values come from State: the temperature's max is 41, and QCOMMSSlave is
                // true among the current errors.
                Assert.True(WaitFor(() => Rows(overview).Contains("Module Temperature (max)=41") && Rows(overview).Contains("QComms Slave=Error")), device.Log);
                Assert.Contains("Serial Number=1234", Rows(overview));

                object ethernet = Open("Ethernet");
                // Exactly one such row is expected, so an IP address listed twice would fail the
                // test.
                Assert.True(WaitFor(() => Rows(ethernet).Count(r => r == "IP Address=10.1.2.3") == 1), device.Log);
            }
        }

        [Fact]
        public void AnalogueOutputsPage_PollsAndWritesThePoints()
        {
            using (DeviceStandIn device = Online())
            {
                ListView points = (ListView)Field(Open("Analogue Outputs"), "IOListView");
                Assert.True(WaitFor(() => points.Items.Cast<ListViewItem>().Any(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(s => s.Text == "200"))), device.Log);

                var point = new Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO.AIOPoint(777);
                // SetIOValues is called by reflection on the page shown, as the page's own write
                // would call it. It returns true when the write is sent.
                Assert.True((bool)Call(m_form.PropertyGrid.SelectedObject, "SetIOValues", Workbench.Q04plus.GUI.DataPoller.DataViewType.Telemetry, 1, 1,
                    new Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO.IOPoint[] { point }));
                // TAO point 1 set to 777 (0x0309)
                Assert.True(WaitFor(() => device.Log.Contains("-> 64 [0b 00 01 00 01 03 09]")), device.Log);
            }
        }

        [Fact]
        public void DigitalOutputsPage_WritesOnePoint_ResendingTheOtherPointsOfItsOwnDataType()
        {
            // Real 0,1,0,1 and Telemetry 1,0,1,0; the poller reads the two in turn.
            using (DeviceStandIn device = Online("reply 61 01 = 0A\nreply 61 09 = 05\n"))
            {
                // The Digital Outputs page is opened, and its list and its poller are then read
                // from private fields.
                object page = Open("Digital Outputs");
                ListView points = (ListView)Field(page, "IOListView");
                var poller = (Workbench.Q04plus.GUI.DataPoller)Field(page, "m_dataPoller");
                // Both columns shown, and polling stopped just after a Real read (the next would be Telemetry).
                // Other pages' pollers queue their reads on the same link, so a read can wait some ticks behind theirs.
                Assert.True(WaitFor(() => poller.ADataViewType == Workbench.Q04plus.GUI.DataPoller.DataViewType.Telemetry &&
                    points.Items.Cast<ListViewItem>().Any(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Count(s => s.Text == "0" || s.Text == "1") == 2), 20000), device.Log);
                // The poller is stopped so that no further read mixes with the write below. The
                // write sends the Telemetry points around point 2 as the last poll left them.
                poller.Stop();

                var point = new Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO.DIOPoint(0);
                Assert.True((bool)Call(m_form.PropertyGrid.SelectedObject, "SetIOValues", Workbench.Q04plus.GUI.DataPoller.DataViewType.Telemetry, 2, 1,
                    new Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO.IOPoint[] { point }), device.Log);
                // TDO points 0-7 with point 2 cleared: 1,0,0,0
                Assert.True(WaitFor(() => device.Log.Contains("-> 62 [09 00 00 00 08 01]")), device.Log);
            }
        }

        [Fact]
        public void CalibrationPage_ReadsThePointsAdc()
        {
            using (DeviceStandIn device = Online())
            {
                object page = Open("Analogue Input Calibration");
                // The sender is null because the handler does not use it.
                Call(page, "StartButton_Click", null, EventArgs.Empty);
                // The first point's 10% reading takes the ADC value (0x03E8).
                Assert.True(WaitFor(() => Rows(page).Contains("Reading at 10%=1000")), device.Log);
                // This checks the ADC read request that produced the reading.
                Assert.Contains("-> 63 [0f 00 00 00 01]", device.Log);
            }
        }

        [Fact]
        public void CalibrationPage_StartWhilePolling_LeavesThePolledRowItsReading()
        {
            using (DeviceStandIn device = Online())
            {
                object page = Open("Analogue Input Calibration");
                Spg.PropertyGrid grid = Grid(page);
                // 6470 is a value entered by hand. The test checks that the later poll does not
                // carry it into the 90% row.
                Edit(page, "Reading at 10%", 6470);
                Spg.Property low = grid.Cast<Spg.Property>().First(p => p.DisplayName == "Reading at 10%");
                Spg.Property high = grid.Cast<Spg.Property>().First(p => p.DisplayName == "Reading at 90%");

                // Enter on the first point's 10% row accepts it and polls the 90% row.
                grid.SelectProperty(grid.FindProperty(low.Id));
                // WM_KEYUP with Return is sent through the page's private key preview, as a key
                // release would reach it.
                Call(page, "ProcessKeyPreview", Message.Create(IntPtr.Zero, 0x0101 /* WM_KEYUP */, (IntPtr)Keys.Return, IntPtr.Zero));
                Assert.True(WaitFor(() => high.Value.DisplayString == "1000"), device.Log);

                // Start Calibration polls the 10% row; the 90% row keeps its reading, not 6470.
                Call(page, "StartButton_Click", null, EventArgs.Empty);
                Assert.True(WaitFor(() => low.Value.DisplayString == "1000"), device.Log);
                // After Start, only the 10% row is polled again; the 90% row still shows its own
                // 1000.
                Assert.Equal("1000", high.Value.DisplayString);
            }
        }

        [Fact]
        public void CalibrationPage_EscapeCancelsTheReadingAndMovesOneRow()
        {
            using (DeviceStandIn device = Online())
            {
                object page = Open("Analogue Input Calibration");
                Spg.Property high = Grid(page).Cast<Spg.Property>().First(p => p.DisplayName == "Reading at 90%");
                Call(page, "StartButton_Click", null, EventArgs.Empty);

                // One press and release of Escape on the first 10% row moves on to its 90% row.
                Call(page, "ProcessKeyPreview", Message.Create(IntPtr.Zero, 0x0100 /* WM_KEYDOWN */, (IntPtr)Keys.Escape, IntPtr.Zero));
                Call(page, "ProcessKeyPreview", Message.Create(IntPtr.Zero, 0x0101 /* WM_KEYUP */, (IntPtr)Keys.Escape, IntPtr.Zero));
                // The polled row is now the 90% row, so Escape moved one row, not two.
                Assert.Equal(high.Id, (int)Field(page, "m_polledPropertyId"));
            }
        }

        [Fact]
        public void CommsOptionsPage_DoubleClickWithNoRowSelected_DoesNothing()
        {
            object page = Open("Comms Options");
            // The sender is null and no list row is selected. The page must stay selected, which
            // shows that nothing else was opened.
            Call(page, "SlavesListView_DoubleClick", null, EventArgs.Empty);
            Call(page, "MastersListView_DoubleClick", null, EventArgs.Empty);
            Call(page, "IOModulesListView_DoubleClick", null, EventArgs.Empty);
            Assert.Same(page, m_form.PropertyGrid.SelectedObject);
        }

        [Fact]
        public void ModbusModulePage_AddedActionsGetTheirOwnRows()
        {
            Model.Q04Plus rtu = (Model.Q04Plus)Field(m_q04, "m_RTUConfiguration");
            Model.Master modbus = (Model.Master)rtu.GetTask("modbus master");
            object page = Field(m_q04, "m_sheetModbusModule");
            Model.IOModule module = rtu.AddIOModule(modbus, modbus.SupportedModules()[0]);
            // Each count is set to 64 so that each added action finds points.
            module.DI = module.DO = module.AI = module.AO = 64; // room for the actions' points
            ((Workbench.HandlerBase.CustomSheetBase)page).SheetSelected(module);
            // Two clicks add two actions.
            Call(page, "AddActionButton_Click", null, EventArgs.Empty);
            Call(page, "AddActionButton_Click", null, EventArgs.Empty);

            // Two actions of four rows each (ids after the Actions category's), each row found by its own id.
            Spg.PropertyGrid grid = Grid(page);
            // Action rows have ids between the Actions category's id and 1000, so other rows are
            // left out.
            List<Spg.Property> rows = grid.Cast<Spg.Property>().Where(p => p.Id > ModbusModule.ModbusActionsPropertyId && p.Id < 1000).ToList();
            Assert.Equal(8, rows.Count);
            // FindProperty must return the same row object for each id. Ids shared between actions
            // would break this.
            Assert.All(rows, row => Assert.Same(row, grid.FindProperty(row.Id).Property));
        }

        [Fact]
        public void DiagnosticsPage_ShowsEachMessageOnItsOwnLine()
        {
            // The first message arrives before the page is open and the second after it, so the
            // page must show both the one it was given and the one it receives.
            Call(m_q04, "OnDiagnosticsReceived", "diag line 1");
            TextBox logs = (TextBox)Field(Open("Diagnostics"), "LogsTextBox");
            Call(m_q04, "OnDiagnosticsReceived", "diag line 2");
            // Only the first two lines are compared, which allows a trailing empty line.
            Assert.Equal(new[] { "diag line 1", "diag line 2" }, logs.Lines.Take(2));
        }

        [Fact]
        public void DiagnosticsSelfTestAndDlpPages_SendTheirCommands()
        {
            using (DeviceStandIn device = Online())
            {
                DataGridView categories = (DataGridView)Field(Open("Configuration"), "CategoriesDataGrid");
                // This waits until the Configuration page has filled its categories from the
                // device and ticked Input / Output.
                Assert.True(WaitFor(() => categories.Rows.Cast<DataGridViewRow>().Any(r => "Input / Output".Equals(r.Cells[0].Value) && true.Equals(r.Cells[1].Value))), device.Log);

                object selfTest = Field(m_q04, "m_sheetSelfTest");
                ((Workbench.HandlerBase.CustomSheetBase)selfTest).SheetSelected(Field(m_q04, "m_rtuData"));
                DataGridView tests = (DataGridView)Field(selfTest, "TestsDataGrid");
                tests.Rows[0].Cells[1].Value = true; // Select All
                Call(selfTest, "startTestButton_Click", null, EventArgs.Empty);
                // Seven rows must show the message from State's one testHardware reply.
                Assert.True(WaitFor(() => tests.Rows.Cast<DataGridViewRow>().Count(r => ("" + r.Cells[3].Value).StartsWith("all good")) == 7), device.Log);

                object dlp = Open("DLP");
                Call(dlp, "btnStartDLP_Click", null, EventArgs.Empty);
                // Stop follows Start at once. Waiting for disableDLP therefore also covers
                // enableDLP, which was sent first.
                Call(dlp, "btnStopDLP_Click", null, EventArgs.Empty);
                Assert.True(WaitFor(() => device.Log.Contains("disableDLP")), device.Log);
                Assert.Contains("enableDLP", device.Log);
            }
        }

        [Fact]
        public void ContextMenu_AddsAndDeletesAModule()
        {
            Model.Q04Plus rtu = (Model.Q04Plus)Field(m_q04, "m_RTUConfiguration");
            Model.Master master = (Model.Master)rtu.GetTask("qcomms master");
            int before = Node("qcomms master").Nodes.Count, modules = master.IOModules.Count;
            // A freshly selected device starts unmodified, so the flag checked after Add comes
            // from the Add.
            Assert.False(m_q04.IsModified());

            // The menu item's text is the display name of the master's first supported module
            // type.
            ClickMenu("qcomms master", "Add", m_q04.GetIOModuleTypeDisplayName(master.SupportedModules()[0]));
            Assert.Equal(modules + 1, master.IOModules.Count);
            Model.IOModule added = master.IOModules.Last();
            string key = m_q04.GetIOModuleKeyName(added);
            Assert.Equal(before + 1, Node("qcomms master").Nodes.Count);
            // The new module's node is selected after the Add.
            Assert.Same(Node(key), ((TreeView)Field(m_form, "tvCategories")).SelectedNode);
            Assert.True(m_q04.IsModified());

            ClickMenu(key, "Delete");
            Assert.DoesNotContain(added, master.IOModules);
            // Delete removes the module from the model and also removes its key from the node
            // table.
            Assert.Null(Node(key));
            Assert.Equal(before, Node("qcomms master").Nodes.Count);
        }

        /// <summary>
        /// This format builds the expected clock text and parses the shown text, so it must match
        /// the page's format.
        /// </summary>
        private const string Format = "dd MMM yyyy HH:mm:ss";

        [Fact]
        public void OverviewSyncClock_SetsTheRtuClockShownAfterThePoll()
        {
            // This rule is added so that writeRTC is accepted. The clock change after the next
            // poll shows that later readRTC replies carry the written time.
            using (DeviceStandIn device = Online("write writeRTC = readRTC\n"))
            {
                m_form.tvSelectNode("Overview");
                object overview = m_form.PropertyGrid.SelectedObject;
                Label clock = (Label)Field(overview, "lblRTUClock");
                // The RTU keeps UTC; the page shows local time.
                string before = new DateTime(2026, 12, 14, 12, 30, 5, DateTimeKind.Utc).ToLocalTime().ToString(Format);
                Assert.True(WaitFor(() => clock.Text == before), clock.Text + "\n" + device.Log);

                Call(overview, "btnSyncClock_Click", null, EventArgs.Empty);
                // The time is taken just after the sync. The 5-second margin below allows for the
                // page's whole seconds and for the delay before the poll.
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
