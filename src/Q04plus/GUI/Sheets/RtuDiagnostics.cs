/*
 * Shows diagnostic log lines in a read-only text box and lets the user clear them or export them
 * to a file. SheetSelected loads the lines of the Diagnostics model passed as data and keeps that
 * model, so Clear can empty it as well. AddMessage appends new lines later, from any thread.
 * Export writes the lines currently in the box, not the model's lines.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Workbench.Q04plus.GUI.Sheets
{
	public class RtuDiagnostics : Base
	{

		private const string C_PageTitle = "Diagnostics";
		private TextBox LogsTextBox;
		private Button ClearButton;
		private Button ExportButton;
		private Workbench.Q04plus.Model.Diagnostics m_diagnostics;

		private void InitializeComponent()
		{
            this.LogsTextBox = new System.Windows.Forms.TextBox();
            this.ClearButton = new System.Windows.Forms.Button();
            this.ExportButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Location = new System.Drawing.Point(116, 28);
            this.pgSettings.Visible = false;
            // 
            // LogsTextBox
            // 
            this.LogsTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LogsTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.LogsTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LogsTextBox.Location = new System.Drawing.Point(0, 28);
            this.LogsTextBox.Multiline = true;
            this.LogsTextBox.Name = "LogsTextBox";
            this.LogsTextBox.ReadOnly = true;
            this.LogsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.LogsTextBox.Size = new System.Drawing.Size(469, 276);
            this.LogsTextBox.TabIndex = 0;
            this.LogsTextBox.WordWrap = false;
            // 
            // ClearButton
            // 
            this.ClearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ClearButton.Location = new System.Drawing.Point(7, 310);
            this.ClearButton.Name = "ClearButton";
            this.ClearButton.Size = new System.Drawing.Size(75, 23);
            this.ClearButton.TabIndex = 39;
            this.ClearButton.Text = "Clear";
            this.ClearButton.UseVisualStyleBackColor = true;
            this.ClearButton.Click += new System.EventHandler(this.ClearButton_Click);
            // 
            // ExportButton
            // 
            this.ExportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ExportButton.Location = new System.Drawing.Point(88, 310);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(75, 23);
            this.ExportButton.TabIndex = 40;
            this.ExportButton.Text = "Export";
            this.ExportButton.UseVisualStyleBackColor = true;
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
            // 
            // RtuDiagnostics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.ExportButton);
            this.Controls.Add(this.LogsTextBox);
            this.Controls.Add(this.ClearButton);
            this.Name = "RtuDiagnostics";
            this.Size = new System.Drawing.Size(469, 343);
            this.Controls.SetChildIndex(this.ClearButton, 0);
            this.Controls.SetChildIndex(this.pgSettings, 0);
            this.Controls.SetChildIndex(this.LogsTextBox, 0);
            this.Controls.SetChildIndex(this.lblTitle, 0);
            this.Controls.SetChildIndex(this.ExportButton, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		public RtuDiagnostics()
		{
			// Used for the toolbox editor
			InitializeComponent();
			pgSettings.Visible = false;
		}

		public RtuDiagnostics(Q04plus owner, Workbench.Q04plus.Model.Schema.Schema schema)
			: base(owner, schema)
		{
			// Used for the plugin
			InitializeComponent();
			pgSettings.Visible = false;
		}

		protected override string GetSheetTitle()
		{
			return ee.GetPageTitle(C_PageTitle);
		}

		public override void SheetSelected(object data)
		{
			m_diagnostics = (data as Workbench.Q04plus.Model.Diagnostics);
			// Each line ends with a newline, as AddMessage appends them, so the next message starts a line.
			LogsTextBox.Text = string.Concat(m_diagnostics.Lines.Select(line => line + "\n"));
			// The caret moves to the end and the box scrolls to it, so the newest line is the one
			// shown.
			LogsTextBox.SelectionStart = LogsTextBox.Text.Length;
			LogsTextBox.ScrollToCaret();
			base.SheetSelected(data);
		}

		public void AddMessage(string message)
		{
			// Messages arrive on the packet handler's thread; the text box is updated on the UI
			// thread.
			if (InvokeRequired)
			{
				BeginInvoke(new Action<string>(AddMessage), message);
				return;
			}
			LogsTextBox.AppendText(message + Environment.NewLine);
			LogsTextBox.ScrollToCaret();
		}

		private void ClearButton_Click(object sender, EventArgs e)
		{
			// The model's list and the box are both emptied, so selecting the sheet again does not
			// bring the old lines back; this relies on SheetSelected having stored m_diagnostics
			// first.
			m_diagnostics.Lines.Clear();
			LogsTextBox.Clear();
		}

		private void ExportLog()
		{
			SaveFileDialog ofd = new SaveFileDialog();
			// With "csv" substituted, the filter becomes "CSV Files (*.csv)|*.csv".
			ofd.Filter = string.Format("CSV Files (*.{0})|*.{0}", "csv");
			ofd.Title = ee.GetString("DiagnosticsExportFilepathDialogCaption");
			ofd.CheckPathExists = true;
			ofd.OverwritePrompt = true;
			if (ofd.ShowDialog() != DialogResult.OK)
			{ return; }
			string filepath = ofd.FileName;
			// Any failure to open or write the file is shown in a message box instead of being
			// thrown.
			try
			{
				SaveLines(filepath);
			}
			catch (Exception e)
			{
				MessageBox.Show(string.Format("Could not save the diagnostics to {0}\n.{1}", filepath, e.Message)
					, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void SaveLines(string filepath)
		{
			using (System.IO.StreamWriter file = new System.IO.StreamWriter(filepath))
			{
				// Lines splits the box text at line breaks, so each line of the file is one line
				// as displayed.
				foreach (string s in LogsTextBox.Lines)
				{
					file.WriteLine(s);
				}
			}
		}

		private void ExportButton_Click(object sender, EventArgs e)
		{
			ExportLog();
		}

	}
}
