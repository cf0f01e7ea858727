/*
 * Draws a product label bitmap from the parent GUI's MAC address and radio code, shows it at half
 * size as a preview, and prints it. Initialise and each Print click fetch both strings again and
 * redraw _bmp. The PrintPage handler then draws _bmp at the page origin. The print button is
 * disabled while printing and is enabled again by EndPrint, by a failed printer check, or when an
 * exception is caught.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Workbench.HandlerBase;

namespace Workbench.Q48MPM
{
	public class sheetPrinting : CustomSheetBase
	{
		private System.ComponentModel.IContainer components = null;
		private PictureBox pbUnit;
		private Button btnPrint;
		private PrintDocument printDocument1;
		private Label label1;
		private Label label2;

		public sheetPrinting(guiQ48MPM parent)
		{
			InitializeComponent();
			_parent = parent;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(sheetPrinting));
			this.pbUnit = new PictureBox();
			this.btnPrint = new Button();
			this.printDocument1 = new PrintDocument();
			this.label1 = new Label();
			this.label2 = new Label();
			((System.ComponentModel.ISupportInitialize)(this.pbUnit)).BeginInit();
			this.SuspendLayout();
			// 
			// pbUnit
			// 
			this.pbUnit.Location = new Point(18, 85);
			this.pbUnit.Name = "pbUnit";
			this.pbUnit.Size = new Size(170, 70);
			this.pbUnit.SizeMode = PictureBoxSizeMode.Zoom;
			this.pbUnit.TabIndex = 25;
			this.pbUnit.TabStop = false;
			// 
			// btnPrint
			// 
			this.btnPrint.Image = ((Image)(resources.GetObject("btnPrint.Image")));
			this.btnPrint.Location = new Point(251, 101);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new Size(108, 29);
			this.btnPrint.TabIndex = 26;
			this.btnPrint.Text = "Print Label";
			this.btnPrint.TextAlign = ContentAlignment.MiddleRight;
			this.btnPrint.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btnPrint.UseVisualStyleBackColor = true;
			this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
			// 
			// printDocument1
			// 
			this.printDocument1.PrintPage += new PrintPageEventHandler(this.printDocument1_PrintPage);
			this.printDocument1.QueryPageSettings += new QueryPageSettingsEventHandler(this.printDocument1_QueryPageSettings);
			this.printDocument1.EndPrint += new PrintEventHandler(this.printDocument1_EndPrint);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new Point(15, 57);
			this.label1.Name = "label1";
			this.label1.Size = new Size(169, 13);
			this.label1.TabIndex = 27;
			this.label1.Text = "Product Serial Number Label";
			// 
			// label2
			// 
			this.label2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.label2.Location = new Point(15, 14);
			this.label2.Name = "label2";
			this.label2.Size = new Size(349, 43);
			this.label2.TabIndex = 28;
			this.label2.Text = "Ensure the Brother PT-24x0PC is connected to the PC powered.\r\nAlso check that the MAC Address as displayed on the label is correct.";
			// 
			// sheetPrinting
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.pbUnit);
			this.Name = "sheetPrinting";
			this.Size = new Size(383, 363);
			((System.ComponentModel.ISupportInitialize)(this.pbUnit)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private string _macAddr = string.Empty;
		private string _radioCode = string.Empty;

		private guiQ48MPM _parent;

		public override void Initialise()
		{
			// Pick up the MAC address from the parent GUI
			_macAddr = _parent.GetMacAddress();

			_radioCode = _parent.GetRadioCode();

			UpdatePrintUnitLabelOutput();
		}

		/// <summary>
		/// Fetches both values again before printing, so the label shows what the parent holds at
		/// the moment of the click.
		/// </summary>
		private void btnPrint_Click(object sender, EventArgs e)
		{
			_macAddr = _parent.GetMacAddress();
			_radioCode = _parent.GetRadioCode();
			UpdatePrintUnitLabelOutput();

			PerformPrint();
		}

		private void PerformPrint()
		{
			btnPrint.Enabled = false;

			try
			{
				// If CheckForPrinter returns false nothing prints and the button is enabled again.
				if (CheckForPrinter(ref printDocument1))
					printDocument1.Print();
				else
					btnPrint.Enabled = true;
			}
			catch (Exception)
			{
				// Any exception from the printer check or from Print is swallowed; its only effect
				// is to re-enable the button.
				btnPrint.Enabled = true;
			}
		}

		private void printDocument1_EndPrint(object sender, PrintEventArgs e)
		{
			btnPrint.Enabled = true;
		}

		private void printDocument1_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
		{
			// Paper size and printer resolution are set on every page query. The 180 dpi
			// resolution matches the resolution set on _bmp.
			PaperSize ps = new PaperSize("24 mm", 94, 276);
			ps.RawKind = 261;

			e.PageSettings.PaperSize = ps;

			e.PageSettings.PrinterResolution.X = 180;
			e.PageSettings.PrinterResolution.Y = 180;

			e.PageSettings.PrinterSettings.DefaultPageSettings.PrinterResolution.X = 180;
		}

		private Bitmap _bmp = null;

		private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
		{
			// _bmp is rebuilt by UpdatePrintUnitLabelOutput, which both Initialise and
			// btnPrint_Click run before a print starts.
			e.Graphics.DrawImage(_bmp, 0, 0);
		}

		private void UpdatePrintUnitLabelOutput()
		{
			_bmp = new Bitmap(388, 128);

			_bmp.SetResolution(180, 180);

			Graphics gfx = Graphics.FromImage(_bmp);

			// The label is white text on a filled black background. The two header lines are
			// centred across the full width in 28-pixel-high bands starting at y 0 and y 24.
			gfx.FillRectangle(Brushes.Black, 0, 0, _bmp.Width-1, _bmp.Height-1);

			Font largeFont = new Font("Arial", 10, FontStyle.Bold);
			Font smallFont = new Font("Arial", 8, FontStyle.Regular);

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;

			gfx.DrawString("Northwind Instruments", largeFont, Brushes.White, new Rectangle(0, 0, _bmp.Width, 28), sf);
			gfx.DrawString("www.northwind.example", largeFont, Brushes.White, new Rectangle(0, 24, _bmp.Width, 28), sf);

			gfx.DrawLine(Pens.White, 16, 54, _bmp.Width-16, 54);

			gfx.DrawString("Model:", smallFont, Brushes.White, 12, 60);
			gfx.DrawString("MPC", largeFont, Brushes.White, 76, 56);


			gfx.DrawString("SCN:", smallFont, Brushes.White, 12, 90);
			gfx.DrawString("Z891", largeFont, Brushes.White, 62, 86);

			gfx.DrawString("Serial No.:", smallFont, Brushes.White, 168, 60);
			// The MAC address fills the serial number field.
			gfx.DrawString(_macAddr, largeFont, Brushes.White, 262, 56);

			gfx.DrawString("RA:", smallFont, Brushes.White, 148, 90);
			gfx.DrawString(_radioCode, largeFont, Brushes.White, 181, 86);

			// The preview box is half the bitmap's size, 194 by 64, and Zoom scales the image to
			// fit it.
			pbUnit.Width = _bmp.Width / 2;
			pbUnit.Height = _bmp.Height / 2;

			pbUnit.Image = _bmp;

			btnPrint.Enabled = true;
		}
	}
}
