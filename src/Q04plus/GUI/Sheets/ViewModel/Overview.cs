/*
 * Holds the read-only firmware and status details of one device as a view model for a property
 * grid, where the SortedProperty, Category and unit attributes set row order, grouping and
 * suffixes. Values arrive through the public setters from the code that reads the device. The grid
 * only displays them, because every displayed property is marked ReadOnly(true). Each "...Unit"
 * property supplies a fixed suffix that the grid attaches to the numeric property it names, so a
 * temperature of 42 appears with "°C" beside it. The string fields hold placeholder text until a
 * read replaces them.
 */
using System;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;


namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    class Overview:ViewModel
    {

        #region Private Variables
        
        /// <summary>
        /// Count of device restarts, shown in the grid as System Resets.
        /// </summary>
        private int _resets;
        /// <summary>
        /// Time in service, displayed with an "hour(s)" suffix; the value is shown exactly as
        /// assigned, with no conversion in this class.
        /// </summary>
        private double _uptime;
        private int _healthFlags;
        private int _enabledFlags;
        private int _temperature;
        private int _minTemp;
        private int _maxTemp;
        private float _supplyVoltage;
        
        // Default values
        private string _macAddress="??????";
        private string _serialNo="****";
        private string _bootRev ="N/A";
        private string _applicationName ="N/A";
        private string _applicationIssueRev ="N/A";
        private string _applicationIssueNum ="N/A";
        private string _applicationIssueDate="N/A";
        private string _bootloaderVersion="N/A";

        #endregion

        #region Access Functions

        /// <summary>
        /// Write-only: the value is stored in _healthFlags, but no getter exposes it, so it never
        /// appears in the grid.
        /// </summary>
        public int HealthFlags
        {
            set { _healthFlags = value; }
        }

        /// <summary>
        /// Write-only like HealthFlags; nothing in this class reads the stored value back.
        /// </summary>
        public int EnabledFlags
        {
            set { _enabledFlags = value; }
        }        
        
        #endregion

        #region Public Properties
    
        /// <summary>
        /// ReadOnly(true) only stops editing in the grid; the setter stays public so the
        /// device-reading code can fill the value in. SortedCategory with index 1 puts Firmware
        /// Details ahead of RTU Status.
        /// </summary>
        [SortedProperty(1), ReadOnly(true)]
        [SortedCategory("Firmware Details", 1)]
        [Category("Firmware Details"), Description("The RTU serial number also printed on the device (read only)."), DisplayName("Serial Number")]
        public string SerialNo
        {
            get { return _serialNo; }
            set { _serialNo = value; }
        }
        
        /// <summary>
        /// Backed by _applicationIssueRev, so the revision field is what the grid shows under
        /// Application Version.
        /// </summary>
        [SortedProperty(2), ReadOnly(true)]
        [Category("Firmware Details"), Description("Q04 Plus Firmware revision number (read only)."), DisplayName("Application Version")]
        public string ApplicationVersion
        {
            get { return _applicationIssueRev; }
            set { _applicationIssueRev = value; }
        }

        [SortedProperty(3), ReadOnly(true)]
        [Category("Firmware Details"), Description("Q04 Plus Firmware build number (read only)."), DisplayName("Application Issue Number")]
        public string ApplicationIssueNum
        {
            get { return _applicationIssueNum; }
            set { _applicationIssueNum = value; }
        }

        [SortedProperty(4), ReadOnly(true)]
        [Category("Firmware Details"), Description("Firmware release date (read only)."), DisplayName("Application Build Date")]
        public string ApplicationBuildDate
        {
            get { return _applicationIssueDate; }
            set { _applicationIssueDate = value; }
        }

        [SortedProperty(5), ReadOnly(true)]
        [Category("Firmware Details"), Description("Q04 Plus uses a bootstrap loader to load the application and run self tests on power up."), DisplayName("Bootloader Version")]
        public string BootloaderVersion
        {
            get { return _bootloaderVersion; }
            set { _bootloaderVersion = value; }
        }

        /// <summary>
        /// SortedProperty numbers only set the order, so gaps such as 5 to 8 and 8 to 12 leave no
        /// empty rows.
        /// </summary>
        [SortedProperty(8), ReadOnly(true)]
        [Category("Firmware Details"), Description("Ethernet port MAC address (read only)."), DisplayName("MAC Address")]
        public string MACAddress
        {
            get { return _macAddress;  }
            set { _macAddress = value;  }
        }

        /// <summary>
        /// PropertyUnitLook draws the value together with the text supplied by the matching
        /// ValueAddedToProperty unit property.
        /// </summary>
        [SortedProperty(12), ReadOnly(true)]
        [PropertyLook(typeof(PropertyUnitLook))]
        [Category("RTU Status"), Description("Ambient Temperature of the processor board, should not exceed maximum operating temperature specified for the product."), DisplayName("Module Temperature")]
        public int Temperature
        {
            get { return _temperature; }
            set { _temperature = value; }
        }

        /// <summary>
        /// Links the fixed suffix to Temperature by property name, so renaming Temperature means
        /// changing this string too. This attribute also holds the position (2) of the RTU Status
        /// category.
        /// </summary>
        [SortedCategory("RTU Status", 2), ValueAddedToProperty("unit", "Temperature")]
        public string TemperatureUnit { get { return "°C"; } }
        
        [SortedProperty(13), ReadOnly(true)]
        [PropertyLook(typeof(PropertyUnitLook))]
        [Category("RTU Status"), Description("Peak temperature measurements, Reset and remeasure by clicking the clear temps button."), DisplayName("Module Temperature (min)")]
        public int MinTemperature
        {
            get { return _minTemp; }
            set { _minTemp = value; }
        }

        [ValueAddedToProperty("unit", "MinTemperature")]
        public string MinTemperatureUnit { get { return "°C"; } }

        [SortedProperty(14), ReadOnly(true)]
        [PropertyLook(typeof(PropertyUnitLook))]
        [Category("RTU Status"), Description("Peak temperature measurements, Reset and remeasure by clicking the clear temps button."), DisplayName("Module Temperature (max)")]
        public int MaxTemperature
        {
            get { return _maxTemp; }
            set { _maxTemp = value; }
        }

        [ValueAddedToProperty("unit", "MaxTemperature")]
        public string MaxTemperatureUnit { get { return "°C"; } }

        /// <summary>
        /// The TypeConverter attribute decides how the float is turned into text in the grid.
        /// </summary>
        [SortedProperty(15), ReadOnly(true)]
        [PropertyLook(typeof(PropertyUnitLook))]
        [Category("RTU Status"), Description("Measured voltage at RTU at terminals."), DisplayName("RTU Supply Voltage")]
        [System.ComponentModel.TypeConverter(typeof(OneDecimalPointConverter))]
        public float SupplyVoltage
        {
            get { return _supplyVoltage; }
            set { _supplyVoltage = value; }
        }
        [ValueAddedToProperty("unit", "SupplyVoltage")]
        public string SupplyVoltageUnit
        {
            get { return "V"; }
        }

        /// <summary>
        /// A double, so fractional hours can be shown alongside the "hour(s)" suffix from
        /// HoursUnit.
        /// </summary>
        [SortedProperty(16), ReadOnly(true)]
        [PropertyLook(typeof(PropertyUnitLook))]
        [Category("RTU Status"), Description("Total elapsed running time for unit in service."), DisplayName("RTU In Service Time")]
        public double RTUUptime
        {
            get { return _uptime; }
            set { _uptime = value; }
        }

        [ValueAddedToProperty("unit", "RTUUptime")]
        public string HoursUnit
        {
            get { return "hour(s)"; }
        }

        /// <summary>
        /// No unit look is attached here, so the count appears as a bare number.
        /// </summary>
        [SortedProperty(17), ReadOnly(true)]
        [Category("RTU Status"), Description("Count of number of restarts incurred by the RTU. Reset to zero by clicking \"Clear Resets\" button."), DisplayName("System Resets")]
        public int Resets
        {
            get { return _resets; }
            set { _resets = value; }
        }        
    
        #endregion
    }
}
