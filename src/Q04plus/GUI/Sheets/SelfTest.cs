/*
 * Shows the self tests from the "tests" option set of the selected SystemData as grid rows with an
 * Enabled tick box, an optional Select All row on top, and Result and Notes columns. Start clears
 * old results and runs the ticked tests one after another: PerformOneTest asks ee to start the
 * next enabled test, and each OnTestPerformed call writes its result into the row at m_currentTest
 * before starting the next. m_currentTest and m_inTest hold the run state, and a disconnect ends a
 * run.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VellaZa.Controls;
using Workbench.Q04plus.RtuState;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class SelfTest : Base
    {
        public class TestEntry
        {
            public string Id;
            public string Label;
            public bool Enabled;
        }

        private const string CSheetName = "Self Test";
        private const string CTestPassed = "passed";
        private const string CTestFailed = "failed";
        /// <summary>
        /// When true, grid row 0 is the Select All row, so test index i sits in grid row i + 1 and
        /// every mapping between the two adds or subtracts one.
        /// </summary>
        private bool DataGridHasSelectAllRow = true;
        /// <summary>
        /// These positions must match the order in which SetupDisplay adds columns: label, Enabled,
        /// Result, Notes; TestLabelColumnIndex keeps its default of 0.
        /// </summary>
        private int TestLabelColumnIndex;
        private int EnabledColumnIndex = 1;
        private int ResultColumnIndex = 2;
        private int NotesColumnIndex = 3;
        private SystemData m_data;
        private List<TestEntry> m_tests;
        /// <summary>
        /// Index into m_tests of the test whose result is awaited; it is -1 between runs, so the
        /// first increment in PerformOneTest lands on 0.
        /// </summary>
        private int m_currentTest = -1;
        /// <summary>
        /// True from Start until the last result or a disconnect; while it is set, SheetSelected
        /// neither rebuilds the grid nor enables Start.
        /// </summary>
        private bool m_inTest;

        private Panel FooterPanel;
        private ListViewFlatHeaders DiagnosticsCategoriesListView;
        private ColumnHeader DCCH_Category;
        private ColumnHeader DCCH_Enabled;
        private ColumnHeader DCCH_Saved;
        private DataGridView TestsDataGrid;
        private Button startTestButton;

        public SelfTest()
        {
            Init();
        }

        public SelfTest(Q04plus owner, Workbench.Q04plus.Model.Schema.Schema schema) : base(owner, schema)
        {
            Init();
        }

        private void Init()
        {
            InitializeComponent();
            pgSettings.Visible = false;
            EnableButtons(false);
            SubscribeToRtuEvents(CSheetName);
        }

        protected override string GetSheetTitle()
        {
            return ee.GetPageTitle(CSheetName);
        }

        public override void SheetSelected(object data)
        {
            var systemData = data as SystemData;
            if (systemData != null)
            {
                // Rebuilding the grid mid-run would wipe the Result and Notes cells that the run
                // is filling in.
                if (!m_inTest) SetData(data);
                base.SheetSelected(data);
                EnableButtons(ee.IsOnline && !m_inTest);
            }
        }

        protected override bool SetHelpComments()
        {
            return true;
        }

        public void SetData(object data)
        {
            var systemData = data as SystemData;
            // Without system data or its diagnostics categories, the sheet keeps whatever it
            // showed before.
            if ((systemData == null) || (systemData.DiagnosticsCategories == null)) return;

            m_data = systemData;
            SetupDisplay();
        }

        public override void OnRtuEvent(RtuEvent rtuEvent)
        {
            switch (rtuEvent)
            {
                case RtuEvent.RtuDisconnected:
                    // A run cut off by the disconnect gets no more results, so it ends here.
                    m_inTest = false;
                    EnableButtons(false);
                    break;
                case RtuEvent.RtuConnected:
                    EnableButtons(true);
                    break;
                default:
                    break;
            }
        }

        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }

        private void EnableButtons(bool value)
        {
            startTestButton.Enabled = value;
        }

        private void startTestButton_Click(object sender, System.EventArgs e)
        {
            // m_tests is only built by SetupDisplay, so Start does nothing until data has been
            // shown.
            if (!ee.IsOnline || (m_tests == null)) return;

            PrepareForTest();
            PerformOneTest();
        }

        private void PrepareForTest()
        {
            foreach (DataGridViewRow r in TestsDataGrid.Rows) {
                // Clears the results of every test row but leaves the Select All row untouched.
                if (!DataGridHasSelectAllRow || r.Index != 0) {
                    r.Cells[ResultColumnIndex].Value = "";
                    r.Cells[NotesColumnIndex].Value = "";
                }
            }

            m_currentTest = -1;
            m_inTest = true;
            EnableButtons(false);
        }

        private bool PerformOneTest()
        {
            // Example with tests A unticked, B ticked and C unticked: from -1 the index moves to
            // 0, skips A, starts B at 1 and returns; the next call moves to 2, skips C, reaches 3,
            // which equals Count, and ends the run.
            m_currentTest++;
            while (m_currentTest < m_tests.Count)
            {
                if (m_tests[m_currentTest].Enabled) {
                    // Only one test is started per call; the run continues only when
                    // OnTestPerformed is called, which records the result against m_currentTest
                    // and calls back here.
                    ee.RunSelfTest(m_tests[m_currentTest].Id);
                    return true; // test was executed
                }
                m_currentTest++;
            }

            // Also reached at once when no test is ticked, so Start is re-enabled immediately.
            OnTestEnded();
            return false; // no tests enabled
        }

        private void OnTestEnded()
        {
            m_currentTest = -1;
            m_inTest = false;
            EnableButtons(true);
        }

        public void OnTestPerformed(SystemData.CSelfTestTestResult testResult)
        {
            // Results arrive off the UI thread; the grid is updated on it.
            if (InvokeRequired)
            {
                // Posts the same call to the UI thread and returns without waiting for it.
                BeginInvoke(new System.Action<SystemData.CSelfTestTestResult>(OnTestPerformed), testResult);
                return;
            }
            DataGridUpdateResult(m_currentTest, testResult);
            PerformOneTest();
        }

        private void SetupDisplay()
        {
            try {
                TestsDataGrid.Columns.Clear();
                DataGridViewColumn column = null;
                column = new DataGridViewTextBoxColumn();
                column.Name = "Test";
                TestsDataGrid.Columns.Add(column);

                column = new DataGridViewCheckBoxColumn();
                column.Name = "enabled";
                column.HeaderText = "Enabled";
                TestsDataGrid.Columns.Add(column);

                column = new DataGridViewTextBoxColumn();
                column.Name = "result";
                column.HeaderText = "Result";
                TestsDataGrid.Columns.Add(column);

                column = new DataGridViewTextBoxColumn();
                column.Name = "notes";
                column.HeaderText = "Notes";
                TestsDataGrid.Columns.Add(column);

                TestsDataGrid.Rows.Clear();

                if (DataGridHasSelectAllRow) DataGridAddRow("selectAll", "Select All", false);
                // The list is built once and reused, so Enabled choices survive later rebuilds,
                // which redraw each row with its stored tick.
                if (m_tests == null) m_tests = GetTestsForView();
                foreach (var t in m_tests) DataGridAddRow(t.Id, t.Label, t.Enabled);

                DataGridFitColumns();
                TestsDataGrid.AllowUserToAddRows = false;
                TestsDataGrid.AllowUserToResizeColumns = false;
                TestsDataGrid.AllowUserToResizeRows = false;
            } catch (System.Exception) {
                var c = 0;
                c++;
            }
        }
            
        private void DataGridAddRow(string testId, string testLabel, bool enabled)
        {
            var r = new DataGridViewRow();
            // The test id travels in the row Tag, and only the label and Enabled cells are created
            // here.
            r.Tag = testId;
            DataGridViewCell cell = null;

            cell = new DataGridViewTextBoxCell();
            cell.Value = testLabel;
            r.Cells.Add(cell);

            cell = new DataGridViewCheckBoxCell();
            cell.Value = enabled;
            r.Cells.Add(cell);

            r.Height = 18;

            TestsDataGrid.Rows.Add(r);
        }

        private void DataGridFitColumns()
        {
            int width = TestsDataGrid.Size.Width - 4;  // Lower/upper border
            var controls = TestsDataGrid.Controls.OfType<VScrollBar>();
            foreach (var c in controls) { var s = (VScrollBar)c; if (s.Visible) width -= s.Width; }
            // Fill mode spreads the columns across the grid's width, so each resize refits them.
            TestsDataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
       }

        private void DataGridSelectAll(int column, bool value)
        {
            // The handler is detached so that the writes below do not re-enter CellValueChanged
            // for each row; m_tests is synced directly through DataGridCellCheckChanged instead,
            // and the handler is then attached again.
            TestsDataGrid.CellValueChanged -= CategoriesDataGrid_CellValueChanged;
            if ((column < 1) || (column > TestsDataGrid.Columns.Count)) return;
            foreach (DataGridViewRow r in TestsDataGrid.Rows) {
                if (r.Index != 0) {
                    r.Cells[column].Value = value;
                    DataGridCellCheckChanged(r.Index, column);
                }
            }
            TestsDataGrid.CellValueChanged += CategoriesDataGrid_CellValueChanged;
        }

        private void DataGridCellCheckChanged(int rowIndex, int colIndex)
        {
            if (colIndex != EnabledColumnIndex) return;
            var i = rowIndex;
            // Maps a grid row to a test index: with the Select All row present, grid row 3 maps to
            // m_tests[2].
            if (DataGridHasSelectAllRow) i--;
            m_tests[i].Enabled = (bool)TestsDataGrid.Rows[rowIndex].Cells[colIndex].Value;
            return;
        }
        
        private void DataGridUpdateResult(int testIdx, SystemData.CSelfTestTestResult testResult)
        {
            if (testIdx >= m_tests.Count) return;
            var rowIndex = DataGridHasSelectAllRow ? testIdx + 1 : testIdx;
            if (rowIndex >= TestsDataGrid.Rows.Count) return;

            // Unticking a finished test raises CellValueChanged, which also clears its Enabled
            // flag in m_tests, so the next Start skips that test unless it is ticked again.
            TestsDataGrid.Rows[rowIndex].Cells[EnabledColumnIndex].Value = false;
            // If the user is editing the current cell, the edited value is replaced by the stored
            // one.
            TestsDataGrid.RefreshEdit();

            TestsDataGrid.Rows[rowIndex].Cells[ResultColumnIndex].Value = testResult.Passed ? ee.GetString(CTestPassed) : ee.GetString(CTestFailed);

            var notes = string.Empty;
            // With Message "Voltage low" and Value "11.2" the notes read "Voltage low - (Value:
            // 11.2)"; a null or empty Value leaves just the message.
            if ((testResult.Value != null) && (testResult.Value != string.Empty)) {
                notes = string.Format("{0} - (Value: {1})", testResult.Message, testResult.Value);
            } else {
                notes = testResult.Message;
            }
            TestsDataGrid.Rows[rowIndex].Cells[NotesColumnIndex].Value = notes;
        }

        private List<TestEntry> GetTestsForView()
        {
            List<TestEntry> testsForView = new List<TestEntry>();
            var testsList = m_data.Settings.GetOptions("tests");
            foreach (var e in testsList.Entries)
            {
                // Each option entry's value becomes the test id and its label becomes the row
                // text, and every test starts unticked.
                var test = new TestEntry() { Id = (string)e.Value.Value, Label = e.Value.Label, Enabled = false };
                testsForView.Add(test);
            }
            return testsForView;
        }

        private void CategoriesDataGrid_CurrentCellDirtyStateChanged(object sender, System.EventArgs e)
        {
            var cell = TestsDataGrid.CurrentCell;
            if (cell == null) return;
            if (!DataGridHasSelectAllRow) return;
            if ((cell.ColumnIndex < 1) || (cell.ColumnIndex > 2)) return;
            // Committing at once makes a check-box click raise CellValueChanged straight away,
            // instead of only when the cell loses focus.
            if (TestsDataGrid.IsCurrentCellDirty) TestsDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void CategoriesDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A tick on the Select All row is copied to every test row rather than being treated
            // as a test.
            if (DataGridHasSelectAllRow && (e.RowIndex == 0) && (e.ColumnIndex == EnabledColumnIndex)) {
                DataGridSelectAll(e.ColumnIndex, (bool)TestsDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                return;
            }
            DataGridCellCheckChanged(e.RowIndex, e.ColumnIndex);
        }

        private void CategoriesDataGrid_Resize(object sender, System.EventArgs e)
        {
            DataGridFitColumns();
        }

        /// <summary>
        /// Lays out the grid above a bottom-docked footer holding Start, and wires the grid's
        /// value, dirty-state and resize events; the grid's columns themselves come from
        /// SetupDisplay.
        /// </summary>
        private void InitializeComponent()
        {
            var headerStyle = new DataGridViewCellStyle();
            DiagnosticsCategoriesListView = new ListViewFlatHeaders();
            DCCH_Category = new ColumnHeader();
            DCCH_Enabled = new ColumnHeader();
            DCCH_Saved = new ColumnHeader();
            FooterPanel = new Panel();
            startTestButton = new Button();
            TestsDataGrid = new DataGridView();
            ((ISupportInitialize)pgSettings).BeginInit();
            FooterPanel.SuspendLayout();
            ((ISupportInitialize)TestsDataGrid).BeginInit();
            SuspendLayout();

            // pgSettings
            pgSettings.CommentsHeight = 47;
            pgSettings.Location = new Point(272, 107);
            pgSettings.Size = new Size(122, 81);

            // DiagnosticsCategoriesListView
            DiagnosticsCategoriesListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            DiagnosticsCategoriesListView.BorderStyle = BorderStyle.None;
            DiagnosticsCategoriesListView.Columns.AddRange(new ColumnHeader[] { DCCH_Category, DCCH_Enabled, DCCH_Saved });
            DiagnosticsCategoriesListView.GridLines = true;
            DiagnosticsCategoriesListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            DiagnosticsCategoriesListView.Location = new Point(3, 40);
            DiagnosticsCategoriesListView.Name = "DiagnosticsCategoriesListView";
            DiagnosticsCategoriesListView.Size = new Size(463, 247);
            DiagnosticsCategoriesListView.TabIndex = 39;
            DiagnosticsCategoriesListView.UseCompatibleStateImageBehavior = false;
            DiagnosticsCategoriesListView.View = View.Details;

            DCCH_Category.Text = "Category";
            DCCH_Enabled.Text = "Enabled";
            DCCH_Saved.Text = "Saved";

            // FooterPanel
            FooterPanel.Controls.Add(startTestButton);
            FooterPanel.Dock = DockStyle.Bottom;
            FooterPanel.Location = new Point(0, 293);
            FooterPanel.Name = "FooterPanel";
            FooterPanel.Size = new Size(469, 50);
            FooterPanel.TabIndex = 40;

            // startTestButton
            startTestButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            startTestButton.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            startTestButton.Location = new Point(357, 13);
            startTestButton.Name = "startTestButton";
            startTestButton.Size = new Size(98, 24);
            startTestButton.TabIndex = 0;
            startTestButton.Text = "Start Tests";
            startTestButton.UseVisualStyleBackColor = true;
            startTestButton.Click += startTestButton_Click;

            // TestsDataGrid
            TestsDataGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TestsDataGrid.BackgroundColor = SystemColors.Window;
            TestsDataGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = SystemColors.Control;
            headerStyle.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            headerStyle.ForeColor = SystemColors.WindowText;
            headerStyle.SelectionBackColor = SystemColors.Highlight;
            headerStyle.SelectionForeColor = SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            TestsDataGrid.ColumnHeadersDefaultCellStyle = headerStyle;
            TestsDataGrid.ColumnHeadersHeight = 20;
            TestsDataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            TestsDataGrid.EnableHeadersVisualStyles = false;
            TestsDataGrid.GridColor = SystemColors.Control;
            TestsDataGrid.Location = new Point(3, 40);
            TestsDataGrid.MultiSelect = false;
            TestsDataGrid.Name = "TestsDataGrid";
            TestsDataGrid.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            TestsDataGrid.RowHeadersVisible = false;
            TestsDataGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            TestsDataGrid.RowTemplate.Height = 18;
            TestsDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            TestsDataGrid.Size = new Size(466, 247);
            TestsDataGrid.TabIndex = 41;
            TestsDataGrid.CellValueChanged += CategoriesDataGrid_CellValueChanged;
            TestsDataGrid.CurrentCellDirtyStateChanged += CategoriesDataGrid_CurrentCellDirtyStateChanged;
            TestsDataGrid.Resize += CategoriesDataGrid_Resize;

            // SelfTest
            AutoScaleDimensions = new SizeF(6f, 13f);
            Controls.Add(TestsDataGrid);
            Controls.Add(FooterPanel);
            Controls.Add(DiagnosticsCategoriesListView);
            Name = "SelfTest";
            Size = new Size(469, 343);
            Controls.SetChildIndex(DiagnosticsCategoriesListView, 0);
            Controls.SetChildIndex(FooterPanel, 0);
            Controls.SetChildIndex(pgSettings, 0);
            Controls.SetChildIndex(lblTitle, 0);
            Controls.SetChildIndex(TestsDataGrid, 0);
            ((ISupportInitialize)pgSettings).EndInit();
            FooterPanel.ResumeLayout(false);
            ((ISupportInitialize)TestsDataGrid).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
