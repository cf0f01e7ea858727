/*
 * Shows a sheet with instructions and one button that asks ee to retrieve logged data from the
 * RTU, plus a result label that appears when the download is saved. The button is enabled only
 * while a connection allows bulk transfers. RTU events, sheet selection and connection loss each
 * recompute or clear it, and a click disables it until a later event enables it again. The
 * completion notice arrives off the UI thread and is marshalled onto it before the label is
 * touched.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class DataLogging : Base
    {
        private const string CSheetName = "DataLogging";

        private const int CMaxRecords = 65536;

		private System.ComponentModel.IContainer components = null;
		private Button btnDownload;
		private Label lblInstructions;
		private Label TitleLabel;
		private Label lblResult;

		public DataLogging(Q04plus owner, Model.Schema.Schema schema) : base(owner, schema)
        {
			InitializeComponent();

			// The base class's property grid is hidden, so only this sheet's own controls show.
			pgSettings.Visible = false;

			lblInstructions.Text = "Use this feature to manually download logged data from the RTU\n\n" +
				"● use the json format to get a backup copy of the logged data.\n\n" +

				"● use the CSV format to load the data into a spreadsheet editor or into a database.";

			// The button stays disabled until an RTU event or SheetSelected finds that bulk
			// transfers are possible.
			btnDownload.Enabled = false;

			lblResult.Visible = false;
			lblResult.Text = "";

            SubscribeToRtuEvents(CSheetName);
		}

		public override void OnRtuEvent(RtuEvent rtuEvent)
		{
			if (rtuEvent == RtuEvent.DataLogReadCompleted)
			{
				btnDownload.Enabled = true;
			}
			else if (rtuEvent == RtuEvent.RtuDisconnected)
			{
				btnDownload.Enabled = false;
			}
			else if (rtuEvent == RtuEvent.RtuConnected)
			{
				// Connecting, or BT becoming available, re-enables the button only if ee reports
				// that bulk transfers are possible. BT busy and disconnect always clear it.
				btnDownload.Enabled = ee.CanDoBulkTransfers();
			}
			else if (rtuEvent == RtuEvent.RtuBTAvailable)
			{
				btnDownload.Enabled = ee.CanDoBulkTransfers();
			}
			else if (rtuEvent == RtuEvent.RtuBTBusy)
			{
				btnDownload.Enabled = false;
			}
		}

		public void OnDataloggingDownloadCompletedEvent()
		{
			// Called when the reply has been saved, off the UI thread; the label is set on it.
			if (InvokeRequired)
			{
				// BeginInvoke queues this same method on the UI thread and returns at once. The
				// queued call then sees InvokeRequired as false and updates the label.
				BeginInvoke(new System.Windows.Forms.MethodInvoker(OnDataloggingDownloadCompletedEvent));
				return;
			}
			lblResult.Text = "Data log downloaded";
			lblResult.Visible = true;
		}

		public override void SheetSelected()
		{
			lblResult.Visible = false;
			// Needs the RTU to be online and bulk transfers to be possible. Any earlier result
			// message is hidden each time the sheet is shown.
			btnDownload.Enabled = ee.IsOnline && ee.CanDoBulkTransfers();
		}

		public override void ConnectionTerminated()
		{
			btnDownload.Enabled = false;
		}

		private void btnDownload_Click(object sender, EventArgs e)
		{
			// Reset the results text label if necessary
			lblResult.Visible = false;
			btnDownload.Enabled = false;

			lblResult.Visible = false;
			lblResult.Text = "";

			// The button stays disabled here until a later RTU event, such as
			// DataLogReadCompleted, enables it.
			ee.RetrieveDataLogging();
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
			this.btnDownload = new Button();
			this.lblInstructions = new Label();
			this.TitleLabel = new Label();
			this.lblResult = new Label();
			((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
			this.SuspendLayout();
			// 
			// btnDownload
			// 
			this.btnDownload.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.btnDownload.Location = new Point(17, 160);
			this.btnDownload.Name = "btnDownload";
			this.btnDownload.Size = new Size(137, 24);
			this.btnDownload.TabIndex = 19;
			this.btnDownload.Text = "Read Datalog";
			this.btnDownload.UseVisualStyleBackColor = true;
			this.btnDownload.Click += new EventHandler(this.btnDownload_Click);
			// 
			// lblInstructions
			// 
			this.lblInstructions.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.lblInstructions.AutoSize = true;
			this.lblInstructions.BackColor = SystemColors.Control;
			this.lblInstructions.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.lblInstructions.Location = new Point(14, 48);
			this.lblInstructions.Name = "lblInstructions";
			this.lblInstructions.Size = new Size(20, 16);
			this.lblInstructions.TabIndex = 38;
			this.lblInstructions.Text = "...";
			// 
			// TitleLabel
			// 
			this.TitleLabel.AutoSize = true;
			this.TitleLabel.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.TitleLabel.Location = new Point(14, 17);
			this.TitleLabel.Name = "TitleLabel";
			this.TitleLabel.Size = new Size(212, 16);
			this.TitleLabel.TabIndex = 37;
			this.TitleLabel.Text = "Manual Data Logging Download";
			// 
			// lblResult
			// 
			this.lblResult.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
			this.lblResult.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.lblResult.ForeColor = Color.DarkGreen;
			this.lblResult.Location = new Point(14, 359);
			this.lblResult.Name = "lblResult";
			this.lblResult.Size = new Size(428, 16);
			this.lblResult.TabIndex = 43;
			this.lblResult.Text = "Data Logging Download Complete.  123 Records Retrieved";
			this.lblResult.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// DataLogging
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.TitleLabel);
			this.Controls.Add(this.btnDownload);
			this.Controls.Add(this.lblInstructions);
			this.Controls.Add(this.lblResult);
			this.Name = CSheetName;
			this.Controls.SetChildIndex(this.pgSettings, 0);
			this.Controls.SetChildIndex(this.lblResult, 0);
			this.Controls.SetChildIndex(this.lblTitle, 0);
			this.Controls.SetChildIndex(this.lblInstructions, 0);
			this.Controls.SetChildIndex(this.btnDownload, 0);
			this.Controls.SetChildIndex(this.TitleLabel, 0);
			((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
