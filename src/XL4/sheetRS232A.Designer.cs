namespace Workbench.XL4
{
    partial class sheetRS232A
    {
        private System.ComponentModel.IContainer components = null;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnUpdate;
        private System.Windows.Forms.Label lblPortUsage;
        private System.Windows.Forms.Button btnVerify;
        private Workbench.Controls.SlidePanel pnlInstruction;
        private System.Windows.Forms.Label lblInstr;
        private System.Windows.Forms.Button btnInstrOK;
        private System.Windows.Forms.Label lblInstrTitle;
        private System.Windows.Forms.Button btnDiagnostics;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.btnUpdate = new Workbench.Controls.FeedbackButton();
            this.lblPortUsage = new System.Windows.Forms.Label();
            this.btnVerify = new System.Windows.Forms.Button();
            this.pnlInstruction = new Workbench.Controls.SlidePanel();
            this.lblInstr = new System.Windows.Forms.Label();
            this.btnInstrOK = new System.Windows.Forms.Button();
            this.lblInstrTitle = new System.Windows.Forms.Label();
            this.btnDiagnostics = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.pnlInstruction.SuspendLayout();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pgSettings.CommentsHeight = 65;
            this.pgSettings.CommentsVisibility = true;
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlDark;
            this.pgSettings.DisableModeGrayedOut = false;
            this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Location = new System.Drawing.Point(0, 32);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = (VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes)1;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 300);
            this.pgSettings.TabIndex = 1;
            this.pgSettings.TabKeyNavigationMode = (VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes)16;
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpdate.Location = new System.Drawing.Point(361, 351);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(98, 24);
            this.btnUpdate.TabIndex = 4;
            this.btnUpdate.Text = "Update RTU";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lblPortUsage
            // 
            this.lblPortUsage.AutoSize = true;
            this.lblPortUsage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPortUsage.Location = new System.Drawing.Point(4, 8);
            this.lblPortUsage.Name = "lblPortUsage";
            this.lblPortUsage.Size = new System.Drawing.Size(159, 16);
            this.lblPortUsage.TabIndex = 0;
            this.lblPortUsage.Text = "RS232A: Not Configured";
            // 
            // btnVerify
            // 
            this.btnVerify.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnVerify.Location = new System.Drawing.Point(10, 351);
            this.btnVerify.Name = "btnVerify";
            this.btnVerify.Size = new System.Drawing.Size(98, 24);
            this.btnVerify.TabIndex = 2;
            this.btnVerify.Text = "Verify Link";
            this.btnVerify.UseVisualStyleBackColor = true;
            this.btnVerify.Click += new System.EventHandler(this.btnVerify_Click);
            // 
            // pnlInstruction
            // 
            this.pnlInstruction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlInstruction.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlInstruction.Controls.Add(this.lblInstr);
            this.pnlInstruction.Controls.Add(this.btnInstrOK);
            this.pnlInstruction.Controls.Add(this.lblInstrTitle);
            this.pnlInstruction.Location = new System.Drawing.Point(7, 143);
            this.pnlInstruction.Name = "pnlInstruction";
            this.pnlInstruction.Size = new System.Drawing.Size(475, 106);
            this.pnlInstruction.TabIndex = 41;
            // 
            // lblInstr
            // 
            this.lblInstr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInstr.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstr.Location = new System.Drawing.Point(9, 32);
            this.lblInstr.Name = "lblInstr";
            this.lblInstr.Size = new System.Drawing.Size(452, 33);
            this.lblInstr.TabIndex = 1;
            this.lblInstr.Text = "Instructions go here.";
            // 
            // btnInstrOK
            // 
            this.btnInstrOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInstrOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnInstrOK.Location = new System.Drawing.Point(391, 68);
            this.btnInstrOK.Name = "btnInstrOK";
            this.btnInstrOK.Size = new System.Drawing.Size(72, 24);
            this.btnInstrOK.TabIndex = 2;
            this.btnInstrOK.Text = "OK";
            this.btnInstrOK.UseVisualStyleBackColor = true;
            this.btnInstrOK.Click += new System.EventHandler(this.btnInstrOK_Click);
            // 
            // lblInstrTitle
            // 
            this.lblInstrTitle.AutoSize = true;
            this.lblInstrTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstrTitle.Location = new System.Drawing.Point(9, 10);
            this.lblInstrTitle.Name = "lblInstrTitle";
            this.lblInstrTitle.Size = new System.Drawing.Size(48, 16);
            this.lblInstrTitle.TabIndex = 0;
            this.lblInstrTitle.Text = "Step 1";
            // 
            // btnDiagnostics
            // 
            this.btnDiagnostics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDiagnostics.Location = new System.Drawing.Point(257, 351);
            this.btnDiagnostics.Name = "btnDiagnostics";
            this.btnDiagnostics.Size = new System.Drawing.Size(98, 24);
            this.btnDiagnostics.TabIndex = 3;
            this.btnDiagnostics.Text = "Diagnostics";
            this.btnDiagnostics.UseVisualStyleBackColor = true;
            this.btnDiagnostics.Click += new System.EventHandler(this.btnDiagnostics_Click);
            // 
            // sheetRS232A
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlInstruction);
            this.Controls.Add(this.lblPortUsage);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.pgSettings);
            this.Controls.Add(this.btnVerify);
            this.Controls.Add(this.btnDiagnostics);
            this.Name = "sheetRS232A";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.pnlInstruction.ResumeLayout(false);
            this.pnlInstruction.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
