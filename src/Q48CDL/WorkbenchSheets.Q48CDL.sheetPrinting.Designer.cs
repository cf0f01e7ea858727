namespace Workbench.Q48CDL
{
    partial class sheetPrinting
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(sheetPrinting));
            pbUnit = new System.Windows.Forms.PictureBox();
            btnPrint = new System.Windows.Forms.Button();
            printDocument1 = new System.Drawing.Printing.PrintDocument();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(pbUnit)).BeginInit();
            SuspendLayout();
            // 
            // pbUnit
            // 
            pbUnit.Location = new System.Drawing.Point(18, 85);
            pbUnit.Name = "pbUnit";
            pbUnit.Size = new System.Drawing.Size(170, 70);
            pbUnit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbUnit.TabIndex = 25;
            pbUnit.TabStop = false;
            // 
            // btnPrint
            // 
            btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            btnPrint.Location = new System.Drawing.Point(251, 101);
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new System.Drawing.Size(108, 29);
            btnPrint.TabIndex = 26;
            btnPrint.Text = "Print Label";
            btnPrint.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            btnPrint.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            btnPrint.UseVisualStyleBackColor = true;
            btnPrint.Click += btnPrint_Click;
            // 
            // printDocument1
            // 
            printDocument1.PrintPage += printDocument1_PrintPage;
            printDocument1.QueryPageSettings += printDocument1_QueryPageSettings;
            printDocument1.EndPrint += printDocument1_EndPrint;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new System.Drawing.Point(15, 57);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(169, 13);
            label1.TabIndex = 27;
            label1.Text = "Product Serial Number Label";
            // 
            // label2
            // 
            label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            label2.Location = new System.Drawing.Point(15, 14);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(349, 43);
            label2.TabIndex = 28;
            label2.Text = "Ensure the Brother PT-24x0PC is connected to the PC powered.\r\nAlso check that the " + "MAC Address as displayed on the label is correct.";
            // 
            // sheetPrinting
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(btnPrint);
            Controls.Add(pbUnit);
            Name = "sheetPrinting";
            Size = new System.Drawing.Size(383, 363);
            ((System.ComponentModel.ISupportInitialize)(pbUnit)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox pbUnit;
        private System.Windows.Forms.Button btnPrint;
        private System.Drawing.Printing.PrintDocument printDocument1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
    }
}
