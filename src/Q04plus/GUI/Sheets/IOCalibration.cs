/*
 * Calibrates analogue points in a property grid. The user steps through each point's two reading
 * rows while a DataPoller writes live ADC readings into the selected row. Subclasses draw the rows
 * through PopulateView and DrawIOList, and they map point indices to model objects through
 * GetPointReference and GetPointsCollection. Each point takes three consecutive property ids from
 * 1 (description, Value1, Value2), so GetPointValueIndex can turn an id back into a point index
 * and value slot. The shared state is m_polledPropertyId (the row being read), m_backupValue (that
 * row's value before reading) and m_calibrationChanged (which drives the save prompts). Keys, the
 * Start/Stop buttons and RTU events start, move and stop polling, and poller callbacks are
 * marshalled to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;
using IOPoint = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO.IOPoint;
using DataType = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO.DataType;
using RtuSpecificModel = Workbench.Q04plus.Model.RtuSpecific;
using AIOPointCalibrationModel = Workbench.Q04plus.Model.AIOPointCalibration;
using AIOPointModel = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO.AIOPoint;
using IOPointConfigurationModel = Workbench.Q04plus.Model.IOPointConfiguration;

namespace Workbench.Q04plus.GUI.Sheets
{
    /// <summary>
    /// This class is the base class for the IO calibration sheets
    /// </summary>
    public abstract class IOCalibration : Base
    {
        #region PointValueIndex Class

        /// <summary>
        /// Pairs a point's index in the calibration list with the value slot of a grid row: 1 for
        /// Value1, 2 for Value2, and -1 for the point's description row.
        /// </summary>
        class PointValueIndex
        {
            public int PointIndex;
            public int ValueIndex;
            /// <summary>
            /// GetPointValueIndex returns this very instance for out-of-range ids, and callers test
            /// it with ==, which compares references for this class, so a new object holding -1/-1
            /// would not count as invalid.
            /// </summary>
            public static PointValueIndex Invalid = new PointValueIndex { PointIndex = -1, ValueIndex = -1 };

            public PointValueIndex()
            {
            }
        }

        #endregion

        #region ViewMode Enumerator

        /// <summary>
        /// View leaves the reading rows as plain values; Calibrate gives them the "editbutton"
        /// feel, whose in-place button starts and saves polling.
        /// </summary>
        protected enum ViewMode
        {
            View,
            Calibrate
        }

        #endregion

        #region private Members

        private const string CValue1Label = "Reading at 10%";
        private const string CValue2Label = "Reading at 90%";
        private const string CValue1Name = "Value1";
        private const string CValue2Name = "Value2";
        private const string CStartPollingLabel = "Start reading";
        private const string CSavePolledValue = ".    Save    .";
        private const int CRowsOffset = 1;      // Allow for 'row added/removed' property
        private const int CNumOfRowsPerItem = 3;    // Each item consists of three properties (name, and the two values)

        /// <summary>
        /// Set by StartCalibration and cleared by StopCalibration; only while it is set do the Up
        /// and Down arrows move between reading rows.
        /// </summary>
        private bool m_calibrationIsActive;
        protected DataPoller m_poller;
        /// <summary>
        /// Grid id of the row the poller writes into, or -1 for none. CancelRead and AcceptRead act
        /// on it, so it must still name the old row until the new row has been accepted.
        /// </summary>
        private int m_polledPropertyId = -1;
        /// <summary>
        /// Drives the save prompt in SheetDeselected and the overwrite prompt in ReadButton_Click.
        /// It is cleared after a successful write, after a read, or when the sheet is left.
        /// </summary>
        private bool m_calibrationChanged = false;
        /// <summary>
        /// Value of the polled row before reading began; CancelRead writes it back and AcceptRead
        /// compares against it.
        /// </summary>
        private int m_backupValue;
        /// <summary>
        /// Keeps OnCalibration_Click from being attached more than once to an in-place button.
        /// </summary>
        private bool m_buttonHandlerIsSet;

        private System.ComponentModel.IContainer components;
        private Button WriteButton;
        private Button ReadButton;
        private Button StartButton;
        private Button StopButton;
        private Panel InstructionsPanel;
        private Label Instructions;
        private Button DefaultsButton;

        #endregion

        #region Constructors

        public IOCalibration(Q04plus owner, Model.Schema.Schema schema, int pollingInterval)
            : base(owner, schema)
        {
            InitializeComponent();

            // Start and Stop share one position, and only one is shown at a time, beginning with
            // Start.
            StopButton.Enabled = false;
            StopButton.Visible = false;

            pgSettings.NavigationKeyMode = PropertyGrid.NavigationKeyModes.ArrowKeys;
            pgSettings.CommentsVisibility = false;
            pgSettings.PropertyChanged += new PropertyGrid.PropertyChangedEventHandler(PropertyChanged);
            pgSettings.InPlaceCtrlVisible += new PropertyGrid.InPlaceCtrlVisibleEventHandler(OnInPlaceCtrlVisible);   // Used to hook up the calibration button click event        
            pgSettings.PropertySelected += new PropertyGrid.PropertySelectedEventHandler(OnPropertySelected);           // Used to move between selected properties

            Instructions.Text = ee.GetString("HelpCalibration");

            // Reads ADC values of analogue points; the subclass sets the direction and
            // SetCalibrationItem narrows the range to one point.
            m_poller = new DataPoller(ee, DataPoller.IOType.Analogue);
            m_poller.ADataViewType = DataPoller.DataViewType.Adc;
            m_poller.Interval = pollingInterval;
            m_poller.OnDataRetrieved += new ValuesRetrievedDelegate(OnPollerDataRetrieved);

            // Buttons stay disabled until OnRtuEvent reports a connection or bulk-transfer
            // availability.
            EnableButtons(false);

            SubscribeToRtuEvents(GetSheetName());
        }

        #endregion

        #region OnRtuEvent

        /// <summary>
        /// On disconnect or bulk-transfer busy, calibration ends and Start is shown.
        /// EnableButtons(false) runs after ShowStartButton, so Start ends up disabled even though
        /// ShowStartButton enables it. Connect and bulk-transfer availability enable the buttons
        /// only if bulk transfers can be done.
        /// </summary>
        public override void OnRtuEvent(RtuEvent rtuEvent)
        {
            if (rtuEvent == RtuEvent.RtuDisconnected)
            {
                StopCalibration();
                ShowStartButton();
                EnableButtons(false);
            }
            else if (rtuEvent == RtuEvent.RtuConnected)
            {
                EnableButtons(ee.CanDoBulkTransfers());
            }
            else if (rtuEvent == RtuEvent.RtuBTAvailable)
            {
                EnableButtons(ee.CanDoBulkTransfers());
            }
            else if (rtuEvent == RtuEvent.RtuBTBusy)
            {
                StopCalibration();
                ShowStartButton();
                EnableButtons(false);
            }
        }
        #endregion

        #region EnableButtons

        /// <summary>
        /// A button is enabled only when value is true and bulk transfers are possible, so
        /// EnableButtons(true) still disables all four when the RTU can't do bulk transfers.
        /// </summary>
        protected void EnableButtons(bool value)
        {
            StartButton.Enabled = value && ee.CanDoBulkTransfers();
            StopButton.Enabled = value && ee.CanDoBulkTransfers();
            ReadButton.Enabled = value && ee.CanDoBulkTransfers();
            WriteButton.Enabled = value && ee.CanDoBulkTransfers();
        }
        #endregion

        #region Calibration functions

        /// <summary>
        /// Relabels the grid's current in-place button, if any, so that its next click starts
        /// reading again.
        /// </summary>
        private void StopPolling()
        {
            m_poller.Stop();

            PropInPlaceButton btn = pgSettings.InPlaceControl as PropInPlaceButton;
            if (btn != null)
                btn.ButtonText = CStartPollingLabel;
        }

        /// <summary>
        /// If the poller refuses to start, the button keeps its "Start reading" label; otherwise it
        /// shows the save label, because the next click stops the poller and keeps the reading.
        /// </summary>
        private void StartPolling()
        {
            if (!m_poller.Start())
                return;

            PropInPlaceButton btn = pgSettings.InPlaceControl as PropInPlaceButton;
            if (btn != null)
                btn.ButtonText = CSavePolledValue;
        }

        /// <summary>
        /// A running read is cancelled before m_polledPropertyId changes, so the row being left
        /// gets its backup value back. Only ids that decode to Invalid (1 and below) leave the
        /// polled row as it was. Description rows of later points are accepted and back up Value2.
        /// Polling is not restarted here.
        /// </summary>
        private void OnPropertySelected(object sender, PropertySelectedEventArgs e)
        {
            PropertyEnumerator pe = e.PropertyEnum;
            int selectedPropertyId = pe.Property.Id;

            if (m_poller.AState == DataPoller.State.Running)
                CancelRead();

            PointValueIndex pvi = GetPointValueIndex(selectedPropertyId);
            if (!SetCalibrationItem(pvi))
                return;

            m_polledPropertyId = selectedPropertyId;
        }

        private void OnPollerDataRetrieved(IOPoint[] values, int start, int quantity, DataType type)
        {
            // The poller's timer thread delivers the values; the grid is updated on the UI thread.
            if (InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once, so the poller's thread does not
                // wait for the UI.
                BeginInvoke(new ValuesRetrievedDelegate(OnPollerDataRetrieved), values, start, quantity, type);
                return;
            }
            SetValues(values, start, quantity);
        }

        /// <summary>
        /// Only values[0] is used, because SetCalibrationItem limits the poller to one point. The
        /// reading goes into whichever row m_polledPropertyId names, and nothing happens if that
        /// row is not in the grid.
        /// </summary>
        private void SetValues(IOPoint[] values, int start, int quantity)
        {
            PropertyEnumerator pe = pgSettings.FindProperty(m_polledPropertyId);
            if (pe.Property == null)
                return;

            AIOPointModel pt = values[0] as AIOPointModel;
            pe.Property.Value.SetValue(pt.Value);
        }

        #endregion

        #region Events

        /// <summary>
        /// Each selection wraps the RTU model in a fresh view model and redraws the grid in
        /// Calibrate mode before the base handler runs.
        /// </summary>
        public override void SheetSelected(object data)
        {
            RtuSpecificModel model = data as RtuSpecificModel;
            ef = new ViewModel.ViewModel();
            ef.Model = model;

            PopulateView(model, ViewMode.Calibrate);

            base.SheetSelected(data);
        }

        /// <summary>
        /// Calibration stops before the save prompt, and the changed flag is cleared whichever
        /// answer is given.
        /// </summary>
        public override void SheetDeselected()
        {
            StopCalibration();
            ShowStartButton();

            if (m_calibrationChanged)
            {
                DialogResult dr = MessageBox.Show("You have modified the calibration factors; do you want to save them to the RTU?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                    WriteDeviceSpecificConfiguration();

                m_calibrationChanged = false;
            }

            base.SheetDeselected();
        }

        /// <summary>
        /// Editing a reading row refreshes its parent description row from the tagged calibration
        /// model. Any change, tagged or not, marks the calibration as changed.
        /// </summary>
        protected override void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            object tag = e.PropertyEnum.Parent.Property.Tag;
            if (tag is AIOPointCalibrationModel)
                e.PropertyEnum.Parent.Property.Value.SetValue(PointDescription(tag as AIOPointCalibrationModel));

            m_calibrationChanged = true;
        }

        #endregion

        #region Property Grid functions

        protected virtual void PopulateView(RtuSpecificModel configuration, ViewMode viewMode)
        {
        }

        /// <summary>
        /// Draws nothing for an empty list. Otherwise it adds a root category with id 0 and then
        /// three rows per point, with ids counting from 1 and points numbered from 1. For example,
        /// index 2 with label "Analogue Input" gives "Analogue Input: 3", and an empty pointLabel
        /// gives just "3".
        /// </summary>
        protected virtual void DrawIOList(List<IOPointConfigurationModel> points, string title, string pointLabel, ViewMode viewMode)
        {
            if (points.Count == 0)
                return;

            try
            {
                PropertyEnumerator pe = pgSettings.AppendRootCategory(0, title);

                string label = pointLabel;
                if (label.Length > 0)
                    label += ": ";
                label += "{0}";

                int id = 1;
                for (int index = 0; index < points.Count; index++)
                {
                    try
                    {
                        String howtoId = String.Format(label, (index + 1));
                        // An entry that is not an AIOPointCalibration fails the cast before
                        // AppendIOPoint runs; the exception is swallowed, id does not advance and
                        // no rows are drawn for that entry.
                        AppendIOPoint(ref id, pe, (AIOPointCalibrationModel)points[index], howtoId, viewMode);
                    }
                    catch (Exception)
                    {
                    }
                }

            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Keystroke handling

        /// <summary>
        /// Keystroke handler, invoked from the form that owns this control
        /// Handles navigation through the calibration factors
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            // Escape and Return act on key release; Space, Down and Up act on key press.
            if (m.WParam == (IntPtr)Keys.Escape && m.Msg == 0x0101)     // WM_KEYUP
            {
                // Escape on release puts the backup value back and moves on to the next reading
                // row.
                CancelRead();
                MoveNext();
                return true;
            }
            else if (m.WParam == (IntPtr)Keys.Return && m.Msg == 0x0101)    // WM_KEYUP
            {
                // Return on release keeps the reading, marking the calibration changed if it
                // differs from the backup, then moves on.
                AcceptRead();
                MoveNext();
                return true;
            }
            else if (m.Msg == 0x0100 /* WM_KEYDOWN */)
            {
                if (m.WParam == (IntPtr)Keys.Space)
                {
                    AcceptRead();
                    MoveNext();
                    return false;   // false => Keyboard processing continues in the control that has focus
                }
                else if (m.WParam == (IntPtr)Keys.Escape)
                {
                    return true;    // true => Keyboard processing stops here
                }
                else if (m.WParam == (IntPtr)Keys.Down && m_calibrationIsActive)
                {
                    CancelRead();
                    MoveNext();
                    return true;    // true => Keyboard processing stops here
                }
                else if (m.WParam == (IntPtr)Keys.Up && m_calibrationIsActive)
                {
                    CancelRead();
                    MovePrev();
                    return true;    // true => Keyboard processing stops here
                }
            }

            // Other keys, and the arrows while calibration is inactive, go to the base handling so
            // the grid navigates as usual.
            return base.ProcessKeyPreview(ref m);
        }
        #endregion

        #region Button Events

        /// <summary>
        /// For an in-place button, the label is reset to "Start reading" while the poller is
        /// stopped, and the button is enabled only while online.
        /// </summary>
        protected void OnInPlaceCtrlVisible(object sender, InPlaceCtrlVisibleEventArgs e)
        {
            if (!(e.InPlaceCtrl is PropInPlaceButton))
                return;

            PropInPlaceButton btn = (PropInPlaceButton)e.InPlaceCtrl;

            if (m_poller.AState == DataPoller.State.Stopped)
                btn.ButtonText = CStartPollingLabel;

            if (!m_buttonHandlerIsSet)
            {
                btn.Click += new EventHandler(OnCalibration_Click);
                m_buttonHandlerIsSet = true;
            }

            btn.Enabled = ee.IsOnline;
        }

        /// <summary>
        /// A click starts polling when the poller is stopped and the RTU is online. Otherwise it
        /// stops polling and marks the calibration changed, which saves the value last written by
        /// the poller. Either way it then backs up the row's current model value.
        /// </summary>
        private void OnCalibration_Click(object sender, EventArgs e)
        {
            PropInPlaceButton btn = sender as PropInPlaceButton;
            PropertyEnumerator pe = btn.OwnerPropertyEnumerator;

            // Toggle pollng
            if (m_poller.AState == DataPoller.State.Stopped && ee.IsOnline)
                StartPolling();
            else
            {
                StopPolling();
                m_calibrationChanged = true;
            }

            // Save current read value in case of cancel read
            int propertyId = pe.Property.Id;

            // Compute index to original value
            int rowId = (propertyId - CRowsOffset) / CNumOfRowsPerItem;
            // Worked example: property id 6 gives rowId (6-1)/3 = 1 and rowItem 6-3-1 = 2, i.e.
            // Value2 of the second point; rowItem 1 selects Value1 and anything else selects
            // Value2.
            int rowItem = propertyId - (rowId * CNumOfRowsPerItem) - CRowsOffset;

            AIOPointCalibrationModel data1 = GetPointReference(rowId);
            m_backupValue = (rowItem == 1 ? data1.Value1 : data1.Value2);

            // The backup is taken a second time from GetPointsCollection, and this second
            // assignment is the one kept.
            AIOPointCalibrationModel data = GetPointsCollection()[rowId] as AIOPointCalibrationModel;
            m_backupValue = (rowItem == 1 ? data.Value1 : data.Value2);

        }

        /// <summary>
        /// The base version returns an empty description; PropertyChanged calls it again after each
        /// edit to refresh the description row.
        /// </summary>
        protected virtual string PointDescription(AIOPointCalibrationModel dataPoint)
        {
            return "";
        }

        /// <summary>
        /// Appends an expanded description row with the "none" feel, then Value1 and Value2 rows
        /// bound to the point's properties of those names, all tagged with the point. Example: id 4
        /// on entry creates rows 4, 5 and 6, leaving id at 7, which is also returned.
        /// </summary>
        protected int AppendIOPoint(ref int id, PropertyEnumerator categoryEnum, AIOPointCalibrationModel dataPoint, string pointLabel, ViewMode viewMode)
        {
            PropertyEnumerator item1 = pgSettings.AppendManagedProperty(categoryEnum, id++, pointLabel, typeof(string), PointDescription(dataPoint), "A comment");
            item1.Property.Tag = dataPoint;
            item1.Property.Feel = pgSettings.GetRegisteredFeel("none");
            pgSettings.ExpandProperty(item1, true);

            PropertyEnumerator item2 = null;
            item2 = pgSettings.AppendProperty(item1, id++, CValue1Label, dataPoint, CValue1Name, "Comment");
            item2.Property.Tag = dataPoint;
            if (viewMode == ViewMode.Calibrate)
                item2.Property.Feel = pgSettings.GetRegisteredFeel("editbutton");

            item2 = pgSettings.AppendProperty(item1, id++, CValue2Label, dataPoint, CValue2Name, "Comment");
            item2.Property.Tag = dataPoint;
            if (viewMode == ViewMode.Calibrate)
                item2.Property.Feel = pgSettings.GetRegisteredFeel("editbutton");

            return id;
        }

        #endregion

        #region PropertyGrid helpers functions

        /// <summary>
        /// Polling stops before the first reading row is chosen; in DrawIOList's layout that row is
        /// id 2. Returns false when no row decodes to a point, and in that case
        /// m_calibrationIsActive stays set.
        /// </summary>
        private bool StartCalibration()
        {
            m_calibrationIsActive = true;
            StopPolling();

            // Find the first item that can be calibrated
            int firstPointPropertyId = GetFirstPointPropertyId();

            // Check boundaries
            PointValueIndex pvi = GetPointValueIndex(firstPointPropertyId);
            if (!SetCalibrationItem(pvi))
                return false;

            // Select the first item in the page
            pgSettings.SelectProperty(pgSettings.FindProperty(firstPointPropertyId));

            // Set before StartPolling so that the first reading goes into the selected row.
            m_polledPropertyId = firstPointPropertyId;
            StartPolling();

            return true;
        }

        private void StopCalibration()
        {
            m_calibrationIsActive = false;
            StopPolling();
        }

        private void SaveCalibration()
        {
            StopPolling();
        }

        /// <summary>
        /// Stops polling and writes the backup into the polled row, skipping the write when that
        /// row can't be found.
        /// </summary>
        private void CancelRead()
        {
            StopPolling();

            PropertyEnumerator pe = pgSettings.FindProperty(m_polledPropertyId);
            if (pe != pe.RightBound && pe.Property != null && pe.Property.Value != null)
                pe.Property.Value.SetValue(m_backupValue);
        }

        /// <summary>
        /// The poller's reading is already in the row, so accepting only decides whether the
        /// calibration counts as changed. Polling is stopped by MoveNext, which every caller runs
        /// next.
        /// </summary>
        private void AcceptRead()
        {
            PropertyEnumerator pe = pgSettings.FindProperty(m_polledPropertyId);
            if (pe != pe.RightBound && pe.Property != null && pe.Property.Value != null && ((int)pe.Property.Value.GetValue() != m_backupValue))
                m_calibrationChanged = true;
        }
        #endregion

        #region private Helpers

        /// <summary>
        /// If there is no further reading row, the selection stays put and polling stays stopped,
        /// so moving past the last Value2 ends reading.
        /// </summary>
        private bool MoveNext()
        {
            StopPolling();

            int nextPointPropertyId = GetNextPointPropertyId(m_polledPropertyId);
            PointValueIndex pvi = GetPointValueIndex(nextPointPropertyId);
            bool result = SetCalibrationItem(pvi);
            if (!result)
                return false;   // Remain on the last item

            pgSettings.SelectProperty(pgSettings.FindProperty(nextPointPropertyId));

            m_polledPropertyId = nextPointPropertyId;
            StartPolling();

            return true;
        }

        /// <summary>
        /// From the first reading row, the backward search passes description row 1 and category 0,
        /// both Invalid, reaches the left bound and returns false with polling stopped.
        /// </summary>
        private bool MovePrev()
        {
            StopPolling();

            int prevPointPropertyId = GetPrevPointPropertyId(m_polledPropertyId);
            PointValueIndex pvi = GetPointValueIndex(prevPointPropertyId);
            bool result = SetCalibrationItem(pvi);
            if (!result)
                return false;   // Remain on the first item

            pgSettings.SelectProperty(pgSettings.FindProperty(prevPointPropertyId));

            m_polledPropertyId = prevPointPropertyId;
            StartPolling();

            return true;
        }

        /// <summary>
        /// Narrows the poller to one point and backs up that point's model value. ValueIndex 1
        /// takes Value1, while 2 and -1 both take Value2. Invalid is rejected with nothing changed.
        /// </summary>
        private bool SetCalibrationItem(PointValueIndex pvi)
        {
            if (pvi == PointValueIndex.Invalid)
                return false;

            m_poller.RangeStart = pvi.PointIndex;
            m_poller.RangeQuantity = 1;

            AIOPointCalibrationModel data = GetPointReference(pvi.PointIndex);
            m_backupValue = (pvi.ValueIndex == 1 ? data.Value1 : data.Value2);

            return true;
        }

        /// <summary>
        /// This function calculates the index of item in the datamodel and the index of the value
        /// </summary>
        private PointValueIndex GetPointValueIndex(int propertyId)
        {
            // Ids 1 and below, such as category 0 and the first description row, are Invalid.
            if (propertyId <= CRowsOffset)
                return PointValueIndex.Invalid;

            int relPosition = propertyId - CRowsOffset;
            int rowId = relPosition / CNumOfRowsPerItem;    // Integer division is intended

            // Worked example: id 5 gives rel 4, row 1, rem 1, so point 1 Value1; id 4 gives rel 3,
            // rem 0, so point 1's description row.
            int rem = relPosition % CNumOfRowsPerItem;
            if (rem == 0)
                return new PointValueIndex { PointIndex = rowId, ValueIndex = -1 };     // Don't care valueIndex

            // Here rowItem always equals rem, so it is 1 or 2.
            int rowItem = relPosition - (rowId * CNumOfRowsPerItem);
            return new PointValueIndex { PointIndex = rowId, ValueIndex = rowItem };
        }

        private int GetSelectedProperty()
        {
            return pgSettings.SelectedPropertyEnumerator.Property.Id;
        }

        /// <summary>
        /// Walks forward, skipping Invalid ids and description rows. It returns -1 when the start
        /// id isn't found or the end is reached, and GetPointValueIndex then turns -1 into Invalid.
        /// </summary>
        private int GetNextPointPropertyId(int propertyId)
        {
            PropertyEnumerator nextPE = pgSettings.FindProperty(propertyId);
            if (nextPE == pgSettings.RightBound)
                return -1;

            PointValueIndex nextPVI;
            do
            {
                nextPE.MoveNext();
                if (nextPE == pgSettings.RightBound)
                    return -1;

                nextPVI = GetPointValueIndex(nextPE.Property.Id);
            }
            while (nextPVI == PointValueIndex.Invalid || nextPVI.ValueIndex == -1);

            return nextPE.Property.Id;
        }

        /// <summary>
        /// Walks backward with the same skipping, returning -1 at the left bound or when the start
        /// id isn't found.
        /// </summary>
        private int GetPrevPointPropertyId(int propertyId)
        {
            PropertyEnumerator nextPE = pgSettings.FindProperty(propertyId);
            if (nextPE == pgSettings.RightBound)
                return -1;

            PointValueIndex nextPVI;
            do
            {
                nextPE.MovePrev();
                if (nextPE == pgSettings.LeftBound)
                    return -1;

                nextPVI = GetPointValueIndex(nextPE.Property.Id);
            }
            while (nextPVI == PointValueIndex.Invalid || nextPVI.ValueIndex == -1);

            return nextPE.Property.Id;
        }

        /// <summary>
        /// Returns the first item in enumeration order whose id is not Invalid; in DrawIOList's
        /// layout that is id 2, the first point's Value1 row. Returns -1 when none matches.
        /// </summary>
        private int GetFirstPointPropertyId()
        {
            foreach (object obj in pgSettings)
            {
                Property p = obj as Property;
                if (p != null)
                {
                    PointValueIndex pvi = GetPointValueIndex(p.Id);
                    if (pvi != PointValueIndex.Invalid)
                        return p.Id;
                }
            }

            return -1;
        }
        #endregion

        #region private GUI functions

        /// <summary>
        /// A failed write leaves the changed flag set and shows the exception message unless it is
        /// empty.
        /// </summary>
        public void WriteDeviceSpecificConfiguration()
        {
            try
            {
                ee.DeviceSpecificConfigWrite();
                m_calibrationChanged = false;
            }
            catch (Exception ex)
            {
                if (ex.Message != String.Empty)
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reloads the configuration from the RTU and redraws the grid; exceptions are not caught
        /// here.
        /// </summary>
        private void ReadDeviceSpecificConfiguration()
        {
            ee.DeviceSpecificConfigRead();
            pgSettings.Refresh();
        }

        private void ShowStartButton()
        {
            StartButton.Enabled = true;
            StartButton.Visible = true;
            StopButton.Visible = false;
        }

        private void ShowStopButton()
        {
            StopButton.Enabled = true;
            StopButton.Visible = true;
            StartButton.Visible = false;
        }
        #endregion

        #region GUI Events

        private void WriteButton_Click(object sender, EventArgs e)
        {
            WriteDeviceSpecificConfiguration();
        }

        private void ReadButton_Click(object sender, EventArgs e)
        {
            bool doit = m_calibrationChanged ? (MessageBox.Show("The calibration factors you have set will be overridden; are you sure you want to read them from the RTU?", "Question", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK) : true;
            if (doit)
            {
                ReadDeviceSpecificConfiguration();
                m_calibrationChanged = false;
            }
        }

        /// <summary>
        /// Start is disabled while StartCalibration runs and re-enabled only if that fails; on
        /// success Stop replaces it.
        /// </summary>
        private void StartButton_Click(object sender, EventArgs e)
        {
            StartButton.Enabled = false;
            if (!StartCalibration())
            {
                StartButton.Enabled = true;
                return;
            }

            ShowStopButton();
        }

        private void StopButton_Click(object sender, EventArgs e)
        {
            StopButton.Enabled = false;
            StopCalibration();
            ShowStartButton();
        }

        /// <summary>
        /// Walks every grid row from the first and writes the fixed values shown into rows named
        /// Value1 and Value2.
        /// </summary>
        private void SetDefaultCalibrationFactors()
        {
            PropertyEnumerator pe = pgSettings.FirstProperty;
            while (pe != pgSettings.RightBound)
            {
                Property prop = pe.Property;
                if (prop.Name == CValue1Name)
                    prop.Value.SetValue(98);
                else if (prop.Name == CValue2Name)
                    prop.Value.SetValue(920);
                pe.MoveNext();
            }
        }

        private void DefaultsButton_Click(object sender, EventArgs e)
        {
            MessageBox.Show("NOT IMPLEMENTED", "Information", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: Start and Stop share one position, Defaults is created hidden, and the
        /// action buttons are anchored to the bottom edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.WriteButton = new System.Windows.Forms.Button();
            this.ReadButton = new System.Windows.Forms.Button();
            this.StartButton = new System.Windows.Forms.Button();
            this.StopButton = new System.Windows.Forms.Button();
            this.InstructionsPanel = new System.Windows.Forms.Panel();
            this.Instructions = new System.Windows.Forms.Label();
            this.DefaultsButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.InstructionsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Size = new System.Drawing.Size(471, 197);
            // 
            // WriteButton
            // 
            this.WriteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.WriteButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.WriteButton.Location = new System.Drawing.Point(132, 361);
            this.WriteButton.Name = "WriteButton";
            this.WriteButton.Size = new System.Drawing.Size(109, 23);
            this.WriteButton.TabIndex = 39;
            this.WriteButton.Text = "Write To RTU";
            this.WriteButton.UseVisualStyleBackColor = true;
            this.WriteButton.Click += new System.EventHandler(this.WriteButton_Click);
            // 
            // ReadButton
            // 
            this.ReadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ReadButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.ReadButton.Location = new System.Drawing.Point(7, 361);
            this.ReadButton.Name = "ReadButton";
            this.ReadButton.Size = new System.Drawing.Size(119, 23);
            this.ReadButton.TabIndex = 40;
            this.ReadButton.Text = "Read From RTU";
            this.ReadButton.UseVisualStyleBackColor = true;
            this.ReadButton.Click += new System.EventHandler(this.ReadButton_Click);
            // 
            // StartButton
            // 
            this.StartButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.StartButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.StartButton.Location = new System.Drawing.Point(340, 361);
            this.StartButton.Name = "StartButton";
            this.StartButton.Size = new System.Drawing.Size(119, 23);
            this.StartButton.TabIndex = 41;
            this.StartButton.Text = "Start Calibration";
            this.StartButton.UseVisualStyleBackColor = true;
            this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
            // 
            // StopButton
            // 
            this.StopButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.StopButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.StopButton.Location = new System.Drawing.Point(340, 361);
            this.StopButton.Name = "StopButton";
            this.StopButton.Size = new System.Drawing.Size(119, 23);
            this.StopButton.TabIndex = 42;
            this.StopButton.Text = "Stop Calibration";
            this.StopButton.UseVisualStyleBackColor = true;
            this.StopButton.Click += new System.EventHandler(this.StopButton_Click);
            // 
            // InstructionsPanel
            // 
            this.InstructionsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.InstructionsPanel.Controls.Add(this.Instructions);
            this.InstructionsPanel.Location = new System.Drawing.Point(4, 235);
            this.InstructionsPanel.Name = "InstructionsPanel";
            this.InstructionsPanel.Size = new System.Drawing.Size(464, 120);
            this.InstructionsPanel.TabIndex = 43;
            // 
            // Instructions
            // 
            this.Instructions.AutoSize = true;
            this.Instructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.75F);
            this.Instructions.Location = new System.Drawing.Point(14, 15);
            this.Instructions.Name = "Instructions";
            this.Instructions.Size = new System.Drawing.Size(0, 15);
            this.Instructions.TabIndex = 0;
            // 
            // DefaultsButton
            // 
            this.DefaultsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DefaultsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.DefaultsButton.Location = new System.Drawing.Point(247, 361);
            this.DefaultsButton.Name = "DefaultsButton";
            this.DefaultsButton.Size = new System.Drawing.Size(87, 23);
            this.DefaultsButton.TabIndex = 44;
            this.DefaultsButton.Text = "Defaults";
            this.DefaultsButton.UseVisualStyleBackColor = true;
            this.DefaultsButton.Visible = false;
            this.DefaultsButton.Click += new System.EventHandler(this.DefaultsButton_Click);
            // 
            // IOCalibration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.DefaultsButton);
            this.Controls.Add(this.StopButton);
            this.Controls.Add(this.StartButton);
            this.Controls.Add(this.ReadButton);
            this.Controls.Add(this.WriteButton);
            this.Controls.Add(this.InstructionsPanel);
            this.Name = "IOCalibration";
            this.Controls.SetChildIndex(this.InstructionsPanel, 0);
            this.Controls.SetChildIndex(this.WriteButton, 0);
            this.Controls.SetChildIndex(this.pgSettings, 0);
            this.Controls.SetChildIndex(this.lblTitle, 0);
            this.Controls.SetChildIndex(this.ReadButton, 0);
            this.Controls.SetChildIndex(this.StartButton, 0);
            this.Controls.SetChildIndex(this.StopButton, 0);
            this.Controls.SetChildIndex(this.DefaultsButton, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.InstructionsPanel.ResumeLayout(false);
            this.InstructionsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Read-only view of m_calibrationChanged.
        /// </summary>
        public bool CalibrationChanged
        {
            get { return m_calibrationChanged; }
        }

        /// <summary>
        /// Maps a point index decoded by GetPointValueIndex to the subclass's calibration list.
        /// </summary>
        protected abstract AIOPointCalibrationModel GetPointReference(int idx);
        protected abstract List<IOPointConfigurationModel> GetPointsCollection();
    }
}
