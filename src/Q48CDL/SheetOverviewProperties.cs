/*
 * Holds a device's overview values for a property grid. The MAC address, firmware version and
 * product id are read-only strings in the "Overview" category, and the runtime TimeSpan uses its
 * own converter and editor. Any assignment to RuntimeHours raises an edited flag that the grid
 * does not show, so callers can tell whether the runtime value has changed since they last cleared
 * the flag. The nested converter decides which property descriptors the grid receives when it
 * expands the object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using VisualHint.SmartPropertyGrid;
using Workbench.HandlerBase;

namespace Workbench.Q48CDL
{
    /// <summary>
    /// The converter lets the grid expand this object, and it removes Runtime Hours outside
    /// VellaZa builds.
    /// </summary>
    [TypeConverter(typeof(PropertiesConverter))]
    class SheetOverviewProperties
    {
        private string _macAddress = "??????";
        private string _firmwareVer = "v?.??";
        private string _productId = "????";
        private TimeSpan _runtimeHours = TimeSpan.Zero;
        /// <summary>
        /// Only the RuntimeHours setter sets this to true, and only writes to IsRuntimeHoursEdited
        /// clear it.
        /// </summary>
        private bool _fRuntimeHoursEdited = false;

        /// <summary>
        /// Browsable(false) keeps the flag out of the grid's property list, so it can be read and
        /// reset only from code.
        /// </summary>
        [Browsable(false)]
        public bool IsRuntimeHoursEdited { get { return _fRuntimeHoursEdited; } set { _fRuntimeHoursEdited = value; } }

        [SortedCategory("Overview", 1)]
        [ReadOnly(true)]
        [Description("A globally unique address for this device.")]
        [DisplayName("MAC Address")]
        public string MACAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }

        [SortedCategory("Overview", 1)]
        [ReadOnly(true)]
        [Description("The version of the firmware currently installed in this device.")]
        [DisplayName("Firmware Version")]
        public string FirmwareVer
        {
            get { return _firmwareVer; }
            set { _firmwareVer = value; }
        }

        [SortedCategory("Overview", 1)]
        [ReadOnly(true)]
        [Description("The internal product identifier for this device.")]
        [DisplayName("Product Id")]
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        /// <summary>
        /// Display and editing of this value go through RuntimeHoursTypeConverter and
        /// RuntimeHoursEditor rather than the default TimeSpan handling.
        /// </summary>
        [SortedCategory("Overview", 1)]
        [TypeConverter(typeof(RuntimeHoursTypeConverter))]
        [Editor(typeof(RuntimeHoursEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("The length of time that the device has actually been powered up")]
        [DisplayName("Runtime Hours")]
        public TimeSpan RuntimeHours
        {
            get { return _runtimeHours; }
            set 
            {
                _runtimeHours = value;
                // Every write counts as an edit, even one that stores the same value or one that
                // loads a value from code, unless the caller clears the flag afterwards.
                _fRuntimeHoursEdited = true;
            }
        }

        public class PropertiesConverter : ExpandableObjectConverter
        {
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                List<PropertyDescriptor> l = new List<PropertyDescriptor>();
                // The base converter returns the object's descriptors already filtered by the
                // attributes the grid passed in.
                PropertyDescriptorCollection orig = base.GetProperties(context, value, attributes);
                foreach (PropertyDescriptor pd in orig)
                {
                    // Runtime Hours is dropped unless Program.IsVellaZa() returns true. All other
                    // properties pass through in their original order.
                    if (pd.Name == "RuntimeHours")
                    {
                        if (Program.IsVellaZa() == false)
                            continue;
                    }
                    l.Add(pd);
                }
                // The second argument marks the returned collection read-only, so callers cannot
                // add or remove descriptors from it.
                return new PropertyDescriptorCollection(l.ToArray(), true);
            }

            //Override this method to indicate that the converter 
            //provides a translation for the properties
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                // Returning true makes the grid call GetProperties above when it expands the
                // object.
                return true;
            }
        }
    }
}
