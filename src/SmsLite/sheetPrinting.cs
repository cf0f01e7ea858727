/*
 * A settings page that draws a product serial-number label into a bitmap, shows it at half size,
 * and prints it on 24 mm tape. Initialise takes the MAC address from the parent and renders the
 * label. The Print button renders it again and then prints through printDocument1. That document's
 * QueryPageSettings sets the tape size and a 180 dpi resolution, and its PrintPage draws the
 * bitmap at the origin. The button stays disabled while a print is running.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Net.NetworkInformation;
using System.ComponentModel;
using System.Windows.Forms;

namespace Workbench.SmsLite
{
	/// <summary>
	/// Summary description for sheetPrinting.
	/// </summary>
	public class sheetPrinting : HandlerBase.CustomSheetBase
	{
		private System.ComponentModel.IContainer components;
		private PictureBox pbUnit;
		private Button btnPrint;
		private PrintDocument printDocument1;
		private Label label1;
		private Label label2;
		/// <summary>
		/// _bmp is replaced on every render and read by printDocument1_PrintPage, so the last
		/// render is what prints.
		/// </summary>
		private Bitmap _bmp;
		private guiSmsLite _parent;
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(sheetPrinting));
			this.pbUnit = new System.Windows.Forms.PictureBox();
			this.btnPrint = new System.Windows.Forms.Button();
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pbUnit)).BeginInit();
			this.SuspendLayout();
			// 
			// pbUnit
			// 
			this.pbUnit.Location = new System.Drawing.Point(18, 85);
			this.pbUnit.Name = "pbUnit";
			this.pbUnit.Size = new System.Drawing.Size(170, 70);
			this.pbUnit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbUnit.TabIndex = 25;
			this.pbUnit.TabStop = false;
			// 
			// btnPrint
			// 
			this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
			this.btnPrint.Location = new System.Drawing.Point(251, 101);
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
			this.label2.Text = "Ensure the Brother PT-24x0PC is connected to the PC powered.\r\nAlso check that the" +
				" MAC Address as displayed on the label is correct.";
			// 
			// sheetPrinting
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.pbUnit);
			this.Name = "sheetPrinting";
			this.Size = new System.Drawing.Size(383, 363);
			((System.ComponentModel.ISupportInitialize)(this.pbUnit)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		} 
		#region Data
		private string _macAddr = string.Empty;
		private string _radioCode = string.Empty;
		#endregion
		public sheetPrinting(guiSmsLite parent)
		{
			InitializeComponent();
			this._parent = parent;
		}

		public override void Initialise()
		{
			_macAddr = _parent.GetMacAddress();
			UpdatePrintUnitLabelOutput();
		}
		private void btnPrint_Click(object sender, EventArgs e)
		{
			UpdatePrintUnitLabelOutput();
			// The label is re-rendered first so the print matches the current data.
			PerformPrint();
		}
		private void PerformPrint()
		{
			// Button stays disabled until EndPrint fires, or until Print throws or no printer is
			// found, which stops double-printing the same label.
			btnPrint.Enabled = false;			
			try
			{
				if (CheckForPrinter(ref printDocument1))
				{					
					printDocument1.Print();					
				}								
				else
				{
					btnPrint.Enabled = true;
				}
			}
			catch (Exception )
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
			// PaperSize takes hundredths of an inch, so 94 × 276 is about 23.9 mm by 70.1 mm.
			PaperSize p = new PaperSize("24 mm", 94, 276);
			p.RawKind = 261;			
			e.PageSettings.PaperSize = p;
			e.PageSettings.PrinterResolution.X = 180;
			e.PageSettings.PrinterResolution.Y = 180;
			e.PageSettings.PrinterSettings.DefaultPageSettings.PrinterResolution.X = 180;
		}

		private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
		{
			// Drawing at a point uses the bitmap's own 180 dpi, so it prints at physical size
			// instead of one pixel per printer unit.
			e.Graphics.DrawImage(_bmp, 0, 0);
		}

		private void UpdatePrintUnitLabelOutput()
		{
			// At 180 dpi, 388 × 128 pixels comes to about 54.7 mm by 18.1 mm on the tape.
			_bmp = new Bitmap(388, 128);
			_bmp.SetResolution(180, 180);

			System.Drawing.Graphics graph_ = Graphics.FromImage(_bmp);
			// The black fill under white text gives a reversed label; the fill stops one pixel
			// short of the right and bottom edges.
			graph_.FillRectangle(Brushes.Black, 0, 0, _bmp.Width -1, _bmp.Height -1);
			Font h1 = new Font("Arial", 10, FontStyle.Bold);
			Font reg = new Font("Arial", 8, FontStyle.Regular);
			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;			
			graph_.DrawString("Northwind Instruments Co", h1, Brushes.White, new Rectangle(0, 0, _bmp.Width, 28), stringFormat);
			graph_.DrawString(@"www.northwind.example", h1, Brushes.White, new Rectangle(0, 24, _bmp.Width, 28), stringFormat);			
			graph_.DrawLine(Pens.White, 16, 54, _bmp.Width - 16, 54);
			graph_.DrawString("Model:", reg, Brushes.White, 12, 60);
			graph_.DrawString("WDL", h1, Brushes.White, 76, 56);
			graph_.DrawString("SCN:", reg, Brushes.White, 12, 90);
			graph_.DrawString("Z891", h1, Brushes.White, 62, 86);
			graph_.DrawString("Serial No.:", reg, Brushes.White, 168, 60);
			graph_.DrawString(_macAddr, h1, Brushes.White, 262, 56);											
			graph_.DrawString("Radio Code:", reg, Brushes.White, 168, 90);
			graph_.DrawString(_radioCode, h1, Brushes.White, 278, 86);	

			// The preview box is set to half the bitmap size.
			pbUnit.Width = _bmp.Width/2;
			pbUnit.Height = _bmp.Height/2;
			pbUnit.Image = _bmp;
			// This re-enables the button on every render; during a click, PerformPrint disables it
			// again straight after.
			btnPrint.Enabled = true;
		}
	}
}
