/*
 * Holds the comms interface option and the fail timeout as editable entries on a SmartPropertyGrid
 * sheet. Attributes set each entry's order, category, label, converter, validation and unit
 * display.
 */
using System;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using System.Drawing.Design;
using WorkshopPropertyGrid;


namespace Workbench.SAC
{
    public class sheetCommsProperties
    {

        #region FIELDS

        private Comms.SAC.SACPacketHandler.eCommsOption _commsOption;
        /// <summary>
        /// Defaults to 10 seconds. The validator on FailTimeout accepts 1 to 604800, which is
        /// 60*60*24*7, one week.
        /// </summary>
        private int _failTimeout = 10;

        #endregion

        [SortedProperty(1)]
        [PropertyId(1)]
        [TypeConverter(typeof(HandlerBase.EnumDescriptionTypeConverter))]
        [DisplayName("Comms Interface Option"), Description("Specifies if the connection method for connecting to DATRAN"), Category("Communications")]
        public Comms.SAC.SACPacketHandler.eCommsOption CommsOption
        {
            get { return _commsOption; }
            set { _commsOption = value; }
        }

        /// <summary>
        /// Supplies the "sec" unit shown with FailTimeout, linked through the property name given
        /// in the attribute.
        /// </summary>
        [ValueAddedToProperty("unit", "FailTimeout")]
        public string FailTimeoutUnit
        {
            get { return "sec"; }
        }
        
        /// <summary>
        /// The grid rejects values outside the validator's range, but code can still set any value
        /// through the setter.
        /// </summary>
        [SortedProperty(2)]
        [PropertyValidator(typeof(PropertyValidatorRange), (int)1, (int)(60 * 60 * 24 * 7))]
        [Category("Communications"), Description("Comms Fail error will occur if the Security Access Controller doesn't recieve a packet from DATRAN. Ensure this value is greater than the ping setting in DATRAN. (1 to 604800 seconds)")]
        [PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [PropertyFeel("editunit")]
        [DisplayName("Comms Fail Timeout")]
        public Int32 FailTimeout
        {
            get { return _failTimeout; }
            set { _failTimeout = value; }
        }
    }
}
