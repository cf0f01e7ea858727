/*
 * Exposes a Model.ModbusMaster's settings to a SmartPropertyGrid as a view model. Each public
 * property reads and writes straight through Data to the model, while its attributes set the
 * category, sort order, editor style and validation. Address and Mode sit in a Configuration
 * category sorted first, and the timing values sit in a Timing Settings category sorted second.
 * Three of the timing values get their "ms" unit from read-only string properties linked by name.
 * Data must hold a Model.ModbusMaster before any other property is read or written.
 */
using Workbench.Q04plus.Model;
using WorkshopPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class ModbusMaster : Master
    {
        /// <summary>
        /// Used only as Mode's sort position; unlike the timing ids below, it is not also given as
        /// a PropertyId.
        /// </summary>
        public const int ModePropertyId = 5;

        /// <summary>
        /// Each of these ids is used both as the sort position and as the PropertyId of one timing
        /// property, so each must stay distinct. Values 26 to 29 keep the four properties in this
        /// order.
        /// </summary>
        public const int PollingIntervalPropertyId = 26;
        public const int RequestTimeoutPropertyId = 27;
        public const int RequestGapPropertyId = 28;
        public const int MaxAttemptsPropertyId = 29;
		#region externally managed properties

		/// <summary>
		/// Hidden from the grid. The getter uses an as-cast, so if m_model holds some other type it
		/// returns null, and every property below then throws when accessed.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public Model.ModbusMaster Data
		{
			get {
				return m_model as Model.ModbusMaster;
			}
			set{
				m_model = value;
			}
		}

		#endregion

		#region Settings Category \tConfiguration

		/// <summary>
		/// The range validator limits edits to 1 through 247, so 0 or 248 is refused and 247 is
		/// stored.
		/// </summary>
		[VisualHint.SmartPropertyGrid.SortedProperty(4)]
		[VisualHint.SmartPropertyGrid.SortedCategory("\tConfiguration", 1)]
		[System.ComponentModel.Category("\tConfiguration")]
		[System.ComponentModel.Description("Specifies the RTU's modbus address (1..247).")]
		[System.ComponentModel.DisplayName("Address")]
		[VisualHint.SmartPropertyGrid.PropertyFeel("maskededit")]
		[VisualHint.SmartPropertyGrid.PropertyValidator(typeof (PropertyValidatorRange), 1, 247)]
		public int Address
		{
			get {
				return Data.Address;
			}
			set {
				Data.Address = value;
			}
		}


        /// <summary>
        /// Uses the list editor and stores the value as a plain string on the model, so no check on
        /// the value happens here.
        /// </summary>
        [System.ComponentModel.Category("\tConfiguration")]
        [System.ComponentModel.Description("Specifies the modbus protocol type.")]
        [VisualHint.SmartPropertyGrid.SortedCategory("\tConfiguration", 1)]
        [System.ComponentModel.DisplayName("Mode")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("list")]
        [VisualHint.SmartPropertyGrid.SortedProperty(ModePropertyId)]
		public string Mode
		{
			get {
				return Data.Mode;
			}
			set {
				Data.Mode = value;
			}
        }

        #endregion
        #region Settings Category Timing Settings
        /// <summary>
        /// ValueAddedToProperty attaches this fixed "ms" string as the unit of the property named
        /// "PollingInterval". The name string must match that property's name exactly for the unit
        /// to show.
        /// </summary>
        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "PollingInterval")]
        public string PollingIntervalUnit
        {
            get { return "ms"; }
        }

        /// <summary>
        /// The editunit feel with PropertyUnitLook shows the integer beside the unit from
        /// PollingIntervalUnit. The value is stored as a plain int with no range check.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedCategory("Timing Settings", 2)]
        [System.ComponentModel.DisplayName("Polling Interval")]
        [System.ComponentModel.Category("Timing Settings")]
        [System.ComponentModel.Description("Specifies the polling interval.")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        [VisualHint.SmartPropertyGrid.SortedProperty(PollingIntervalPropertyId)]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.PropertyId(PollingIntervalPropertyId)]
        public int PollingInterval
        {
            get { return Data.PollingInterval; }
            set { Data.PollingInterval = value; }
        }

        /// <summary>
        /// Supplies the "ms" unit for RequestTimeout, linked by the property name given in the
        /// attribute.
        /// </summary>
        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "RequestTimeout")]
        public string RequestTimeoutUnit
        {
            get { return "ms"; }
        }

        [System.ComponentModel.DisplayName("Request Timeout")]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.SortedProperty(RequestTimeoutPropertyId)]
        [System.ComponentModel.Description("Specifies the request timeout.")]
        [System.ComponentModel.Category("Timing Settings")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        [VisualHint.SmartPropertyGrid.PropertyId(RequestTimeoutPropertyId)]
        public int RequestTimeout
        {
            get { return Data.RequestTimeout; }
            set { Data.RequestTimeout = value; }
        }

        /// <summary>
        /// Supplies the "ms" unit for RequestGap, linked by the property name given in the
        /// attribute.
        /// </summary>
        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "RequestGap")]
        public string RequestGapUnit
        {
            get { return "ms"; }
        }

        [System.ComponentModel.DisplayName("Request Gap")]
        [VisualHint.SmartPropertyGrid.SortedProperty(RequestGapPropertyId)]
        [System.ComponentModel.Category("Timing Settings")]
        [System.ComponentModel.Description("Specifies the request gap.")]
        [VisualHint.SmartPropertyGrid.PropertyId(RequestGapPropertyId)]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        public int RequestGap
        {
            get { return Data.RequestGap; }
            set { Data.RequestGap = value; }
        }

        /// <summary>
        /// Uses the plain edit feel and has no unit companion, unlike the three time values above.
        /// </summary>
        [VisualHint.SmartPropertyGrid.SortedProperty(MaxAttemptsPropertyId)]
        [System.ComponentModel.Description("Specifies the maximum number of attempts.")]
        [System.ComponentModel.Category("Timing Settings")]
        [System.ComponentModel.DisplayName("Max Attempts")] 
        [VisualHint.SmartPropertyGrid.PropertyFeel("edit")]
        [VisualHint.SmartPropertyGrid.PropertyId(MaxAttemptsPropertyId)]
        public int MaxAttempts
        {
            get { return Data.MaxAttempts; }
            set { Data.MaxAttempts = value; }
        }
		#endregion
 
	}
}
