namespace Workbench.WirelessP2P
{
    partial class sheetPrinting
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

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
            this.txtUnit2Serial = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbUnit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbBox)).BeginInit();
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
            this.label2.Text = "Ensure the Brother PT-24x0PC is connected to the PC powered.\r\nAlso check that the MAC Address as displayed on the label is correct.";
            // 
            // pbBox
            // 
            this.pbBox.Location = new System.Drawing.Point(18, 279);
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
            this.label3.Location = new System.Drawing.Point(15, 182);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(127, 13);
            this.label3.TabIndex = 30;
            this.label3.Text = "Box Packaging Label";
            // 
            // btnPrintBox
            // 
            this.btnPrintBox.Image = ((System.Drawing.Image)(resources.GetObject("btnPrintBox.Image")));
            this.btnPrintBox.Location = new System.Drawing.Point(251, 295);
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
            this.label4.Location = new System.Drawing.Point(15, 207);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(344, 43);
            this.label4.TabIndex = 32;
            this.label4.Text = "Unit 1 Serial Number and the Radio Code are taken from the connected device. Unit 2 Serial Number needs to be entered manually.";
            // 
            // txtUnit2Serial
            // 
            this.txtUnit2Serial.Location = new System.Drawing.Point(105, 253);
            this.txtUnit2Serial.MaxLength = 6;
            this.txtUnit2Serial.Name = "txtUnit2Serial";
            this.txtUnit2Serial.Size = new System.Drawing.Size(92, 20);
            this.txtUnit2Serial.TabIndex = 33;
            this.txtUnit2Serial.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtUnit2Serial_KeyDown);
            this.txtUnit2Serial.Leave += new System.EventHandler(this.txtUnit2Serial_Leave);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(15, 256);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(84, 13);
            this.label5.TabIndex = 34;
            this.label5.Text = "Unit 2 Serial No.";
            // 
            // sheetPrinting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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
            this.Size = new System.Drawing.Size(383, 363);
            ((System.ComponentModel.ISupportInitialize)(this.pbUnit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox pbUnit;
        private System.Windows.Forms.Button btnPrint;
        private System.Drawing.Printing.PrintDocument printDocument1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pbBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnPrintBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtUnit2Serial;
        private System.Windows.Forms.Label label5;
    }
}
