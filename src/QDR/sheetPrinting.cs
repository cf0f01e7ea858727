/*
 * Draws a serial-number label into an in-memory bitmap, previews it at half size and prints it as
 * a single page. Initialise takes the MAC address from the parent handler and redraws the bitmap.
 * The print button starts PrintDocument: QueryPageSettings fixes the paper size and resolution,
 * and PrintPage draws the stored bitmap. The button stays disabled from a click until EndPrint
 * fires or printing fails to start.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

#endregion

namespace Workbench.QDR
{
	public class sheetPrinting : Workbench.HandlerBase.CustomSheetBase
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnPrint;
		private System.Drawing.Printing.PrintDocument printDocument1;
		/// <summary>
		/// Shared by the preview and PrintPage; replaced on every UpdatePrintOutput call.
		/// </summary>
		private Bitmap _bmp;
		private guiQDR _parent;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Empty until Initialise copies the parent's MAC address, which is drawn as the serial
		/// number.
		/// </summary>
		private string _macAddr = string.Empty;
		
	
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public sheetPrinting(guiQDR parent)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_parent = parent;
		}

		public override void Initialise()
		{
			_macAddr = _parent.GetMacAddress();
			UpdatePrintOutput();
		}

		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			// Re-enabled in this method only when CheckForPrinter returns false or Print throws;
			// otherwise EndPrint re-enables it after the job.
			btnPrint.Enabled = false;
			try
			{
				if (CheckForPrinter(ref printDocument1))
					printDocument1.Print();
				else
					btnPrint.Enabled = true;
			
			}
			catch(Exception)
			{
				btnPrint.Enabled = true;
			}
			

		}


		private void printDocument1_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
		{
			btnPrint.Enabled = true;
		}

		private void printDocument1_QueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
		{
			// PaperSize dimensions are in hundredths of an inch: 94 wide by 276 high.
			PaperSize ps = new PaperSize("24 mm", 94, 276);
			ps.RawKind = 261;
			
			e.PageSettings.PaperSize = ps;
			// Matches the 180 dpi set on the bitmap in UpdatePrintOutput.
			e.PageSettings.PrinterResolution.X = 180;
			e.PageSettings.PrinterResolution.Y = 180;
			e.PageSettings.PrinterSettings.DefaultPageSettings.PrinterResolution.X = 180;
		}

		private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			// DrawImage at a point honours the bitmap's resolution, so 328 by 128 pixels at 180
			// dpi prints about 1.82 by 0.71 inches.
			e.Graphics.DrawImage(_bmp, 0, 0);
		
		}

		private void UpdatePrintOutput()
		{
			// Fixed canvas; every text position below is a pixel offset within it, drawn white on
			// black.
			_bmp = new Bitmap(328, 128);
			_bmp.SetResolution(180, 180);
			Graphics g;
			g = Graphics.FromImage(_bmp);
			g.FillRectangle(Brushes.Black, 0,0, _bmp.Width-1, _bmp.Height-1);
		
			Font f1 = new Font("Arial", 10, System.Drawing.FontStyle.Bold);
			Font f2 = new Font("Arial", 8, System.Drawing.FontStyle.Regular);
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
		
		
			g.DrawString("Example Telemetry Company", f1, Brushes.White, new Rectangle(0,0,_bmp.Width, 28), sf);
			g.DrawString("www.telemetry-maker.example", f1, Brushes.White, new Rectangle(0,24,_bmp.Width, 28), sf);

			g.DrawLine(Pens.White, 16, 54, _bmp.Width-16, 54);

			g.DrawString("Model:", f2, Brushes.White, 12, 60);
			g.DrawString("QDR", f1, Brushes.White, 72, 56);
			
			g.DrawString("SCN:", f2, Brushes.White, 208, 60);
			g.DrawString("Z891", f1, Brushes.White, 256, 56);
		
		
			g.DrawString("Serial No.:", f2, Brushes.White, 12, 90);
			// Drawn as-is, so an empty MAC leaves the serial field blank.
			g.DrawString(_macAddr, f1, Brushes.White, 108, 86);
				
			

			// Half-size preview, 164 by 64, in a Zoom picture box.
			pictureBox1.Width = _bmp.Width / 2;
			pictureBox1.Height = _bmp.Height /2 ;
			pictureBox1.Image = _bmp;

			btnPrint.Enabled = true;
		}

		

		/// <summary>
		/// Traces four edges joined by quarter arcs of diameter radius*2. It goes clockwise from
		/// the top edge, with arcs starting at 270, 0, 90 and 180 degrees, then closes, fills and
		/// disposes the path.
		/// </summary>
		public void DrawRoundRect(Graphics g, Brush b, float x, float y, float width, float height, float radius)
		{
			System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
			gp.AddLine(x + radius, y, x + width - (radius * 2), y);
			gp.AddArc(x + width - (radius * 2), y, radius * 2, radius * 2, 270, 90);
			gp.AddLine(x + width, y + radius, x + width, y + height - (radius * 2));
			gp.AddArc(x + width - (radius * 2), y + height - (radius * 2), radius * 2, radius * 2, 0, 90);
			gp.AddLine(x + width - (radius * 2), y + height, x + radius, y + height);
			gp.AddArc(x, y + height - (radius * 2), radius * 2, radius * 2, 90, 90);
			gp.AddLine(x, y + height - (radius * 2), x, y + radius);
			gp.AddArc(x, y, radius * 2, radius * 2, 180, 90);
			gp.CloseFigure();
			g.FillPath(b, gp);
			gp.Dispose();

		}



		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing)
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(sheetPrinting));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnPrint = new System.Windows.Forms.Button();
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(18, 100);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(170, 70);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox1.TabIndex = 25;
			this.pictureBox1.TabStop = false;
			// 
			// btnPrint
			// 
			this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
			this.btnPrint.Location = new System.Drawing.Point(18, 188);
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
			this.label1.Location = new System.Drawing.Point(15, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(168, 13);
			this.label1.TabIndex = 27;
			this.label1.Text = "Serial Number Label Printing";
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.Location = new System.Drawing.Point(15, 39);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(332, 58);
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
			this.Controls.Add(this.pictureBox1);
			this.Name = "sheetPrinting";
			this.Size = new System.Drawing.Size(366, 328);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
