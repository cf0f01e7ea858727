/*
 * Draws a serial-number label as a bitmap, shows a preview on the sheet and prints it. Initialise
 * and every button press redraw the bitmap from the MAC address the parent supplies, so each print
 * uses the current address. The print button is disabled while a job runs. It is re-enabled when
 * printing ends, when no printer is found, or when printing throws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace Workbench.Q48CDL
{
    public partial class sheetPrinting : Workbench.HandlerBase.CustomSheetBase
    {
        /// <summary>
        /// The label image, replaced on every redraw; the PrintPage handler draws it at the page
        /// origin.
        /// </summary>
        private Bitmap _bmp;

        private guiQ48CDL _parent;
        private string _macAddr = string.Empty;
        private string _radioCode = string.Empty;

        public sheetPrinting(guiQ48CDL parent)
        {
            InitializeComponent();

            _parent = parent;
        }

        public override void Initialise()
        {
            _macAddr = _parent.GetMacAddress();
            UpdatePrintUnitLabelOutput();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            UpdatePrintUnitLabelOutput();
            PerformPrint();
        }

        private void PerformPrint()
        {
            btnPrint.Enabled = false;
            try
            {
                if (CheckForPrinter(ref printDocument1))
                    printDocument1.Print();
                else
                    btnPrint.Enabled = true;
            }
            catch (Exception)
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
            // PaperSize takes hundredths of an inch, so 94 is about 23.9 mm wide and 276 is about
            // 70.1 mm long, matching the 24 mm label named here.
            PaperSize ps = new PaperSize("24 mm", 94, 276);
            ps.RawKind = 0x105;
            e.PageSettings.PaperSize = ps;
            // 180 dpi matches the resolution set on the label bitmap.
            e.PageSettings.PrinterResolution.X = 180;
            e.PageSettings.PrinterResolution.Y = 180;
            e.PageSettings.PrinterSettings.DefaultPageSettings.PrinterResolution.X = 180;
        }

        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
        {
            e.Graphics.DrawImage(_bmp, 0, 0);
        }

        private void UpdatePrintUnitLabelOutput()
        {
            // At 180 dpi, 388 × 128 pixels is about 54.8 × 18.1 mm, which fits within the 24 mm
            // label width.
            _bmp = new Bitmap(388, 128);
            _bmp.SetResolution(180, 180);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(_bmp);
            // The label is white text drawn on a black background.
            g.FillRectangle(System.Drawing.Brushes.Black, 0, 0, _bmp.Width - 1, _bmp.Height - 1);
            System.Drawing.Font fontBold = new Font("Arial", 10f, FontStyle.Bold);
            System.Drawing.Font fontRegular = new Font("Arial", 8f, FontStyle.Regular);

            System.Drawing.StringFormat sf = new System.Drawing.StringFormat()
            {
                Alignment = StringAlignment.Center
            };
            System.Drawing.Rectangle rect = new Rectangle(0, 0, _bmp.Width, 28);
            g.DrawString(@"Northwind Instruments", fontBold, Brushes.White, rect, sf);

            System.Drawing.Rectangle rect2 = new Rectangle(0, 24, _bmp.Width, 28);
            g.DrawString(@"www.northwind-instruments.example", fontBold, Brushes.White, rect2, sf);

            g.DrawLine(Pens.White, 16, 54, _bmp.Width - 16, 54);
            g.DrawString("Model:", fontRegular, Brushes.White, (float)12, (float)60);
            g.DrawString("CDL", fontBold, Brushes.White, (float)(76), (float)56);
            g.DrawString("SCN:", fontRegular, Brushes.White, (float)12, (float)90);
            g.DrawString("Z891", fontBold, Brushes.White, (float)(62), (float)86);

            g.DrawString("Serial No.:", fontRegular, Brushes.White, (float)168, (float)60);
            g.DrawString(_macAddr, fontBold, Brushes.White, (float)(262), (float)56);
            g.DrawString("Cell No.:", fontRegular, Brushes.White, (float)168, (float)90);
            g.DrawString(_radioCode, fontBold, Brushes.White, (float)278, (float)86);

            // The preview box is half the bitmap's size, 194 × 64, and it zooms the image to fit.
            pbUnit.Width = _bmp.Width / 2;
            pbUnit.Height = _bmp.Height / 2;

            pbUnit.Image = _bmp;
            btnPrint.Enabled = true;
        }
    }
}
