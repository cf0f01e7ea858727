/*
 * Data object shown in the battery sheet's property grid. The Battery Status pair, supply voltage
 * and alarm state, is read-only and is filled from the RTU's status replies. The four
 * Configuration values are editable, and the sheet writes them to and reads them from the device
 * and the project file. Each value with a unit has a companion string property, linked through
 * ValueAddedToProperty, that gives its unit text.
 */
using WorkshopPropertyGrid;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;


namespace Workbench.XL4
{
    public class sheetBatteryProperties
    {

        #region Battery Supply Volts
        /// <summary>
        /// Fixed "V" attached as the unit value of SupplyVoltage; the other Unit properties follow
        /// the same pattern.
        /// </summary>
        [ValueAddedToProperty("unit", "SupplyVoltage")]
        public string SupplyVoltageUnit
        {
            get
            {
                return "V";
            }
        }

        /// <summary>
        /// Set by the sheet from A-to-D counts divided by 2364; the property is read-only in the
        /// grid.
        /// </summary>
        private double _supplyVolts;

        [DisplayName("Supply Voltage"),
        Category("Battery Status"),
        PropertyLook(typeof(PropertyUnitLook)),
        Description("The voltage currently supplying the RTU."),
        ReadOnly(true),
        TypeConverter(typeof(Double1DPTypeConverter))
        ]
        public double SupplyVoltage
        {
            get
            {
                return (_supplyVolts);
            }
            set
            {
                _supplyVolts = value;
            }
        }
        #endregion

        #region Battery Alarm State
        /// <summary>
        /// Set true by the sheet when health bit 0x02 is clear.
        /// </summary>
        private bool _alarmState;

        [DisplayName("Alarm State"),
        Category("Battery Status"),
        PropertyValueDisplayedAs("OK", "FAIL"),
        Description("Indicates if the voltage satisfactory."),
        ReadOnly(true)
        ]
        public bool AlarmState
        {
            get
            {
                return (_alarmState);
            }
            set
            {
                _alarmState = value;
            }
        }
        #endregion

        #region LowVoltageTrip
        [ValueAddedToProperty("unit", "LowVoltageTrip")]
        public string LowVoltageTripUnit
        {
            get
            {
                return "V";
            }
        }

        /// <summary>
        /// 11.5 matches the LoadFromDisk default. Unlike the delays, neither voltage declares a
        /// range validator.
        /// </summary>
        private double _alarmLowLevel = 11.5;

        [PropertyLook(typeof(PropertyUnitLook)),
        PropertyFeel("editunit"),
        DisplayName("Low Voltage Trip"),
        Category("Configuration"),
        SortedProperty(10),
        Description("The supply voltage level that will cause the Alarm State to trip. Default to 11.5 or 23.5 depending on hardware configuration."),
        TypeConverter(typeof(Double1DPTypeConverter))
        ]
        public double LowVoltageTrip
        {
            get
            {
                return _alarmLowLevel;
            }
            set
            {
                _alarmLowLevel = value;
            }
        }
        #endregion

        #region LowTripDelay
        [ValueAddedToProperty("unit", "LowTripDelay")]
        public string LowTripDelayUnit
        {
            get
            {
                return "Seconds";
            }
        }

        /// <summary>
        /// Starts at 1 second, while a project file without this key loads 60.
        /// </summary>
        private int _alarmLowDelay = 1;

        /// <summary>
        /// Allows 1 to 255 seconds, the same bounds the reset delay uses in minutes.
        /// </summary>
        [
        PropertyLook(typeof(PropertyUnitLook)),
        PropertyFeel("editunit"),
        PropertyValidator(typeof(PropertyValidatorRange), 1, 255),
        DisplayName("Low Trip Delay"),
        Category("Configuration"),
        SortedProperty(11),
        Description("The time in seconds that the voltage must dip below the Low Voltage Trip before triggering the Alarm.")
        ]
        public int LowTripDelay
        {
            get
            {
                return _alarmLowDelay;
            }
            set
            {
                _alarmLowDelay = value;
            }
        }
        #endregion

        #region AlarmResetVoltage
        [ValueAddedToProperty("unit", "AlarmResetVoltage")]
        public string AlarmResetVoltageUnit
        {
            get
            {
                return "V";
            }
        }

        /// <summary>
        /// 12.5 matches the LoadFromDisk default for the reset voltage.
        /// </summary>
        private double _alarmHighLevel = 12.5;

        [PropertyLook(typeof(PropertyUnitLook)),
        PropertyFeel("editunit"),
        DisplayName("Alarm Reset Voltage"),
        Category("Configuration"),
        SortedProperty(12),
        Description("The voltage that the supply voltage must reach in order to come out of Alarm."),
        TypeConverter(typeof(Double1DPTypeConverter))]
        public double AlarmResetVoltage
        {
            get
            {
                return _alarmHighLevel;
            }
            set
            {
                _alarmHighLevel = value;
            }
        }
        #endregion

        #region AlarmResetDelay
        [ValueAddedToProperty("unit", "AlarmResetDelay")]
        public string AlarmResetDelayUnit
        {
            get
            {
                return "Minutes";
            }
        }

        /// <summary>
        /// Held in minutes; the sheet multiplies by 60 for the device and the project file, so the
        /// 1 to 255 range becomes 60 to 15300 seconds there.
        /// </summary>
        private int _alarmHighDelay = 1;

        [PropertyLook(typeof(PropertyUnitLook)),
        PropertyFeel("editunit"),
        DisplayName("Alarm Reset Delay"),
        Category("Configuration"),
        SortedProperty(13),
        PropertyValidator(typeof(PropertyValidatorRange), 1, 255),
        Description("The time in minutes that the voltage must be over the Alarm Reset Voltage in order to come out of alarm.")
        ]
        public int AlarmResetDelay
        {
            get
            {
                return _alarmHighDelay;
            }
            set
            {
                _alarmHighDelay = value;
            }
        }
        #endregion
    }
}
