/*
 * Serial-number label sheet. Initialise and the print button both redraw the label bitmap from the
 * MAC address and radio code read from the parent, preview it in pbUnit and, from the button,
 * print it. PerformPrint disables the button for the run, and it is re-enabled by EndPrint, by a
 * missing printer or by an exception. During printing, QueryPageSettings sets a tape-sized page at
 * 180 dpi and PrintPage draws the stored bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using Workbench.HandlerBase;

namespace Workbench.WirelessDataLogger
{
    public partial class sheetPrinting : CustomSheetBase
    {
        private string _macAddr = string.Empty;
        private string _radioCode = string.Empty;
        /// <summary>
        /// Replaced on every UpdatePrintUnitLabelOutput call; PrintPage draws whichever bitmap is
        /// current.
        /// </summary>
        private Bitmap _bmp;
        private guiWDL _parent;

        public sheetPrinting(guiWDL parent)
        {
            InitializeComponent();

            _parent = parent;
        }

        public override void Initialise()
        {
            // Pull the MAC Address from the unit.
            _macAddr = _parent.GetMacAddress();
            _radioCode = _parent.GetRadioCode();
            UpdatePrintUnitLabelOutput();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // Update with the latest values.
            UpdatePrintUnitLabelOutput();

            PerformPrint();
        }

        private void PerformPrint()
        {
            this.btnPrint.Enabled = false;
            try
            {
                // When CheckForPrinter returns false, the button is re-enabled at once because no
                // EndPrint will follow.
                if (CheckForPrinter(ref printDocument1))
                {
                    this.printDocument1.Print();
                    // Outcome delt with in Document1_EndPrint
                }
                else
                {
                    this.btnPrint.Enabled = true;
                }
            }
            catch (Exception)
            {
                this.btnPrint.Enabled = true;
            }
        }

        private void printDocument1_EndPrint(object sender, PrintEventArgs e)
        {
            this.btnPrint.Enabled = true;
        }

        private void printDocument1_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            // Original paper size from Brother driver for PT-24x0PC = 24mm x 276mm
            // 202.06, 514.41?
            PaperSize ps = new PaperSize("24 mm", 94, 276);
            ps.RawKind = 261;
            // PaperSize measures in hundredths of an inch, so the width of 94 is about 24 mm and
            // the length of 276 about 70 mm.
            e.PageSettings.PaperSize = ps;
            e.PageSettings.PrinterResolution.X = 180;
            e.PageSettings.PrinterResolution.Y = 180;
            e.PageSettings.PrinterSettings.DefaultPageSettings.PrinterResolution.X = 180;
        }

        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Drawn at the page origin, so the bitmap's 180 dpi setting fixes its printed size.
            e.Graphics.DrawImage(_bmp, x: 0, y: 0);
        }

        private void UpdatePrintUnitLabelOutput()
        {
            // The brother printer has a fixed space between intended printing area and the start of the label
            // The unit of measurment for working out is 1/180 inch per pixel.
            _bmp = new Bitmap(388, 128);
            // At 180 pixels per inch, the 388 x 128 bitmap prints about 2.16 by 0.71 inches,
            // roughly 55 by 18 mm.
            _bmp.SetResolution(180, 180);

            Graphics g = Graphics.FromImage(_bmp);
            g.FillRectangle(Brushes.Black, x: 0, y: 0, width: _bmp.Width - 1, height: _bmp.Height - 1);

            Font fontBold = new Font("Arial", 10, FontStyle.Bold);
            Font font = new Font("Arial", 8, FontStyle.Regular);

            StringFormat stringCenter = new StringFormat();
            stringCenter.Alignment = StringAlignment.Center;
            // Header lines are centred across the full width in 28-pixel boxes at y 0 and 24. The
            // line at y 54 separates them from the two field columns, whose labels start at x 12
            // and x 168.
            g.DrawString("Example Instruments Co", fontBold, Brushes.White, new Rectangle(x: 0, y: 0, width: _bmp.Width, height: 28), stringCenter);
            g.DrawString("www.instruments.example", fontBold, Brushes.White, new Rectangle(x: 0, y: 24, width: _bmp.Width, height: 28), stringCenter);
            g.DrawLine(Pens.White, 16, 54, _bmp.Width - 16, 54);

            g.DrawString("Model:", font, Brushes.White, x: 12, y: 60);
            g.DrawString("WDL", fontBold, Brushes.White, x: 76, y: 56);

            g.DrawString("SCN:", font, Brushes.White, x: 12, y: 90);
            g.DrawString("Z891", fontBold, Brushes.White, x: 62, y: 86);

            g.DrawString("Serial No.:", font, Brushes.White, x: 168, y: 60);
            g.DrawString(_macAddr, fontBold, Brushes.White, x: 262, y: 56);

            g.DrawString("Radio Code:", font, Brushes.White, x: 168, y: 90);
            g.DrawString(_radioCode, fontBold, Brushes.White, x: 278, y: 86);

            // The preview is half size, 194 x 64, and Zoom mode scales the image to fit.
            pbUnit.Width = _bmp.Width / 2;
            pbUnit.Height = _bmp.Height / 2;
            pbUnit.Image = _bmp;

            this.btnPrint.Enabled = true;
        }
    }
}
