// Each sheet's own buttons, through the sheets as their device handlers build them, against the
// device stand-in.
using System;
using System.Linq;
using System.Windows.Forms;
using Workbench.Base;
using Workbench.Tests.Device;
using Xunit;
using static Workbench.Tests.Reflect;
using static Workbench.Tests.Harness;

namespace Workbench.Tests.Buttons
{
    /// <summary>
    /// The handler's replies reach the sheets through the window's messages, pumped by Pump; the
    /// packet handler's timeout timer is stopped, since under Mono its port check would drop the
    /// stand-in's pty.
    /// </summary>
    public class SheetButtonsTests
    {
        /// <summary>
        /// Invokes a sheet's private click handler by name through reflection, passing a null
        /// sender and empty event arguments.
        /// </summary>
        static void Click(object sheet, string handler)
        {
            Call(sheet, handler, null, EventArgs.Empty);
        }

        [Fact]
        public void FactoryDefaultSendsTheCommand_ThenReadsEverythingAgain()
        {
            string state = "product = 0015\nreply 13 = 00 15 02 05 AB CD EF\nreply 1E = 00 00 01 15\nreply 12 =\nreply 25 = 04 00 64 01 F4 05\n"
                + "reply 27 = 03\nreply 33 = 00\nreply 20 = C0 A8 01 02 06 03 05 01 00 00\n";
            DeviceHandlerBase gui;
            using (DeviceStandIn device = new DeviceStandIn("a5", state))
            using (frmMain form = Online(device, "MPC", null, out gui))
            {
                // The reload's modal wait form closes itself a second after the read completes;
                // this only ends the wait should it never complete.
                System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer { Interval = 8000 };
                guard.Tick += delegate
                {
                    // Copies OpenForms into a list first, because closing a form removes it from
                    // that collection and would break the enumeration.
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                        if (open != form && open.Modal)
                            open.Close();
                };
                // The guard fires at 8 seconds, inside Pump's 10 second limit, so a stuck wait
                // form is closed while the condition is still being polled.
                guard.Start();
                object sheet = Field(gui, "_sheetOverview");
                // Clicks btnFactory_Click and then btnEraseYes_Click, in that order, as a user
                // would.
                Click(sheet, "btnFactory_Click");
                Click(sheet, "btnEraseYes_Click");
                string reload = "-> 12 []";
                // Searching from the first request 12 onwards proves request 20 was sent after it;
                // the wait form field going back to null shows the modal wait has ended.
                Assert.True(Pump(() => device.Log.Contains(reload) && device.Log.Substring(device.Log.IndexOf(reload)).Contains("-> 20 []")
                    && Field(form, "_frmPleaseWait") == null, 10000), device.Log);
                guard.Stop();
                // No reply may still be pending once the reload has finished.
                Assert.Equal(0, (int)Field(gui, "_outstandingPacketReplies"));
                // The MAC address comes from the version reply in the state, so a match shows that
                // reply was read and decoded during the reload.
                Assert.Equal("ABCDEF", gui.GetType().GetMethod("GetMacAddress").Invoke(gui, null));
                gui.DisconnectFromDevice();
            }
        }

        [Fact]
        public void UpdateWritesOnlyItsOwnSheetsSettings()
        {
            DeviceHandlerBase gui;
            using (DeviceStandIn device = new DeviceStandIn("a5", "product = 0029\nreply 41 =\nreply 43 =\n"))
            using (frmMain form = Online(device, "CDL", null, out gui))
            {
                object sheet = Field(gui, "_sheetSMS");
                object props = Field(sheet, "_smsProperties");
                // Sets the service centre on the sheet's own properties object, which the update
                // button then sends.
                props.GetType().GetProperty("ServiceCentre").SetValue(props, "123");
                Click(sheet, "btnUpdate_Click");
                // Waits only until request 41 appears; its payload must then hold the ASCII bytes
                // of "123" followed by a zero byte.
                Assert.True(Pump(() => device.Log.Contains("-> 41 ["), 10000), device.Log);
                Assert.Contains("31 32 33 00", device.Log);
                // Command 43 has a reply in the state too, so its absence shows the sheet never
                // sent it, not that it went unanswered.
                Assert.DoesNotContain("-> 43", device.Log);
                gui.DisconnectFromDevice();
            }
        }

        [Fact]
        public void TheRadioSheetPollsRssi_AndShowsTheReply()
        {
            DeviceHandlerBase gui;
            using (DeviceStandIn device = new DeviceStandIn("a5", "product = 0020\nreply 22 = 9C\n"))
            using (frmMain form = Online(device, null, f => new Workbench.WirelessP2P_V3.guiWP2P_V3(f), out gui))
            {
                Comms.HopeRFV3Base.sheetHopeRF_V3 sheet = (Comms.HopeRFV3Base.sheetHopeRF_V3)Field(gui, "_sheetHopeRFV3");
                // The placeholder is shown until a poll reply arrives.
                Assert.Equal("???dBm", sheet.PktRSSI);
                // Selecting the sheet starts the polling; deselecting it after the check stops it.
                sheet.SheetSelected();
                // (256 - 0x9C) / 2
                Assert.True(Pump(() => sheet.PktRSSI == "-50dBm", 10000), device.Log);
                sheet.SheetDeselected();
                // The log shows the poll went out as request 22 with an empty payload.
                Assert.Contains("-> 22 []", device.Log);
                gui.DisconnectFromDevice();
            }
        }
    }
}
