/*
 * Shows an RTU's system data in a property grid and a clock label, with buttons that clear
 * counters, set the clock, load defaults or reboot. On selection it binds a ViewModel.Overview to
 * the grid, fills it from the SystemData passed in, reads the full state once and starts a
 * one-second Windows Forms timer. Each tick reads the clock, and every fifth tick also reads the
 * values that change. SetData moves itself onto the UI thread, copies each reading into the view
 * model and builds the current-errors category on its first call after selection. Connection and
 * bulk-transfer events start and stop the timer. Load defaults and reboot go through a shared
 * Yes/No slide panel whose Yes button's Tag records which action was asked for.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Workbench.Q04plus.GUI.Sheets.ViewModel;

namespace Workbench.Q04plus.GUI.Sheets
{
    public partial class Overview : Base
    {
        #region Fields

        /// <summary>
        /// Used both as the name given to SubscribeToRtuEvents and as the sheet key when looking up
        /// help text for the error rows.
        /// </summary>
        private const string CSheetName = "Overview";
        private const int C_RtuClockPollRate = 1000; // 1 second
        private const int C_RtuStatePollRateDivider = 5; // Every 5 times the clock is read
        /// <summary>
        /// Only the id asked for; AddCurrentErrorsSection keeps the id the grid hands back in
        /// m_currentErrorsCategoryId, and later lookups use that one.
        /// </summary>
        private const int C_ErrorsCategoryId = 20;
        /// <summary>
        /// Text shown in an error row whose flag is false; CErrorSet is shown when the flag is
        /// true.
        /// </summary>
        private const string CErrorClear = "Ok";
        private const string CErrorSet = "Error";

        private System.Windows.Forms.Timer m_statePollerTimer;
        /// <summary>
        /// Holds MinValue until the first SetData with system data; ResetState does not change it.
        /// </summary>
        private DateTime _rtuTime = DateTime.MinValue;
        /// <summary>
        /// Starts at 0, so the first tick of this instance also reads the state; stopping the timer
        /// or reselecting the sheet does not reset it.
        /// </summary>
        private int m_pollsCounter;
        /// <summary>
        /// False means the next SetCurrentErrors call builds the errors category; SheetSelected
        /// clears it and AddCurrentErrorsSection sets it.
        /// </summary>
        private bool m_currentErrorsCategoryCreated;
        /// <summary>
        /// Stays -1 until the errors category exists, then holds the grid's id for it, which
        /// SetCurrentErrors passes to FindProperty.
        /// </summary>
        private int m_currentErrorsCategoryId = -1;

        #endregion

        #region Constructor

        public Overview(Q04plus owner)
        {
            // Must run first, because panelConfirm and the buttons used below are created here.
            InitializeComponent();

            ee = owner;
            ef = new ViewModel.Overview();

            panelConfirm.Visible = false;
            panelConfirm.Initialise(this);

            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;

            // The buttons start disabled; SheetSelected enables them according to ee.IsOnline, and
            // LoadComplete enables them outright.
            EnableButtons(false);
            // The timer exists from here on but only runs once SheetSelected, LoadComplete or an
            // RTU event starts it.
            StatePollerSetup();
            SubscribeToRtuEvents(CSheetName);
        }

        #endregion

        #region Base class overrides

        public override void Initialise()
        {
            pgSettings.SelectedObject = (object)ef;
        }

        public override void SheetSelected(object data)
        {
            // Data of another type gives null here, and the null is still assigned to Model;
            // SetData then returns early and changes nothing.
            Workbench.Q04plus.RtuState.SystemData systemData = data as Workbench.Q04plus.RtuState.SystemData;

            // Set the view model.
            ef.Model = systemData;

            this.pgSettings.SelectedObject = (object)ef;

            // User selected Control/RTU tab - assume errors category hasn't been created and let the SetData() method create.
            m_currentErrorsCategoryCreated = false;
            // Set the data in this sheet.
            this.SetData(data);

            // The EnableButtons from the Q04plus.cs gets disabled when users visit any menu, this enables only when the sheet is called.
            EnableButtons(ee.IsOnline);

            // Adds the once-only reads (serial number, reset counters, application and bootloader
            // info, MAC address) before the periodic reads begin.
            this.GetRtuState(true);
            StatePollerStart();
        }

        public override void SheetDeselected()
        {
            // Leaving the sheet hides any pending confirmation, so its Yes cannot be pressed
            // later, and it stops polling.
            panelConfirm.Visible = false;
            StatePollerStop();
        }

        #endregion

        #region RTU event handlng

        public override void OnRtuEvent(RtuEvent rtuEvent)
        {
            // Bulk-transfer events come with the transfer's replies, off the UI thread; the poll
            // timer is a Windows Forms timer, so it is started and stopped on the UI thread.
            if (InvokeRequired)
            {
                // Queues the same event on the UI thread and returns; the queued call then passes
                // the InvokeRequired check.
                BeginInvoke(new Action<RtuEvent>(OnRtuEvent), rtuEvent);
                return;
            }
            if (rtuEvent == RtuEvent.RtuDisconnected)
            {
                // Blanks the shown readings so that a disconnected RTU does not leave stale values
                // in the grid.
                this.ResetState();
                StatePollerStop();
            }
            else if (rtuEvent == RtuEvent.RtuConnected && ee.CanDoBulkTransfers())
            {
                // Polling restarts only when ee.CanDoBulkTransfers() is true; otherwise the timer
                // keeps its current state.
                StatePollerStart();
            }
            else if (rtuEvent == RtuEvent.RtuBTAvailable && ee.CanDoBulkTransfers())
            {
                StatePollerStart();
            }
            else if (rtuEvent == RtuEvent.RtuBTBusy)
            {
                // A busy bulk transfer stops polling until RtuBTAvailable starts it again. Any
                // other event is ignored.
                StatePollerStop();
            }
        }

        private void StatePollerSetup()
        {
            m_statePollerTimer = new System.Windows.Forms.Timer();
            // One tick every 1000 ms, and the clock is read on each tick.
            m_statePollerTimer.Interval = C_RtuClockPollRate;
            m_statePollerTimer.Tick += new EventHandler(StatePollerPoll);
            m_statePollerTimer.Stop();
        }

        private void StatePollerStart()
        {
            m_statePollerTimer.Start();
        }

        private void StatePollerStop()
        {
            m_statePollerTimer.Stop();
        }

        private void StatePollerPoll(object sender, EventArgs e)
        {
            if (ee.IsOnline == false)
            {
                // Going offline stops polling from inside the tick; an event, SheetSelected or
                // LoadComplete must start it again.
                m_statePollerTimer.Stop();
            }
            else // Connected to a device
            {
                // Clock 
                ee.ReadRTCTime();

                // Trace with a divider of 5: a counter of 0 reads the state and sets 4, then 4, 3,
                // 2 and 1 count down, so the state is read on ticks 1, 6, 11 and so on, every 5
                // seconds.
                if (m_pollsCounter == 0)
                {
                    // Periodic reads skip the startup set and fetch only temperature, supply
                    // voltage, current errors and run hours.
                    this.GetRtuState(false);
                    m_pollsCounter = C_RtuStatePollRateDivider - 1;
                }
                else
                {
                    m_pollsCounter--;
                }
            }
        }
        #endregion

        #region RTU data handling

        public bool GetRtuState(bool startup)
        {
            bool result;

            // When offline it returns false without sending any request.
            if (ee.IsOnline == false)
            {
                return false;
            }

            Workbench.Q04plus.Comms.WorkbenchProtocol.Result protocolResult = new Workbench.Q04plus.Comms.WorkbenchProtocol.Result();

            if (startup)
            {
                protocolResult = ee.ReadRTCTime();
                protocolResult = ee.ReadSerialNumber();
                protocolResult = ee.ReadResetCounters();
                protocolResult = ee.ReadApplicationInfo();
                protocolResult = ee.ReadBootloaderInfo();
                protocolResult = ee.ReadMACAddress();
            }

            protocolResult = ee.ReadBoardTemperature();
            protocolResult = ee.ReadSupplyVoltage();
            protocolResult = ee.ReadCurrentErrors();
            protocolResult = ee.ReadRunHours();
            // Each read overwrites protocolResult, so the result reflects only ReadRunHours, the
            // last read; earlier results do not affect it.
            result = !protocolResult.IsError();
            return result;
        }
        private ViewModel.Overview GetModel()
        {
            // Returns null if ef holds any other type; SetData checks for that.
            return (this.ef as ViewModel.Overview);
        }

        public void SetData(object data)
        {
            // Replies arrive off the UI thread; the grid and the clock label are updated on it.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<object>(SetData), data);
                return;
            }
            Workbench.Q04plus.RtuState.SystemData systemData = data as Workbench.Q04plus.RtuState.SystemData;
            // Data that is not SystemData is ignored.
            if (systemData == null)
            {
                return;
            }

            ViewModel.Overview model = GetModel();
            if (model == null)
            {
                return;
            }

            model.SerialNo = systemData.SerialNumber;
            model.MACAddress = systemData.MACAddress;
            model.ApplicationVersion = systemData.ApplicationInfo.Version;
            model.ApplicationIssueNum = systemData.ApplicationInfo.Issue.ToString();
            model.ApplicationBuildDate = systemData.ApplicationInfo.BuildDate;
            model.BootloaderVersion = systemData.BootloaderInfo.Version;
            // All three temperatures are cast to int before they reach the view model.
            model.MaxTemperature = (int)systemData.Temperature.Max;
            model.MinTemperature = (int)systemData.Temperature.Min;
            model.Temperature = (int)systemData.Temperature.Current;
            model.SupplyVoltage = (float)systemData.SupplyVoltage;
            // Kept for the clock label, which is set after the grid refresh.
            _rtuTime = systemData.RTCTime;
            model.RTUUptime = systemData.RunHours;
            model.Resets = systemData.ResetCounters.Resets;

            // Builds the errors category on the first call after selection; later calls only
            // update its rows.
            SetCurrentErrors(systemData.CurrentErrors.Flags);

            this.Refresh();

            // Gives a two-digit day, an abbreviated month name, a four-digit year and 24-hour
            // time, the same layout as the label's placeholder text.
            lblRTUClock.Text = _rtuTime.ToString("dd MMM yyyy HH:mm:ss");
        }

        private void SetCurrentErrors(Dictionary<string, bool> flags)
        {
            if (!m_currentErrorsCategoryCreated)
            {
                AddCurrentErrorsSection(flags);
            }

            // Looks the category up by the id the grid assigned, which relies on
            // AddCurrentErrorsSection having run at least once.
            var categoryEnum = pgSettings.FindProperty(m_currentErrorsCategoryId);
            var propertyEnum = categoryEnum.Children;
            propertyEnum.MoveFirst();

            // Walks each child row up to RightBound; each row's Tag holds the flag key it was
            // created for.
            while (propertyEnum != categoryEnum.Children.RightBound)
            {
                // A row whose key is missing from this reply keeps its last text. A key that is
                // new in this reply gets no row, because rows are only added when the category is
                // built.
                if (flags.ContainsKey((string)propertyEnum.Property.Tag))
                {
                    propertyEnum.Property.Value.SetValue(flags[(string)propertyEnum.Property.Tag] ? CErrorSet : CErrorClear);
                }
                propertyEnum.MoveNext();
            }
        }

        private void AddCurrentErrorsSection(Dictionary<string, bool> errorFlags)
        {
            var rootcat = pgSettings.AppendRootCategory(C_ErrorsCategoryId, ee.GetString("Sheet_Overview_Category_Errors"));
            m_currentErrorsCategoryId = rootcat.Property.Id;
            m_currentErrorsCategoryCreated = true;

            int index = 0;
            // Rows follow the dictionary's enumeration order, and index counts 0, 1, 2 and so on
            // as it is passed to AppendManagedProperty.
            foreach (var pair in errorFlags)
            {
                var props = pgSettings.AppendManagedProperty(rootcat, index++, ee.GetString(pair.Key), typeof(string),
                    (pair.Value ? CErrorSet : CErrorClear), ee.GetPropertyHelpText(CSheetName, pair.Key));
                // The key, not the display text, is kept in Tag so that SetCurrentErrors can match
                // rows against later flag dictionaries.
                props.Property.Tag = pair.Key;
            }
        }

        #endregion

        #region RTU ui handling

        private void EnableButtons(bool enable)
        {
            // Only the five action buttons change here; the Yes and No buttons on the confirmation
            // panel are not touched.
            this.btnClearResets.Enabled = enable;
            this.btnSyncClock.Enabled = enable;
            this.btnClearTemps.Enabled = enable;
            this.btnFactory.Enabled = enable;
            this.RebootButton.Enabled = enable;
        }

        public override void ConnectionTerminated()
        {
            EnableButtons(false);
        }
        #endregion

        public void LoadComplete()
        {
            EnableButtons(true);

            // Polling starts only while the sheet is visible; otherwise the timer is left as it
            // is.
            if (this.Visible)
            {
                m_statePollerTimer.Start();
            }
        }

        private void btnClearResets_Click(object sender, EventArgs e)
        {
            // Reads the counters back straight after clearing them, so the shown Resets value can
            // update.
            ee.ClearResetCounters();
            ee.ReadResetCounters();
        }

        private void btnClearTemps_Click(object sender, EventArgs e)
        {
            ee.ClearBoardTemperature();
            // Re-read the temperature after a second.
            var timer = new System.Timers.Timer(1000);
            // Elapsed of a System.Timers.Timer is raised on a thread-pool thread, not the UI
            // thread, so the re-read request is sent from there.
            timer.Elapsed += rereadTimer_Elapsed;
            timer.Enabled = true;
        }
        void rereadTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var timer = sender as System.Timers.Timer;
            // The timer repeats by default, so it is disabled and disposed on its first Elapsed,
            // which makes the re-read happen once.
            timer.Enabled = false;
            timer.Dispose();
            ee.ReadBoardTemperature();
        }

        private void btnSyncClock_Click(object sender, EventArgs e)
        {
            // The PC's local time is converted to UTC before it is written.
            ee.WriteRTCTime(DateTime.Now.ToUniversalTime());
        }

        private void btnFactory_Click(object sender, EventArgs e)
        {
            this.btnEraseYes.Enabled = true;
            // Tag records which action the shared Yes button should carry out; here sender is
            // btnFactory.
            this.btnEraseYes.Tag = sender;
            this.labelConfirm.Text = "Confirming this will erase all of your RTU settings.";

            this.panelConfirm.ShowPanel();
        }

        private void btnEraseNo_Click(object sender, EventArgs e)
        {
            this.panelConfirm.HidePanel();
        }

        private void btnEraseYes_Click(object sender, EventArgs e)
        {
            // sender is btnEraseYes itself, whose Tag was set by btnFactory_Click or
            // RebootButton_Click. A Tag matching neither button only hides the panel.
            Control c = sender as Control;
            if (c.Tag == this.btnFactory)
            {
                ee.LoadDefaults();
            }
            else if (c.Tag == this.RebootButton)
            {
                ee.Reboot();
            }

            this.panelConfirm.HidePanel();
        }

        private void RebootButton_Click(object sender, EventArgs e)
        {
            this.btnEraseYes.Enabled = true;
            this.btnEraseYes.Tag = this.RebootButton;
            this.labelConfirm.Text = "Confirming you want to reboot the RTU.";

            this.panelConfirm.ShowPanel();
        }

        private void ResetState()
        {
            // Clears the view model's readings; the clock label, _rtuTime and the error rows keep
            // their last values.
            ViewModel.Overview model = ef as ViewModel.Overview;

            model.SerialNo = "";
            model.ApplicationVersion = "";
            model.ApplicationIssueNum = "";
            model.ApplicationBuildDate = "";
            model.BootloaderVersion = "";
            model.MACAddress = "";
            model.Temperature = 0;
            model.MinTemperature = 0;
            model.MaxTemperature = 0;
            model.SupplyVoltage = 0;
            model.RTUUptime = 0;
            model.Resets = 0;
            // Repaints the grid so the cleared values show.
            this.pgSettings.Refresh();
        }
    }
}
