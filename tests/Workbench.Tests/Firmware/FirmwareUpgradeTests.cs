using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Workbench.Tests.Reflect;

namespace Workbench.Tests.Firmware
{
    /// <summary>
    /// The Firmware Upgrade job through a device's own programming sheet as frmMain's tree holds
    /// it, programming the FlashMagic stand-in's chip (stubs/FlashMagic) in a scratch working
    /// folder, where the file "COM5" is the USB port that is present.
    /// </summary>
    public class FirmwareUpgradeTests
    {
        private const string GoodHex = ":020000040000FA\n:04000000DEADBEEFC4\n:0400100001020304E2\n:00000001FF\n";

        /// <summary>
        /// Selects the device, gives it the HEX file as the last firmware, opens its "Firmware
        /// Upgrade" sheet and presses Program as the button does; returns the status label.
        /// </summary>
        private static Label Program(string device, string signature, string hex)
        {
            File.WriteAllText("COM5", "");
            File.WriteAllText("COM5.chip", signature + "\n");
            File.WriteAllText("firmware.hex", hex);

            // As under Application.Run: the sheets capture the UI thread's context when frmMain
            // creates them, and post progress and completion to its message loop.
            SynchronizationContext saved = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            frmMain form;
            try
            {
                form = new frmMain();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(saved);
            }
            using (form)
            {
                form.LastFirmware = Path.GetFullPath("firmware.hex");
                Call(form, "SelectDevice", device);
                form.tvSelectNode("Firmware Upgrade");
                Control sheet = (Control)((TreeView)Field(form, "tvCategories")).SelectedNode.Tag;
                Button program = (Button)Field(sheet, "btnProgram");
                Assert.True(program.Enabled);

                // Only if the job never completes: closes the wait form so that the test fails.
                System.Windows.Forms.Timer stop = new System.Windows.Forms.Timer { Interval = 20000 };
                stop.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        open.Close();
                };
                stop.Start();
                // Returns when the wait form it shows is closed.
                Call(sheet, "btnProgram_Click", program, EventArgs.Empty);
                stop.Stop();
                Assert.True(program.Enabled);
                return (Label)Field(sheet, "lblStatus");
            }
        }

        private static void InScratchFolder(Action test)
        {
            string saved = Environment.CurrentDirectory;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                Environment.CurrentDirectory = dir;
                test();
            }
            finally
            {
                Environment.CurrentDirectory = saved;
                Directory.Delete(dir, true);
            }
        }

        [Theory]
        [InlineData("QDR", "369158179")]    // sheetARMProgram
        [InlineData("SAC", "637610039")]    // sheetARMCortexProgram
        public void ProgramWritesTheHexFileIntoTheChipsFlash_AndShowsSuccess(string device, string signature)
        {
            InScratchFolder(() =>
            {
                File.WriteAllBytes("COM5.flash", Enumerable.Repeat((byte)0x55, 0x2000).ToArray());
                Label status = Program(device, signature, GoodHex);
                Assert.Equal("Programming Success", status.Text);
                // Erased, then the records with the fill byte between them, then verified.
                Assert.Equal(new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }.Concat(Enumerable.Repeat((byte)0xFF, 12)).Concat(new byte[] { 1, 2, 3, 4 }),
                    File.ReadAllBytes("COM5.flash"));
            });
        }

        [Fact]
        public void ABadHexFileShowsTheFailure()
        {
            InScratchFolder(() =>
            {
                Label status = Program("QDR", "369158179", GoodHex.Replace("E2\n", "E3\n"));
                Assert.StartsWith("Programming Failed", status.Text);
                Assert.Contains("Bad HEX file at line 3: checksum error", status.Text);
                Assert.Equal(System.Drawing.Color.Red, status.ForeColor);
            });
        }
    }
}
