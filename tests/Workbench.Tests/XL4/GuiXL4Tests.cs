// The XL4 handler's read-all and write-all through frmMain, against the device stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Comms.XL4;
using Workbench.Base;
using Workbench.Tests.Device;
using Workbench.XL4;
using Xunit;
using static Workbench.Tests.Reflect;
using static Workbench.Tests.Harness;
using Replies = Workbench.Tests.DevicesA.Replies;

namespace Workbench.Tests.XL4
{
    public class GuiXL4Tests
    {
        static string Bytes(string hex, int count)
        {
            return string.Concat(Enumerable.Repeat(hex + " ", count));
        }

        // What the unit holds: every read of a load, and the writes of a save paired with them.
        static readonly string State = "product = 0\n" +
            "reply 01 = " + Replies.Text("Q221234", 7) + "00 11 22 33 44 55 00 00 00 00 01 " + Replies.Text("1.00", 4) + Replies.Text("1.2.3", 5) + Replies.Text("1023", 4) + Replies.Text("14 Dec 2026", 11) + "\n" +
            "reply 02 = 0C 1E 00 01 0E 0C 07 EA\nwrite 03 = 02\n" +
            "reply 04 = 00 00 00 00 6A 32 20 00 01 19 14 1E\n" +
            "reply 69 = 32 6A 6A 73 2C 01 3C 00\nwrite 68 = 69\n" +
            "reply 18 = 01 02 03\nwrite 19 = 18\n" +
            "reply 08 = 00 00 00 00 0A\nreply 13 =\n" +
            "reply 63 = 00 C0 A8 01 0A FF FF FF 00 C0 A8 01 01 4E 20 0A 00 00 02 4E 21\nwrite 62 = 63\n" +
            "reply 22 = 33 0A 03 00 00 22 FF 08 08 00 00 06 02 00 00 " + Bytes("FF", 220) + "\n" +
            "reply 28 = " + Bytes("00", 32) + "05 03 3C 01\nwrite 29 = 28\n" +
            "reply 2E = 05 0A 00 01 01 03 0A FF\nwrite 2F = 2E\n" +
            "reply 6F = 03 0A 00 FF 01\nwrite 6E = 6F\n" +
            "reply 6B = 0F 0F 0F 0F 0F 0F\nwrite 6A = 6B\n" +
            "reply 6D = " + Bytes("00", 116) + "\n" +
            "reply C5 = 01\nwrite C4 = C5\n" +
            "reply 5C = " + Bytes("00 64", 128) + "\nwrite 5D = 5C\n";

        /// <summary>
        /// Runs a read or write of everything and waits until frmMain is told it completed (its
        /// completion timer starts); false when it never completes.
        /// </summary>
        static bool Completes(frmMain form, Action step)
        {
            Timer done = (Timer)Field(form, "_tmrDelay");
            done.Stop();
            step();
            return Pump(() => done.Enabled, 15000);
        }

        /// <summary>Firmware without and with DNP3 (features bit 0x0004: the DNP3 tree and deadbands).</summary>
        [Theory]
        [InlineData("00 00 00 00")]
        [InlineData("00 00 00 04")]
        public void ReadAllThenWriteAllCompleteAgainstTheStandIn(string features)
        {
            DeviceHandlerBase gui;
            using (DeviceStandIn device = new DeviceStandIn("xl4", State + "reply 06 = " + features + "\n"))
            using (frmMain form = Online(device, "Q22", null, out gui))
            {
                guiXL4 xl4 = (guiXL4)gui;
                List<string> failures = new List<string>();
                ((XL4PacketHandler)Field(xl4, "_packetHandler")).PacketReplyFailure += reason => failures.Add(reason);

                // Online, Load from RTU reads everything.
                Assert.True(Completes(form, xl4.LoadFromDevice), "read all never completed:\n" + device.Log);
                Assert.Equal("00-11-22-33-44-55", xl4.GetMacAddress());
                Assert.Equal(new DateTime(2026, 12, 14, 12, 30, 0), xl4.RTUTime);
                Assert.Equal("192.168.1.10", xl4.IPAddress);
                Assert.Equal(XL4PacketHandler.PortDeviceType.BASECOMS, xl4.GetRS232APortDeviceType());

                // Update RTU writes back what was read: RS232 A with the packet config's timeout,
                // the battery alarms, and the RS485 bus settings of the IPB read.
                Assert.True(Completes(form, xl4.SaveToDevice), "write all never completed:\n" + device.Log);
                Assert.Contains("-> 2F [05 0a 00 01 01 03 0a ff]", device.Log);
                Assert.Contains("-> 68 [32 6a 6a 73 2c 01 3c 00]", device.Log);
                Assert.Contains("-> 23 [33 0a 03 ", device.Log);
                Assert.Equal(xl4.SupportsDNP3, device.Log.Contains("-> 5D [00 64 00 64 "));
                Assert.Empty(failures);
                xl4.DisconnectFromDevice();
            }
        }

        [Fact]
        public void DataLoggingReadsTheLoggedRecords()
        {
            // The clock read of the connection, then the request, one record (none remaining after
            // it) and its acknowledge.
            string state = "product = 0\nreply 02 = 0C 1E 00 01 0E 0C 07 EA\nreply E5 =\nreply E6 = 01 00 00 00 00 00 " + Replies.Text("14/12/2026 12:30,DI1,ON", 23) + "\nreply E7 =\n";
            DeviceHandlerBase gui;
            using (DeviceStandIn device = new DeviceStandIn("xl4", state))
            using (frmMain form = Online(device, "Q22", null, out gui))
            {
                guiXL4 xl4 = (guiXL4)gui;
                object sheet = Field(xl4, "_sheetDataLogging");
                Label status = (Label)Field(sheet, "lblStatus");
                Call(sheet, "btnRead_Click", null, EventArgs.Empty);
                Pump(() => status.Text == "1 records read", 15000);
                Assert.Equal("1 records read", status.Text);
                Assert.Equal("14/12/2026 12:30,DI1,ON", ((TextBox)Field(sheet, "txtRecords")).Text.Trim());
                xl4.DisconnectFromDevice();
            }
        }

        [Fact]
        public void SelfTestRunWithNoTestTickedEndsWithoutAWaitForm()
        {
            DeviceHandlerBase gui;
            using (DeviceStandIn device = new DeviceStandIn("xl4", "product = 0\nreply 02 = 0C 1E 00 01 0E 0C 07 EA\n"))
            using (frmMain form = Online(device, "Q22", null, out gui))
            using (Timer close = new Timer { Interval = 2000 })
            {
                object sheet = Field(gui, "_sheetTesting");
                bool waited = false;
                // A wait form left open is closed here, so that Run returns either way.
                close.Tick += delegate { if (Field(sheet, "_frmPleaseWait") is Form wait) { waited = true; wait.Close(); } };
                close.Start();
                Call(sheet, "btnNone_Click", null, EventArgs.Empty);
                Call(sheet, "btnRun_Click", null, EventArgs.Empty);
                Assert.False(waited, "the wait form stayed open with no test to run");
                gui.DisconnectFromDevice();
            }
        }

        /// <summary>Opens an XL4 file of that text as File > Open does, offline, and checks the handler.</summary>
        private static void Open(string text, Action<guiXL4> check)
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, text);
                using (frmMain form = new frmMain())
                {
                    Call(form, "SelectDevice", "Q22");
                    guiXL4 xl4 = (guiXL4)Field(form, "_curDevice");
                    xl4.LoadFromDisk(new VellaZa.Controls.IniFile(path));
                    check(xl4);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AFileWithMoreSdi12MeasurementsThanTheUnitHoldsLoadsTheFirstEight()
        {
            Open("[RS232]\nDevice Type=SDI-12\n[SDI12]\nNumMeasurements=9\n", xl4 =>
                Assert.Equal(8, ((portFnSDI12)xl4.PortFunctionFromId(XL4PacketHandler.PortDeviceType.SDI12)).NumMeasurements));
        }

        [Fact]
        public void AnXl4Dnp3FileKeepsItsUnsolicitedClassBits()
        {
            Open("[RS232]\nDevice Type=DNP3 (RTU as Slave)\n[DNP3]\nUnsolicited Class Mask=5\n", xl4 =>
                Assert.Equal(5, Field(xl4.PortFunctionFromId(XL4PacketHandler.PortDeviceType.DNP3), "_allowUnsolicited")));
        }

        /// <summary>Each port function with an RTU address saves it, and the file opened again gives it back.</summary>
        [Theory]
        [InlineData(XL4PacketHandler.PortDeviceType.RADIO_FSK)]
        [InlineData(XL4PacketHandler.PortDeviceType.TAIT_FFSK_DATA)]
        [InlineData(XL4PacketHandler.PortDeviceType.LINE)]
        [InlineData(XL4PacketHandler.PortDeviceType.Q71_RADIO)]
        [InlineData(XL4PacketHandler.PortDeviceType.EM770W)]
        [InlineData(XL4PacketHandler.PortDeviceType.BASECOMS)]
        [InlineData(XL4PacketHandler.PortDeviceType.RADIO_RS232A)]
        public void APortFunctionsRtuAddressIsSavedAndOpenedAgain(XL4PacketHandler.PortDeviceType function)
        {
            string path = Path.GetTempFileName();
            try
            {
                using (frmMain form = new frmMain())
                {
                    Call(form, "SelectDevice", "Q22");
                    guiXL4 xl4 = (guiXL4)Field(form, "_curDevice");
                    portFnBase pfn = xl4.PortFunctionFromId(function);
                    ((sheetRS232AProperties)Field(Field(xl4, "_sheetRS232A"), "_rs232AProperties")).PortFunction = pfn.PortFunctionName;
                    pfn.GetType().GetProperty("RTUAddress").SetValue(pfn, 5);
                    xl4.SaveToDisk(new VellaZa.Controls.IniFile(path));
                }
                Open(File.ReadAllText(path), xl4 =>
                {
                    portFnBase pfn = xl4.PortFunctionFromId(function);
                    Assert.Equal(5, pfn.GetType().GetProperty("RTUAddress").GetValue(pfn));
                });
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// The calibration page on a unit whose analogue 1 is differential and analogue 5 an output,
        /// both 0-10V, with output 1 offset 0x0010 and gain 0x2710 and a differential 1/2 gain of
        /// 0x1234 (4660): the differential gain is shown; a cancelled output calibration gets its offset
        /// and gain back; a meter reading that is no number is refused; a failed offset check keeps
        /// the low reading for the retry of the high one.
        /// </summary>
        [Fact]
        public void CalibrationShowsDifferentialTablesAndAnOutputKeepsItsReadingsAndValues()
        {
            string state = "product = 0\nreply 02 = 0C 1E 00 01 0E 0C 07 EA\nreply 6B = 01 01 09 01 01 05\n" +
                "reply 6D = " + Bytes("00", 84) + "10 00 10 27 00 00 00 00 " + Bytes("00", 8) + "34 12 " + Bytes("00", 14) +
                "\nwrite 6C = 6D\nwrite 58 = 55\n";
            DeviceHandlerBase gui;
            using (DeviceStandIn device = new DeviceStandIn("xl4", state))
            using (frmMain form = Online(device, "Q22", null, out gui))
            {
                object sheet = Field(gui, "_sheetAnalogCalibration");
                Func<ushort[]> output = () => new[] { ((ushort[])Field(sheet, "_anlOutOffset"))[0], ((ushort[])Field(sheet, "_anlOutGain"))[0] };
                Label title = (Label)Field(sheet, "lblInstrTitle");
                TextBox meter = (TextBox)Field(sheet, "txtMeter");
                Action<string> ok = reading => { meter.Text = reading; Call(sheet, "btnInstrOK_Click", null, EventArgs.Empty); };
                Call(sheet, "LoadRTUData");
                ((XL4PacketHandler)Field(gui, "_packetHandler")).SendReadAnalogHardwareConfig();
                Assert.True(Pump(() => (bool)Field(sheet, "_a1Diff") && output()[1] == 0x2710, 15000), device.Log);
                Assert.EndsWith("Gain: 4660", ((sheetCalibrationProperties)Field(sheet, "_sheetCalib")).A1Calibation);

                VisualHint.SmartPropertyGrid.PropertyGrid grid = (VisualHint.SmartPropertyGrid.PropertyGrid)Field(sheet, "pgSettings");
                Call(sheet, "pgSettings_PropertySelected", grid, new VisualHint.SmartPropertyGrid.PropertySelectedEventArgs(grid.FindProperty(5)));
                Call(sheet, "btnCalibrate_Click", null, EventArgs.Empty);
                Assert.Equal(new ushort[] { 0xFFFF, 0xFFFF }, output());
                Call(sheet, "btnInstrCancel_Click", null, EventArgs.Empty);
                Assert.Equal(new ushort[] { 0x0010, 0x2710 }, output());
                Assert.True(Pump(() => device.Log.Contains("-> 6C [" + Bytes("00", 84) + "10 00 10 27"), 15000), device.Log);

                Call(sheet, "btnCalibrate_Click", null, EventArgs.Empty);
                ok("abc");
                Assert.EndsWith("Calibration Error", title.Text);
                ok("2");
                ok("80");
                Assert.EndsWith("Calibration Error", title.Text);
                ok(meter.Text);
                ok("x");
                Assert.EndsWith("Calibration Error", title.Text);
                ok("8");
                Assert.Equal(new ushort[] { 0, 10000 }, output());
                gui.DisconnectFromDevice();
            }
        }
    }
}
