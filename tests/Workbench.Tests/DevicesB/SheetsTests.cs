using System;
using System.IO;
using System.Linq;
using VellaZa.Controls;
using Workbench.Base;
using Workbench.Tests.Device;
using Xunit;

namespace Workbench.Tests.DevicesB
{
    /// <summary>
    /// Read all settings from the device and write them back, through each device handler and its
    /// sheets as frmMain joins them; and File > Save then File > Open of the radio settings.
    /// </summary>
    public class SheetsTests
    {
        /// <summary>
        /// Builds the version lines of a case from a four-digit product by splitting it after its
        /// second character. For "0016" it gives "product = 0016", then "reply 13 = 00 16 02 05 AB
        /// CD EF", then the fixed reply 1E line. A product shorter than two characters makes
        /// Substring throw.
        /// </summary>
        private static string Version(string product)
        {
            return "product = " + product + "\nreply 13 = " + product.Substring(0, 2) + " " + product.Substring(2) + " 02 05 AB CD EF\nreply 1E = 00 00 01 09\n";
        }

        /// <summary>
        /// Used by both SAC cases. Its write line is already part of the state, so it does not
        /// appear again among a case's pairs.
        /// </summary>
        private const string Clock = "reply 4D = 5F 5E 10 00 00 03 00 05 0A 00 05\nwrite 4E = 4D\n";

        private static readonly string[][] Cases =
        {
            // name, state, then "write=read" pairs: the write must carry what the read gave
            new[] { "SAC", Version("0016") + Clock + "reply 41 = 01 00 00 00 1E\nreply 43 = C0 A8 01 0A FF FF FF 00 C0 A8 01 01 9C 41\n"
                + "reply 45 = 00 00 25 80 08 01 00\nreply 49 = 01 00 00 03 E8 00 00 13 88 00 01 02 03 42\nreply 4B = 03 1E 02 01 05 3C 01 00\n"
                + "reply 4F = 03 0A 0B 0C 00 00 00 00 00\nreply 20 = C0 A8 01 02 0A 00 05 03 01 00\n",
                "42=41", "44=43", "46=45", "4A=49", "4C=4B", "50=4F", "21=20" },
            new[] { "SACQ50", Version("002B") + Clock + "reply 51 = 07 42\nreply 41 = 00 00 00 00 0A\nreply 47 = 00 00 4B 00 08 01 00\n",
                "52=51", "42=41", "48=47" },
            new[] { "WDL", Version("0013") + "reply 20 = 00 2A 01 F4 04 03 07 01\nreply 23 = 00 00 03 E8 01\n", "21=20", "24=23" },
            new[] { "WPP", Version("0010") + "reply 20 = 00 2A 1F 43 01 07 05 01\n", "21=20" },
            new[] { "WPPV3", Version("0020") + "reply 20 = 0A 01 02 03 01 01 05 03 01 00\n", "21=20" },
            new[] { "WPPANL", Version("0028") + "reply 20 = 0A 01 02 03 0D 00 09 07 02 00\n", "21=20" },
        };

        private static DeviceHandlerBase Make(string name, frmMain form)
        {
            // Construction runs inside DevicesA.Replies.OnSerialContext, which hands back the
            // handler the lambda returns.
            return DevicesA.Replies.OnSerialContext<DeviceHandlerBase>(() =>
            {
                switch (name)
                {
                    case "SAC": return new Workbench.SAC.guiSAC(form);
                    case "SACQ50": return new Workbench.SACQ50.guiSACQ50(form);
                    case "WDL": return new Workbench.WirelessDataLogger.guiWDL(form);
                    case "WPP": return new Workbench.WirelessP2P.guiWP2P(form);
                    case "WPPV3": return new Workbench.WirelessP2P_V3.guiWP2P_V3(form);
                    // Any name not listed above, "WPPANL" included, builds the analogue handler.
                    default: return new Workbench.WirelessP2P_Analog.guiWP2P_Analog(form);
                }
            });
        }

        [Theory]
        [InlineData("SAC")]
        [InlineData("SACQ50")]
        [InlineData("WDL")]
        [InlineData("WPP")]
        [InlineData("WPPV3")]
        [InlineData("WPPANL")]
        public void LoadFromDeviceFillsTheSheets_AndSaveToDeviceWritesThemBack(string name)
        {
            string[] c = Cases.First(x => x[0] == name);
            string state = c[1] + string.Concat(c.Skip(2).Select(p => "write " + p.Replace("=", " = ") + "\n"));
            using (frmMain form = new frmMain())
            using (DeviceStandIn device = new DeviceStandIn("a5", state))
            {
                DeviceHandlerBase gui = Make(name, form);
                gui.Initialise();
                DevicesA.Replies.LoadFromDevice(gui, device);
                // Receives the state without the write lines, plus the pairs themselves, so the
                // expected writes are checked against the replies as they were read.
                DevicesA.Replies.SaveToDeviceWritesBack(gui, device, c[1], c.Skip(2));
            }
        }

        [Fact]
        public void DataLoggerClockCorrectionBelowOneIsWrittenBackUnchanged()
        {
            // Period 1000, direction 0: a measured period of 0.999, saved without an edit.
            string[] c = Cases.First(x => x[0] == "WDL");
            // Only the last byte of reply 23 changes. The search text must match the WDL case
            // exactly, or the state is left as it was.
            string state = c[1].Replace("reply 23 = 00 00 03 E8 01", "reply 23 = 00 00 03 E8 00");
            using (frmMain form = new frmMain())
            using (DeviceStandIn device = new DeviceStandIn("a5", state + string.Concat(c.Skip(2).Select(p => "write " + p.Replace("=", " = ") + "\n"))))
            {
                DeviceHandlerBase gui = Make("WDL", form);
                gui.Initialise();
                DevicesA.Replies.LoadFromDevice(gui, device);
                // The altered state is passed here, so the write to 24 is expected to carry the
                // changed reply 23 unchanged.
                DevicesA.Replies.SaveToDeviceWritesBack(gui, device, state, c.Skip(2));
            }
        }

        [Fact]
        public void RadioSettingsSavedToAFileOpenTheSame()
        {
            // GetTempFileName creates both files empty. The finally block deletes them whether or
            // not the asserts pass.
            string first = Path.GetTempFileName(), second = Path.GetTempFileName();
            try
            {
                using (frmMain form = new frmMain())
                using (DeviceStandIn device = new DeviceStandIn("a5", Cases.First(x => x[0] == "WPPV3")[1]))
                {
                    DeviceHandlerBase gui = Make("WPPV3", form);
                    DevicesA.Replies.LoadFromDevice(gui, device);
                    gui.SaveToDisk(new IniFile(first));
                    // The first handler lets go of the device before a second one is built on the
                    // same form.
                    gui.DisconnectFromDevice();

                    DeviceHandlerBase opened = Make("WPPV3", form);
                    // The second handler is filled only from the first file, with no device reads,
                    // so the second file shows what the file alone restores.
                    opened.LoadFromDisk(new IniFile(first));
                    opened.SaveToDisk(new IniFile(second));
                }
                string saved = File.ReadAllText(first);
                Assert.Contains("RadioCode=10.1.2.3", saved);
                Assert.Contains("PowerLevel=7mW", saved);
                // Equal files mean that saving, opening and saving again changes nothing.
                Assert.Equal(saved, File.ReadAllText(second));
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }
    }
}
