/*
 * Builds a serial number label as a bitmap from the MAC address, radio code and radio key that the
 * parent supplies, previews it at half size and prints it. Initialise reads the three values and
 * calls UpdatePrintOutput, which draws the bitmap that PrintPage later sends to the printer. The
 * print button is disabled while a job runs. EndPrint, a failed printer check or an exception from
 * Print enables it again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace Workbench.RA2
{
    public partial class sheetPrinting : Workbench.HandlerBase.CustomSheetBase
    {
        /// <summary>
        /// The label image, shared by the preview and PrintPage and replaced each time
        /// UpdatePrintOutput runs.
        /// </summary>
        private Bitmap _bmp;

        private guiRA2 _parent;
        private string _macAddr = string.Empty;
        private string _radioCode = string.Empty;
        private string _radioKey = string.Empty;

        public sheetPrinting(guiRA2 parent)
        {
            InitializeComponent();

            _parent = parent;
        }

        public override void Initialise()
        {
            // The values are read once per Initialise, so the label shows them as they were at
            // that call.
            _macAddr = _parent.GetMacAddress();
            _radioCode = _parent.GetRadioCode();
            _radioKey = _parent.GetRadioKey();

            UpdatePrintOutput();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // Disabling the button stops a second job from starting while one is spooling.
            btnPrint.Enabled = false;
            try
            {
                if (CheckForPrinter(ref printDocument1)) printDocument1.Print();
                else btnPrint.Enabled = true;
            }
            catch(Exception)
            {
                btnPrint.Enabled = true;
            }
        }

        private void printDocument1_EndPrint(object sender, PrintEventArgs e)
        {
            btnPrint.Enabled = true;
        }

        private void printDocument1_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            // PaperSize takes hundredths of an inch, so 94 is about 24 mm wide and 276 about 70 mm
            // long.
            PaperSize ps = new PaperSize("24 mm", 94, 276);
            ps.RawKind = 0x105;
            e.PageSettings.PaperSize = ps;
            // 180 dpi matches the resolution given to the bitmap in UpdatePrintOutput.
            e.PageSettings.PrinterResolution.X = 180;
            e.PageSettings.PrinterResolution.Y = 180;
            e.PageSettings.PrinterSettings.DefaultPageSettings.PrinterResolution.X = 180;
        }

        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
        {
            // At 180 dpi the 338 by 128 pixel bitmap prints at its physical size, about 48 by 18
            // mm.
            e.Graphics.DrawImage(_bmp, 0, 0);
        }

        private void UpdatePrintOutput()
        {
            _bmp = new System.Drawing.Bitmap(338, 128);
            _bmp.SetResolution(180, 180);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(_bmp);
            // The background is black and all text is white, so the label prints inverted.
            g.FillRectangle(System.Drawing.Brushes.Black, 0, 0, _bmp.Width - 1, _bmp.Height - 1);
            System.Drawing.Font fontBold = new Font("Arial", 8f, FontStyle.Bold);
            System.Drawing.Font fontRegular = new Font("Arial", 8f, FontStyle.Regular);

            System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
            sf.Alignment = StringAlignment.Center;
            System.Drawing.Rectangle rect = new Rectangle(0, 0, _bmp.Width, 28);
            g.DrawString(@"Northwind Instruments", fontBold, Brushes.White, rect, sf);

            System.Drawing.Rectangle rect2 = new Rectangle(0, 22, _bmp.Width, 28);
            g.DrawString(@"www.northwind-instruments.example", fontBold, Brushes.White, rect2, sf);

            g.DrawLine(Pens.White, 16, 50, _bmp.Width - 16, 50);
            // The fields sit in rows 22 pixels apart (y 54, 76, 98), with captions at x 12 or 138
            // and values to their right.
            g.DrawString("Model:", fontRegular, Brushes.White, (float)12, (float)54);
            g.DrawString("RA2", fontBold, Brushes.White, (float)(76), (float)54);
            g.DrawString("SCN:", fontRegular, Brushes.White, (float)12, (float)76);
            g.DrawString("Z891", fontBold, Brushes.White, (float)(76), (float)76);

            g.DrawString("Serial No.:", fontRegular, Brushes.White, (float)138, (float)54);
            g.DrawString(_macAddr, fontBold, Brushes.White, (float)(248), (float)54);
            g.DrawString("Code:", fontRegular, Brushes.White, (float)138, (float)76);
            g.DrawString(_radioKey, fontBold, Brushes.White, (float)200, (float)76);

            g.DrawString("Radio Addr:", fontRegular, Brushes.White, (float)12, (float)98);
            g.DrawString(_radioCode, fontBold, Brushes.White, (float)122, (float)98);

            // The preview is half size, 169 by 64, and the box's Zoom mode scales the image to fit
            // it.
            pictureBox1.Width = _bmp.Width / 2;
            pictureBox1.Height = _bmp.Height / 2;

            pictureBox1.Image = _bmp;
            btnPrint.Enabled = true;
        }
    }
}
