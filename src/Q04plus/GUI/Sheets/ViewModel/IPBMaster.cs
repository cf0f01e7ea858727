/*
 * Exposes the IPB master's address and three timing values as property grid rows. Each getter and
 * setter goes straight to the model that Data casts from the shared m_model field, so Data must
 * hold a Model.IPBMaster before the grid reads any property. The Unit properties carry no model
 * data. Each one is linked by ValueAddedToProperty to the property whose name it gives, so the
 * grid shows ms beside that value.
 */
using Workbench.Q04plus.Model;
using WorkshopPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    /// <summary>
    /// View model for the property grid: every visible property reads and writes straight through
    /// to the Model.IPBMaster held in Data, so edits apply at once with no commit step.
    /// </summary>
    public class IPBMaster : Master
    {
        /// <summary>
        /// Each id is passed to both SortedProperty and PropertyId, so it sets the row's position
        /// and lets other code find the row.
        /// </summary>
        public const int ModuleGapPropertyId = 26;
        public const int PollingGapPropertyId = 27;
        public const int TimeoutPropertyId = 28;

        #region externally managed properties

        [System.ComponentModel.Browsable(false)]
        public new Model.IPBMaster Data
        {
            // Returns null when m_model holds another model type, and every property below would
            // then throw on first access.
            get { return m_model as Model.IPBMaster; }
            set { m_model = value; }
        }

        #endregion

        #region Settings Category \tConfiguration

        /// <summary>
        /// The tab is part of the category name, so every attribute that refers to this category
        /// repeats it exactly.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedProperty(AddressPropertyId)]
        [VisualHint.SmartPropertyGrid.SortedCategory("\tConfiguration", 1)]
        [System.ComponentModel.Category("\tConfiguration")]
        [System.ComponentModel.Description("Specifies the RTU's IPB address.")]
        [System.ComponentModel.DisplayName("Address")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("maskededit")]
        [VisualHint.SmartPropertyGrid.PropertyId(AddressPropertyId)]
        public int Address
        {
            get { return Data.Address; }
            set { Data.Address = value; }
        }

        #endregion

        #region Settings Category Timing Settings

        /// <summary>
        /// The value is a fixed label with no setter, so the unit cannot be edited. The string
        /// argument must match the ModuleGap property name.
        /// </summary>
        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "ModuleGap")]
        public string ModuleGapUnit
        {
            get { return "ms"; }
        }

        /// <summary>
        /// All three timing rows share the PollSettingsLabel category and its order constant, so
        /// they appear together.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedCategory(PollSettingsLabel, PollSettingsCategoryOrder)]
        [System.ComponentModel.Category(PollSettingsLabel)]
        [System.ComponentModel.DisplayName("Module Gap")]
        [System.ComponentModel.Description("Specifies the gap between the polls of two modules.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.SortedProperty(ModuleGapPropertyId)]
        [VisualHint.SmartPropertyGrid.PropertyId(ModuleGapPropertyId)]
        public int ModuleGap
        {
            get { return Data.ModuleGap; }
            // The value goes to the model as entered, with no range check or conversion here.
            set { Data.ModuleGap = value; }
        }

        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "PollingGap")]
        public string PollingGapUnit
        {
            get { return "ms"; }
        }

        [VisualHint.SmartPropertyGrid.SortedCategory(PollSettingsLabel, PollSettingsCategoryOrder)]
        [System.ComponentModel.Category(PollSettingsLabel)]
        [System.ComponentModel.DisplayName("Polling Gap")]
        [System.ComponentModel.Description("Specifies the gap between two polling cycles.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.SortedProperty(PollingGapPropertyId)]
        [VisualHint.SmartPropertyGrid.PropertyId(PollingGapPropertyId)]
        public int PollingGap
        {
            get { return Data.PollingGap; }
            set { Data.PollingGap = value; }
        }

        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "Timeout")]
        public string TimeoutUnit
        {
            get { return "ms"; }
        }

        /// <summary>
        /// Timeout is read as milliseconds, like the two gaps, as its TimeoutUnit label shows.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedCategory(PollSettingsLabel, PollSettingsCategoryOrder)]
        [System.ComponentModel.Category(PollSettingsLabel)]
        [System.ComponentModel.DisplayName("Timeout")]
        [System.ComponentModel.Description("Specifies the reply timeout.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.SortedProperty(TimeoutPropertyId)]
        [VisualHint.SmartPropertyGrid.PropertyId(TimeoutPropertyId)]
        public int Timeout
        {
            get { return Data.Timeout; }
            set { Data.Timeout = value; }
        }

        #endregion
    }
}
