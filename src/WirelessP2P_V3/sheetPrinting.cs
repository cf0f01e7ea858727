/*
 * Panel that previews and prints two labels as bitmaps: a unit label (serial 1, radio code,
 * channel) and a box label (both serials, radio code, channel). Initialise fills the radio fields
 * from the parent handler, puts placeholders in the serial fields and disables printing. The text
 * boxes then enable each print button once the serials it needs pass IsValid(1000, 999999). Both
 * label builders write to the same _bmp field, which PrintPage draws. For that reason each print
 * button rebuilds its own label just before printing. PerformPrint disables both buttons while a
 * job runs, and EndPrint or the failure paths turn them back on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using Workbench.HandlerBase;

namespace Workbench.WirelessP2P_V3
{
    public class sheetPrinting : CustomSheetBase
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pbUnit;
        private System.Windows.Forms.Button btnPrint;
        private System.Drawing.Printing.PrintDocument printDocument1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pbBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnPrintBox;
        private System.Windows.Forms.Label label4;
        private Workbench.Controls.NumericTextBox txtUnit2Serial;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private Workbench.Controls.NumericTextBox txtUnit1Serial;

        private guiWP2P_V3 _parent;

        /// <summary>
        /// "??????" stands in for these two serials until their text box passes validation;
        /// Initialise and the text handler set that placeholder.
        /// </summary>
        private string _serial1     = String.Empty;
        private string _serial2     = String.Empty;
        private string _radioCode   = String.Empty;
        private string _slaveId     = String.Empty;
        private string _radioChannel= String.Empty;
        /// <summary>
        /// Holds whichever label bitmap was built last. Both Update methods replace it, and
        /// PrintPage draws it.
        /// </summary>
        private Bitmap _bmp;

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(sheetPrinting));
            this.pbUnit = new System.Windows.Forms.PictureBox();
            this.btnPrint = new System.Windows.Forms.Button();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pbBox = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnPrintBox = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.txtUnit2Serial = new Workbench.Controls.NumericTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtUnit1Serial = new Workbench.Controls.NumericTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbUnit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pbUnit
            // 
            this.pbUnit.Location = new System.Drawing.Point(18, 107);
            this.pbUnit.Name = "pbUnit";
            this.pbUnit.Size = new System.Drawing.Size(170, 70);
            this.pbUnit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbUnit.TabIndex = 25;
            this.pbUnit.TabStop = false;
            // 
            // btnPrint
            // 
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.Location = new System.Drawing.Point(251, 123);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(108, 29);
            this.btnPrint.TabIndex = 26;
            this.btnPrint.Text = "Print Label";
            this.btnPrint.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPrint.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            this.printDocument1.QueryPageSettings += new System.Drawing.Printing.QueryPageSettingsEventHandler(this.printDocument1_QueryPageSettings);
            this.printDocument1.EndPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument1_EndPrint);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(15, 57);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(169, 13);
            this.label1.TabIndex = 27;
            this.label1.Text = "Product Serial Number Label";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(15, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(349, 43);
            this.label2.TabIndex = 28;
            this.label2.Text = "Ensure the Brother PT-2430PC is connected to the PC powered.\r\nAlso check that the" +
                " MAC Address as displayed on the label is correct.";
            // 
            // pbBox
            // 
            this.pbBox.Location = new System.Drawing.Point(18, 296);
            this.pbBox.Name = "pbBox";
            this.pbBox.Size = new System.Drawing.Size(170, 70);
            this.pbBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbBox.TabIndex = 29;
            this.pbBox.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(15, 199);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(127, 13);
            this.label3.TabIndex = 30;
            this.label3.Text = "Box Packaging Label";
            // 
            // btnPrintBox
            // 
            this.btnPrintBox.Image = ((System.Drawing.Image)(resources.GetObject("btnPrintBox.Image")));
            this.btnPrintBox.Location = new System.Drawing.Point(251, 312);
            this.btnPrintBox.Name = "btnPrintBox";
            this.btnPrintBox.Size = new System.Drawing.Size(108, 29);
            this.btnPrintBox.TabIndex = 31;
            this.btnPrintBox.Text = "Print Label";
            this.btnPrintBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPrintBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPrintBox.UseVisualStyleBackColor = true;
            this.btnPrintBox.Click += new System.EventHandler(this.btnPrintBox_Click);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.Location = new System.Drawing.Point(15, 224);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(344, 43);
            this.label4.TabIndex = 32;
            this.label4.Text = "Unit 1 Serial Number and the Radio Code are taken from the connected device. Unit" +
                " 2 Serial Number needs to be entered manually.";
            // 
            // txtUnit2Serial
            // 
            this.txtUnit2Serial.Location = new System.Drawing.Point(105, 270);
            this.txtUnit2Serial.MaxLength = 6;
            this.txtUnit2Serial.Name = "txtUnit2Serial";
            this.txtUnit2Serial.Size = new System.Drawing.Size(92, 20);
            this.txtUnit2Serial.TabIndex = 33;
            this.txtUnit2Serial.TextChanged += new System.EventHandler(this.txtUnitSerial_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(15, 273);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(84, 13);
            this.label5.TabIndex = 34;
            this.label5.Text = "Unit 2 Serial No.";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(15, 84);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(84, 13);
            this.label6.TabIndex = 36;
            this.label6.Text = "Unit 1 Serial No.";
            // 
            // txtUnit1Serial
            // 
            this.txtUnit1Serial.Location = new System.Drawing.Point(105, 81);
            this.txtUnit1Serial.MaxLength = 6;
            this.txtUnit1Serial.Name = "txtUnit1Serial";
            this.txtUnit1Serial.Size = new System.Drawing.Size(92, 20);
            this.txtUnit1Serial.TabIndex = 35;
            this.txtUnit1Serial.TextChanged += new System.EventHandler(this.txtUnitSerial_TextChanged);
            // 
            // sheetPrinting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtUnit1Serial);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtUnit2Serial);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnPrintBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pbBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.pbUnit);
            this.Name = "sheetPrinting";
            this.Size = new System.Drawing.Size(383, 389);
            ((System.ComponentModel.ISupportInitialize)(this.pbUnit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

        public sheetPrinting(guiWP2P_V3 parent)
        {
            InitializeComponent();
            _parent = parent;
        }

        #region Initialisation 
        public override void Initialise()
        {
            _serial1 = "??????";
            _serial2 = "??????";
            txtUnit1Serial.Text = "";
            txtUnit2Serial.Text = "";

            // Both values come back from the parent handler; the channel arrives already prefixed
            // with "#", or empty when the wireless sheet is missing.
            _radioCode      = _parent.GetRadioCode();
            _radioChannel   = _parent.GetRadioChannel();

            UpdatePrintUnitLabelOutput();
            UpdatePrintBoxLabelOutput();
            // The buttons start disabled because the serials were just cleared; the text handler
            // enables them once the serials are valid.
            btnPrint.Enabled = false;
            btnPrintBox.Enabled = false;
        }
        #endregion

        /// <summary>
        /// Both serial boxes share this handler, so every edit re-checks both fields. The box
        /// button turns on only when both are valid. Example: unit 1 "123456" and unit 2 "12"
        /// enable the unit button, keep the box button off, and print "??????" as serial 2.
        /// </summary>
        private void txtUnitSerial_TextChanged(object sender, EventArgs e)
        {
            if (txtUnit1Serial.IsValid(1000,999999))
            {
                btnPrint.Enabled = true;
                _serial1 = txtUnit1Serial.Text;
            }
            else
            {
                _serial1 = "??????";
                btnPrint.Enabled = false;
                btnPrintBox.Enabled = false;
            }

            if (txtUnit2Serial.IsValid(1000, 999999))
            {
                _serial2 = txtUnit2Serial.Text;

                // The unit-1 check above has just set btnPrint, so this line ties the box button
                // to both serials being valid.
                if (btnPrint.Enabled)
                {
                    btnPrintBox.Enabled = true;
                }
            }
            else
            {
                _serial2 = "??????";
                btnPrintBox.Enabled = false;
            }

            UpdatePrintUnitLabelOutput();
            UpdatePrintBoxLabelOutput();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // Rebuilding the unit label here matters because the last preview update may have left
            // the box label in _bmp.
            UpdatePrintUnitLabelOutput();
            PerformPrint();
        }
        
        private void btnPrintBox_Click(object sender, EventArgs e)
        {
            // The box label is rebuilt for the same reason: _bmp may still hold the unit label.
            UpdatePrintBoxLabelOutput();
            PerformPrint();
        }

        /// <summary>
        /// Both buttons stay disabled while a job runs. EndPrint re-enables them (the box button
        /// only while both serials are valid), or the catch block does if printing throws, or the
        /// else if no printer is found.
        /// </summary>
        private void PerformPrint()
        {
            btnPrint.Enabled = false;
            btnPrintBox.Enabled = false;
            try
            {
                // When no printer is found, nothing is printed and the buttons are restored
                // straight away in the else branch.
                if (CheckForPrinter(ref printDocument1))
                {
                    printDocument1.Print();
                }
                else
                {
                    btnPrint.Enabled = true;
                    btnPrintBox.Enabled = txtUnit1Serial.IsValid(1000, 999999) && txtUnit2Serial.IsValid(1000, 999999);
                }
            }
            catch (Exception)
            {
                btnPrint.Enabled = true;
                btnPrintBox.Enabled = txtUnit1Serial.IsValid(1000, 999999) && txtUnit2Serial.IsValid(1000, 999999);
            }
        }

        private void printDocument1_EndPrint(object sender, PrintEventArgs e)
        {
            btnPrint.Enabled = true;
            btnPrintBox.Enabled = txtUnit1Serial.IsValid(1000, 999999) && txtUnit2Serial.IsValid(1000, 999999);
        }

        private void printDocument1_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            PaperSize setPaperSize;
            // PaperSize measures in hundredths of an inch, so this page is 0.94 by 2.76 inches.
            // RawKind is set on it before it is assigned to the page.
            setPaperSize = new PaperSize("24 mm", 94, 276);
            setPaperSize.RawKind = 261;
            e.PageSettings.PaperSize = setPaperSize;
            // 180 dpi matches the SetResolution calls on the label bitmaps.
            e.PageSettings.PrinterResolution.X = 180;
            e.PageSettings.PrinterResolution.Y = 180;
            e.PageSettings.PrinterSettings.DefaultPageSettings.PrinterResolution.X = 180;
        }

        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
        {
            // DrawImage with only a position uses the bitmap's 180 dpi, so the 410 by 128 unit
            // label prints at about 2.28 by 0.71 inches.
            e.Graphics.DrawImage(_bmp, 0, 0);
        }

        private void UpdatePrintUnitLabelOutput()
        {
            // A fresh bitmap replaces _bmp on every call, including each keystroke, so the unit
            // preview and PrintPage always use current values.
            _bmp = new Bitmap(410, 128);
            _bmp.SetResolution(180, 180);
            Graphics g = Graphics.FromImage(_bmp);
            g.FillRectangle(Brushes.Black, 0, 0, _bmp.Width - 1, _bmp.Height - 1);

            Font f = new Font("Arial", 10, FontStyle.Bold);
            Font f2 = new Font("Arial", 8, FontStyle.Regular);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            g.DrawString("Contoso Instruments", f, Brushes.White, new Rectangle(0, 0, _bmp.Width, 28), sf);
            g.DrawString("www.contoso.example", f, Brushes.White, new Rectangle(0, 24, _bmp.Width, 28), sf);

            g.DrawLine(Pens.White, 16, 54, _bmp.Width - 16, 54);
            g.DrawString("Model:", f2, Brushes.White, 12, 60);
            g.DrawString("WP2P-D", f, Brushes.White, 76, 56);
            g.DrawString("SCN:", f2, Brushes.White, 12, 90);
            g.DrawString("Z891", f, Brushes.White, 62, 86);

            g.DrawString("Serial No.:", f2, Brushes.White, 188, 60);
            // Serial 1 is drawn as entered, or as "??????" until it passes validation.
            g.DrawString(_serial1, f, Brushes.White, 282, 56);
            g.DrawString("RA:", f2, Brushes.White, 135, 90);
            g.DrawString(_radioCode, f, Brushes.White, 168, 86);
            g.DrawString(_radioChannel, f, Brushes.White, 368, 86);

            // The preview box is set to half the bitmap size (205 by 64) and the Zoom mode scales
            // the label to fit.
            pbUnit.Width = _bmp.Width / 2;
            pbUnit.Height = _bmp.Height / 2;
            pbUnit.Image = _bmp;
        }

        private void UpdatePrintBoxLabelOutput()
        {
            // The box label is narrower (360 by 128) and uses larger fonts than the unit label.
            // Because it also replaces _bmp, it wins whenever it was built last.
            _bmp = new Bitmap(360, 128);
            _bmp.SetResolution(180, 180);
            Graphics g = Graphics.FromImage(_bmp);
            g.FillRectangle(Brushes.Black, 0, 0, _bmp.Width - 1, _bmp.Height - 1);

            Font f = new Font("Arial", 12, FontStyle.Bold);
            Font f2 = new Font("Arial", 10, FontStyle.Regular);

            g.DrawString("Unit 1 Serial No.:", f2, Brushes.White, 10, 10);
            g.DrawString(_serial1, f, Brushes.White, 210, 8);
            g.DrawString("Unit 2 Serial No.:", f2, Brushes.White, 10, 50);
            g.DrawString(_serial2, f, Brushes.White, 210, 48);
            g.DrawString("RA:", f2, Brushes.White, 10, 90);
            g.DrawString(_radioCode, f, Brushes.White, 60, 86);
            g.DrawString(_radioChannel, f, Brushes.White, 300, 86);

            // Halving the size gives a 180 by 64 preview.
            pbBox.Width = _bmp.Width / 2;
            pbBox.Height = _bmp.Height / 2;
            pbBox.Image = _bmp;
        }
    }
}
