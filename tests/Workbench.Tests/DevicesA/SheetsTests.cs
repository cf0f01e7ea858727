using System;
using System.IO;
using System.Linq;
using VellaZa.Controls;
using Workbench.Base;
using Workbench.Tests.Device;
using Xunit;

namespace Workbench.Tests.DevicesA
{
    /// <summary>
    /// Read all settings from the device and write them back, through each device handler and its
    /// sheets as frmMain joins them. The handler is made on a Replies.SerialContext, as no message
    /// loop runs in a test.
    /// </summary>
    public class SheetsTests
    {

        private static string Version(string product)
        {
            return "product = " + product + "\nreply 13 = " + product.Substring(0, 2) + " " + product.Substring(2) + " 02 05 AB CD EF\n";
        }

        private static readonly string[][] Cases =
        {
            // name, state, then "write=read" pairs: the write must carry what the read gave
            new[] { "CDL", Version("0029") + "reply 1E = 00 00 01 15\nwrite 41 = 40\nwrite 43 = 42\nreply 40 = 01 "
                + Replies.Text("64220227672", 16) + Replies.Text("", 16) + Replies.Text("", 10) + "0F 04 D2\nreply 42 = 0A 00 00 01 1F 90 "
                + Replies.Text("internet", 32) + Replies.Text("user", 20) + Replies.Text("pass", 20) + "01 00 00 0E 10 07 01\n", "41=40", "43=42" },
            // MPC: of its two link slots, the second is empty (FF) and adds no link
            new[] { "MPC", Version("0015") + "reply 1E = 00 00 01 15\nreply 25 = 04 00 64 01 F4 05\nwrite 26 = 25\nreply 27 = 03\nwrite 28 = 27\n"
                + "reply 33 = 02\nreply 34 00 = 01 00 02 03 01\nreply 34 01 = FF\nreply 30 =\nwrite 31 = 99\nreply 32 =\nreply 20 = C0 A8 01 02 06 03 05 01 00 00\nwrite 21 = 20\n",
                "26=25", "28=27", "31=99" },
            new[] { "QDR", Version("0011") + "reply 1E = 00 00 01 15\nreply 22 = 10 20\nreply 20 = 03 02 05 07 0C 22 40\nwrite 21 = 20\n", "21=20" },
            new[] { "RA2", Version("0012") + "reply 20 = 00 07 00 0C 03 02 05\nwrite 21 = 20\nreply 30 = 0F 42 3F\nwrite 31 = 30\n", "21=20" },
            new[] { "RA2V3", Version("0021") + "reply 30 = 0C 01 59\nwrite 31 = 30\nreply 20 = C0 A8 01 02 05 03 05 01 00 00\nwrite 21 = 20\n", "31=30" },
            new[] { "SMSLITE", "product = 002A\nreply 13 = 00 2A 01 05 AB CD EF 30 39\n" },
        };

        private static DeviceHandlerBase Make(string name, frmMain form)
        {
            switch (name)
            {
                case "CDL": return new Workbench.Q48CDL.guiQ48CDL(form);
                case "MPC": return new Workbench.Q48MPM.guiQ48MPM(form);
                case "QDR": return new Workbench.QDR.guiQDR(form);
                case "RA2": return new Workbench.RA2.guiRA2(form);
                case "RA2V3": return new Workbench.RA2_V3.guiRA2_V3(form);
                default: return new Workbench.SmsLite.guiSmsLite(form);
            }
        }

        [Theory]
        [InlineData("CDL")]
        [InlineData("MPC")]
        [InlineData("QDR")]
        [InlineData("RA2")]
        [InlineData("RA2V3")]
        [InlineData("SMSLITE")]
        public void LoadFromDeviceFillsTheSheets_AndSaveToDeviceWritesThemBack(string name)
        {
            string[] c = Cases.First(x => x[0] == name);
            // The link the Q48MPM link read gives, as its add-link write carries it.
            string state = c[1].Replace("write 31 = 99\n", "reply 31 =\nreply 99 = 00 02 03 01\n");
            using (frmMain form = new frmMain())
            using (DeviceStandIn device = new DeviceStandIn("a5", state))
            {
                DeviceHandlerBase gui = Replies.OnSerialContext(() => Make(name, form));
                gui.Initialise();
                Replies.LoadFromDevice(gui, device);
                Assert.Equal("ABCDEF", gui.GetType().GetMethod("GetMacAddress").Invoke(gui, null));
                Replies.SaveToDeviceWritesBack(gui, device, state, c.Skip(2));
            }
        }

        [Fact]
        public void OpeningAMultiPointFileWithAnotherSlaveCountGivesOnlyItsLinks()
        {
            string three = Path.GetTempFileName(), four = Path.GetTempFileName(), saved = Path.GetTempFileName();
            try
            {
                File.WriteAllText(three, "[Comms]\nNumSlaves=3\n[IOMapping]\nNumLinks=1\nLink1=0,1,1,2\n");
                File.WriteAllText(four, "[Comms]\nNumSlaves=4\n[IOMapping]\nNumLinks=1\nLink1=4,0,0,3\n");
                // File > Open of a 4-slave file after a 3-slave one: the first file's link goes.
                using (frmMain form = new frmMain())
                {
                    DeviceHandlerBase gui = Make("MPC", form);
                    gui.Initialise();
                    gui.LoadFromDisk(new IniFile(three));
                    gui.LoadFromDisk(new IniFile(four));
                    gui.SaveToDisk(new IniFile(saved));
                }
                string text = File.ReadAllText(saved);
                Assert.Contains("NumLinks=1", text);
                Assert.Contains("Link1=4,0,0,3", text);
            }
            finally
            {
                File.Delete(three);
                File.Delete(four);
                File.Delete(saved);
            }
        }
    }
}
