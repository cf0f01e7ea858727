/*
 * Shows a property grid bound to a DLP view model, plus five buttons that each call one DLP
 * operation on the Q04plus passed to the constructor. The buttons are always enabled or disabled
 * together through EnableButtons. EnableButtons first runs in the constructor, then is driven by
 * three paths: selecting the sheet, RTU events from the subscription made in the constructor, and
 * connection termination. Selecting the sheet needs the owner to be online and able to do bulk
 * transfers, while the RTU events check only bulk-transfer ability.
 */
using System;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Comms.WorkbenchProtocol;
using Workbench.Q04plus.GUI.Sheets.ViewModel;

namespace Workbench.Q04plus.GUI.Sheets
{
    /// <summary>
    /// The Downloadable Program Configuration sheet for a QWM Downloadable Program instance.
    /// </summary>
    public class DLP : Base
    {
        /// <summary>The name of the sheet</summary>
        private const string CSheetName = "DLP";
        /// <summary>The DLP sheet view model</summary>
        private ViewModel.DLP m_viewModel;

        #region Windows form stuff

        /// <summary>
        /// The container that we pass to various controls to help them manage their lifetime
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container only on an explicit Dispose (disposing true), not from a
            // finalizer; base disposal runs in either case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The button to Load DLP 
        /// </summary>
        private System.Windows.Forms.Button btnLoadDLP;
        /// <summary>
        /// The button to clear the DLP
        /// </summary>
        private System.Windows.Forms.Button btnClearDLP;
        /// <summary>
        /// The button to Stop DLP
        /// </summary>
        private System.Windows.Forms.Button btnStopDLP;
        /// <summary>
        /// The sheet heading label
        /// </summary>
        private System.Windows.Forms.Label lblPortUsage;
        /// <summary>
        /// The button to Download DLP
        /// </summary>
        private System.Windows.Forms.Button btnDownloadDLP;
        /// <summary>
        /// The button to Start DLP
        /// </summary>
        private System.Windows.Forms.Button btnStartDLP;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            btnLoadDLP = new System.Windows.Forms.Button();
            btnClearDLP = new System.Windows.Forms.Button();
            btnStopDLP = new System.Windows.Forms.Button();
            lblPortUsage = new System.Windows.Forms.Label();
            btnDownloadDLP = new System.Windows.Forms.Button();
            btnStartDLP = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.SuspendLayout();
            //
            //pgSettings
            //
            this.pgSettings.Size = new System.Drawing.Size(888, 302);
            this.pgSettings.TabIndex = 8;
            //
            //btnLoadDLP
            //
            this.btnLoadDLP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLoadDLP.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLoadDLP.Location = new System.Drawing.Point(722, 351);
            this.btnLoadDLP.Name = "btnLoadDLP";
            this.btnLoadDLP.Size = new System.Drawing.Size(151, 24);
            this.btnLoadDLP.TabIndex = 17;
            this.btnLoadDLP.Text = "Write DLP to Device";
            this.btnLoadDLP.UseVisualStyleBackColor = true;
            this.btnLoadDLP.Click += new System.EventHandler(this.btnLoadDLP_Click);
            //
            //btnClearDLP
            //
            this.btnClearDLP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearDLP.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClearDLP.Location = new System.Drawing.Point(243, 351);
            this.btnClearDLP.Name = "btnClearDLP";
            this.btnClearDLP.Size = new System.Drawing.Size(98, 24);
            this.btnClearDLP.TabIndex = 18;
            this.btnClearDLP.Text = "Clear DLP";
            this.btnClearDLP.UseVisualStyleBackColor = true;
            this.btnClearDLP.Click += new System.EventHandler(this.btnClearDLP_Click);
            //
            //btnStopDLP
            //
            this.btnStopDLP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStopDLP.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStopDLP.Location = new System.Drawing.Point(451, 351);
            this.btnStopDLP.Name = "btnStopDLP";
            this.btnStopDLP.Size = new System.Drawing.Size(98, 24);
            this.btnStopDLP.TabIndex = 20;
            this.btnStopDLP.Text = "Stop DLP";
            this.btnStopDLP.UseVisualStyleBackColor = true;
            this.btnStopDLP.Click += new System.EventHandler(this.btnStopDLP_Click);
            //
            //lblPortUsage
            //
            this.lblPortUsage.AutoSize = true;
            this.lblPortUsage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPortUsage.Location = new System.Drawing.Point(4, 8);
            this.lblPortUsage.Name = "lblPortUsage";
            this.lblPortUsage.Size = new System.Drawing.Size(249, 16);
            this.lblPortUsage.TabIndex = 39;
            this.lblPortUsage.Text = "Downloadable Program Configuration";
            //
            //btnDownloadDLP
            //
            this.btnDownloadDLP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDownloadDLP.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDownloadDLP.Location = new System.Drawing.Point(555, 351);
            this.btnDownloadDLP.Name = "btnDownloadDLP";
            this.btnDownloadDLP.Size = new System.Drawing.Size(161, 24);
            this.btnDownloadDLP.TabIndex = 40;
            this.btnDownloadDLP.Text = "Read DLP from Device";
            this.btnDownloadDLP.UseVisualStyleBackColor = true;
            this.btnDownloadDLP.Click += new System.EventHandler(this.btnDownloadDLP_Click);
            //
            //btnStartDLP
            //
            this.btnStartDLP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStartDLP.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStartDLP.Location = new System.Drawing.Point(347, 351);
            this.btnStartDLP.Name = "btnStartDLP";
            this.btnStartDLP.Size = new System.Drawing.Size(98, 24);
            this.btnStartDLP.TabIndex = 41;
            this.btnStartDLP.Text = "Start DLP";
            this.btnStartDLP.UseVisualStyleBackColor = true;
            this.btnStartDLP.Click += new System.EventHandler(this.btnStartDLP_Click);
            //
            //DLP
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnStartDLP);
            this.Controls.Add(this.lblPortUsage);
            this.Controls.Add(this.btnDownloadDLP);
            this.Controls.Add(this.btnStopDLP);
            this.Controls.Add(this.btnLoadDLP);
            this.Controls.Add(this.btnClearDLP);
            this.Name = CSheetName;
            this.Size = new System.Drawing.Size(888, 395);
            this.Controls.SetChildIndex(this.btnClearDLP, 0);
            this.Controls.SetChildIndex(this.pgSettings, 0);
            this.Controls.SetChildIndex(this.btnLoadDLP, 0);
            this.Controls.SetChildIndex(this.btnStopDLP, 0);
            this.Controls.SetChildIndex(this.btnDownloadDLP, 0);
            this.Controls.SetChildIndex(this.lblPortUsage, 0);
            this.Controls.SetChildIndex(this.lblTitle, 0);
            this.Controls.SetChildIndex(this.btnStartDLP, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// InitializeComponent must run first because it creates the buttons that EnableButtons
        /// sets and configures pgSettings before the view model is attached to it.
        /// </summary>
        public DLP(Q04plus Parent, Q04PlusPacketHandler pktHandler)
        {
            this.InitializeComponent();
            this.m_viewModel = new ViewModel.DLP(this);
            // Every click handler and SheetSelected call through ee, so it must be assigned before
            // the sheet is shown or clicked.
            this.ee = Parent;
            this.pgSettings.SelectedObject = this.m_viewModel;
            // Read-only grid values are drawn in the normal text colour instead of greyed out.
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;
            this.pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(this.pgSettings_PropertyChanged);
            // Nothing is enabled until SheetSelected or an RTU event reports that the link is
            // usable.
            this.EnableButtons(false);

            this.SubscribeToRtuEvents(CSheetName);
        }

        /// <summary>
        /// The sheet has been selected so do any UI stuff required
        /// </summary>
        public override void SheetSelected()
        {
            // Example: online but CanDoBulkTransfers returning false gives false, so all five
            // buttons stay disabled.
            EnableButtons((ee.IsOnline == true) && (ee.CanDoBulkTransfers() == true));
        }

        /// <summary>
        /// De-selecting the sheet.
        /// </summary>       
        public override void SheetDeselected()
        {
        }

        /// <summary>
        /// React to the fact that something has changed with the RTU connection.
        /// </summary>
        /// <param name="rtuEvent"></param>
        public override void OnRtuEvent(RtuEvent rtuEvent)
        {
            // Events not matched below leave the buttons in their current state.
            switch (rtuEvent)
            {
                case RtuEvent.RtuDisconnected:
                    this.EnableButtons(false);
                    break;
                // IsOnline is not re-checked here; a connect event enables the buttons whenever
                // bulk transfers are possible.
                case RtuEvent.RtuConnected:
                    this.EnableButtons(ee.CanDoBulkTransfers());
                    break;
                case RtuEvent.RtuBTAvailable:
                    this.EnableButtons(ee.CanDoBulkTransfers());
                    break;
                // A busy bulk-transfer channel disables every button until an RtuBTAvailable or
                // RtuConnected event re-enables them.
                case RtuEvent.RtuBTBusy:
                    this.EnableButtons(false);
                    break;
            }
        }

        /// <summary>
        /// The connection was terminated, and we need to update the UI as appropriate.
        /// </summary>
        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }

        #region Private helper methods

        /// <summary>
        /// The buttons on this sheet should only be enabled if:
        /// - The connection (app -> RTU) is enabled
        /// - Online, a link is established, and the RTU is not busy doing something else.
        /// </summary>
        /// <param name="value"></param>
        private void EnableButtons(bool value)
        {
            // No button has its own condition; all five share the one flag.
            this.btnLoadDLP.Enabled = value;
            this.btnDownloadDLP.Enabled = value;
            this.btnStartDLP.Enabled = value;
            this.btnStopDLP.Enabled = value;
            this.btnClearDLP.Enabled = value;
        }

        /// <summary>
        /// Subscribed in the constructor, but a grid edit triggers no sheet-level action.
        /// </summary>
        private void pgSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion

        #region Events

        private void btnClearDLP_Click(object sender, EventArgs e)
        {
            this.ee.DLPErase();
        }

        private void btnStopDLP_Click(object sender, EventArgs e)
        {
            this.ee.DLPDisable();
        }

        private void btnStartDLP_Click(object sender, EventArgs e)
        {
            this.ee.DLPEnable();
        }

        /// <summary>
        /// The button named Download is labelled "Read DLP from Device" and reads from the device.
        /// </summary>
        private void btnDownloadDLP_Click(object sender, EventArgs e)
        {
            this.ee.DLPRead();
        }

        /// <summary>
        /// The button named Load is labelled "Write DLP to Device" and calls DLPUpload.
        /// </summary>
        private void btnLoadDLP_Click(object sender, EventArgs e)
        {
            this.ee.DLPUpload();
        }

        #endregion

    }
}
