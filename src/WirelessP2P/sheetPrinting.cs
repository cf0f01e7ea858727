/*
 * Renders two label bitmaps, one for the unit and one for the box, from the MAC address, radio
 * code and slave ID supplied by the parent guiWP2P, and prints them. Both renders write the single
 * _bmp field that PrintPage draws, so each print button re-renders its own label just before
 * printing. The print buttons stay disabled from the start of a print until EndPrint or a failure
 * enables them again. A second serial typed into txtUnit2Serial appears on the box label only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Workbench.HandlerBase;

namespace Workbench.WirelessP2P
{
    public partial class sheetPrinting : CustomSheetBase
    {
        /// <summary>
        /// Holds whichever label was rendered last; after Initialise that is the box label.
        /// </summary>
        private Bitmap _bmp;
        private guiWP2P _parent;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public sheetPrinting(guiWP2P parent) : base()
        {
            InitializeComponent();
            _parent = parent;
        }

        /// <summary>
        /// Reads the parent's values before rendering, since both renders use them, and resets the
        /// second serial to the placeholder with an empty text box.
        /// </summary>
        public override void Initialise()
        {
            _macAddr = _parent.GetMacAddress();
            _macAddr2 = "??????";
            txtUnit2Serial.Text = "";

            _radioCode = _parent.GetRadioCode();
            _slaveId = _parent.GetSlaveId();

            UpdatePrintUnitLabelOutput();
            UpdatePrintBoxLabelOutput();
        }

        private void txtUnit2Serial_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Return) ||
                (e.KeyCode == Keys.Tab))
            {
                UpdateMacAddr2();
            }
        }

        private void txtUnit2Serial_Leave(object sender, EventArgs e)
        {
            UpdateMacAddr2();
        }

        /// <summary>
        /// Accepts exactly six characters, upper-cased, so "ab12cd" becomes "AB12CD"; any other
        /// length restores the "??????" placeholder. The box preview is redrawn either way.
        /// </summary>
        private void UpdateMacAddr2()
        {
            if (txtUnit2Serial.Text.Length == 6)
            {
                _macAddr2 = txtUnit2Serial.Text.ToUpper();
                UpdatePrintBoxLabelOutput();
                return;
            }

            _macAddr2 = "??????";
            UpdatePrintBoxLabelOutput();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            UpdatePrintUnitLabelOutput();
            PerformPrint();
        }

        private void btnPrintBox_Click(object sender, EventArgs e)
        {
            UpdatePrintBoxLabelOutput();
            PerformPrint();
        }

        /// <summary>
        /// The buttons stay disabled for the whole print. EndPrint enables them after a print; the
        /// else branch and the catch do it when no printer is found or Print throws, and the
        /// exception is not rethrown.
        /// </summary>
        private void PerformPrint()
        {
            btnPrint.Enabled = false;
            btnPrintBox.Enabled = false;

            try
            {
                if (CheckForPrinter(ref printDocument1))
                {
                    printDocument1.Print();
                }
                else
                {
                    btnPrint.Enabled = true;
                    btnPrintBox.Enabled = true;
                }
            }
            catch (Exception)
            {
                btnPrint.Enabled = true;
                btnPrintBox.Enabled = true;
            }
        }

        private void printDocument1_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            btnPrint.Enabled = true;
            btnPrintBox.Enabled = true;
        }

        /// <summary>
        /// Sets a custom 24 mm paper of 94 by 276 hundredths of an inch, and a 180 dpi resolution
        /// that matches the one set on both bitmaps.
        /// </summary>
        private void printDocument1_QueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
        {
            System.Drawing.Printing.PaperSize paperSize = new System.Drawing.Printing.PaperSize("24 mm", 94, 276);
            paperSize.RawKind = 261;
            e.PageSettings.PaperSize = paperSize;
            e.PageSettings.PrinterResolution.X = 180;
            e.PageSettings.PrinterResolution.Y = 180;
            e.PageSettings.PrinterSettings.DefaultPageSettings.PrinterResolution.X = 180;
        }

        /// <summary>
        /// DrawImage at a point sizes the image by its own 180 dpi, so the 410-pixel unit label
        /// spans about 2.28 inches.
        /// </summary>
        private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            e.Graphics.DrawImage(_bmp, 0, 0);
        }

        /// <summary>
        /// Draws white text on black. The preview is set to half the bitmap size, 205 by 64, and
        /// shown in Zoom mode. Only this render enables btnPrint again.
        /// </summary>
        private void UpdatePrintUnitLabelOutput()
        {
            _bmp = new Bitmap(410, 128);
            _bmp.SetResolution(180, 180);
            Graphics g = Graphics.FromImage(_bmp);

            // make black background
            g.FillRectangle(Brushes.Black, 0, 0, _bmp.Width - 1, _bmp.Height - 1);

            Font fntArial = new Font("Arial", 10, FontStyle.Bold);
            Font fntArialSmall = new Font("Arial", 8, FontStyle.Regular);

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;

            // main heading
            g.DrawString("Example Devices Company", fntArial, Brushes.White,
                new Rectangle(0, 0, _bmp.Width, 28), sf);

            g.DrawString("www.exampledevices.example", fntArial, Brushes.White,
                new Rectangle(0, 24, _bmp.Width, 28), sf);

            // horizontal divide line
            g.DrawLine(Pens.White, 16, 54, _bmp.Width - 16, 54);

            g.DrawString("Model:", fntArialSmall, Brushes.White, 12, 60);
            g.DrawString("WP2P", fntArial, Brushes.White, 76, 56);

            g.DrawString("SCN:", fntArialSmall, Brushes.White, 12, 90);
            g.DrawString("Z891", fntArial, Brushes.White, 62, 86);

            g.DrawString("Serial No.:", fntArialSmall, Brushes.White, 168, 60);
            g.DrawString(_macAddr, fntArial, Brushes.White, 262, 56);

            g.DrawString("Radio Code:", fntArialSmall, Brushes.White, 168, 90);
            g.DrawString(string.Format("{0}/{1}", _radioCode, _slaveId), fntArial, 
                Brushes.White, 278, 86);

            pbUnit.Width = _bmp.Width / 2;
            pbUnit.Height = _bmp.Height / 2;
            pbUnit.Image = _bmp;

            btnPrint.Enabled = true;
        }

        /// <summary>
        /// A 360 by 128 bitmap at 180 dpi is 2 inches by about 0.71 inches. An unset second serial
        /// prints as "??????", and this render leaves the button states alone.
        /// </summary>
        private void UpdatePrintBoxLabelOutput()
        {
            // make image to get printed
            _bmp = new Bitmap(360, 128);
            _bmp.SetResolution(180, 180);
            Graphics g = Graphics.FromImage(_bmp);

            // make black background
            g.FillRectangle(Brushes.Black, 0, 0, _bmp.Width - 1, _bmp.Height - 1);

            Font fntArial = new Font("Arial", 12, FontStyle.Bold);
            Font fntArialSmall = new Font("Arial", 10, FontStyle.Regular);

            g.DrawString("Unit 1 Serial No.:", fntArialSmall, Brushes.White, 10, 10);
            g.DrawString(_macAddr, fntArial, Brushes.White, 210, 8);

            g.DrawString("Unit 2 Serial No.:", fntArialSmall, Brushes.White, 10, 50);
            g.DrawString(_macAddr2, fntArial, Brushes.White, 210, 48);

            g.DrawString("Radio Code:", fntArialSmall, Brushes.White, 10, 90);
            g.DrawString(_radioCode, fntArial, Brushes.White, 210, 88);

            pbBox.Width = _bmp.Width / 2;
            pbBox.Height = _bmp.Height / 2;
            pbBox.Image = _bmp;
        }

        #region PROPERTIES

        /// <summary>
        /// These start empty and are filled by Initialise; UpdateMacAddr2 also changes _macAddr2.
        /// </summary>
        private string _macAddr = string.Empty;
        private string _macAddr2 = string.Empty;
        private string _radioCode = string.Empty;
        private string _slaveId = string.Empty;

        #endregion
    }
}
