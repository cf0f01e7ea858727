/*
 * Presents a Modbus TCP client's polling interval, request gap, request timeout and maximum
 * attempts as property grid rows. Every row reads and writes the Model.ModbusClient that Data
 * casts from the shared m_model field, so an edit reaches the model at once. Data must be set
 * before the grid shows the object. The three timing rows get an ms unit from companion Unit
 * properties linked by ValueAddedToProperty. Max Attempts is a plain count and has no unit.
 */
using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    /// <summary>
    /// View model for the property grid: every visible property reads and writes straight through
    /// to the Model.ModbusClient held in Data. The client reaches its servers over Ethernet, so it
    /// has no serial settings of its own; the sheet hides them.
    /// </summary>
    public class ModbusClient : Master
    {
        /// <summary>
        /// The sheet sets the schema range validators on these ids.
        /// </summary>
        public const int PollingIntervalPropertyId = 25;
        /// <summary>
        /// These ids also fix the row order, since each is passed to SortedProperty as well as
        /// PropertyId: interval 25, gap 26, timeout 27, attempts 28.
        /// </summary>
        public const int RequestGapPropertyId = 26;
        public const int RequestTimeoutPropertyId = 27;
        public const int MaxAttemptsPropertyId = 28;

        #region externally managed properties

        [System.ComponentModel.Browsable(false)]
        public new Model.ModbusClient Data
        {
            // Yields null when m_model is another model type, and the properties below would then
            // throw on first access.
            get { return m_model as Model.ModbusClient; }
            set { m_model = value; }
        }

        #endregion

        #region Settings Category Timing Settings

        /// <summary>
        /// The string names the target property, so renaming PollingInterval means changing this
        /// argument as well.
        /// </summary>
        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "PollingInterval")]
        public string PollingIntervalUnit
        {
            get { return "ms"; }
        }

        /// <summary>
        /// The timing rows use the same PollSettingsLabel category and order constant as IPBMaster,
        /// so they group together in the grid.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedCategory(PollSettingsLabel, PollSettingsCategoryOrder)]
        [System.ComponentModel.Category(PollSettingsLabel)]
        [System.ComponentModel.DisplayName("Polling Interval")]
        [System.ComponentModel.Description("Specifies the polling interval.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.SortedProperty(PollingIntervalPropertyId)]
        [VisualHint.SmartPropertyGrid.PropertyId(PollingIntervalPropertyId)]
        public int PollingInterval
        {
            get { return Data.PollingInterval; }
            // The value is stored on the model unchanged, so the displayed milliseconds and the
            // stored value are the same number.
            set { Data.PollingInterval = value; }
        }

        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "RequestGap")]
        public string RequestGapUnit
        {
            get { return "ms"; }
        }

        [VisualHint.SmartPropertyGrid.SortedCategory(PollSettingsLabel, PollSettingsCategoryOrder)]
        [System.ComponentModel.Category(PollSettingsLabel)]
        [System.ComponentModel.DisplayName("Request Gap")]
        [System.ComponentModel.Description("Specifies the request gap.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.SortedProperty(RequestGapPropertyId)]
        [VisualHint.SmartPropertyGrid.PropertyId(RequestGapPropertyId)]
        public int RequestGap
        {
            get { return Data.RequestGap; }
            set { Data.RequestGap = value; }
        }

        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "RequestTimeout")]
        public string RequestTimeoutUnit
        {
            get { return "ms"; }
        }

        [VisualHint.SmartPropertyGrid.SortedCategory(PollSettingsLabel, PollSettingsCategoryOrder)]
        [System.ComponentModel.Category(PollSettingsLabel)]
        [System.ComponentModel.DisplayName("Request Timeout")]
        [System.ComponentModel.Description("Specifies the request timeout.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.SortedProperty(RequestTimeoutPropertyId)]
        [VisualHint.SmartPropertyGrid.PropertyId(RequestTimeoutPropertyId)]
        public int RequestTimeout
        {
            get { return Data.RequestTimeout; }
            set { Data.RequestTimeout = value; }
        }

        /// <summary>
        /// Uses the plain edit feel and no unit look, unlike the three timing rows above.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedCategory(PollSettingsLabel, PollSettingsCategoryOrder)]
        [System.ComponentModel.Category(PollSettingsLabel)]
        [System.ComponentModel.DisplayName("Max Attempts")]
        [System.ComponentModel.Description("Specifies the maximum number of attempts.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("edit")]
        [VisualHint.SmartPropertyGrid.SortedProperty(MaxAttemptsPropertyId)]
        [VisualHint.SmartPropertyGrid.PropertyId(MaxAttemptsPropertyId)]
        public int MaxAttempts
        {
            get { return Data.MaxAttempts; }
            // The model starts this at 3 unless the schema supplies another default.
            set { Data.MaxAttempts = value; }
        }

        #endregion
    }
}
