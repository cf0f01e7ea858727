/*
 * Shows the I/O points of an RTU's modules in a three-column list of label, real value and
 * telemetry value, polls the controller for the points in view, and lets subclasses enable editing
 * and writing of a single point. SheetSelected builds m_ranges, with one entry per module start
 * keyed by its first linear point index. Row-to-point mapping, navigator bookmarks, edit
 * navigation and the polled range all walk m_ranges in key order. Lists above the configured
 * threshold use virtual mode, where items are built on demand from a sliding item cache and a
 * per-column text cache. Poller batches enter through OnValuesRetrieved, move to the UI thread and
 * are written into the column for their data type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using VellaZa.Controls;

using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;
using Workbench.HandlerBase;

namespace Workbench.Q04plus.GUI.Sheets {

    /// <summary>
    /// Subclasses supply GetDataType, GetPointValue and GetPointCount. Editing stays off until
    /// CanEditIO is overridden, and values reach the RTU only through an overridden SetIOValues.
    /// </summary>
    public abstract class IO : CustomSheetBase 
	{
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblTitle;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private System.Windows.Forms.Panel NavigatorPanel;
        private System.Windows.Forms.Panel NavPaneCaption;
        private System.Windows.Forms.Label NavPaneCaptionText;
        private System.Windows.Forms.Panel ListContainer;
        private ListViewEx IOListView;
        private System.Windows.Forms.ColumnHeader CHCIOLabel;
        private System.Windows.Forms.ColumnHeader CHCIORealValue;
        private System.Windows.Forms.Panel IOTextBoxPanel;
        private System.Windows.Forms.TextBox IOTextBox;
        private System.Windows.Forms.ColumnHeader CHCIOTelemetryValue;
        private System.Windows.Forms.RadioButton rbMetered;
        private System.Windows.Forms.RadioButton rbPercentage;
        private System.Windows.Forms.RadioButton rbRaw;

        /// <summary>
        /// Per-point analogue options of the RTU passed to SheetSelected, used to find each
        /// analogue point's range when its value is formatted.
        /// </summary>
        private AnalogueIOConfiguration m_analogueConfiguration;

		/// <summary>
		/// Supplies the online state and the application configuration (poll interval, virtual-list
		/// threshold), and is handed to the poller.
		/// </summary>
		protected Q04plus m_controller;

        /// <summary>
        /// Set by any key in the edit box other than Return or Escape. While it is false, a commit
        /// request writes nothing and reports success.
        /// </summary>
        protected bool m_valueEditing;

        /// <summary>
        /// Created once in the constructor. It is started and stopped as the sheet is selected and
        /// deselected, and its range is retargeted whenever the visible rows change.
        /// </summary>
        protected DataPoller m_dataPoller;

        #region Internals Definitions

        /// <summary>
        /// Subitem 0 holds the point label, 1 the real value and 2 the telemetry value. The edit
        /// box always overlays subitem 2.
        /// </summary>
        private const int C_IOPointsRealValueColumn = 1;
        private const int C_IOPointsTelemetryValueColumn = 2;
        private const int C_IOTextBoxEditColumn = 2;

        /// <summary>
        /// Initial text of both value columns until a poll batch writes the row.
        /// </summary>
        private const string C_NotAvailable = "n/a";
        /// <summary>
        /// These strings are matched exactly against each analogue point's configured range when
        /// converting raw values.
        /// </summary>
        private const string C_Range0to5V = "0-5V";
        private const string C_Range0to10V = "0-10V";
        private const string C_Range4to20mA = "4-20mA";
        private const string C_Range0to20mA = "0-20mA";

        private enum AnaloguesViewMode
        {
            Raw = 0,
            Metered = 1,
            Percentage = 2
        }

        /// <summary>
        /// Schema default for the analogue range, used when a point has no configuration entry of
        /// its own.
        /// </summary>
        private string m_defaultIORange = "";
        /// <summary>
        /// InitViewMode checks the Raw button, whose handler then replaces this initial value with
        /// Raw.
        /// </summary>
        private AnaloguesViewMode m_viewMode = AnaloguesViewMode.Metered;
        public string SheetTitle = "";
        public string PointLabel = "";
        /// <summary>
        /// FindItem and FindItemBefore add the module index as the count of preceding header rows,
        /// so the row mapping relies on this staying 1.
        /// </summary>
        private int m_numOfHeadersLines = 1; // Only one line to display, nothing else.

        private const int C_IOTypeCount = 2; // For analogues, Real and Telemetry; for digitals, Raw and Telemetry.
        /// <summary>
        /// Row count of the per-column text cache used in virtual mode. A row index at or beyond
        /// this falls outside m_valuesCache.
        /// </summary>
        private const int C_IOCount = 65536;

        /// <summary>
        /// Module ranges keyed by linear start index, so iteration runs in point order. Rebuilt on
        /// every SheetSelected.
        /// </summary>
        private SortedDictionary<int, IORangeInfos> m_ranges;

        private bool PointsListHasHeaders
        {
            get { return m_pointsListHasHeaders; }
            set { m_pointsListHasHeaders = value; }
        }
        /// <summary>
        /// When true, each module's points are preceded by a header row carrying its description.
        /// Every row-index calculation adds these rows.
        /// </summary>
        private bool m_pointsListHasHeaders = true;

        /// <summary>
        /// Sum of the module point counts. It selects virtual or normal list mode and scales the
        /// navigator bookmarks.
        /// </summary>
        private int m_totalIOCount;

        /// <summary>
        /// List row indexes bounding the polled window: the visible rows in normal mode, or the
        /// cached window in virtual mode.
        /// </summary>
        private int m_firstVisibleItemIdx;
        private int m_lastVisibleItemIdx;

        /// <summary>
        /// One module's slice of the linear point numbering.
        /// </summary>
        class IORangeInfos 
        {
            public int Index;   // Module index in the rack
            /// <summary>
            /// Linear index of the module's first point, equal to the sum of the point counts of
            /// the modules before it.
            /// </summary>
            public int Start;
            public int Quantity;
            /// <summary>
            /// Text shown in the module's header row and navigator caption, e.g. "3. Name
            /// (description)".
            /// </summary>
            public string Description;
        }

        #endregion


        #region Construction/Destruction and Initialization

        /// <summary>
        /// m_controller must be assigned before SetupIOPoller reads its configuration.
        /// InitializeComponent must run before any control is touched.
        /// </summary>
        public IO(Q04plus parent) 
        {
            m_controller = parent;

            m_ranges = new SortedDictionary<int, IORangeInfos>();

            InitializeComponent();

            // The edit panel sits inside the list view, so it is raised above the list's rows and
            // then hidden until a point is selected for editing.
            IOTextBoxPanel.BringToFront();
            IOTextBoxShow(false);

            IOTextBox.KeyUp += new KeyEventHandler(IOTextBox_KeyUp);
            IOTextBox.GotFocus += new EventHandler(IOTextBox_GotFocus);
            IOTextBox.Validating += new CancelEventHandler(IOTextBox_Validating);

            pgSettings.CommentsVisibility = false;
            pgSettings.DisabledForeColor = SystemColors.ControlText;

            // Hooks the virtual-item events once; they only fire after SetupIOList switches the
            // list to virtual mode.
            InitVirtualListView();

            SetupIOPoller();

            InitViewMode();
        }

        protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

        #region Component Designer generated code

        /// <summary>
        /// Lays out the title and view-mode radio buttons along the top, and a container holding
        /// the navigator strip, the floating caption and the list view with the edit panel inside
        /// it. The property grid sits beneath them.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.NavigatorPanel = new System.Windows.Forms.Panel();
            this.NavPaneCaption = new System.Windows.Forms.Panel();
            this.NavPaneCaptionText = new System.Windows.Forms.Label();
            this.IOTextBox = new System.Windows.Forms.TextBox();
            this.IOListView = new ListViewEx();
            this.CHCIOLabel = new System.Windows.Forms.ColumnHeader();
            this.CHCIORealValue = new System.Windows.Forms.ColumnHeader();
            this.CHCIOTelemetryValue = new System.Windows.Forms.ColumnHeader();
            this.IOTextBoxPanel = new System.Windows.Forms.Panel();
            this.ListContainer = new System.Windows.Forms.Panel();
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.rbMetered = new System.Windows.Forms.RadioButton();
            this.rbPercentage = new System.Windows.Forms.RadioButton();
            this.rbRaw = new System.Windows.Forms.RadioButton();
            this.NavPaneCaption.SuspendLayout();
            this.IOListView.SuspendLayout();
            this.IOTextBoxPanel.SuspendLayout();
            this.ListContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(0, 16);
            this.lblTitle.TabIndex = 38;
            // 
            // NavigatorPanel
            // 
            this.NavigatorPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.NavigatorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NavigatorPanel.Location = new System.Drawing.Point(3, 3);
            this.NavigatorPanel.Name = "NavigatorPanel";
            this.NavigatorPanel.Size = new System.Drawing.Size(19, 465);
            this.NavigatorPanel.TabIndex = 40;
            // 
            // NavPaneCaption
            // 
            this.NavPaneCaption.BackColor = System.Drawing.SystemColors.Info;
            this.NavPaneCaption.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NavPaneCaption.Controls.Add(this.NavPaneCaptionText);
            this.NavPaneCaption.Location = new System.Drawing.Point(36, 49);
            this.NavPaneCaption.Name = "NavPaneCaption";
            this.NavPaneCaption.Size = new System.Drawing.Size(97, 24);
            this.NavPaneCaption.TabIndex = 41;
            this.NavPaneCaption.Visible = false;
            // 
            // NavPaneCaptionText
            // 
            this.NavPaneCaptionText.AutoSize = true;
            this.NavPaneCaptionText.Location = new System.Drawing.Point(4, 4);
            this.NavPaneCaptionText.Name = "NavPaneCaptionText";
            this.NavPaneCaptionText.Size = new System.Drawing.Size(35, 13);
            this.NavPaneCaptionText.TabIndex = 0;
            this.NavPaneCaptionText.Text = "label1";
            // 
            // IOTextBox
            // 
            this.IOTextBox.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.IOTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.IOTextBox.Location = new System.Drawing.Point(4, 0);
            this.IOTextBox.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.IOTextBox.Name = "IOTextBox";
            this.IOTextBox.Size = new System.Drawing.Size(100, 13);
            this.IOTextBox.TabIndex = 42;
            // 
            // IOListView
            // 
            this.IOListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.IOListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.CHCIOLabel,
            this.CHCIORealValue,
            this.CHCIOTelemetryValue});
            this.IOListView.Controls.Add(this.IOTextBoxPanel);
            this.IOListView.FullRowSelect = true;
            this.IOListView.GridLines = true;
            this.IOListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.IOListView.Location = new System.Drawing.Point(25, 3);
            this.IOListView.MultiSelect = false;
            this.IOListView.Name = "IOListView";
            this.IOListView.ScrollPosition = 0;
            this.IOListView.Size = new System.Drawing.Size(437, 465);
            this.IOListView.TabIndex = 39;
            this.IOListView.UseCompatibleStateImageBehavior = false;
            this.IOListView.View = System.Windows.Forms.View.Details;
            this.IOListView.Resize += new System.EventHandler(this.IOListView_Resize);
            this.IOListView.OnScroll += new System.Windows.Forms.ScrollEventHandler(this.IOListView_OnScroll);
            this.IOListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.IOListView_ItemSelectionChanged);
            // 
            // CHCIOLabel
            // 
            this.CHCIOLabel.Text = "Point Index";
            this.CHCIOLabel.Width = 232;
            // 
            // CHCIORealValue
            // 
            this.CHCIORealValue.Text = "Real";
            this.CHCIORealValue.Width = 234;
            // 
            // CHCIOTelemetryValue
            // 
            this.CHCIOTelemetryValue.Text = "Telemetry";
            // 
            // IOTextBoxPanel
            // 
            this.IOTextBoxPanel.BackColor = System.Drawing.SystemColors.Window;
            this.IOTextBoxPanel.Controls.Add(this.IOTextBox);
            this.IOTextBoxPanel.Location = new System.Drawing.Point(261, 79);
            this.IOTextBoxPanel.Name = "IOTextBoxPanel";
            this.IOTextBoxPanel.Size = new System.Drawing.Size(201, 15);
            this.IOTextBoxPanel.TabIndex = 48;
            this.IOTextBoxPanel.Visible = false;
            // 
            // ListContainer
            // 
            this.ListContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ListContainer.Controls.Add(this.NavPaneCaption);
            this.ListContainer.Controls.Add(this.NavigatorPanel);
            this.ListContainer.Controls.Add(this.IOListView);
            this.ListContainer.Location = new System.Drawing.Point(3, 36);
            this.ListContainer.Name = "ListContainer";
            this.ListContainer.Size = new System.Drawing.Size(465, 472);
            this.ListContainer.TabIndex = 43;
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
            this.pgSettings.NavigationKeyMode = ((VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes)(1));
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 479);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = ((VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes)(16));
            // 
            // rbMetered
            // 
            this.rbMetered.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbMetered.AutoSize = true;
            this.rbMetered.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbMetered.Location = new System.Drawing.Point(242, 6);
            this.rbMetered.Name = "rbMetered";
            this.rbMetered.Size = new System.Drawing.Size(73, 20);
            this.rbMetered.TabIndex = 1;
            this.rbMetered.TabStop = true;
            this.rbMetered.Text = "Metered";
            this.rbMetered.UseVisualStyleBackColor = true;
            this.rbPercentage.CheckedChanged += new System.EventHandler(this.ViewAsChanged);
            // 
            // rbPercentage
            // 
            this.rbPercentage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbPercentage.AutoSize = true;
            this.rbPercentage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbPercentage.Location = new System.Drawing.Point(321, 6);
            this.rbPercentage.Name = "rbPercentage";
            this.rbPercentage.Size = new System.Drawing.Size(92, 20);
            this.rbPercentage.TabIndex = 2;
            this.rbPercentage.TabStop = true;
            this.rbPercentage.Text = "Percentage";
            this.rbPercentage.UseVisualStyleBackColor = true;
            this.rbPercentage.CheckedChanged += new System.EventHandler(this.ViewAsChanged);
            // 
            // rbRaw
            // 
            this.rbRaw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbRaw.AutoSize = true;
            this.rbRaw.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbRaw.Location = new System.Drawing.Point(419, 6);
            this.rbRaw.Name = "rbRaw";
            this.rbRaw.Size = new System.Drawing.Size(51, 20);
            this.rbRaw.TabIndex = 3;
            this.rbRaw.TabStop = true;
            this.rbRaw.Text = "Raw";
            this.rbRaw.UseVisualStyleBackColor = true;
            this.rbRaw.CheckedChanged += new System.EventHandler(this.ViewAsChanged);
            // 
            // IO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbRaw);
            this.Controls.Add(this.rbPercentage);
            this.Controls.Add(this.rbMetered);
            this.Controls.Add(this.ListContainer);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pgSettings);
            this.Name = "IO";
            this.Size = new System.Drawing.Size(471, 511);
            this.NavPaneCaption.ResumeLayout(false);
            this.NavPaneCaption.PerformLayout();
            this.IOListView.ResumeLayout(false);
            this.IOTextBoxPanel.ResumeLayout(false);
            this.IOTextBoxPanel.PerformLayout();
            this.ListContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

		#region SheetBase Overrides

		/// <summary>
		/// The data passed in is cast to Rtu, and its analogue configuration is read at once, so a
		/// different object type fails here.
		/// </summary>
		public override void SheetSelected(object data) 
		{
            Rtu dataRtu = data as Rtu;
            m_analogueConfiguration = dataRtu.AIOConfig;

            // The default range comes from the "analogue options"/"range" enum in the
            // configuration schema and is kept as text for comparison with the range constants.
            EnumOption loopDef = m_analogueConfiguration.Schema.GetEnumDefinition("analogue options", "range");
            m_defaultIORange = loopDef.Default.ToString();

            lblTitle.Text = SheetTitle;

            // The ranges must exist before the visible rows can be mapped to points, and the
            // visible rows before the polled range is computed. Polling then starts only when the
            // controller is online.
            SetupIOList(dataRtu);
            RecomputeListViewItemsInView();
            RecomputePolledDataRange();

            if (m_controller.IsOnline)
                DataPollingStart();

            base.SheetSelected(data);
        }

        /// <summary>
        /// Stops the poller and hides any open editor, so no batches or edits touch the list while
        /// another sheet is shown.
        /// </summary>
        public override void SheetDeselected() 
        {
            DataPollingStop();
			IOTextBoxShow(false);
        }

        #endregion

        #region Polling methods

        /// <summary>
        /// The poller starts on the Telemetry view type and inherits the application's default poll
        /// interval. Its batches come back through OnValuesRetrieved.
        /// </summary>
        private void SetupIOPoller() 
        {
            int pollInterval = m_controller.AppConfig.GetDefaultIOPollingInterval();

            m_dataPoller = new DataPoller(m_controller, DataPoller.IOType.Analogue);
            m_dataPoller.ADataViewType = DataPoller.DataViewType.Telemetry;
            m_dataPoller.Interval = pollInterval;
            m_dataPoller.OnDataRetrieved += new ValuesRetrievedDelegate(OnValuesRetrieved);
        }
        private void DataPollingStart()
        {
            m_dataPoller.Start();
        }
        private void DataPollingStop()
        {
            m_dataPoller.Stop();
        }
        #endregion

        #region Abstract interface

		protected abstract DataType GetDataType(DataPoller.DataViewType type);
		protected abstract IOPoint GetPointValue(string value);

        /// <summary>
        /// Writes go out as the Telemetry view type whatever column was being edited, and the
        /// result of SetIOValues is ignored.
        /// </summary>
        private void WriteIO(
            int absoluteIndex, 
            int quantity, 
            IOPoint[] values) 
        {
            DataPoller.DataViewType type = DataPoller.DataViewType.Telemetry;
            SetIOValues(type, absoluteIndex, quantity, values);
        }

        protected abstract int GetPointCount(IOModule ioModule);

        /// <summary>
        /// Base version writes nothing and returns false. Subclasses that allow editing override it
        /// to send the points.
        /// </summary>
        protected virtual bool SetIOValues(DataPoller.DataViewType type, int start, int quantity, IOPoint[] values) 
        {
            return false;
        }

        protected virtual bool HasRawValues() 
        {
            return true;
        }

        #endregion

        #region Points retrieved Management

		/// <summary>
		/// First linear index and count of the latest poll batch. SetValues adds m_cacheStart to
		/// each value's position to look up that point's analogue range.
		/// </summary>
		protected ushort m_cacheStart;
		protected ushort m_cacheQuantity;
		/// <summary>
		/// Latest batch received for each data type, replaced whole on every delivery.
		/// </summary>
		protected Dictionary<DataType, IOPoint[]> m_readValues = new Dictionary<DataType, IOPoint[]>();

        /// <summary>
        /// Writes a batch of values, starting at linear point index start, into one column. It
        /// walks the ranges in order, adding the header rows passed so far to turn point indexes
        /// into row indexes. For example, with ranges at 0 (4 points) and 4 (4 points), headers on,
        /// and 4 values from start 2, it fills rows 3 and 4, skips header row 5, and fills rows 6
        /// and 7.
        /// </summary>
        private void SetValues(IOPoint[] values, int start, bool withHeaders, int column, DataType type) {
            if (IOListView.Columns == null || column >= IOListView.Columns.Count)
                return;

            int offset = 0;
            int desiredIndex = 0;

            int foundIndex = start;
            int itemIndex = 0;

            foreach (KeyValuePair<int, IORangeInfos> pair in m_ranges) 
            {
                // Header rows are counted for every range reached, including the one that holds
                // the point, so offset is the number of header rows above it.
                offset += (withHeaders ? m_numOfHeadersLines : 0);

                IORangeInfos infos = pair.Value;
                int s0 = infos.Start;
                int s1 = s0 + infos.Quantity;

                // Once the first range is filled, foundIndex equals the next range's start, so the
                // batch continues into the following ranges.
                if (foundIndex >= s0 && foundIndex < s1) 
                {
                    itemIndex = foundIndex+offset;
                    for (int i = foundIndex; i < s1; i++) 
                    {
                        IOPoint v = values[desiredIndex];

						if(type==DataType.TYPE_RAI || type==DataType.TYPE_RAO
							|| type==DataType.TYPE_TAI || type==DataType.TYPE_TAO)
						{
							// Analogue values are formatted against the range configured for their
							// absolute point index. Other types are shown as plain integers.
							String strRange = GetRangeSettingsForAIOpoints(m_cacheStart + desiredIndex, m_analogueConfiguration, type, m_defaultIORange);
							IOListViewSetValue(itemIndex, column, v==null ? "(null)" : PointValueModelToView(v.GetValue(), strRange));
						}
						else
						{
							IOListViewSetValue(itemIndex, column, v==null ? "(null)" : PointValueModelToView(v.GetValue()));
						}
                        desiredIndex++;

                        // The method stops as soon as the batch is used up, even in the middle of
                        // a range.
                        if (desiredIndex >= values.Length)
                            return;
                        else
                            foundIndex++;

						itemIndex++;
                    }
                }
            }
            
        }


		/// <summary>
		/// Used for non-analogue types: the value is shown unchanged whatever the view mode.
		/// </summary>
		private string PointValueModelToView(int value)
		{
			return value.ToString();
		}

		/// <summary>
		/// In Metered mode, "4-20mA" and "0-20mA" points get an "mA" suffix and all other ranges a
		/// "V" suffix. For example, raw 65535 at "0-10V" shows "10.0V", and in Percentage mode
		/// "100.0%".
		/// </summary>
		private string PointValueModelToView(int value, string range)
		{
			switch (m_viewMode) 
			{
				case AnaloguesViewMode.Metered:
					if (range == C_Range0to20mA || range == C_Range4to20mA)
						return string.Format("{0:0.0}mA", AnalogRawToMetered(range, value));
					else
						return string.Format("{0:0.0}V", AnalogRawToMetered(range, value));
				case AnaloguesViewMode.Percentage:
					return string.Format("{0:0.0}%", AnalogRawToPercent(value));
				default:
					return string.Format("{0}", value);
			}
		}

        /// <summary>
        /// Text that does not parse as an unsigned 16-bit number, including negatives and values
        /// above 65535, yields 0 because TryParse fails.
        /// </summary>
        protected ushort GetAnaloguePointValue(string value) 
        {
            ushort u = 0;
            ushort.TryParse(value, out u);
            return u;
        }

        /// <summary>
        /// Exactly "0" or "1" map to themselves; any other text, including empty or padded text,
        /// maps to 2.
        /// </summary>
        protected ushort GetDigitalPointValue(string value) 
        {
            if (value=="0")
                return 0;
            if (value=="1")
                return 1;
            return 2;
        }

        public void OnValuesRetrieved(IOPoint[] values, int start, int quantity, DataType type)
        {
            // The poller's timer thread delivers the values; the list view is updated on the UI
            // thread.
            if (InvokeRequired)
            {
                BeginInvoke(new ValuesRetrievedDelegate(OnValuesRetrieved), values, start, quantity, type);
                return;
            }
            // If formatting the batch throws, the exception is discarded and the poller's view
            // type is not switched for that round.
            try 
            {
                m_readValues[type] = values;
                m_cacheStart = (ushort)start;
                m_cacheQuantity = (ushort)quantity;
                int col = C_IOPointsRealValueColumn;
                // Telemetry types go to column 2 and all other types to column 1.
                if (type==DataType.TYPE_TDI || type==DataType.TYPE_TDO || type==DataType.TYPE_TAI || type==DataType.TYPE_TAO) 
                    col = C_IOPointsTelemetryValueColumn;

                SetValues(values, start, PointsListHasHeaders, col, type);

                // The view type is toggled after each batch, so successive polls alternate between
                // telemetry and real values.
                m_dataPoller.ADataViewType = m_dataPoller.ADataViewType == DataPoller.DataViewType.Telemetry ?
                    DataPoller.DataViewType.Real : DataPoller.DataViewType.Telemetry;
            }
            catch (Exception) 
            {
                int z = 0;
                z++;
            }
        }

        #endregion

        #region IO List Management

        /// <summary>
        /// Assigns each module a contiguous block of linear point indexes in module order, then
        /// fills the list in normal or virtual mode. Modules with no points keep the current start,
        /// so the next module is stored under the same key.
        /// </summary>
        private void SetupIOList(Rtu rtu)
        {
			int totalIOCount = 0;
			
			m_ranges.Clear();

            IOModule[] modules = rtu.GetModulesList(false);

			int index = 0;
			int linearStart = 0;

			foreach(IOModule module in modules)
			{
				int quantity = GetPointCount(module);

				// Module numbers in the description are 1-based, e.g. the first module reads "1.
				// Name (description)".
				string description = String.Format("{2}. {0} ({1})", module.Name, module.GetDescription(), index+1);

				IORangeInfos infos = new IORangeInfos();
				infos.Index = index;
				infos.Start = linearStart;
				infos.Quantity = quantity;
				infos.Description = description;

				m_ranges[linearStart] = infos;

				index++;
				if(quantity!=0)
				{
					linearStart += quantity;
					totalIOCount += quantity;
				}
			}

			m_totalIOCount = totalIOCount;
			
			// Above the configured threshold the list is virtual, so rows are created only for the
			// items displayed.
			if (m_totalIOCount > m_controller.AppConfig.GetVirtualListViewThreshold())
                SetupIOVirtualListView();
            else
                SetupIOListView();

            SetupNavMap();
        }

		#region Support functions
		/// <summary>
		/// For PointLabel "AI", the template is "AI: {0} [{1}]". When PointLabel is empty, it is
		/// just "{0} [{1}]".
		/// </summary>
		private string GetPointLabelTemplate()
		{
			string template = this.PointLabel;
			if(template.Length>0)
				template += ": ";

			template += "{0} [{1}]";
			return template;
		}

		/// <summary>
		/// Needs a selected item. It moves the edit panel over the selected row's column 2 after a
		/// scroll or resize.
		/// </summary>
		private void RepositionEditTextBox() 
        {
			ListViewItem item = IOListViewSelectedItem();
			ListViewItem.ListViewSubItem subItem = item.SubItems[C_IOTextBoxEditColumn];
			IOTextBoxSetup(subItem);
		}

		/// <summary>
		/// Both value cells start as "n/a". The edit panel is raised again if it is showing, so
		/// newly added rows do not hide it.
		/// </summary>
		private ListViewItem IOListViewCreateItem(string label)
		{
			ListViewItem item = new ListViewItem(label);
			
            item.SubItems.Add(C_NotAvailable);
            item.SubItems.Add(C_NotAvailable);

			IOTextBoxBringToFront();

			return item;
		}
		
        /// <summary>
        /// Header rows use the control background and bold text, and have empty value cells.
        /// </summary>
        private ListViewItem IOListViewCreateHeader(string label) 
        {
            ListViewItem item = new ListViewItem(label);
            
            item.BackColor = SystemColors.Control;
            item.Font = new Font(item.Font, FontStyle.Bold);
            item.SubItems.Add("");
            item.SubItems.Add("");

            return item;
        }

        /// <summary>
        /// Placeholder row for a module with no points, so its header is still followed by a line.
        /// </summary>
        private ListViewItem IOListViewCreateEmptyRangeItem()
        {
            string label = " -- No points.";
            ListViewItem item = new ListViewItem(label);
            item.SubItems.Add("");
            item.SubItems.Add("");

            return item;
        }

        /// <summary>
        /// These wrappers let the rest of the code work the same way in both list modes. In virtual
        /// mode, items come from the item cache instead of the Items collection.
        /// </summary>
        private int IOListViewSelectedItemsCount()
        {
            return IOListView.VirtualMode ? IOListView.SelectedIndices.Count : IOListView.SelectedItems.Count;
        }

        private int IOListViewItemsCount()
        {
            return IOListView.VirtualMode ? IOListView.VirtualListSize : IOListView.Items.Count;
        }

        private ListViewItem IOListViewGetItem(int index)
        {
            return IOListView.VirtualMode ? GetVirtualListViewItem(index) : IOListView.Items[index];
        }

        /// <summary>
        /// Throws when nothing is selected, so callers check the selection count first.
        /// </summary>
        private ListViewItem IOListViewSelectedItem()
        {
            return IOListView.VirtualMode ? GetVirtualListViewItem(IOListView.SelectedIndices[0]) : IOListView.SelectedItems[0];
        }

        private void IOListViewItemSelect(int index)
        {
            if (IOListView.VirtualMode)
                IOListView.Items[index].Selected = true;
            else
            {
                IOListView.SelectedIndices.Clear();
                IOListView.SelectedIndices.Add(index);
            }
        }

        // column: 1 or 2
        private void IOListViewSetValue(int index, int column, string value) 
        {
            // In virtual mode the text is also stored by row in m_valuesCache (column 1 to row 0,
            // column 2 to row 1), so items rebuilt later show the last values.
            if (IOListView.VirtualMode)
                m_valuesCache[column - 1, index] = value;

            ListViewItem item = IOListViewGetItem(index);
            if (item != null)
                item.SubItems[column].Text = value;
            // Redraws only the changed row, so the list repaints it even when the item object was
            // not replaced.
            IOListView.RedrawItems(index, index, true);
        }

		#endregion

		// Initialize the list by inserting all the items
		private void SetupIOListView() 
		{
            // Leaves virtual mode before filling the Items collection, because items cannot be
            // added while it is active.
            IOListView.VirtualMode = false;
            IOListView.VirtualListSize = 0;
            try { IOListView.Items.Clear(); }
            catch (Exception) { int iLocal = 0; iLocal++; }

            int itemIndex = 0;

            int totalQuantity = 0;

			foreach (KeyValuePair<int, IORangeInfos> pair in m_ranges) 
			{
				IORangeInfos infos = pair.Value;

				if(m_pointsListHasHeaders)
				{
					ListViewItem header = IOListViewCreateHeader(infos.Description);
					ListViewItem addedHeader = IOListView.Items.Add(header);
					itemIndex = addedHeader.Index;
				}

                if (infos.Quantity == 0) {
                    ListViewItem emptyItem = IOListView.Items.Add(IOListViewCreateEmptyRangeItem());
                    itemIndex = emptyItem.Index;
                }
                else {
                    // Point numbers are 1-based within the module, and the bracket holds start
                    // plus that number. For example, the first point of a module starting at 8
                    // reads "AI: 1 [9]".
                    for (int i = 1; i <= infos.Quantity; i++) {
                        string label = String.Format(GetPointLabelTemplate(),
						    i, 
						    infos.Start+i,
						    itemIndex);

					    ListViewItem item = IOListViewCreateItem(label);
					    IOListView.Items.Add(item);

					    itemIndex++;
                    }
                    totalQuantity += infos.Quantity;
                }
			}

			// Recomputed from the ranges actually listed, replacing the total set by SetupIOList.
			m_totalIOCount = totalQuantity;

			AdjustColumns();
		}

        // Set the list view to virtual mode
        private void SetupIOVirtualListView() {
            // Only the row count is set; RetrieveVirtualItem builds the rows on request.
            try {
                IOListView.Items.Clear();
                IOListView.VirtualMode = true;
                IOListView.VirtualListSize = m_totalIOCount;
            }
            catch (Exception) {
                int i = 0;
                i++;
            }
            AdjustColumns();            
        }

		/// <summary>
		/// Splits the width, less 4 pixels and a vertical scrollbar, into halves and quarters. For
		/// example, a 437-pixel list with a 17-pixel scrollbar gives 416: 208 for labels, 104 each
		/// for the value columns.
		/// </summary>
		private void AdjustColumns() 
		{			
			int totalWidth = IOListView.Width-4;

			bool withScrollBar = true;
			if (withScrollBar)
				totalWidth -= SystemInformation.VerticalScrollBarWidth;

			IOListView.Columns[0].Width = totalWidth/2;
			IOListView.Columns[1].Width = (totalWidth-IOListView.Columns[0].Width)/2;
            IOListView.Columns[2].Width = totalWidth-IOListView.Columns[0].Width-IOListView.Columns[1].Width;
		}
		
		/// <summary>
		/// Stacks one clickable bookmark per range down the navigator, sized in proportion to its
		/// point count. The range is stored in each bookmark's Tag for the mouse handlers.
		/// </summary>
		private void SetupNavMap()
		{
			NavigatorPanel.Controls.Clear();
			
			int navigatorWidth = NavigatorPanel.Width-4;
			int navigatorHeight = NavigatorPanel.Height;
			// bookmark = module locator in nav panel
            float ratio = (float)navigatorHeight/(float)m_totalIOCount;
			
			int error = 0;
			int minHeight = 8;
			int yPos = 0;
            foreach (KeyValuePair<int, IORangeInfos> pair in m_ranges) 
            {
                try 
                {
                    IORangeInfos infos = pair.Value;

                    // For example, a 20-point module out of 100 on a 465-pixel strip gives
                    // round(0.2 × 465) = 93 pixels. Anything under 8 is raised to 8.
                    int bmHeight = (int)Math.Round((double)infos.Quantity/(double)m_totalIOCount * navigatorHeight);
                    if(bmHeight<minHeight)
                    {
                        error += minHeight-bmHeight;
                        bmHeight = minHeight;
                    }
                    Panel bookMark = new Panel();
                    bookMark.BorderStyle = BorderStyle.FixedSingle;
                    bookMark.Width = navigatorWidth;
                    // Each bookmark is drawn 2 pixels shorter than its slot and 1 pixel down,
                    // leaving a gap between neighbours.
                    bookMark.Height = bmHeight-2;
                    bookMark.Visible = true;
                    bookMark.Location = new Point(1, yPos+1);

                    Point pos = bookMark.Location;
                    // Trims a bookmark that would run past the strip's bottom, which the 8-pixel
                    // minimum can cause.
                    if (pos.Y + bookMark.Height > NavigatorPanel.Height) 
                        bookMark.Height = NavigatorPanel.Height - bookMark.Location.Y - 4;

                    bookMark.Tag = infos;

                    yPos += bmHeight;

                    bookMark.MouseEnter += new EventHandler(NavigatorBookMark_MouseEnter);
                    bookMark.MouseMove += new MouseEventHandler(NavigatorBookMark_MouseMove);
                    bookMark.MouseLeave += new EventHandler(NavigatorBookMark_MouseLeave);
                    bookMark.Click += new EventHandler(NavigatorBookMark_Click);

                    NavigatorPanel.Controls.Add(bookMark);
                }
                catch (Exception) 
                {
                    int z = 0;
                    z++;
                }
			}
		}

        /// <summary>
        /// Maps a vertical navigator position to a list row by proportion, then adds the header
        /// rows above it. For example, y = 232 on a 465-pixel strip with 100 points gives
        /// round(49.9) = 50, plus the headers.
        /// </summary>
        private int GetRowIndexFromNavPanePosition(int y, int numOfHeaders) 
        {
            int moduleIndex = (int)Math.Round(((double)y / (double)NavigatorPanel.Height) * m_totalIOCount) + numOfHeaders;
            return moduleIndex;
        }

		private void NavigatorBookMark_MouseEnter(object sender, System.EventArgs e)
		{
			NavPaneCaption.Visible = true;
		}

		private void NavigatorBookMark_MouseMove(object sender, MouseEventArgs e) 
		{
			// Moves the caption beside the pointer and shows the module description with the row
			// the pointer maps to. The caption is resized to the measured text width plus 8.
			Panel bookmark = sender as Panel;
            if (bookmark == null)
                return;

            string desc = "";
            int sizeOfModuleSelector = 0;

            IORangeInfos infos = bookmark.Tag as IORangeInfos;
            if(infos!=null)
            {
                if(this.PointsListHasHeaders)
                    sizeOfModuleSelector += (infos.Index * m_numOfHeadersLines);
                desc = infos.Description;
            }

            int rowIndex = GetRowIndexFromNavPanePosition(bookmark.Location.Y + e.Y, sizeOfModuleSelector);
			NavPaneCaptionText.Text = desc + " - " + rowIndex.ToString();

            Graphics g = this.CreateGraphics();
            SizeF size = g.MeasureString(NavPaneCaptionText.Text, NavPaneCaptionText.Font);
            NavPaneCaption.Location = new Point(NavPaneCaption.Location.X, IOListView.Location.Y + e.Y + bookmark.Location.Y);
            NavPaneCaption.Width = (int)size.Width+8;
		}

		private void NavigatorBookMark_MouseLeave(object sender, System.EventArgs e)
		{
			NavPaneCaption.Visible = false;
		}

		/// <summary>
		/// Scrolls to and selects the row that matches the click position, using the same mapping
		/// as the hover caption.
		/// </summary>
		private void NavigatorBookMark_Click(object sender, System.EventArgs e) 
		{
			MouseEventArgs margs = e as MouseEventArgs;
			if (margs == null)
				return;

            Panel bookmark = sender as Panel;
            if (bookmark == null)
                return;

			int sizeOfModuleSelector = 0;

            IORangeInfos infos = bookmark.Tag as IORangeInfos;
            if(infos!=null)
            {
                if(this.PointsListHasHeaders)
                    sizeOfModuleSelector += (infos.Index * m_numOfHeadersLines);
            }

            int rowIndex = GetRowIndexFromNavPanePosition(bookmark.Location.Y + margs.Y, sizeOfModuleSelector);

            // The row is added to the selection without clearing it first.
            IOListView.SelectedIndices.Add(rowIndex);
            IOListView.EnsureVisible(rowIndex);
			IOListView.Focus();

		}

		#endregion

        #region Points Value Edition

		/// <summary>
		/// Base sheets are read-only. Overriding this to return true enables the edit box when the
		/// controller is online.
		/// </summary>
		protected virtual bool CanEditIO()
		{
			return false;
		}

        /// <summary>
        /// Opens the edit box over column 2 of the one selected row, filled with its current text
        /// and fully selected.
        /// </summary>
        private void IOListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (!m_controller.IsOnline)
                return;

            if (!CanEditIO())
                return;

            try 
            {
				if(IOListViewSelectedItemsCount() == 1)
				{
					// Freezes the virtual item cache while editing, so the selected row's item is
					// not rebuilt under the edit box. Scrolling or resizing clears it.
					m_inhibitCacheRefresh = true;

					ListViewItem.ListViewSubItem subItem = IOListViewSelectedItem().SubItems[C_IOTextBoxEditColumn];
					IOTextBoxSetText(subItem.Text);
					IOTextBoxSetup(subItem);
					this.IOTextBox.SelectAll();

					IOTextBoxShow(true);				
				}
			}
            catch (Exception) 
            {
                int iLocal =0;
                iLocal++;
            }
        }

        private void IOTextBox_GotFocus(object sender, EventArgs e)
        {
            IOTextBox.SelectAll();
        }

        /// <summary>
        /// Base accepts any text. An override returning false keeps the edit box open and, through
        /// Validating, keeps focus in it.
        /// </summary>
        protected virtual bool Validate(string value) {
            return true;
        }

        /// <summary>
        /// Return commits the text and moves to the next point only if the commit is accepted.
        /// Escape clears the editing flag, so the next commit writes nothing.
        /// </summary>
        private void IOTextBox_KeyUp(object sender, KeyEventArgs e) 
        {
			if(e.KeyCode == Keys.Return)
			{
				if(IOTextBoxValueChangeRequest()==false)
					return;
				
				IOTextBoxMoveNext();
			}
			else if (e.KeyCode == Keys.Escape)
				m_valueEditing = false;
			else
				m_valueEditing = true;
        }

        

		/// <summary>
		/// Positions the panel on the cell bounds, one pixel shorter, and indents the text box 6
		/// pixels inside it.
		/// </summary>
		private void IOTextBoxSetup(ListViewItem.ListViewSubItem item) 
		{
            int marginLeft = 6;
			Rectangle bounds = item.Bounds;
			IOTextBoxPanel.Location = bounds.Location;
			IOTextBoxPanel.Size = new Size(bounds.Size.Width, bounds.Size.Height-1);
			IOTextBox.Location = new Point(marginLeft, 2);
			IOTextBox.Size = bounds.Size;
		}

		private void IOTextBoxShow(bool show) 
		{
			IOTextBoxPanel.Visible = show;
		}

		/// <summary>
		/// Only a visible panel is raised, so a hidden editor does not change the z-order.
		/// </summary>
		private void IOTextBoxBringToFront() 
		{
			if(IOTextBoxPanel.Visible)
				IOTextBoxPanel.BringToFront();
		}

		private void IOTextBoxSetText(string text) 
		{
			IOTextBox.Text = text;
		}

		/// <summary>
		/// Selects the row after the current one, skipping a module header by jumping to its first
		/// point. When the next row lies past all ranges, selection wraps to the first point row.
		/// </summary>
		private void IOTextBoxMoveNext() 
		{
            if (!IOTextBox.Visible || IOListViewSelectedItemsCount() == 0)
				return;	

			int nextIndex = IOListViewSelectedItem().Index+1;

			bool stillInRange = false;
			int currentRange = 0;

			foreach (KeyValuePair<int, IORangeInfos> pair in m_ranges) 
			{
                if(this.PointsListHasHeaders) 
                {
				    // currentRange tracks the row index where each range's header sits as the loop
				    // advances through the ranges.
				    if((nextIndex>=currentRange) && (nextIndex<currentRange+m_numOfHeadersLines)) // start header
				    {
					    // current index was on the header, jump to 1st downloaded line
					    nextIndex = currentRange + m_numOfHeadersLines;
					    stillInRange = true;
					    break;
				    }
				    currentRange += m_numOfHeadersLines;
                }

                int iMinRange = currentRange;
                int iMaxRange = currentRange + pair.Value.Quantity - 1;

				if((nextIndex>=iMinRange) && (nextIndex<=iMaxRange))
				{
					stillInRange = true;
					break;
				}

				currentRange += pair.Value.Quantity;
			}

			if(stillInRange==false)
				nextIndex = this.PointsListHasHeaders ? m_numOfHeadersLines : 0;

            IOListViewItemSelect(nextIndex);
		}

		/// <summary>
		/// Returns false only when Validate rejects the text. Otherwise the value is written as the
		/// selected row's single point, and write errors are reported in a message box but still
		/// count as handled.
		/// </summary>
		private bool IOTextBoxValueChangeRequest() 
		{
			if (!m_valueEditing)
				return true;

			if (!Validate(IOTextBox.Text))
				return false;

			if (!IOTextBox.Visible || IOListViewSelectedItemsCount()==0)
				return true;

            try 
            {
			    int index = IOListViewSelectedItem().Index;
                // Offset plus the index within the range gives the point's linear index. For
                // example, the first point of the second module after a 4-point module is 4.
                RangeItem item = FindItem(index, this.PointsListHasHeaders);
                int start = item.Offset + item.Index;

                IOPoint[] point = new IOPoint[1];
                point[0] = GetPointValue(IOTextBox.Text);
                WriteIO(start, 1, point);
            }
            catch (Exception ex) 
            {
                MessageBox.Show(String.Format("Sorry, an error occurred while writing the IO to the RTU:\n{0}", ex.Message), "Error");
            }

			return true;
		}

        /// <summary>
        /// Cancelling keeps focus in the edit box while the entered text fails Validate.
        /// </summary>
        private void IOTextBox_Validating(object sender, CancelEventArgs e)
        {
			e.Cancel = !IOTextBoxValueChangeRequest();
        }

		#endregion

        #region IO List / Scroll Position / Refresh management

        /// <summary>
        /// Normal mode only: hit-tests just below the top edge and just above the bottom edge to
        /// find the first and last visible rows.
        /// </summary>
        private void RecomputeListViewItemsInView()
        {
            if (IOListView.VirtualMode) return;

            m_firstVisibleItemIdx = 0;
            m_lastVisibleItemIdx = 0;

            ListViewItem itemFirst = IOListView.GetItemAt(IOListView.Margin.Left, IOListView.Margin.Top + 1);
            ListViewItem itemLast = IOListView.GetItemAt(IOListView.Margin.Left, IOListView.Size.Height - (IOListView.Margin.Top + IOListView.Margin.Bottom + 2));

            m_firstVisibleItemIdx = itemFirst == null ? 0 : itemFirst.Index;
            // When no row is under the bottom probe, as in a short list, the last row counts as
            // visible.
            m_lastVisibleItemIdx = itemLast == null ? IOListViewItemsCount() - 1 : itemLast.Index;
            int itemPosition = IOListView.ScrollPosition;
        }
        /// <summary>
        /// Converts the first and last tracked rows into a linear start and count for the poller.
        /// For example, with two 10-point modules and rows covering point 7 of the first to point 3
        /// of the second, the start is 7 and the count is (10 − 7) + (3 + 1) = 7.
        /// </summary>
        private void RecomputePolledDataRange()
        {
            RangeItem itemFirst = FindItem(m_firstVisibleItemIdx, this.PointsListHasHeaders);
            if (itemFirst == null) return;
            // A header row yields index −1, so it is clamped to the range's first point.
            int firstIndex = (itemFirst.Index < 0 ? 0 : itemFirst.Index);
            RangeItem itemLast = FindItemBefore(m_lastVisibleItemIdx, this.PointsListHasHeaders);
            if (itemLast == null) return;
            int lastIndex = (itemLast.Index < 0 ? 0 : itemLast.Index);

            int polledIndex = 0;
            int polledQuantity = 0;
            foreach (KeyValuePair<int, IORangeInfos> pair in m_ranges)
            {
                if (pair.Value.Index < itemFirst.RangeInfos.Index)
                {
                    polledIndex += pair.Value.Quantity;
                }
                else if (pair.Value.Index == itemFirst.RangeInfos.Index)
                {
                    polledIndex += firstIndex;
                    if (itemLast.RangeInfos.Index == pair.Value.Index)
                    {
                        polledQuantity += (lastIndex - firstIndex + 1);
                        break;
                    }
                    else polledQuantity += (pair.Value.Quantity - firstIndex);
                }
                else
                {
                    if (itemLast.RangeInfos.Index == pair.Value.Index)
                    {
                        polledQuantity += (lastIndex + 1);
                        break;
                    }
                    else polledQuantity += pair.Value.Quantity;
                }
            }

            // The poller requests only this window, so values outside it keep their last text.
            m_dataPoller.RangeStart = polledIndex;
            m_dataPoller.RangeQuantity = polledQuantity;
        }

        private void IOListView_Resize(object sender, EventArgs e) {

            // Resizing ends the edit-time cache freeze, so the virtual cache may refill.
            m_inhibitCacheRefresh = false;

            if (IOListView.VirtualMode)
                IOListViewInvalidateCache();
            else
            {
                RecomputeListViewItemsInView();
                RecomputePolledDataRange();
            }

            // Keeps the navigator strip the same height as the list.
            NavigatorPanel.Height = IOListView.Height;

            AdjustColumns();            

            if (IOTextBox.Visible)
                RepositionEditTextBox();
        }

        /// <summary>
        /// In virtual mode the polled range follows the item cache refill instead of hit-testing.
        /// </summary>
        private void IOListView_OnScroll(object sender, ScrollEventArgs e) {

            m_inhibitCacheRefresh = false;

            if (IOTextBox.Visible)
                RepositionEditTextBox();

            if (IOListView.VirtualMode) return;

            RecomputeListViewItemsInView();
            RecomputePolledDataRange();
        }

        #endregion

		
		#region View mode management

		/// <summary>
		/// Checking Raw fires ViewAsChanged, which sets the mode to Raw. The buttons are then
		/// hidden, so the mode cannot be changed from this sheet.
		/// </summary>
		private void InitViewMode()
		{
			rbRaw.Checked = true;

			rbRaw.Visible = false;
			rbMetered.Visible = false;
			rbPercentage.Visible = false;
		}

		/// <summary>
		/// The mode affects only values formatted after the change; rows already shown keep their
		/// text until the next batch.
		/// </summary>
		private void ViewAsChanged(object sender, EventArgs e) 
		{
			if (rbMetered.Checked)
				m_viewMode = AnaloguesViewMode.Metered;
			else if (rbPercentage.Checked)
				m_viewMode = AnaloguesViewMode.Percentage;
			else
				m_viewMode = AnaloguesViewMode.Raw;
        }
        
		#endregion

		#region Analogues conversion functions

        /// <summary>
        /// Scales the full 16-bit raw span to 0–100. For example, 32767 / 655.35 ≈ 50.0.
        /// </summary>
        public double AnalogRawToPercent(int anlRaw) 
		{
            double u = (double)anlRaw;
            u = u / 655.35;
            return u;
        }

        /// <summary>
        /// For example, 65535 gives 5.0 for "0-5V", 10.0 for "0-10V" and 20.0 for "0-20mA". For
        /// "4-20mA", 65535 / 4096 + 4 ≈ 20.0. Unknown range text is treated as "0-20mA".
        /// </summary>
        public double AnalogRawToMetered(string range, int anlRaw) 
		{
            double u = (double)anlRaw;
            switch(range) 
			{
                case C_Range0to5V:
                    u = u / 13107;
                    break;
                case C_Range0to10V:
                    u = u / 6553.5;
                    break;
                case C_Range4to20mA:
                    u = u / 4096 + 4;
                    break;
                case C_Range0to20mA:
                default:
                    u = u / 3276.75;
                    break;
            }
            return u;
        }
        
        /// <summary>
        /// Input types use the RAI options and output types the RAO options. An index past the
        /// list, an entry of another type, or a non-analogue type falls back to the default range.
        /// </summary>
        private string GetRangeSettingsForAIOpoints(int idxPoint, AnalogueIOConfiguration aioConfig, DataType type, string defaultRange)
        {
			if(type==DataType.TYPE_TAI || type==DataType.TYPE_RAI)
			{
            if (idxPoint >= aioConfig.RAIOptions.Count)
				return defaultRange;

			AIOPointConfiguration config = aioConfig.RAIOptions[idxPoint] as AIOPointConfiguration;
			if(config == null)
				return defaultRange;

			return config.Range;
			}
			else if(type==DataType.TYPE_TAO || type==DataType.TYPE_RAO)
			{
				if (idxPoint >= aioConfig.RAOOptions.Count)
					return defaultRange;
				
				AIOPointConfiguration config = aioConfig.RAOOptions[idxPoint] as AIOPointConfiguration;
				if(config == null)
					return defaultRange;

				return config.Range;
			}
			else
				return defaultRange; // should never happen
        }

		#endregion

		#region VirtualListView/DataCache management

		private void InitVirtualListView() 
        {
            this.IOListView.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(IOListView_RetrieveVirtualItem);
            this.IOListView.CacheVirtualItems += new CacheVirtualItemsEventHandler(IOListView_CacheVirtualItems);
        }

        class RangeItem 
        {
            public int Index;           // index in all values currently polled
            public int Offset;          // offset in overall point list
            public bool IsHeader;
            public IORangeInfos RangeInfos;
        }

        /// <summary>
        /// Finds the range holding a list row. Each range's first row is its start plus one header
        /// per earlier module. For example, with headers and ranges of 4 and 3 points, row 6 gives
        /// Index 0 and Offset 4. Row 5 is the header, with Index −1. Returns null past the last
        /// range.
        /// </summary>
        private RangeItem FindItem(int itemIndex, bool withHeaders)
        {
            int offset = 0;

            foreach (KeyValuePair<int, IORangeInfos> pair in m_ranges)
            {
                IORangeInfos infos = pair.Value;

                int s0 = infos.Start;
                if (withHeaders) s0 += infos.Index;

                int ofs = pair.Value.Quantity; if (withHeaders) ofs += m_numOfHeadersLines;                
                int s1 = s0 + ofs;

                if (itemIndex >= s0 && itemIndex < s1)
                {
                    RangeItem item = new RangeItem();
                    item.Index = (itemIndex - s0) - (withHeaders ? m_numOfHeadersLines : 0);
                    item.Offset = offset;
                    item.IsHeader = (withHeaders && (itemIndex == s0));
                    item.RangeInfos = infos;
                    return item;
                }

                offset += pair.Value.Quantity;
            }

            return null;
        }
        /// <summary>
        /// Same as FindItem, but a row beyond every range gives the last point of the last range,
        /// so the polled window can end there.
        /// </summary>
        private RangeItem FindItemBefore(int itemIndex, bool withHeaders)
        {
            RangeItem itemLast = new RangeItem();
            itemLast.IsHeader = false;

            int offset = 0;
            foreach (KeyValuePair<int, IORangeInfos> pair in m_ranges)
            {
                itemLast.Index = pair.Value.Quantity-1;
                itemLast.RangeInfos = pair.Value;

                int s0 = pair.Value.Start;
                if (withHeaders) s0 += pair.Value.Index;

                int ofs = pair.Value.Quantity; if (withHeaders) ofs += m_numOfHeadersLines;                
                int s1 = s0 + ofs;

                if (itemIndex >= s0 && itemIndex < s1)
                {
                    RangeItem item = new RangeItem();
                    item.Index = (itemIndex - s0) - (withHeaders ? m_numOfHeadersLines : 0);
                    item.Offset = offset;
                    item.IsHeader = (withHeaders && (itemIndex == s0));
                    item.RangeInfos = pair.Value;
                    return item;
                }

                offset += pair.Value.Quantity;
            }

            return itemLast;
        }
        /// <summary>
        /// Labels virtual rows from the range lookup. For example, row 6 (first point of a module
        /// at start 4, module index 1) reads "{label}: 0 [5]".
        /// </summary>
        protected ListViewItem CreateVirtualListViewItem(int itemIndex) {
            RangeItem item = FindItem(itemIndex, this.PointsListHasHeaders);

            if (item.IsHeader)
                return IOListViewCreateHeader(item.RangeInfos.Description);

            int noModule = item.Index;
            int noPoint = itemIndex - item.RangeInfos.Index;

            string label = String.Format(GetPointLabelTemplate(), noModule, noPoint, itemIndex);
            return IOListViewCreateItem(label);
        }

        /// <summary>
        /// An empty cache is seeded with just the requested row. A row outside the cache triggers a
        /// refill of the same length shifted to include it.
        /// </summary>
        protected ListViewItem GetVirtualListViewItem(int itemIndex) {
            if (m_itemsCache.Length == 0) 
            {
                m_itemsCacheStartIndex = itemIndex;
                m_itemsCache = new ListViewItem[1];
                m_itemsCache[0] = CreateVirtualListViewItem(itemIndex);
                m_itemsCache[0].SubItems[1].Text = m_valuesCache[0, itemIndex];
                m_itemsCache[0].SubItems[2].Text = m_valuesCache[1, itemIndex];
            }
            if (m_itemsCache == null || itemIndex < m_itemsCacheStartIndex || itemIndex > m_itemsCacheStartIndex + m_itemsCache.Length - 1)
            {
                if (itemIndex < m_itemsCacheStartIndex)
                    IOListViewRefreshCache(itemIndex, itemIndex + m_itemsCache.Length - 1);
                else
                    IOListViewRefreshCache(itemIndex - m_itemsCache.Length + 1, itemIndex);

                // While refreshing is frozen the cache is not replaced, so the first cached item
                // is returned instead of indexing outside it.
                if (m_inhibitCacheRefresh)
                    return m_itemsCache[0];
            }

            int cachedItemIndex = itemIndex - m_itemsCacheStartIndex;
			return m_itemsCache[cachedItemIndex];
		}

        /// <summary>
        /// Window of prebuilt items for rows m_itemsCacheStartIndex onward. Replaced wholesale by
        /// each refill and emptied on resize.
        /// </summary>
        ListViewItem[] m_itemsCache = new ListViewItem[0];
        int m_itemsCacheStartIndex = 0;

        /// <summary>
        /// If building the item throws, e.Item is left unset for that row.
        /// </summary>
        void IOListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e) 
        {
            int itemIndex = e.ItemIndex;
            try {
                e.Item = GetVirtualListViewItem(e.ItemIndex);
            }
            catch (Exception ) {
                int z = 0;
                z++;
            }
        }

        private void IOListViewInvalidateCache() 
        {
            m_itemsCache = new ListViewItem[0];
        }

        /// <summary>
        /// Set while a point is being edited, and cleared by scroll and resize. While set,
        /// IOListViewRefreshCache does nothing.
        /// </summary>
        bool m_inhibitCacheRefresh = false;

        /// <summary>
        /// Last value text per row for the two value columns. It outlives the item cache, so
        /// rebuilt items show the last values.
        /// </summary>
        string[,] m_valuesCache = new string[2, C_IOCount];

        /// <summary>
        /// Ignores requests already covered by the current window.
        /// </summary>
        void IOListView_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e) 
        {
            if (m_itemsCache != null)
            {
                if (e.StartIndex >= m_itemsCacheStartIndex && e.EndIndex < m_itemsCacheStartIndex + m_itemsCache.Length)
                    return;
            }

            IOListViewRefreshCache(e.StartIndex, e.EndIndex);
        }

        /// <summary>
        /// Rebuilds the cache as a window at least as long as the current one, anchored at the side
        /// that needs extending. For example, a cache over 100–129 asked for 140–150 keeps length
        /// 30 and becomes 121–150.
        /// </summary>
        private void IOListViewRefreshCache(int startIndex, int endIndex) 
        {
            if (m_inhibitCacheRefresh) return;

            int c = (endIndex - startIndex) + 1;
            
            if (startIndex >= m_itemsCacheStartIndex && endIndex < m_itemsCacheStartIndex + m_itemsCache.Length)
                return;

            int ii = Math.Max(c, m_itemsCache.Length);
            if (startIndex < m_itemsCacheStartIndex)
            {
                endIndex = startIndex + (ii - 1);
            }
            else if (endIndex > m_itemsCacheStartIndex + m_itemsCache.Length - 1)
            {
                startIndex = endIndex - (ii - 1);
            }
            else
            {
                endIndex = startIndex + (ii - 1);
            }

            m_itemsCache = new ListViewItem[ii];
            for (int i = 0; i < ii; i++)
            {
                m_itemsCache[i] = CreateVirtualListViewItem(startIndex + i);
                m_itemsCache[i].SubItems[1].Text = m_valuesCache[0, startIndex + i];
                m_itemsCache[i].SubItems[2].Text = m_valuesCache[1, startIndex + i];
            }
            m_itemsCacheStartIndex = startIndex;


            // In virtual mode the cached window doubles as the visible range, so the poller is
            // retargeted after every refill.
            m_firstVisibleItemIdx = m_itemsCacheStartIndex;
            m_lastVisibleItemIdx = m_itemsCacheStartIndex + ii - 1;
            RecomputePolledDataRange();
        }
		#endregion

    }

}
