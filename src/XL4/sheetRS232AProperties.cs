/*
 * Holds the RS232A port settings as a plain object for a property grid, with attributes that set
 * each row's category, label, help text, sort order, enum converter, range validator and unit
 * display. The setters only store values; the ranges are declared in attributes for the grid and
 * are not checked here. PortFunction, NumRetries and RetryDelay are hidden from the grid but keep
 * their defaults. The two unit properties attach "milliseconds" and "seconds" text to the rows
 * they name.
 */
namespace Workbench.XL4
{
    using System.ComponentModel;
    using Comms.XL4;
    using VisualHint.SmartPropertyGrid;

    public class sheetRS232AProperties
    {
        /// <summary>
        /// Defaults to 9600 baud and one stop bit; parity and flow control start at their enums'
        /// zero value, because they have no initialiser.
        /// </summary>
        XL4PacketHandler.RS232BaudRates _baudRate = XL4PacketHandler.RS232BaudRates.Baud9600;
        XL4PacketHandler.RS232Parity _parity;
        XL4PacketHandler.RS232StopBits _stopBits = XL4PacketHandler.RS232StopBits.StopBits1;
        XL4PacketHandler.RS232FlowControl _flowControl;
        int _rtsDelay;
        int _numRetries = 5;
        int _retryDelay = 10;
        /// <summary>
        /// Hidden from the grid, so it changes only through code.
        /// </summary>
        private string _portFunction = "Not Configured";

        [Browsable(false)]
        public string PortFunction
        {
            get { return _portFunction; }
            set { _portFunction = value; }
        }

        [Category("RS232 A Settings")]
        [DisplayName("Baud Rate")]
        [Description("Specify the baud rate of the device connected to port RS232A of the RTU.")]
        [SortedProperty(1)]
        [TypeConverter(typeof(HandlerBase.EnumDescriptionTypeConverter))]
        public XL4PacketHandler.RS232BaudRates BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }


        [Category("RS232 A Settings")]
        [DisplayName("Parity")]
        [Description("Specify if parity is used by the device connected to port RS232A of the RTU.")]
        [SortedProperty(2)]
        [TypeConverter(typeof(HandlerBase.EnumDescriptionTypeConverter))]
        public XL4PacketHandler.RS232Parity Parity
        {
            get { return _parity; }
            set { _parity = value; }
        }
        
        [Category("RS232 A Settings")]
        [DisplayName("Stop Bits")]
        [Description("The number of stop bits used by the device connected to port RS232A of the RTU.")]
        [SortedProperty(3)]
        [TypeConverter(typeof(HandlerBase.EnumDescriptionTypeConverter))]
        public XL4PacketHandler.RS232StopBits StopBits
        {
            get { return _stopBits; }
            set { _stopBits = value; }
        }

        [Category("RS232 A Settings")]
        [DisplayName("Flow Control")]
        [Description("Specify if flow control is used by the device connected to port RS232A of the RTU.")]
        [SortedProperty(4)]
        [TypeConverter(typeof(HandlerBase.EnumDescriptionTypeConverter))]
        public XL4PacketHandler.RS232FlowControl FlowControl
        {
            get { return _flowControl; }
            set { _flowControl = value; }
        }
        
        /// <summary>
        /// Attaches its text to the property named in the string, which must match RTSDelay exactly
        /// for the unit to appear beside that row.
        /// </summary>
        [ValueAddedToProperty("unit", "RTSDelay")]
        public string RTSDelayUnit { get { return "milliseconds"; } }

        [Category("RS232 A Settings")]
        [DisplayName("RTS Delay")]
        [Description("If RTS Delay flow control is being used, specify here what the delay should be in milliseconds (0 to 1000)")]
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 0, 1000)]
        [PropertyLook(typeof(PropertyUnitLook))]
        [PropertyFeel("editunit")]
        [SortedProperty(5)]
        public int RTSDelay
        {
            get { return _rtsDelay; }
            set { _rtsDelay = value; }
        }

        [Category("RS232 A Settings")]
        [DisplayName("Number of Retries")]
        [Description("The number of retries the RTU should attempt to perform when it attempts to connect to the connected device (0 to 10)")]
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 0, 10)]
        [Browsable(false)]
        [SortedProperty(6)]
        public int NumRetries
        {
            get { return _numRetries; }
            set { _numRetries = value; }
        }


        /// <summary>
        /// Linked by name to RetryDelay, which is itself hidden from the grid.
        /// </summary>
        [ValueAddedToProperty("unit", "RetryDelay")]
        public string RetryDelayUnit { get { return "seconds"; } }

        [Category("RS232 A Settings")]
        [DisplayName("Retry Delay")]
        [Description("Specifies the delay in seconds between a failed connection attempt and the next retry (1 to 100)")]
        [PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 100)]
        [Browsable(false)]
        [PropertyLook(typeof(PropertyUnitLook))]
        [PropertyFeel("editunit")]
        [SortedProperty(7)]
        public int RetryDelay
        {
            get { return _retryDelay; }
            set { _retryDelay = value; }
        }
    }
}
