namespace Workbench.Q04plus.GUI.Sheets
{
    partial class Overview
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
            this.btnSyncClock = new Workbench.Controls.FeedbackButton();
            this.btnClearResets = new Workbench.Controls.FeedbackButton();
            this.lblRTUClock = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnClearTemps = new Workbench.Controls.FeedbackButton();
            this.btnFactory = new Workbench.Controls.FeedbackButton();
            this.panelConfirm = new Workbench.Controls.SlidePanel();
            this.labelConfirm = new System.Windows.Forms.Label();
            this.btnEraseNo = new System.Windows.Forms.Button();
            this.btnEraseYes = new System.Windows.Forms.Button();
            this.label19 = new System.Windows.Forms.Label();
            this.RebootButton = new Workbench.Controls.FeedbackButton();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.panelConfirm.SuspendLayout();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Location = new System.Drawing.Point(0, 37);
            this.pgSettings.Size = new System.Drawing.Size(649, 265);
            this.pgSettings.TabIndex = 3;
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.Location = new System.Drawing.Point(427, 9);
            this.lblTitle.Size = new System.Drawing.Size(73, 16);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "RTU Clock";
            // 
            // btnSyncClock
            // 
            this.btnSyncClock.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSyncClock.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSyncClock.Location = new System.Drawing.Point(539, 322);
            this.btnSyncClock.Name = "btnSyncClock";
            this.btnSyncClock.Size = new System.Drawing.Size(98, 24);
            this.btnSyncClock.TabIndex = 8;
            this.btnSyncClock.Text = "Sync Clock";
            this.btnSyncClock.UseVisualStyleBackColor = true;
            this.btnSyncClock.Click += new System.EventHandler(this.btnSyncClock_Click);
            // 
            // btnClearResets
            // 
            this.btnClearResets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearResets.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClearResets.Location = new System.Drawing.Point(435, 322);
            this.btnClearResets.Name = "btnClearResets";
            this.btnClearResets.Size = new System.Drawing.Size(98, 24);
            this.btnClearResets.TabIndex = 7;
            this.btnClearResets.Text = "Clear Resets";
            this.btnClearResets.UseVisualStyleBackColor = true;
            this.btnClearResets.Click += new System.EventHandler(this.btnClearResets_Click);
            // 
            // lblRTUClock
            // 
            this.lblRTUClock.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRTUClock.AutoSize = true;
            this.lblRTUClock.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRTUClock.Location = new System.Drawing.Point(507, 9);
            this.lblRTUClock.Name = "lblRTUClock";
            this.lblRTUClock.Size = new System.Drawing.Size(128, 16);
            this.lblRTUClock.TabIndex = 2;
            this.lblRTUClock.Text = "1 Jan 2012 00:00:00";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "RTU Overview";
            // 
            // btnClearTemps
            // 
            this.btnClearTemps.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearTemps.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClearTemps.Location = new System.Drawing.Point(331, 322);
            this.btnClearTemps.Name = "btnClearTemps";
            this.btnClearTemps.Size = new System.Drawing.Size(98, 24);
            this.btnClearTemps.TabIndex = 6;
            this.btnClearTemps.Text = "Clear Temps";
            this.btnClearTemps.UseVisualStyleBackColor = true;
            this.btnClearTemps.Click += new System.EventHandler(this.btnClearTemps_Click);
            // 
            // btnFactory
            // 
            this.btnFactory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnFactory.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFactory.Location = new System.Drawing.Point(7, 322);
            this.btnFactory.Name = "btnFactory";
            this.btnFactory.Size = new System.Drawing.Size(111, 24);
            this.btnFactory.TabIndex = 5;
            this.btnFactory.Text = "Factory Default";
            this.btnFactory.UseVisualStyleBackColor = true;
            this.btnFactory.Click += new System.EventHandler(this.btnFactory_Click);
            // 
            // panelConfirm
            // 
            this.panelConfirm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelConfirm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelConfirm.Controls.Add(this.labelConfirm);
            this.panelConfirm.Controls.Add(this.btnEraseNo);
            this.panelConfirm.Controls.Add(this.btnEraseYes);
            this.panelConfirm.Controls.Add(this.label19);
            this.panelConfirm.Location = new System.Drawing.Point(0, 130);
            this.panelConfirm.Name = "pnlConfirmErase";
            this.panelConfirm.Size = new System.Drawing.Size(649, 106);
            this.panelConfirm.TabIndex = 4;
            // 
            // labelConfirm
            // 
            this.labelConfirm.AutoSize = true;
            this.labelConfirm.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelConfirm.Location = new System.Drawing.Point(5, 38);
            this.labelConfirm.Name = "label2";
            this.labelConfirm.Size = new System.Drawing.Size(295, 16);
            this.labelConfirm.TabIndex = 1;
            this.labelConfirm.Text = "";
            // 
            // btnEraseNo
            // 
            this.btnEraseNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEraseNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEraseNo.Location = new System.Drawing.Point(564, 64);
            this.btnEraseNo.Name = "btnEraseNo";
            this.btnEraseNo.Size = new System.Drawing.Size(72, 24);
            this.btnEraseNo.TabIndex = 3;
            this.btnEraseNo.Text = "No";
            this.btnEraseNo.UseVisualStyleBackColor = true;
            this.btnEraseNo.Click += new System.EventHandler(this.btnEraseNo_Click);
            // 
            // btnEraseYes
            // 
            this.btnEraseYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEraseYes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEraseYes.Location = new System.Drawing.Point(487, 64);
            this.btnEraseYes.Name = "btnEraseYes";
            this.btnEraseYes.Size = new System.Drawing.Size(72, 24);
            this.btnEraseYes.TabIndex = 2;
            this.btnEraseYes.Text = "Yes";
            this.btnEraseYes.UseVisualStyleBackColor = true;
            this.btnEraseYes.Click += new System.EventHandler(this.btnEraseYes_Click);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label19.Location = new System.Drawing.Point(5, 13);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(96, 16);
            this.label19.TabIndex = 0;
            this.label19.Text = "Are you sure?";
            // 
            // RebootButton
            // 
            this.RebootButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RebootButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RebootButton.Location = new System.Drawing.Point(124, 322);
            this.RebootButton.Name = "RebootButton";
            this.RebootButton.Size = new System.Drawing.Size(111, 24);
            this.RebootButton.TabIndex = 9;
            this.RebootButton.Text = "Reboot";
            this.RebootButton.UseVisualStyleBackColor = true;
            this.RebootButton.Click += new System.EventHandler(this.RebootButton_Click);
            // 
            // Overview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelConfirm);
            this.Controls.Add(this.RebootButton);
            this.Controls.Add(this.btnFactory);
            this.Controls.Add(this.btnClearTemps);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblRTUClock);
            this.Controls.Add(this.btnClearResets);
            this.Controls.Add(this.btnSyncClock);
            this.Name = "Overview";
            this.Size = new System.Drawing.Size(649, 366);
            this.Controls.SetChildIndex(this.pgSettings, 0);
            this.Controls.SetChildIndex(this.btnSyncClock, 0);
            this.Controls.SetChildIndex(this.btnClearResets, 0);
            this.Controls.SetChildIndex(this.lblRTUClock, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.btnClearTemps, 0);
            this.Controls.SetChildIndex(this.btnFactory, 0);
            this.Controls.SetChildIndex(this.lblTitle, 0);
            this.Controls.SetChildIndex(this.RebootButton, 0);
            this.Controls.SetChildIndex(this.panelConfirm, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.panelConfirm.ResumeLayout(false);
            this.panelConfirm.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private Controls.FeedbackButton btnSyncClock;
        private Controls.FeedbackButton btnClearResets;
        private System.Windows.Forms.Label lblRTUClock;
        private System.Windows.Forms.Label label1;
        private Controls.FeedbackButton btnClearTemps;
        private Controls.FeedbackButton btnFactory;
        private Controls.SlidePanel panelConfirm;
        private System.Windows.Forms.Label labelConfirm;
        private System.Windows.Forms.Button btnEraseNo;
        private System.Windows.Forms.Button btnEraseYes;
        private System.Windows.Forms.Label label19;
        private Controls.FeedbackButton RebootButton;

    }
}
