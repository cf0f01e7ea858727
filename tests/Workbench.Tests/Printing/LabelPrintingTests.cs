using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Workbench.Base;
using Xunit;
using static Workbench.Tests.Reflect;
using static Workbench.Tests.Harness;

namespace Workbench.Tests.Printing
{
    /// <summary>
    /// The Label Printing job: each device's label sheet as frmMain's tree holds it, given the
    /// MAC (or the typed serial) as a read from the device gives it, its Print button pressed,
    /// and the page its PrintDocument would print drawn onto a bitmap by the document's own
    /// PrintPage handler (no printer needed).
    /// </summary>
    public class LabelPrintingTests
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>Sets the MAC address where the device's version reply puts it.</summary>
        private static void GiveMacAddress(DeviceHandlerBase device, string mac)
        {
            object holder = Field(device, "_sheetOverview");
            if (!holder.GetType().GetProperty("MACAddress").CanWrite)
                holder = holder.GetType().GetFields(Any).Select(f => f.GetValue(holder))
                    .First(v => v != null && v.GetType().GetProperty("MACAddress")?.CanWrite == true);
            holder.GetType().GetProperty("MACAddress").SetValue(holder, mac);
        }

        /// <summary>
        /// Gives the sheet its label value, presses Print (nothing reaches a printer: the label
        /// printer is not present here, and the button is enabled again for another try), and
        /// returns the page the document would print.
        /// </summary>
        private static Bitmap PrintedPage(DeviceHandlerBase device, Control sheet, string value)
        {
            Control serial = (Control)sheet.GetType().GetField("txtUnit1Serial", Any)?.GetValue(sheet);
            if (serial == null)
                GiveMacAddress(device, value);
            // As a completed read from the device does.
            ((Workbench.HandlerBase.CustomSheetBase)sheet).Initialise();
            if (serial != null)
                serial.Text = value;    // typed in, as the sheet asks

            PrintDocument document = (PrintDocument)Field(sheet, "printDocument1");
            bool printed = false;
            document.BeginPrint += delegate { printed = true; };
            Button print = (Button)Field(sheet, "btnPrint");
            Call(sheet, "btnPrint_Click", print, EventArgs.Empty);
            Assert.False(printed);
            Assert.True(print.Enabled, sheet.GetType().FullName);
            Assert.Equal("Brother PT-2430PC", document.PrinterSettings.PrinterName);

            Bitmap page = new Bitmap(440, 140);
            page.SetResolution(180, 180);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                Call(document, "OnPrintPage", new PrintPageEventArgs(g, new Rectangle(0, 0, 94, 276), new Rectangle(0, 0, 94, 276), null));
            }
            return page;
        }

        private static int Differing(Bitmap a, Bitmap b)
        {
            int count = 0;
            for (int x = 0; x < a.Width; x++)
                for (int y = 0; y < a.Height; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        count++;
            return count;
        }

        [Theory]
        [InlineData(typeof(Workbench.Q48CDL.guiQ48CDL), false)]
        [InlineData(typeof(Workbench.Q48MPM.guiQ48MPM), false)]
        [InlineData(typeof(Workbench.QDR.guiQDR), false)]
        [InlineData(typeof(Workbench.SmsLite.guiSmsLite), true)]
        [InlineData(typeof(Workbench.RA2.guiRA2), true)]
        [InlineData(typeof(Workbench.RA2_V3.guiRA2_V3), true)]
        [InlineData(typeof(Workbench.WirelessDataLogger.guiWDL), true)]
        [InlineData(typeof(Workbench.WirelessP2P.guiWP2P), true)]
        [InlineData(typeof(Workbench.WirelessP2P_V3.guiWP2P_V3), true)]
        [InlineData(typeof(Workbench.WirelessP2P_Analog.guiWP2P_Analog), true)]
        public void PrintDrawsTheLabelWithTheSerialTheSheetWasGiven(Type handler, bool inTree)
        {
            using (frmMain form = new frmMain())
            {
                // Off the company domain the menu's handlers are selected as the menu does; the
                // domain-only ones are made directly.
                DeviceHandlerBase device = ((Hashtable)Field(form, "_deviceHandlers")).Values.Cast<DeviceHandlerBase>()
                    .FirstOrDefault(d => d.GetType() == handler) ?? (DeviceHandlerBase)Activator.CreateInstance(handler, form);
                typeof(frmMain).GetField("_curDevice", Any).SetValue(form, device);
                device.Initialise();
                TreeNode node = AllNodes(((TreeView)Field(form, "tvCategories")).Nodes).FirstOrDefault(n => n.Text == "Label Printing");
                // The Q48 CDL, Q48 MPM and QDR trees offer the sheet only on the company domain:
                // it is then taken from the handler that would add it.
                Assert.Equal(inTree, node != null);
                Control sheet = (Control)(node != null ? node.Tag : Field(device, "_sheetPrinting"));
                if (node != null)
                    form.tvSelectNode(node.Name);

                using (Bitmap first = PrintedPage(device, sheet, "123456"))
                using (Bitmap again = PrintedPage(device, sheet, "123456"))
                using (Bitmap other = PrintedPage(device, sheet, "987654"))
                {
                    // White text on the black label: not a blank page.
                    int white = 0, black = 0;
                    for (int x = 0; x < first.Width; x++)
                        for (int y = 0; y < first.Height; y++)
                        {
                            Color c = first.GetPixel(x, y);
                            if (c.R > 200 && c.G > 200 && c.B > 200) white++;
                            if (c.R < 50 && c.G < 50 && c.B < 50) black++;
                        }
                    Assert.True(black > 20000 && white > 1000, handler.Name + ": " + black + " black, " + white + " white");
                    // The page follows the value the sheet holds, and only it.
                    Assert.Equal(0, Differing(first, again));
                    Assert.True(Differing(first, other) > 50, handler.Name);
                }
            }
        }
    }
}
