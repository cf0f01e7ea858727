namespace VellaZa.Controls
{
    partial class frmPleaseWait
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPleaseWait));
            this.pictLoading = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // pictLoading
            // 
            this.pictLoading.Image = ((System.Drawing.Image)(resources.GetObject("pictLoading.Image")));
            this.pictLoading.Location = new System.Drawing.Point(140, 15);
            this.pictLoading.Name = "pictLoading";
            this.pictLoading.Size = new System.Drawing.Size(42, 42);
            this.pictLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictLoading.TabIndex = 0;
            this.pictLoading.TabStop = false;
            this.pictLoading.UseWaitCursor = true;
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(12, 64);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(299, 24);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "Programming Block 0x00000000";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblTitle.UseWaitCursor = true;
            // 
            // frmPleaseWait
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(323, 110);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pictLoading);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPleaseWait";
            this.Opacity = 0.85D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "frmPleaseWait";
            this.UseWaitCursor = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictLoading)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictLoading;
        private System.Windows.Forms.Label lblTitle;
    }
}
