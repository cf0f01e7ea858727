/*
 * Shows the RTU's diagnostics categories in a grid with Enabled and Persistent check boxes, and
 * writes each change back to the SystemData and, when online, to the RTU. SetData rebuilds the
 * grid from the data's enabled and saved lists and the settings' category options. Row 0 is a
 * Select All row, so grid row n maps to m_categories[n-1]. The dirty-state handler commits
 * check-box clicks at once, so CellValueChanged fires on each click and either updates one
 * category or, for row 0, sets the whole column. CategoriesToRtuData then rebuilds both lists from
 * m_categories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets
{
	public class RtuDiagnosticsConfig : Base
	{
		private const string C_PageTitle = "Diagnostics";
		private Workbench.Q04plus.RtuState.SystemData m_data;
		/// <summary>
		/// The state of one grid row: Value is the option key stored in the enabled and saved
		/// lists, and Label is the text shown in the grid.
		/// </summary>
		public class DiagnosticsCategory
		{
			public string Value;
			public string Label;
			public bool Enabled;
			public bool Saved;
		}
		List<DiagnosticsCategory> m_categories;
		private System.Windows.Forms.Panel FooterPanel;
		private System.Windows.Forms.DataGridView CategoriesDataGrid;
		private System.Windows.Forms.Button showDiagnosticsButton;
		private System.Windows.Forms.Label FooterTitle;
		private System.Windows.Forms.Label FooterText;
		/// <summary>
		/// When true, grid row 0 is Select All, and each category row sits one index higher than
		/// its entry in m_categories.
		/// </summary>
		private bool DataGridHasSelectAllRow = true;
		/// <summary>
		/// These are the grid column indices of the two check-box columns, in the order
		/// UpdateDisplay adds them after the Category column.
		/// </summary>
		private int EnabledColumnIndedx = 1;
		private int SavedColumnIndedx = 2;

		public RtuDiagnosticsConfig()
		{
			// Used for the Toolbox editor
			InitializeComponent();
			pgSettings.Visible = false;
		}

		public RtuDiagnosticsConfig(Q04plus owner, Workbench.Q04plus.Model.Schema.Schema schema)
			: base(owner, schema)
		{
			// Used for the Plugin
			InitializeComponent();
			FooterText.Text = ee.GetPropertyHelpText(C_PageTitle, "Configuration");
			pgSettings.Visible = false;
		}

		protected override string GetSheetTitle()
		{
			return ee.GetPageTitle(C_PageTitle);
		}

		public override void SheetSelected(object data)
		{
			var systemData = data as Workbench.Q04plus.RtuState.SystemData;
			if (systemData == null)
			{ return; }

			// The data already in hand is shown first; a fresh read is requested from the RTU only
			// when online.
			SetData(data);
			if (ee.IsOnline)
			{
				ee.ReadDiagnostics();
			}
			base.SheetSelected(data);
		}

		public void SetData(object data)
		{
			// Replies arrive off the UI thread; the grid is updated on it.
			if (InvokeRequired)
			{
				BeginInvoke(new System.Action<object>(SetData), data);
				return;
			}
			var systemData = data as Workbench.Q04plus.RtuState.SystemData;
			// Data without a categories object is ignored, and the grid keeps what it showed
			// before.
			if (systemData == null || systemData.DiagnosticsCategories == null)
			{ return; }

			m_data = systemData;
			UpdateDisplay();
		}

		private void UpdateDisplay()
		{
			// Columns and rows are rebuilt from scratch each time; an exception is swallowed and
			// leaves the grid as far as it got.
			try
			{
				// Handle columns
				CategoriesDataGrid.Columns.Clear();
				DataGridViewColumn col = null;
				col = new DataGridViewTextBoxColumn();
				col.Name = "Category";
				CategoriesDataGrid.Columns.Add(col);
				col = new DataGridViewCheckBoxColumn();
				col.Name = "enabled";
				col.HeaderText = "Enabled";
				CategoriesDataGrid.Columns.Add(col);
				col = new DataGridViewCheckBoxColumn();
				col.Name = "saved";
				col.HeaderText = "Persistent";
				CategoriesDataGrid.Columns.Add(col);

				// Handle rows
				CategoriesDataGrid.Rows.Clear();
				// The Select All row always starts unchecked, whatever the states of the
				// categories.
				if (DataGridHasSelectAllRow)
				{
					DataGridAddRow("Select All", false, false);
				}

				// m_categories is replaced here, and its order matches the rows added after the
				// Select All row.
				m_categories = GetDiagnosticsCategoriesForView();
				foreach (DiagnosticsCategory c in m_categories)
				{
					DataGridAddRow(c.Label, c.Enabled, c.Saved);
				}
				DataGridFitColumns();

				CategoriesDataGrid.AllowUserToAddRows = false;
				CategoriesDataGrid.AllowUserToResizeColumns = false;
				CategoriesDataGrid.AllowUserToResizeRows = false;
			}
			catch (Exception)
			{
			}
		}

		private void DataGridAddRow(string category, bool enabled, bool saved)
		{
			DataGridViewRow row = new DataGridViewRow();
			DataGridViewCell cell = null;
			cell = new DataGridViewTextBoxCell();
			cell.Value = category;
			row.Cells.Add(cell);
			cell = new DataGridViewCheckBoxCell();
			cell.Value = enabled;
			row.Cells.Add(cell);
			cell = new DataGridViewCheckBoxCell();
			cell.Value = saved;
			row.Cells.Add(cell);
			row.Height = 18;
			CategoriesDataGrid.Rows.Add(row);
		}

		private void DataGridFitColumns()
		{
			// The width less 4, minus any visible vertical scroll bar, is split half, a quarter
			// and the rest. For example, width 469 with no scroll bar gives 465, so the columns
			// get 232, 116 and 117.
			int wAvailable = CategoriesDataGrid.Size.Width - 4;
			var scrollBars = CategoriesDataGrid.Controls.OfType<VScrollBar>();
			foreach (var scrollBar in scrollBars)
			{
				if (scrollBar.Visible)
				{
					wAvailable -= scrollBar.Width;
				}
			}
			if (CategoriesDataGrid.Columns.Count > 0)
			{
				CategoriesDataGrid.Columns[0].Width = wAvailable / 2;
				CategoriesDataGrid.Columns[1].Width = wAvailable / 4;
				CategoriesDataGrid.Columns[2].Width = wAvailable
					- CategoriesDataGrid.Columns[0].Width - CategoriesDataGrid.Columns[1].Width;
			}
		}

		private void DataGridSelectAll(int column, bool value)
		{
			// The handler is detached so that setting each cell does not re-enter CellValueChanged
			// and send one write per row.
			CategoriesDataGrid.CellValueChanged -= CategoriesDataGrid_CellValueChanged;

			// Ignore column 0
			if (column < 1 || column > CategoriesDataGrid.Columns.Count)
				return;

			// For select/de-select all, skip row 0
			foreach (DataGridViewRow row in CategoriesDataGrid.Rows)
			{
				// Row 0 is the Select All row itself.
				if (row.Index == 0) continue;
				{
					row.Cells[column].Value = value;
					// batch is true, so no write is sent per row; a single CategoriesToRtuData
					// follows the loop.
					DataGridCellCheckChanged(row.Index, column, true);
				}
			}

			CategoriesDataGrid.CellValueChanged += CategoriesDataGrid_CellValueChanged;
			CategoriesToRtuData();
		}

		/// <summary>
		/// Maps a grid row to its category by subtracting one for the Select All row, so grid row 3
		/// is m_categories[2]. It then sets Enabled or Saved by column; a change in column 0 alters
		/// nothing.
		/// </summary>
		private void DataGridCellCheckChanged(int rowIndex, int colIndex, bool batch)
		{
			// This function is called for 2 purpose:
			// 1) when the modification is coming from the data grid
			// 2) when the modification is coming from a select/unselect all action, for that, the batch param is set to true
			if (DataGridHasSelectAllRow)
				rowIndex--;
			if (colIndex == EnabledColumnIndedx)
			{
				m_categories[rowIndex].Enabled = (bool)CategoriesDataGrid.CurrentCell.Value;
			}
			else
			{
				if (colIndex == SavedColumnIndedx)
				{
					m_categories[rowIndex].Saved = (bool)CategoriesDataGrid.CurrentCell.Value;
				}
			}

			// In batch mode the caller sends one write after all rows are done.
			if (!batch)
			{
				CategoriesToRtuData();
			}
		}

		/// <summary>
		/// Builds one entry per option in the settings' "categories" list, in that order, and
		/// checks it when its value appears in the data's enabled or saved list. Values with no
		/// matching option are dropped, and duplicates collapse in the map. For example, enabled
		/// {a} and saved {a, b} with options a and c give a as enabled and saved, and c as neither.
		/// </summary>
		private List<DiagnosticsCategory> GetDiagnosticsCategoriesForView()
		{
			List<DiagnosticsCategory> categories = new List<DiagnosticsCategory>();
			Dictionary<string, DiagnosticsCategory> map = new Dictionary<string, DiagnosticsCategory>();
			foreach (string s in m_data.DiagnosticsCategories.enabled)
			{
				if (!map.ContainsKey(s))
				{
					map[s] = new DiagnosticsCategory();
				}
				map[s].Enabled = true;
			}
			foreach (string s in m_data.DiagnosticsCategories.saved)
			{
				if (!map.ContainsKey(s))
				{
					map[s] = new DiagnosticsCategory();
				}
				map[s].Saved = true;
			}
			foreach (var entry in m_data.Settings.GetOptions("categories").Entries)
			{
				DiagnosticsCategory c = new DiagnosticsCategory()
				{
					Value = (string)entry.Value.Value
					,Label = entry.Value.Label
					,Enabled = false
					,Saved = false
				};
				if (map.ContainsKey(c.Value))
				{
					c.Enabled = map[c.Value].Enabled;
					c.Saved = map[c.Value].Saved;
				}
				categories.Add(c);
			}
			return categories;
		}

		/// <summary>
		/// Replaces the data's categories object with a new one rebuilt from m_categories in grid
		/// order; it is sent to the RTU only when online, otherwise the change stays in m_data.
		/// </summary>
		private void CategoriesToRtuData()
		{
			Workbench.Q04plus.RtuState.SystemData.CDiagnosticsCategory diagnosticsCategory =
				new Workbench.Q04plus.RtuState.SystemData.CDiagnosticsCategory();
			foreach (var c in m_categories)
			{
				if (c.Enabled)
				{
					diagnosticsCategory.enabled.Add(c.Value);
				}
				if (c.Saved)
				{
					diagnosticsCategory.saved.Add(c.Value);
				}
			}
			m_data.DiagnosticsCategories = diagnosticsCategory;
			if (ee.IsOnline)
			{
				ee.WriteDiagnostics(m_data.DiagnosticsCategories);
			}
		}
		#region "Events"

		private void showDiagnosticsButton_Click(object sender, EventArgs e)
		{
			ee.ShowDiagnosticsWindow(true);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.FooterPanel = new System.Windows.Forms.Panel();
            this.FooterText = new System.Windows.Forms.Label();
            this.FooterTitle = new System.Windows.Forms.Label();
            this.showDiagnosticsButton = new System.Windows.Forms.Button();
            this.CategoriesDataGrid = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.FooterPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CategoriesDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.CommentsHeight = 47;
            this.pgSettings.Location = new System.Drawing.Point(272, 107);
            this.pgSettings.Size = new System.Drawing.Size(122, 81);
            // 
            // FooterPanel
            // 
            this.FooterPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FooterPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.FooterPanel.Controls.Add(this.FooterText);
            this.FooterPanel.Controls.Add(this.FooterTitle);
            this.FooterPanel.Location = new System.Drawing.Point(0, 225);
            this.FooterPanel.Name = "FooterPanel";
            this.FooterPanel.Size = new System.Drawing.Size(469, 58);
            this.FooterPanel.TabIndex = 40;
            // 
            // FooterText
            // 
            this.FooterText.AutoSize = true;
            this.FooterText.Location = new System.Drawing.Point(2, 22);
            this.FooterText.Name = "FooterText";
            this.FooterText.Size = new System.Drawing.Size(73, 13);
            this.FooterText.TabIndex = 1;
            this.FooterText.Text = "Help text here";
            // 
            // FooterTitle
            // 
            this.FooterTitle.AutoSize = true;
            this.FooterTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FooterTitle.Location = new System.Drawing.Point(1, 3);
            this.FooterTitle.Name = "FooterTitle";
            this.FooterTitle.Size = new System.Drawing.Size(152, 13);
            this.FooterTitle.TabIndex = 0;
            this.FooterTitle.Text = "Diagnostics Configuration";
            // 
            // showDiagnosticsButton
            // 
            this.showDiagnosticsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.showDiagnosticsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.showDiagnosticsButton.Location = new System.Drawing.Point(13, 300);
            this.showDiagnosticsButton.Name = "showDiagnosticsButton";
            this.showDiagnosticsButton.Size = new System.Drawing.Size(162, 23);
            this.showDiagnosticsButton.TabIndex = 0;
            this.showDiagnosticsButton.Text = "Open Output Window";
            this.showDiagnosticsButton.UseVisualStyleBackColor = true;
            this.showDiagnosticsButton.Click += new System.EventHandler(this.showDiagnosticsButton_Click);
            // 
            // CategoriesDataGrid
            // 
            this.CategoriesDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CategoriesDataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.CategoriesDataGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.CategoriesDataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.CategoriesDataGrid.ColumnHeadersHeight = 20;
            this.CategoriesDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.CategoriesDataGrid.EnableHeadersVisualStyles = false;
            this.CategoriesDataGrid.GridColor = System.Drawing.SystemColors.Control;
            this.CategoriesDataGrid.Location = new System.Drawing.Point(0, 40);
            this.CategoriesDataGrid.MultiSelect = false;
            this.CategoriesDataGrid.Name = "CategoriesDataGrid";
            this.CategoriesDataGrid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.CategoriesDataGrid.RowHeadersVisible = false;
            this.CategoriesDataGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.CategoriesDataGrid.RowTemplate.Height = 18;
            this.CategoriesDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.CategoriesDataGrid.Size = new System.Drawing.Size(469, 179);
            this.CategoriesDataGrid.TabIndex = 41;
            this.CategoriesDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.CategoriesDataGrid_CellValueChanged);
            this.CategoriesDataGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.CategoriesDataGrid_CurrentCellDirtyStateChanged);
            this.CategoriesDataGrid.Resize += new System.EventHandler(this.CategoriesDataGrid_Resize);
            // 
            // RtuDiagnosticsConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.showDiagnosticsButton);
            this.Controls.Add(this.FooterPanel);
            this.Controls.Add(this.CategoriesDataGrid);
            this.Name = "RtuDiagnosticsConfig";
            this.Size = new System.Drawing.Size(469, 343);
            this.Controls.SetChildIndex(this.CategoriesDataGrid, 0);
            this.Controls.SetChildIndex(this.pgSettings, 0);
            this.Controls.SetChildIndex(this.lblTitle, 0);
            this.Controls.SetChildIndex(this.FooterPanel, 0);
            this.Controls.SetChildIndex(this.showDiagnosticsButton, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.FooterPanel.ResumeLayout(false);
            this.FooterPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CategoriesDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// Commits a check-box edit as soon as it is made, so CellValueChanged fires on the click
		/// instead of when the cell loses focus. Only columns 1 and 2 are committed, and nothing is
		/// committed when there is no Select All row.
		/// </summary>
		private void CategoriesDataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			DataGridViewCell cc = CategoriesDataGrid.CurrentCell;
			if (cc == null)
				return;

			if (!DataGridHasSelectAllRow)
				return;

			if (cc.ColumnIndex < 1 || cc.ColumnIndex > 2)
				return;

			if (CategoriesDataGrid.IsCurrentCellDirty)
				CategoriesDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
		}

		private void CategoriesDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// A change in row 0 is applied to the whole column instead of to one category.
			if (DataGridHasSelectAllRow && e.RowIndex == 0 && e.ColumnIndex > 0)
			{
				DataGridSelectAll(e.ColumnIndex, (bool)CategoriesDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
				return;
			}
			DataGridCellCheckChanged(e.RowIndex, e.ColumnIndex, false);
		}

		private void CategoriesDataGrid_Resize(object sender, EventArgs e)
		{
			DataGridFitColumns();
		}


	}

}
