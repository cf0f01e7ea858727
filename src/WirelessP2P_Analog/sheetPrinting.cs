/*
 * Builds two label images, a unit label with one serial and a box label with both, from serials
 * typed into two numeric boxes plus the radio code and channel taken from the parent handler. Each
 * edit checks both serials again, sets which print buttons are usable and redraws both previews.
 * Both drawing methods write to the single _bmp field that PrintPage draws, so the label drawn
 * last is the one printed, and each print button redraws its own label just before printing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Workbench.WirelessP2P_Analog
{
	public class sheetPrinting : Workbench.HandlerBase.CustomSheetBase
	{
		private Bitmap _bmp;

		private guiWP2P_Analog _parent;

		private string _serial1 = string.Empty;

		private string _serial2 = string.Empty;

		private string _radioCode = string.Empty;

		private string _slaveId = string.Empty;

		private string _radioChannel = string.Empty;

		private IContainer components;

		private PictureBox pbUnit;

		private Button btnPrint;

		private PrintDocument printDocument1;

		private Label label1;

		private Label label2;

		private PictureBox pbBox;

		private Label label3;

		private Button btnPrintBox;

		private Label label4;

		private Controls.NumericTextBox txtUnit2Serial;

		private Label label5;

		private Label label6;

		private Controls.NumericTextBox txtUnit1Serial;

		public sheetPrinting(guiWP2P_Analog parent)
		{
			InitializeComponent();
			_parent = parent;
		}

		/// <summary>
		/// Fetches the radio code and channel once per call, so later changes in the parent are
		/// seen only when this runs again.
		/// </summary>
		public override void Initialise()
		{
			_serial1 = "??????";
			_serial2 = "??????";
			txtUnit1Serial.Text = "";
			txtUnit2Serial.Text = "";
			_radioCode = _parent.GetRadioCode();
			_radioChannel = _parent.GetRadioChannel();
			UpdatePrintUnitLabelOutput();
			UpdatePrintBoxLabelOutput();
			// Disabled again after the redraw, because clearing the boxes above can run the
			// TextChanged handler and enable them.
			btnPrint.Enabled = false;
			btnPrintBox.Enabled = false;
		}

		/// <summary>
		/// Shared by both serial boxes, so any edit checks both against 1000 and 999999. For
		/// example, unit 1 "123456" and unit 2 "12" enable only the unit button and leave "??????"
		/// for unit 2 on the box preview.
		/// </summary>
		private void txtUnitSerial_TextChanged(object sender, EventArgs e)
		{
			if (txtUnit1Serial.IsValid(1000, 999999))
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
				// The box button follows the unit button, so it is enabled only when both serials
				// pass.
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

		/// <summary>
		/// Redraws the unit label first, because the last TextChanged left the box label in _bmp.
		/// </summary>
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
		/// Both buttons are disabled while a job is queued and re-enabled by EndPrint, the box
		/// button only while both serials are valid. If Print throws, they are re-enabled here
		/// instead, and so they are if CheckForPrinter returns false.
		/// </summary>
		private void PerformPrint()
		{
			btnPrint.Enabled = false;
			btnPrintBox.Enabled = false;
			try
			{
				if (CheckForPrinter(ref printDocument1))
				{
					// Print raises QueryPageSettings and PrintPage for the page and EndPrint when
					// the job ends, and the handlers below respond to them.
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
			// PaperSize takes hundredths of an inch, so this page is 0.94 by 2.76 inches.
			PaperSize paperSize = new PaperSize("24 mm", 94, 276);
			paperSize.RawKind = 261;
			e.PageSettings.PaperSize = paperSize;
			// 180 dpi matches the resolution given to the label bitmaps.
			e.PageSettings.PrinterResolution.X = 180;
			e.PageSettings.PrinterResolution.Y = 180;
			e.PageSettings.PrinterSettings.DefaultPageSettings.PrinterResolution.X = 180;
		}

		private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
		{
			// DrawImage with only a position sizes the bitmap by its 180 dpi resolution, so the
			// 410-pixel unit label prints about 2.28 inches wide.
			e.Graphics.DrawImage(_bmp, 0, 0);
		}

		private void UpdatePrintUnitLabelOutput()
		{
			// A new bitmap on every call, replacing whatever label _bmp held.
			_bmp = new Bitmap(410, 128);
			_bmp.SetResolution(180f, 180f);
			Graphics graphics = Graphics.FromImage(_bmp);
			graphics.FillRectangle(Brushes.Black, 0, 0, _bmp.Width - 1, _bmp.Height - 1);
			Font font = new Font("Arial", 10f, FontStyle.Bold);
			Font font2 = new Font("Arial", 8f, FontStyle.Regular);
			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			graphics.DrawString("VellaZa Data Systems Ltd", font, Brushes.White, new Rectangle(0, 0, _bmp.Width, 28), stringFormat);
			graphics.DrawString("www.vellaza.example", font, Brushes.White, new Rectangle(0, 24, _bmp.Width, 28), stringFormat);
			graphics.DrawLine(Pens.White, 16, 54, _bmp.Width - 16, 54);
			graphics.DrawString("Model:", font2, Brushes.White, 12f, 60f);
			graphics.DrawString("WP2P-A", font, Brushes.White, 76f, 56f);
			graphics.DrawString("SCN:", font2, Brushes.White, 12f, 90f);
			graphics.DrawString("Z891", font, Brushes.White, 62f, 86f);
			graphics.DrawString("Serial No.:", font2, Brushes.White, 188f, 60f);
			graphics.DrawString(_serial1, font, Brushes.White, 282f, 56f);
			graphics.DrawString("RA:", font2, Brushes.White, 135f, 90f);
			graphics.DrawString(_radioCode, font, Brushes.White, 168f, 86f);
			graphics.DrawString(_radioChannel, font, Brushes.White, 368f, 86f);
			// The preview is half the bitmap size, 205 by 64 here, and Zoom scales the image into
			// it.
			pbUnit.Width = _bmp.Width / 2;
			pbUnit.Height = _bmp.Height / 2;
			pbUnit.Image = _bmp;
		}

		private void UpdatePrintBoxLabelOutput()
		{
			// 360 by 128 pixels, narrower than the unit label, so its preview comes out at 180 by
			// 64.
			_bmp = new Bitmap(360, 128);
			_bmp.SetResolution(180f, 180f);
			Graphics graphics = Graphics.FromImage(_bmp);
			graphics.FillRectangle(Brushes.Black, 0, 0, _bmp.Width - 1, _bmp.Height - 1);
			Font font = new Font("Arial", 12f, FontStyle.Bold);
			Font font2 = new Font("Arial", 10f, FontStyle.Regular);
			graphics.DrawString("Unit 1 Serial No.:", font2, Brushes.White, 10f, 10f);
			graphics.DrawString(_serial1, font, Brushes.White, 210f, 8f);
			graphics.DrawString("Unit 2 Serial No.:", font2, Brushes.White, 10f, 50f);
			graphics.DrawString(_serial2, font, Brushes.White, 210f, 48f);
			graphics.DrawString("RA:", font2, Brushes.White, 10f, 90f);
			graphics.DrawString(_radioCode, font, Brushes.White, 60f, 86f);
			graphics.DrawString(_radioChannel, font, Brushes.White, 300f, 86f);
			pbBox.Width = _bmp.Width / 2;
			pbBox.Height = _bmp.Height / 2;
			pbBox.Image = _bmp;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both serial boxes are wired to txtUnitSerial_TextChanged, and the print document's three
		/// events are wired to the handlers above.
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
			((System.ComponentModel.ISupportInitialize)this.pbUnit).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pbBox).BeginInit();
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
	}
}
