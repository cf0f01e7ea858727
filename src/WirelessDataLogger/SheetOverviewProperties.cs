using System;
using System.ComponentModel;
using System.Diagnostics;
using VisualHint.SmartPropertyGrid;
using Comms.WirelessDataLogger;
using WorkshopPropertyGrid;
using Workbench.HandlerBase;

namespace Workbench.WirelessDataLogger
{
    /// <summary>
    /// Backing object for the overview grid of a wireless data logger. The attributes set each
    /// row's label, category order and validation.
    /// </summary>
    class SheetOverviewProperties
    {
        #region Private Vars

        private int _customerId = 0;
        private int _siteId = 0;
        private int _defChannelNo = 0;
        /// <summary>
        /// The placeholder text is shown until real values are assigned.
        /// </summary>
        private string _macAddress = "??????";
        private string _firmwareVer = "v?.??";
        private string _productId = "????";
        private WDLPacketHandler.eOperatingMode _operatingMode = WDLPacketHandler.eOperatingMode.WDL_LOGGER;
        private WDLPacketHandler.ePowerLevel _powerLevel = WDLPacketHandler.ePowerLevel.Level7;
        private WDLPacketHandler.eDataRate _dataRate = WDLPacketHandler.eDataRate.DR_50000;
        private double _measuredPeriod = 1.0;
        #endregion

        #region Public Properties
        /// <summary>
        /// A property for the MAC Address of the device. The mac addresses is stored in the associated device configuration class. However for the GUI there is no effective distinction between the two.
        /// </summary>
        [DisplayName("MAC Address"), Description("A globally unique address for this device."), SortedCategory("Overview", 1), ReadOnly(true)]
        public string MACAddress
        {
            get
            {
                return _macAddress;
            }
            set
            {
                _macAddress = value;
            }
        }

        /// <summary>
        /// A property for the Firmware version of the form v#.##. The firmware version is stored in the associated device configuration class. However for the GUI there is no effective distinction between the two.
        /// </summary>
        [DisplayName("Firmware Version"), Description("The version of the firmware currently installed in this device."), SortedCategory("Overview", 1), ReadOnly(true)]
        public string FirmwareVer
        {
            get
            {
                return _firmwareVer;
            }
            set
            {
                _firmwareVer = value;
            }
        }

        /// <summary>
        /// A property for the Product Id of the device. The product id is stored in the associated device configuration class. However for the GUI there is no effective distinction between the two.
        /// </summary>
        [DisplayName("Product Id"), Description("The internal product identifier for this device."), SortedCategory("Overview", 1), ReadOnly(true)]
        public string ProductId
        {
            get
            {
                return _productId;
            }
            set
            {
                _productId = value;
            }
        }

        /// <summary>
        /// A property for the Customer Id. The customer id is unique to each customer and is a not stored in the device in and of itself. It is used to build the communications address.
        /// </summary>
        [DisplayName("Customer Id"), Description("Customer Id should be system wide unique referencing a single customer. It is used as part of the radio code"), SortedCategory("Wireless", 2), SortedProperty(1), PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 999 })]
        public int CustomerId
        {
            get
            {
                return _customerId;
            }
            set
            {
                _customerId = value;
            }
        }

        /// <summary>
        /// A property for the Site Id. The site id is unique to each customer and is a not stored in the device in and of itself. It is used to build the communications address.
        /// </summary>
        [DisplayName("Site Id"), Description("The Site Id needs to be a unique value for the specific customer. It is used as part of the radio code"), SortedCategory("Wireless", 2), SortedProperty(2), PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 999 })]
        public int SiteId
        {
            get
            {
                return _siteId;
            }
            set
            {
                _siteId = value;
            }
        }

        /// <summary>
        /// A property for the Operating Mode of the device. The operating mode is stored in the device configuration. The GUI supports the concept of config files which allows the configuration to be written to file they are also held in the GUI.
        /// </summary>
        [DisplayName("Operating Mode"), Description("Specifies the type or usage of the device."), SortedCategory("Wireless", 2), SortedProperty(3), TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public WDLPacketHandler.eOperatingMode OperatingMode
        {
            get
            {
                return _operatingMode;
            }
            set
            {
                _operatingMode = value;
            }
        }

        /// <summary>
        /// A property for the Power Level of the Device. The power level is stored in the device configuration. The GUI supports the concept of config files which allows the configuration to be written to file they are also held in the GUI.
        /// </summary>
        [DisplayName("Power Level"), Description("Specifies the output power of the device. Along with the type of aerial connected, this affects the transmission distance."), SortedCategory("Wireless", 2), SortedProperty(4), TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public WDLPacketHandler.ePowerLevel PowerLevel
        {
            get
            {
                return _powerLevel;
            }
            set
            {
                _powerLevel = value;
            }
        }
        /// <summary>
        /// A property for the Data Rate of the Device. The data rate is stored in the device configuration. The GUI supports the concept of config files which allows the configuration to be written to file they are also held in the GUI.
        /// </summary>
        [DisplayName("Data Rate"), Description("The baud rate for data transfer between EP3 and the Wireless Data Logger. Note, the faster the baud rate, the the shorter transmission distance."), SortedCategory("Wireless", 2), SortedProperty(5), TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public WDLPacketHandler.eDataRate DataRate
        {
            get
            {
                return _dataRate;
            }
            set
            {
                _dataRate = value;
            }
        }


        /// <summary>
        /// A property for the default Channel Number of the Device. The channel number is stored in the device configuration. The GUI supports the concept of config files which allows the configuration to be written to file they are also held in the GUI. 
        /// </summary>
        [DisplayName("Default Channel Number"), Description("Used for diagnostics this specifies the channel number that the device will use if the jumber is installed. Valid values are 0 to 11"), SortedCategory("Wireless", 2), SortedProperty(6), PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 11 })]
        public int DefChannelNumber
        {
            get
            {
                return _defChannelNo;
            }
            set
            {
                _defChannelNo = value;
            }
        }

        /// <summary>
        /// The measured period of the RTC calibration output pin.
        /// </summary>
        [Description("Measure the period from the 1Hz output of the WDL and enter teh value here to ensure RTC Calibration."), DisplayName("Measured 1Hz Period"), VisualHint.SmartPropertyGrid.SortedCategory("RTC Calibration", 3), VisualHint.SmartPropertyGrid.SortedProperty(1)]
        public string MeasuredPeriod
        {
            get { return _measuredPeriod.ToString("0.0000000"); }
            // double.Parse uses the current culture, so the decimal separator expected here
            // depends on the machine's locale. Text that cannot be parsed throws out of the
            // setter.
            [DebuggerHidden()]
            set { _measuredPeriod = double.Parse(value); }
        }
        #endregion
    }
}
