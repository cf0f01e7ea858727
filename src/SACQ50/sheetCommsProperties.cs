/*
 * Property-grid object holding the SACQ50 communications settings: the connection method, chosen
 * from an enum shown by its descriptions, and a fail timeout in seconds edited with a unit label.
 */
using System.ComponentModel;


using VisualHint.SmartPropertyGrid;

using Comms.SACQ50;
using Workbench.HandlerBase;

namespace Workbench.SACQ50
{
    public class sheetCommsProperties
    {
        private SACQ50PacketHandler.eCommsOption _commsOption;

        [DisplayName("Comms Interface Option")]
        [Category("Communications")]
        [Description("Specifies if the connection method for connecting to DATRAN")]
        [SortedProperty(1)]
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public SACQ50PacketHandler.eCommsOption CommsOption
        {
            get { return _commsOption; }
            set { _commsOption = value; }
        }

        /// <summary>
        /// Read-only text that the grid attaches to FailTimeout as its unit; it has no backing
        /// field.
        /// </summary>
        [ValueAddedToProperty("unit", "FailTimeout")]
        public string FailTimeoutUnit
        {
            get { return "sec"; }
        }

        /// <summary>
        /// Defaults to 10 seconds. The grid validator allows 1 to 604800 (seven days), but the
        /// setter itself does no range check, so code assigning FailTimeout directly isn't limited.
        /// </summary>
        private int _failTimeout = 10;

        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 604800)]
        [PropertyFeel("editunit")]
        [DisplayName("Comms Fail Timeout")]
        [Category("Communications")]
        [Description("Comms Fail error will occur if the Security Access Controller doesn't recieve a packet from DATRAN. Ensure this value is greater than the ping setting in DATRAN. (1 to 604800 seconds)")]
        [PropertyLook(typeof(PropertyUnitLook))]
        [SortedProperty(2)]
        public int FailTimeout
        {
            get { return _failTimeout; }
            set { _failTimeout = value; }
        }
    }
}
