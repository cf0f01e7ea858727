/*
 * Holds the overview and communications settings of a Q48MPM device as a property bag for a
 * SmartPropertyGrid. Its attributes give each property's category, order, label, description,
 * editor and allowed range. Identity values are read-only in the grid and start as question-mark
 * placeholders until a caller sets them. Setting RuntimeHours marks it as edited, and
 * PropertiesConverter removes RuntimeHours from the listed properties unless Program.IsVellaZa()
 * is true. Range checks live only in the grid's validators, so the setters store any value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using VisualHint.SmartPropertyGrid;

namespace Workbench.Q48MPM
{
    /// <summary>
    /// The converter attached here filters the property list; without it, RuntimeHours would show
    /// in every build.
    /// </summary>
    [TypeConverter(typeof(PropertiesConverter))]
    internal class SheetOverviewProperties
    {
        private string _macAddress = "??????";
        private string _firmwareVer = "v?.??";
        private string _productId = "????";
        private TimeSpan _runtimeHours = TimeSpan.Zero;

        /// <summary>
        /// Set only by the RuntimeHours setter and never cleared inside this class; it can be
        /// cleared through IsRuntimeHoursEdited.
        /// </summary>
        private bool _fRuntimeHoursEdited;

        /// <summary>
        /// The field defaults sit inside the grid's validator ranges; an untouched default is
        /// never range-checked.
        /// </summary>
        private int _numSlaves = 3;
        private int _pollPeriod = 5000;
        private int _retryTimeout = 500;
        private int _maxRetries = 5;

        private bool _useCommsFailOutput;
        private int _commsFailOutputNumber = 8;

        /// <summary>
        /// Browsable(false) hides this from the grid, so only code reads or clears the edited flag.
        /// </summary>
        [Browsable(false)]
        public bool IsRuntimeHoursEdited
        {
            get 
            {
                return (_fRuntimeHoursEdited);
            }

            set 
            {
                _fRuntimeHoursEdited = value; 
            }
        }

        /// <summary>
        /// ReadOnly applies only to editing in the grid; the setter stays public, so code can still
        /// assign the value.
        /// </summary>
        [SortedCategory("Overview", 1),
         Description("A globally unique address for this device."),
         DisplayName("MAC Address"),
         ReadOnly(true)]
        public string MACAddress
        {
            get 
            {
                return (_macAddress);
            }

            set 
            {
                _macAddress = value; 
            }
        }

        [DisplayName("Firmware Version"),
         Description("The version of the firmware currently installed in this device."),
         ReadOnly(true),
         SortedCategory("Overview", 1)]
        public string FirmwareVer
        {
            get
            {
                return (_firmwareVer);
            }
            set
            {
                _firmwareVer = value;
            }
        }

        [Description("The internal product identifier for this device."),
         DisplayName("Product Id"),
         ReadOnly(true),
         SortedCategory("Overview", 1)]
        public string ProductId
        {
            get
            {
                return(_productId);
            }
            set
            {
                _productId = value;
            }
        }

        [DisplayName("Runtime Hours"),
         Description("The length of time that the device has actually been powered up"),
         TypeConverter(typeof(Workbench.HandlerBase.RuntimeHoursTypeConverter)),
         Editor(typeof(Workbench.HandlerBase.RuntimeHoursEditor), typeof(System.Drawing.Design.UITypeEditor)),
         SortedCategory("Overview", 1)]
        public TimeSpan RuntimeHours 
        { 
            get
            {
                return (_runtimeHours);
            }
            set
            {
                _runtimeHours = value;
                // Any assignment sets the flag, even one that stores the same value or comes from
                // code rather than the editor.
                _fRuntimeHoursEdited = true;
            }
        }

        /// <summary>
        /// The range 0 to 8 is enforced only by the grid validator; a value set from code is stored
        /// unchecked.
        /// </summary>
        [Description("Specifies how many WP2P Slave modules are configured in this system. This effects the size of the I/O link matrix. (Valid range = 0 to 8)"),
        SortedCategoryAttribute("Communications", 3),
        DisplayName("Number of WP2P Slave modules"),
        SortedProperty(1),
        PropertyValidatorAttribute(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 0, 8)]
        public int NumSlaves
        { 
            get
            {
                return (_numSlaves);
            }
            set
            {
                _numSlaves = value;
            }
        }

        // units
        [ValueAddedToProperty("unit", "PollPeriod")]
        public string PollPeriodRateUnit
        {
            // Linked to PollPeriod by name through ValueAddedToProperty, so renaming PollPeriod
            // means changing the string in the attribute too.
            get
            {
                return ("milliseconds");
            }
        }

        /// <summary>
        /// The description gives a default of 5000ms, matching the field's starting value.
        /// </summary>
        [DisplayName("Poll Period"),
         Description("Specifies how often a complete I/O poll is performed. (Valid Range = 100ms to 60000ms) Default: 5000ms"),
         SortedCategoryAttribute("Communications", 3),
         PropertyValidatorAttribute(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 100, 60000),
         PropertyFeel("editunit"),
         SortedProperty(2),
         PropertyLook(typeof(PropertyUnitLook))]
        public int PollPeriod
        { 
            get
            {
                return (_pollPeriod);
            }
            set
            {
                _pollPeriod = value;
            }
        }

        // units
        [ValueAddedToProperty("unit", "RetryTimeout")]
        public string RetryTimeoutUnit
        {
            get
            {
                return ("milliseconds");
            }
        }

        /// <summary>
        /// The grid label reads "Attempt Timeout" while the property is named RetryTimeout. The
        /// lower bound of 500 equals the field's starting value.
        /// </summary>
        [Description("Specifies how long the Multi Point Controller should wait for a poll reply " +
            "before retrying or moving on to the next WP2P device. (Valid Range = 500ms to 60000ms). Default 500ms"),
         PropertyLook(typeof(PropertyUnitLook)),
         PropertyFeel("editunit"),
         DisplayName("Attempt Timeout"),
         SortedProperty(3),
         PropertyValidatorAttribute(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 500, 60000),
         SortedCategoryAttribute("Communications", 3)]
        public int RetryTimeout
        {
            get
            {
                return (_retryTimeout);
            }
            set
            {
                _retryTimeout = value;
            }
        }

        /// <summary>
        /// The lower bound of 1 keeps the grid from accepting zero attempts; the starting value is
        /// 5.
        /// </summary>
        [Description("The number of attempts before the Multi Point Contoller moves on to the next WP2P device (Valid range = 1 to 50)"),
         SortedCategoryAttribute("Communications", 3),
         DisplayName("Number of Attempts"),
         SortedProperty(4),
         PropertyValidatorAttribute(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 50)]
        public int MaxRetries
        { 
            get
            {
                return (_maxRetries);
            }
            set
            {
                _maxRetries = value;
            }
        }

        /// <summary>
        /// Shown as a Yes/No checkbox. Nothing in this class ties it to CommsFailOutputNumber or to
        /// that property's visibility.
        /// </summary>
        [Description("If set the specified digital output will be turned on in the case of a communications failure."),
         SortedCategoryAttribute("Comms Failure", 4),
         DisplayName("Use Output to show Comms Fail"),
         SortedProperty(1), 
         PropertyLook(typeof(PropertyCheckboxLook)),
         PropertyFeel("checkbox"),
         PropertyValueDisplayedAs("Yes", "No")]
        public bool UseCommsFailOutput
        {
            get
            {
                return (_useCommsFailOutput);
            }
            set
            {
                _useCommsFailOutput = value;
            }
        }

        /// <summary>
        /// PropertyHide keeps this out of view when the grid is built. The starting value 8 sits at
        /// the top of the 1 to 8 range.
        /// </summary>
        [PropertyHide,
         Description("In the case of a communications failure the specified digital output will turned on. (Range 1 - 8)"),
         SortedCategoryAttribute("Comms Failure", 4),
         DisplayName("Comms Fail Output Number"),
         SortedProperty(2),
        PropertyValidatorAttribute(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 1, 8)]
        public int CommsFailOutputNumber
        {
            get
            {
                return(_commsFailOutputNumber);
            }
            set
            {
                _commsFailOutputNumber = value;
            }
        }

        /// <summary>
        /// Builds the property list for the grid and drops RuntimeHours unless Program.IsVellaZa()
        /// is true.
        /// </summary>
        public class PropertiesConverter : ExpandableObjectConverter
        {
            #region ExpandableObjectConverter override
            
            /// <summary>
            /// filters the runtime hours, which are only shown in the VellaZa build
            /// </summary>
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // The order of the base converter's properties is kept; only RuntimeHours can be
                // dropped.
                List<PropertyDescriptor> properties = new List<PropertyDescriptor>();

                PropertyDescriptorCollection baseProperties = base.GetProperties(context, value, attributes);

                foreach (PropertyDescriptor propertyDescriptor in baseProperties)
                {
                    // The name is matched as a literal string, so renaming RuntimeHours would stop
                    // it being filtered.
                    if ((propertyDescriptor.Name == "RuntimeHours") && (Program.IsVellaZa() == false))
                        continue;

                    properties.Add(propertyDescriptor);
                }

                // The true argument makes the returned collection read-only.
                return (new PropertyDescriptorCollection(properties.ToArray(), true));
            }

            /// <summary>
            /// tells the container we support this conversion
            /// </summary>
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                // Tells the grid that GetProperties may be called, so the filtered list is used
                // for this object.
                return (true);
            }

            #endregion
        }
    }
}
