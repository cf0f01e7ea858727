/*
 * View model behind the property-grid sheet for the power supply voltage alarm: the low trip
 * voltage and delay, and the reset voltage and delay. Each setting reads and writes straight
 * through to the Model.VoltageAlarm fetched on every access, so the grid edits the model directly.
 * Each setting is paired with a read-only string property that the ValueAddedToProperty attribute
 * links to it by name to supply its unit. SortedProperty values 10 to 13 fix the order of the
 * settings within their category.
 */
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class VoltageAlarm : ViewModel
    {
        public const int FirstFeaturePropertyId = 5;

        private const int LicenceCodePropertyOrder = 1037;

        private double _alarmLowLevel = 11.0;
        private int _alarmLowDelay = 10;
        private double _alarmHighLevel = 12.0;
        private int _alarmHighDelay = 30;

        /// <summary>
        /// The model is looked up through GetModel on every access and is not cached.
        /// </summary>
        private Model.VoltageAlarm VoltageAlarmModel
        {
            get { return GetModel<Model.VoltageAlarm>(); }
        }

        /// <summary>
        /// The string names the property this unit belongs to, so it must follow any rename of
        /// AlmVoltage.
        /// </summary>
        [ValueAddedToProperty("unit", "AlmVoltage")]
        public string LowVoltageTripUnit { get { return "V"; } }

        [DisplayName("Low Voltage Trip")]
        [Category("Power Supply Alarm Configuration")]
        [Description("The supply voltage level that will cause the Alarm State to trip. " +
            "Default to 11.5 or 23.5 depending on hardware configuration.")]
        [PropertyFeel("editunit")]
        [SortedProperty(10)]
        [PropertyLook(typeof(PropertyUnitLook))]
        [TypeConverter(typeof(Double1DPTypeConverter))]
        public double AlmVoltage
        {
            get { return VoltageAlarmModel.AlmVoltage; }
            set { VoltageAlarmModel.AlmVoltage = value; }
        }

        [ValueAddedToProperty("unit", "AlmDelay")]
        public string LowTripDelayUnit { get { return "s"; } }

        /// <summary>
        /// The 0 to 300 range is enforced by the grid through the PropertyValidator attribute, not
        /// by this setter.
        /// </summary>
        [DisplayName("Low Trip Delay")]
        [SortedProperty(11)]
        [Category("Power Supply Alarm Configuration")]
        [Description("The time in seconds that the voltage must dip below the " +
            "Low Voltage Trip before triggering the Alarm.")]
        [PropertyLook(typeof(PropertyUnitLook))]
        [PropertyFeel("editunit")]
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 300)]
        public int AlmDelay
        {
            get { return VoltageAlarmModel.AlmDelay; }
            set { VoltageAlarmModel.AlmDelay = value; }
        }

        [ValueAddedToProperty("unit", "RtnVoltage")]
        public string AlarmResetVoltageUnit { get { return "V"; } }


        /// <summary>
        /// Uses the same type converter as AlmVoltage, so both voltages are formatted alike.
        /// </summary>
        [PropertyLook(typeof(PropertyUnitLook))]
        [PropertyFeel("editunit")]
        [Description("The voltage that the supply voltage must reach " +
            "in order to come out of Alarm.")]
        [DisplayName("Alarm Reset Voltage")]
        [SortedProperty(12)]
        [Category("Power Supply Alarm Configuration")]
        [TypeConverter(typeof(Double1DPTypeConverter))]
        public double RtnVoltage
        {
            get { return VoltageAlarmModel.RtnVoltage; }
            set { VoltageAlarmModel.RtnVoltage = value; }
        }

        [ValueAddedToProperty("unit", "RtnDelay")]
        public string AlarmResetDelayUnit { get { return "s"; } }


        /// <summary>
        /// Uses the same 0 to 300 grid validation as AlmDelay.
        /// </summary>
        [SortedProperty(13)]
        [Description("The time in minutes that the voltage must be over the " +
            "Alarm Reset Voltage in order to come out of alarm.")]
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 300)]
        [DisplayName("Alarm Reset Delay")]
        [PropertyFeel("editunit")]
        [Category("Power Supply Alarm Configuration")]
        [PropertyLook(typeof(PropertyUnitLook))]
        public int RtnDelay
        {
            get { return VoltageAlarmModel.RtnDelay; }
            set { VoltageAlarmModel.RtnDelay = value; }
        }

    }
}
