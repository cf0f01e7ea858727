/*
 * Designer layout for the I/O mapping sheet. The link grid fills the left and stretches with the
 * sheet, the summary label runs down the right, and Print and Clear buttons sit along the bottom.
 * Dispose also disposes the designer's components.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Workbench.Q48MPM
{
	public partial class sheetIOMapping : HandlerBase.CustomSheetBase
	{

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grdLinks = new SourceGrid.Grid();
			this.label1 = new System.Windows.Forms.Label();
			this.lblSummary = new System.Windows.Forms.Label();
			this.btnPrint = new Workbench.Controls.FeedbackButton();
			this.btnClear = new Workbench.Controls.FeedbackButton();
			this.SuspendLayout();
			// 
			// grdLinks
			// 
			this.grdLinks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grdLinks.EnableSort = false;
			this.grdLinks.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.grdLinks.Location = new System.Drawing.Point(21, 22);
			this.grdLinks.Name = "grdLinks";
			this.grdLinks.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
			this.grdLinks.SelectionMode = SourceGrid.GridSelectionMode.Row;
			this.grdLinks.Size = new System.Drawing.Size(388, 370);
			this.grdLinks.TabIndex = 1;
			this.grdLinks.TabStop = true;
			this.grdLinks.ToolTipText = "";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(415, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(201, 19);
			this.label1.TabIndex = 4;
			this.label1.Text = "Summary";
			// 
			// lblSummary
			// 
			this.lblSummary.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblSummary.BackColor = System.Drawing.Color.White;
			this.lblSummary.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblSummary.Location = new System.Drawing.Point(419, 41);
			this.lblSummary.Name = "lblSummary";
			this.lblSummary.Size = new System.Drawing.Size(204, 351);
			this.lblSummary.TabIndex = 3;
			// 
			// btnPrint
			// 
			this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnPrint.Location = new System.Drawing.Point(525, 404);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(98, 24);
			this.btnPrint.TabIndex = 7;
			this.btnPrint.Text = "Print";
			this.btnPrint.UseVisualStyleBackColor = true;
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnClear
			// 
			this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnClear.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnClear.Location = new System.Drawing.Point(21, 404);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(98, 24);
			this.btnClear.TabIndex = 8;
			this.btnClear.Text = "Clear";
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// sheetIOMapping
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblSummary);
			this.Controls.Add(this.grdLinks);
			this.Name = "sheetIOMapping";
			this.Size = new System.Drawing.Size(637, 441);
			this.ResumeLayout(false);

		}

		#endregion
		/// <summary>
		/// Holds every link cell; sheetIOMapping builds its layout at run time.
		/// </summary>
		private SourceGrid.Grid grdLinks;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblSummary;
		private Controls.FeedbackButton btnPrint;
		private Controls.FeedbackButton btnClear;

	}
}
